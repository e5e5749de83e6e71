using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes the way the editor's scene files would: objects named as the code looks
/// them up, with their components and serialized fields filled.
/// </summary>
public static partial class Scenes
{
    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private static Camera cam;

    /// <summary>UI handlers ("Type.Method") and the field (or scene object) holding the element bound to them.</summary>
    public static readonly Dictionary<string, string> Bindings = new Dictionary<string, string>();

    /// <summary>Registers the builders of the scenes "loading", "play" and "edit", and the GDPR prefab.</summary>
    public static void Register()
    {
        Host.RegisterScene("loading", BuildLoading);
        Host.RegisterScene("play", () => BuildGame(true));
        Host.RegisterScene("edit", BuildEdit);
        Host.RegisterPrefab("GDPR", BuildGdpr());
    }

    /// <summary>Sets fields by name and value pairs, private ones and those of base classes too.</summary>
    public static void Set(object target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            FieldInfo f = Field(target.GetType(), (string)pairs[i]);
            if (f == null)
            {
                throw new MissingFieldException(target.GetType().Name, (string)pairs[i]);
            }
            f.SetValue(target, pairs[i + 1]);
        }
    }

    /// <summary>A field's value by name, or null when there is no such field.</summary>
    public static object Get(object target, string name)
    {
        FieldInfo f = Field(target.GetType(), name);
        return f == null ? null : f.GetValue(target);
    }

    private static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Fields);
            if (f != null)
            {
                return f;
            }
        }
        return null;
    }

    /// <summary>Gives every empty serialized object field a child (or the camera), for classes whose extra fields vary.</summary>
    private static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                Type ft = f.FieldType;
                if (!serialized || f.IsInitOnly || f.GetValue(c) as UnityEngine.Object != null || ft.IsAbstract)
                {
                    continue;
                }
                if (ft == typeof(Camera))
                {
                    f.SetValue(c, cam);
                }
                else if (ft == typeof(GameObject))
                {
                    f.SetValue(c, Obj(f.Name, c.gameObject));
                }
                else if (typeof(Transform).IsAssignableFrom(ft))
                {
                    f.SetValue(c, Obj(f.Name, c.gameObject).transform);
                }
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    f.SetValue(c, Obj(f.Name, c.gameObject).AddComponent(ft));
                }
            }
        }
    }

    /// <summary>A new object under a parent at a local position.</summary>
    private static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A new child object holding one component of type T.</summary>
    private static T Add<T>(GameObject parent, string name, float x = 0f, float y = 0f) where T : Component
    {
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    private static TextMeshProUGUI Text(GameObject parent, string name, string text = "")
    {
        var t = Add<TextMeshProUGUI>(parent, name);
        t.text = text;
        return t;
    }

    /// <summary>A child object showing a fixed text (a label, a mark, a caption).</summary>
    private static GameObject Label(GameObject parent, string name, string text)
    {
        return Text(parent, name, text).gameObject;
    }

    /// <summary>Labelled children name1..nameN.</summary>
    private static GameObject[] Labels(GameObject parent, string name, int n, string text)
    {
        var list = new GameObject[n];
        for (int i = 0; i < n; i++)
        {
            list[i] = Label(parent, name + (i + 1), text);
        }
        return list;
    }

    /// <summary>A button object with a label (Button and ButtonScaleUpDown as the scenes' buttons have).</summary>
    private static GameObject Btn(GameObject parent, string name, string text)
    {
        GameObject go = Label(parent, name, text);
        go.AddComponent<Button>();
        go.AddComponent<ButtonScaleUpDown>();
        return go;
    }

    /// <summary>A toggle child bound to a handler ("Type.Method") through the owner's field.</summary>
    private static Toggle Tog(GameObject parent, string name, string handler, string field)
    {
        Bindings[handler] = field;
        return Add<Toggle>(parent, name);
    }

    /// <summary>An input field child bound to a handler ("Type.Method") through the owner's field.</summary>
    private static InputField InputBox(GameObject parent, string name, string handler, string field)
    {
        Bindings[handler] = field;
        return Add<InputField>(parent, name);
    }

    private static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    private static Transform[] Transforms(GameObject[] list)
    {
        return Array.ConvertAll(list, g => g.transform);
    }

    private static RectTransform Rect(GameObject go)
    {
        return go.transform as RectTransform;
    }

    /// <summary>The scene's camera: orthographic, the size the game scales against, tagged main.</summary>
    private static Camera MakeCamera()
    {
        GameObject go = Obj("Main Camera", null, 0f, 0f);
        go.transform.localPosition = new Vector3(0f, 0f, -10f);
        cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5.68f;
        return cam;
    }

    /// <summary>Loading: the camera and LoadingHandler with its two progress bars.</summary>
    private static void BuildLoading()
    {
        MakeCamera();
        GameObject go = Obj("Loading");
        go.AddComponent<Canvas>();
        Label(go, "title", "Loading...");
        var handler = go.AddComponent<LoadingHandler>();
        Set(handler, "progress", new[] { Add<Image>(go, "loadingBar"), Add<Image>(go, "circleBar") });
    }

    /// <summary>The consent screen shown in the EU: two steps, each with its explanation popup.</summary>
    private static GameObject BuildGdpr()
    {
        var go = new GameObject("GDPR", typeof(Canvas), typeof(AudioSource));
        var gdpr = go.AddComponent<GDPR>();
        Set(gdpr,
            "textA", Label(go, "textA", "Step 1/2: we and our partners use your data to show ads and improve the game. Continue or Close"),
            "textB", Inactive(Label(go, "textB", "Step 2/2: you can change this any time in the settings. Continue to agree")),
            "popupA", Inactive(Label(go, "popupA", "Why step 1: ads keep the game free (links: TermOfService, PrivacyPolicy, AdPartner, LearnMore)")),
            "popupB", Inactive(Label(go, "popupB", "Why step 2: your choice is stored on this device")));
        return Host.MakePrefab(go);
    }

    /// <summary>The editor: the game scene (without Director) plus EditPage, its EditorManager and prefabs.</summary>
    private static void BuildEdit()
    {
        BuildGame(false);
        GameObject go = Inactive(Obj("EditPage"));
        var page = go.AddComponent<EditPage>();
        var manager = Add<EditorManager>(go, "EditorManager");
        GameObject board = Obj("Board", manager.gameObject, 0f, -2f);
        Set(manager, "editTilePrefab", EditTilePrefab(), "lineTilePrefab", LineTilePrefab(), "tiles", board.transform);
        Set(page, "pageCamera", cam, "editorManager", manager,
            "inputBallCount", InputBox(go, "ballCount", "EditPage.OnBallCountEndEdit", "inputBallCount"),
            "inputStar1", InputBox(go, "star1", "EditPage.OnStar1EndEdit", "inputStar1"),
            "inputStar2", InputBox(go, "star2", "EditPage.OnStar2EndEdit", "inputStar2"),
            "inputStar3", InputBox(go, "star3", "EditPage.OnStar3EndEdit", "inputStar3"),
            "inputHeight", InputBox(go, "height", "EditPage.OnHeightEndEdit", "inputHeight"),
            "level", InputBox(go, "level", "EditPage.OnLevelEndEdit", "level"),
            "reward", InputBox(go, "reward", "EditPage.OnRewardEndEdit", "reward"),
            "avgBlock", Text(go, "average"), "blockCount", Text(go, "counts"));
        InputBox(go, "allLife", "EditPage.OnLifeEndEdit", "allLife");
        GameObject buttons = Obj("Obstacles", go);
        foreach (string type in Enum.GetNames(typeof(TileType)))
        {
            Obj(type, buttons).AddComponent<Button>();
        }
        Obj("EditStart").AddComponent<EditStart>();
    }

    /// <summary>An editor cell: sprite per tile type, life text, move-range line, life input, collider for `over`.</summary>
    private static GameObject EditTilePrefab()
    {
        var go = new GameObject("EditTile", typeof(Canvas), typeof(SpriteRenderer), typeof(LineRenderer));
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        var tile = go.AddComponent<EditTile>();
        var sprites = new Sprite[17];
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i] = new Sprite();
            sprites[i].name = ((TileType)i).ToString();
        }
        Bindings["EditTile.OnValueCanged"] = "inputField";
        Set(tile, "canvas", go.GetComponent<Canvas>(), "inputField", Add<InputField>(go, "input").gameObject, "sprites", sprites,
            "spriteRenderer", go.GetComponent<SpriteRenderer>(), "textLife", Add<TextMeshPro>(go, "life"),
            "lineRenderer", go.GetComponent<LineRenderer>());
        return Host.MakePrefab(go);
    }

    /// <summary>A row control: its life input sets the row's tiles.</summary>
    private static GameObject LineTilePrefab()
    {
        var go = new GameObject("LineTile", typeof(Canvas));
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        var line = go.AddComponent<LineTile>();
        Set(line, "canvas", go.GetComponent<Canvas>(), "inputField", InputBox(go, "life", "LineTile.OnEndEdit", "inputField"));
        return Host.MakePrefab(go);
    }
}

/// <summary>Opens the editor page when the edit scene starts, as the editor scene does.</summary>
public class EditStart : MonoBehaviour
{
    private void Start()
    {
        Alpha.APPageManager.Change("EditPage");
    }
}
