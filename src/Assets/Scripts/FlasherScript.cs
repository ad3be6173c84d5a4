/*
 * Toggles state on a repeating cycle while playing: time wraps every onTime + offTime seconds, and
 * state is true for its first onTime seconds.
 */
using UnityEngine;

public class FlasherScript : MonoBehaviour
{
    public float onTime;
    public float offTime;

    public float time;
    public bool playing;
    public bool state;

    void Start()
    {
    }

    void Update()
    {
        if (playing)
        {
            time += Time.deltaTime;

            time = Mathf.Repeat(time, onTime + offTime);

            state = (time <= onTime);
        }
    }
}
