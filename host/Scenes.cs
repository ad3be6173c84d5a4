// Builds Unity's build settings in code: registers the scenes ConfigScene (0), CommonScene (1) and GameScene (2),
// and holds the helpers the scene builders share (blank placeholder art, UI widgets, bars, buttons, labels).
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Physics.gravity is a global setting, so it holds for every scene loaded afterwards. The
    /// scene builders themselves run only when their scene loads, not during Register.
    /// </summary>
    public static void Register(bool skillzExclusive)
    {
        // the project's physics settings: a snappy jump
        Physics.gravity = new Vector3(0.0f, GameScene.Gravity, 0.0f);
        ConfigScene.RegisterStoreProducts();
        // The lambda captures skillzExclusive, so every load of ConfigScene is built with the
        // value given here. Build indices follow the order of registration, so reordering these
        // lines renumbers the scenes.
        EngineHost.RegisterScene("ConfigScene", () => ConfigScene.Build(skillzExclusive));
        EngineHost.RegisterScene("CommonScene", CommonScene.Build);
        EngineHost.RegisterScene("GameScene", GameScene.Build);
    }

    // Missing art is a blank placeholder.
    public static Texture2D BlankTexture(string name)
    {
        // BlankSprite's 4 by 4 rect covers exactly this texture, and Sprite.Create needs a rect
        // inside the texture, so the two sizes must change together.
        Texture2D texture = new Texture2D(4, 4);
        texture.name = name;
        return texture;
    }

    public static Sprite BlankSprite(string name)
    {
        Sprite sprite = Sprite.Create(BlankTexture(name), new Rect(0.0f, 0.0f, 4.0f, 4.0f), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    public static Sprite[] BlankSprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            // Names count from 1: BlankSprites("OutfitTexture", 9) gives OutfitTexture1 to
            // OutfitTexture9, and a count of 0 gives an empty array.
            sprites[i] = BlankSprite(name + (i + 1));
        }
        return sprites;
    }

    public static AudioClip BlankClip(string name, float seconds)
    {
        return AudioClip.Create(name, seconds);
    }

    public static Font BlankFont(string name)
    {
        return new Font(name);
    }

    // Scene objects
    public static GameObject Node(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the local values instead of the world pose, so the localPosition
            // set next is relative to the parent. Without a parent the object stays at the root,
            // and localPosition is its world position.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = localPosition;
        return go;
    }

    public static GameObject Node(string name, Transform parent)
    {
        return Node(name, parent, Vector3.zero);
    }

    public static T Add<T>(string name, Transform parent, Vector3 localPosition) where T : Component
    {
        return Node(name, parent, localPosition).AddComponent<T>();
    }

    // UI
    public static T Widget<T>(string name, Transform parent, Vector3 localPosition, int width, int height) where T : UIWidget
    {
        T widget = Add<T>(name, parent, localPosition);
        widget.width = width;
        widget.height = height;
        return widget;
    }

    public static UILabel Label(string name, Transform parent, Vector3 localPosition, string text)
    {
        // Every label gets the same box of 600 by 120.
        UILabel label = Widget<UILabel>(name, parent, localPosition, 600, 120);
        label.text = text;
        return label;
    }

    public static UI2DSprite Sprite2D(string name, Transform parent, Vector3 localPosition, int width, int height)
    {
        UI2DSprite sprite = Widget<UI2DSprite>(name, parent, localPosition, width, height);
        sprite.sprite2D = BlankSprite(name);
        return sprite;
    }

    // A bar of a panel: slides in from its side (or fades); it sizes itself by its parent's widget.
    public static UIBarSliderScript Bar(string name, Transform parent, Vector3 localPosition, UIBarSliderScript.ESide side, int width, int height)
    {
        return Bar<UIWidget>(name, parent, localPosition, side, width, height);
    }

    public static UIBarSliderScript Bar<T>(string name, Transform parent, Vector3 localPosition, UIBarSliderScript.ESide side, int width, int height) where T : UIWidget
    {
        T widget = Widget<T>(name, parent, localPosition, width, height);
        // Only a UI2DSprite, or a type derived from it, gets blank art; the non-generic Bar uses
        // plain UIWidget, so its bar has none. Every bar slides at a speed of 0.25.
        UI2DSprite sprite = widget as UI2DSprite;
        if (sprite != null)
        {
            sprite.sprite2D = BlankSprite(name);
        }
        UIBarSliderScript bar = widget.gameObject.AddComponent<UIBarSliderScript>();
        bar.side = side;
        bar.speed = 0.25f;
        return bar;
    }

    // A button as NGUI's inspector makes it: a sprite and a UIButton whose onClick calls target.method().
    public static UIButton Button(string name, Transform parent, Vector3 localPosition, MonoBehaviour target, string method)
    {
        // Buttons are 200 by 200. With a null target no click handler is added, and OnClick can
        // attach one afterwards.
        UI2DSprite sprite = Sprite2D(name, parent, localPosition, 200, 200);
        UIButton button = sprite.gameObject.AddComponent<UIButton>();
        if (target != null)
        {
            // The method is named by a string, so renaming it on the target is not caught by the
            // compiler.
            button.onClick.Add(new EventDelegate(target, method));
        }
        return button;
    }

    public static UIButton Button(string name, Transform parent, Vector3 localPosition, MonoBehaviour target, string method, string normalSprite)
    {
        UIButton button = Button(name, parent, localPosition, target, method);
        button.normalSprite = normalSprite;
        return button;
    }

    public static void OnClick(UIButton button, MonoBehaviour target, string method)
    {
        // Each call appends a delegate, so calling this twice for the same method runs it twice
        // per click.
        button.onClick.Add(new EventDelegate(target, method));
    }
}
