using UnityEngine;
using System.Collections.Generic;

// The overlay that stays on in every state: the Dramemex button, the tutorial bar and the swipe cursor.
public class GlobalPanelScript : MonoBehaviour
{
    // Public editor variables.
    public UIButton dramemexButton;
    public UITexture dramemexButtonTexture;
    public GameObject tokenSpecialMarker;
    public GameObject notificationMarker;
    public UIBarSliderScript tutorialBar;
    public GameObject cursor;

    private bool newAdChosen;
    private bool openedGamesMenu;

    void Update()
    {
        dramemexButton.gameObject.SetActive(DramemexConfigControllerScript.instance.IsDramemexButtonEnabled());

        // Markers show what is new in the other games until the games menu has been opened.
        bool tokenSpecials = !openedGamesMenu && DramemexConfigControllerScript.instance.AnyTokenSpecialsInOtherGames() > 0;
        tokenSpecialMarker.SetActive(tokenSpecials);
        notificationMarker.SetActive(!tokenSpecials && (newAdChosen || (!openedGamesMenu && DramemexConfigControllerScript.instance.AnyNotificationsInOtherGames() > 0)));
    }

    public void SetDramemexButtonTexture(Texture texture)
    {
        dramemexButtonTexture.mainTexture = texture;
    }

    public bool IsDramemexPressed()
    {
        return dramemexButton.isPressed;
    }

    public void NewAdChosen(Dictionary<string, object> product)
    {
        newAdChosen = true;
    }

    public void OnOpenedGamesMenu()
    {
        newAdChosen = false;
        openedGamesMenu = true;
    }

    public void ShowCursor(bool show)
    {
        cursor.SetActive(show);
    }

    public void SetCursorPosition(Vector3 position)
    {
        cursor.transform.position = position;
    }
}
