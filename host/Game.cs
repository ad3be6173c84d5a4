// Does Unity's part for the game: registers the build scenes, loads the first, steps frames and
// turns typed commands into input. The scenes themselves are built in ConfigScene.cs, CommonScene.cs, GameScene.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Game
{
    const string Usage = "(wait SECONDS, hold, release, click NAME, key escape, show)";

    public static string DefaultDataFolder()
    {
        return Environment.GetEnvironmentVariable("DRAMEMEX_DATA") ?? Path.Combine(Path.GetTempPath(), "dramemex-runner");
    }

    // Boots the game as a player would: build settings, scene 0, a first frame.
    public static void Boot(string dataFolder, bool skillzExclusive = false)
    {
        EngineHost.Reset();
        Directory.CreateDirectory(Path.Combine(dataFolder, "cache"));
        Application.persistentDataPath = dataFolder;
        Application.temporaryCachePath = Path.Combine(dataFolder, "cache");
        Scenes.Register(skillzExclusive);
        SceneManager.LoadScene(0);
        EngineHost.Step();
    }

    // Runs one typed command; returns false when the game has quit.
    public static bool Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return !EngineHost.quitRequested;
        }
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "wait":
                float seconds;
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    EngineHost.Print("not a number of seconds: '" + arg + "' " + Usage);
                    break;
                }
                Wait(seconds);
                break;
            case "hold":
                Input.SetMouseButton(0, true);
                EngineHost.Step();
                break;
            case "release":
                Input.SetMouseButton(0, false);
                EngineHost.Step();
                break;
            case "click":
                EngineHost.Print(Click(arg) ? "clicked " + arg : "no active button " + arg);
                EngineHost.Step();
                break;
            case "key":
                if (arg != "escape")
                {
                    EngineHost.Print("unknown key " + arg);
                    break;
                }
                Input.SetKey(KeyCode.Escape, true);
                EngineHost.Step();
                Input.SetKey(KeyCode.Escape, false);
                EngineHost.Step();
                break;
            case "show":
                EngineHost.Print(Show());
                break;
            default:
                EngineHost.Print("unknown command " + words[0] + " " + Usage);
                break;
        }
        return !EngineHost.quitRequested;
    }

    public static void Wait(float seconds)
    {
        EngineHost.Run(seconds);
    }

    // Presses a button as NGUI's camera would, only if it is active and enabled. Buttons that the game
    // instantiates share a name: "NAME#2" is the second of them, and a button may be named by its label's text.
    public static bool Click(string name)
    {
        int hash = name.LastIndexOf('#'), nth;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
        {
            name = name.Substring(0, hash);
        }
        else
        {
            nth = 1;
        }
        UIButton button = Buttons().Where(b => b.gameObject.name == name || b.GetComponentsInChildren<UILabel>().Any(l => Visible(l) && l.text == name)).Skip(nth - 1).FirstOrDefault();
        if (button == null || !button.isEnabled)
        {
            return false;
        }
        button.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        button.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        button.gameObject.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    // An open alert, promo or options panel covers the screen: only its own buttons take clicks.
    static IEnumerable<UIButton> Buttons()
    {
        MonoBehaviour cover = Overlays().FirstOrDefault() ?? UnityEngine.Object.FindObjectsOfType<OptionsPanelScript>().FirstOrDefault(o => o.GetPanelState() != PanelScript.EState.Closed);
        return UnityEngine.Object.FindObjectsOfType<UIButton>().Where(b => Visible(b) && (cover == null || b.transform.IsChildOf(cover.transform)));
    }

    static IEnumerable<MonoBehaviour> Overlays()
    {
        return new MonoBehaviour[] { AlertPanelScript.instance, DramemexAdPanelScript.instance }.Where(o => o != null && o.gameObject.activeInHierarchy);
    }

    // On screen: active, not faded out and not under a bar that has slid off screen.
    public static bool Visible(Component c)
    {
        if (!c.gameObject.activeInHierarchy)
        {
            return false;
        }
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            UIBarSliderScript bar = t.GetComponent<UIBarSliderScript>();
            if (bar != null && bar.GetState() == UIBarSliderScript.EState.Offscreen)
            {
                return false;
            }
            UIRect rect = t.GetComponent<UIRect>();
            if (rect != null && rect.alpha <= 0.0f)
            {
                return false;
            }
        }
        return true;
    }

    // The screen as text: open panels, visible labels with their text, visible buttons.
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        IEnumerable<string> panels = UnityEngine.Object.FindObjectsOfType<PanelScript>()
            .Where(p => p.GetPanelState() != PanelScript.EState.Closed && p.gameObject.activeInHierarchy)
            .Select(p => p.gameObject.name + (p.GetPanelState() == PanelScript.EState.Open ? string.Empty : " (" + p.GetPanelState() + ")"));
        sb.AppendLine("panels: " + string.Join(", ", panels.Concat(Overlays().Select(o => o.gameObject.name))));
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => Visible(l) && !string.IsNullOrEmpty(l.text)))
        {
            sb.AppendLine("label " + label.gameObject.name + ": " + label.text.Replace("\n", " "));
        }
        // during a run: how far the next obstacle is, so that a typed player can time a jump or a slide
        if (GameSceneScript.instance != null && GameSceneScript.instance.GetState() == GameSceneBaseScript.EState.Normal)
        {
            float z = GameSceneScript.instance.playerRunner.transform.position.z;
            TrackSectionScript next = UnityEngine.Object.FindObjectsOfType<TrackSectionScript>()
                .Where(s => s.hasObstacle && s.transform.position.z > z).OrderBy(s => s.transform.position.z).FirstOrDefault();
            if (next != null)
            {
                sb.AppendLine("next obstacle: " + next.obstacleType + " in " + (next.transform.position.z - z).ToString("0.0", CultureInfo.InvariantCulture) + " m");
            }
        }
        sb.Append("buttons: " + string.Join(", ", Buttons().Select(b => b.gameObject.name + (b.isEnabled ? string.Empty : " (disabled)"))));
        return sb.ToString();
    }
}
