using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's hands for making the objects a scene or a prefab would hold: objects, the usual UI
/// pieces and serialized fields set as the inspector would.
/// </summary>
public static class Build
{
    /// <summary>A scene root, made inactive so that Awake runs once its fields are set (Done).</summary>
    public static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>Activates a root: Awake and OnEnable run, as when a scene loads.</summary>
    public static GameObject Done(GameObject root)
    {
        root.SetActive(true);
        return root;
    }

    /// <summary>A prefab: built like a root, then kept out of the scene for Instantiate.</summary>
    public static GameObject Prefab(GameObject root)
    {
        EngineHost.MakePrefab(root);
        root.SetActive(true);
        return root;
    }

    public static GameObject Go(string name, GameObject parent, float height = 100)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(100, height);
        return go;
    }

    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    /// <summary>Sets fields by pairs: name, value, name, value...</summary>
    public static void Set(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            EngineHost.SetField(target, (string)fields[i], fields[i + 1]);
        }
    }

    public static Text Text(GameObject parent, string name, string text = "")
    {
        Text t = Add<Text>(Go(name, parent));
        t.text = text;
        return t;
    }

    public static Image Image(GameObject parent, string name)
    {
        return Add<Image>(Go(name, parent));
    }

    /// <summary>
    /// A button with an image, the click sound (unless its own code plays it) and, when a label is
    /// given, a child "Text".
    /// </summary>
    public static Button Button(GameObject parent, string name, string label = null, bool clickSound = true)
    {
        GameObject go = Go(name, parent);
        Add<Image>(go);
        Button b = Add<Button>(go);
        if (clickSound)
        {
            Add<ClickSoundScript>(go);
        }
        if (label != null)
        {
            Text(go, "Text", label);
        }
        return b;
    }

    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    public static List<Sprite> Sprites(params string[] names)
    {
        return new List<Sprite>(Array.ConvertAll(names, Sprite));
    }
}
