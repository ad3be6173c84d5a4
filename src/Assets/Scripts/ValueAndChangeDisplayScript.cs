/*
 * Shows an integer in valueLabel. When UpdateValue changes it, a slider panel shows the signed
 * difference and optional text. The panel stays on screen for changeDisplayTime seconds before
 * Update slides it away. SetValue changes the number without showing the panel.
 */
using UnityEngine;


public class ValueAndChangeDisplayScript : MonoBehaviour
{
    public GameObject valueObject;
    public UILabel valueLabel;
    public UIBarSliderScript changeObject;
    public UILabel changeLabel;
    public UILabel changeInfoLabel;
    public float changeDisplayTime = 1.0f;


    private int value;
    private float timer;



    void Start()
    {
        this.changeObject.SetState(UIBarSliderScript.EState.Offscreen);
    }

    void Update()
    {
        if (this.changeObject.GetState() == UIBarSliderScript.EState.Onscreen)
        {
            // Counts down only while the panel is fully Onscreen, so time spent moving on does not
            // count. Using unscaled time keeps the countdown running when the time scale is zero.
            this.timer -= Time.unscaledDeltaTime;

			if(this.timer <= 0.0f)
			{
				this.changeObject.SetState(UIBarSliderScript.EState.MovingOffscreen);
			}
        }
    }

    public void SetValue(int valueIn)
    {
        this.value = valueIn;
        valueLabel.text = this.value.ToString();
    }

    public void UpdateValue(int valueIn, string awardText = "", bool instantChangeDisplay = false)
    {
        // If the new value equals the current one, nothing happens.
        if (this.value != valueIn)
        {
            int change = valueIn - this.value;

            this.value = valueIn;
            valueLabel.text = this.value.ToString();

            // For example, 10 to 7 gives "-3" and 7 to 10 gives "+3".
            this.changeLabel.text = (change > 0 ? "+" : "-") + Mathf.Abs(change);
            this.changeInfoLabel.text = awardText;
            this.timer = this.changeDisplayTime;

            if (instantChangeDisplay == true)
            {
                this.changeObject.SetState(UIBarSliderScript.EState.Onscreen);
            }
            else
            {
                this.changeObject.SetState(UIBarSliderScript.EState.MovingOnscreen);
            }
        }
    }
}
