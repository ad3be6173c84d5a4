/*
 * Shows one product from the games list, described by a string-keyed dictionary. Setup fills the
 * name label, the multiplier or info notice and the installed icon from it. Update later swaps in
 * the banner image once the background loader has it, and keeps the installed icon current.
 * Selecting the tile passes the same dictionary back to the parent games panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameItemScript : MonoBehaviour {
    public UITexture itemSprite;
    public UILabel itemNameLabel;
    public GameObject tokenDisplay;
    public GameObject notificationDisplay;
    public UILabel infoTextLabel;
    public GameObject installedIcon;

    DramemexGamesPanelScript gamesPanel;
    Dictionary<string, object> product;
    /// <summary>
    /// Set once the loader returns data, whether or not its texture was used, so polling for the
    /// banner then stops.
    /// </summary>
    bool setupBanner;
    const string bannerImageKey = "bannerimage";
    const string bannerNameKey = "bannername";

    void Start () {
        GetComponent<UIDragScrollView>().scrollView = GetComponentInParent<UIScrollView>();
        gamesPanel = GetComponentInParent<DramemexGamesPanelScript>();
    }

    /// <summary>
    /// A texture narrower than 32 pixels is not used, and the name label stays as Setup left it.
    /// </summary>
    void Update () {
        string imageURL;
        if (!setupBanner && MathsExtentionScript.TryGetValue(product, bannerImageKey, out imageURL)) {
            DateTime dt;
            var www = BackgroundLoadManagerScript.instance.GetFileData(imageURL, out dt);
            if (www != null) {
                Texture2D tex = www.texture;
                if (tex.width >= 32) {
                    itemSprite.mainTexture = tex;
                    itemSprite.color = Color.white;
                    itemNameLabel.gameObject.SetActive(false); // dont display the name if we are displaying the banner
                }

                setupBanner = true;
            }
        }

        if (product != null) {
            bool installed = false;
            MathsExtentionScript.TryGetValue(product, "installed", out installed);
            installedIcon.SetActive(installed);
        }
    }

    public void Setup (Dictionary<string, object> productIn) {
        product = productIn;

        string bannerName;
        if (MathsExtentionScript.TryGetValue(product, bannerNameKey, out bannerName)) {
            itemNameLabel.text = bannerName;
            itemNameLabel.gameObject.SetActive(true);
        } else {
            itemNameLabel.gameObject.SetActive(false);
        }

        // enable multiplier notification if in date and we have a multiplier
        object tokenMultiplier;
        // The multiplier badge needs only the key to be present, whatever its value, and only
        // while the config file is in date.
        if (DramemexConfigControllerScript.instance.IsConfigFileInDate() && productIn.TryGetValue(DramemexConfigControllerScript.tokenMultiplierKey, out tokenMultiplier)) {
            tokenDisplay.SetActive(true);
        } else {
            tokenDisplay.SetActive(false);
        }

        // enable info text display
        string infoText;
        if (DramemexConfigControllerScript.instance.IsConfigFileInDate() && MathsExtentionScript.TryGetValue(productIn, "bannerinfotext", out infoText)) {
            infoTextLabel.text = infoText;
            infoTextLabel.gameObject.SetActive(true);
            notificationDisplay.SetActive(!tokenDisplay.activeSelf); // only show notification display if the multiplier display is not shown and we have info text
        } else {
            infoTextLabel.gameObject.SetActive(false);
            notificationDisplay.SetActive(false);
        }

        // show installed icon if the game is installed
        bool installed = false;
        MathsExtentionScript.TryGetValue(product, "installed", out installed);
        installedIcon.SetActive(installed);
    }

    /// <summary>
    /// Clicks are ignored unless the panel is fully open, including while it is still opening.
    /// </summary>
    public void OnItemSelected () {
        if (gamesPanel.GetPanelState() != PanelScript.EState.Open) {
            return;
        }
        SFXControllerScript.instance.PlaySound(ESound.Click);
        gamesPanel.SelectItem(product);
    }
}
