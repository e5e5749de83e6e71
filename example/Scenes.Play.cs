/*
 * Builds the play scene entirely from code: services, the boundary walls, the level page, the play
 * page with GameManager and the parts it drives, the popups, and the prefabs the object pool hands
 * out. BuildGame is the entry point and runs the builders in a fixed order. MakeCamera comes first
 * because nearly every later component is handed `cam`. Fields are wired through Set, which takes
 * alternating field names and values. PoolPrefabs builds each prefab through Visual or Block,
 * registers it with Host.MakePrefab and gives the array to ObjectPoolManager; the prefab names
 * must match the strings GameManager requests, such as "Ball", "BoxBlock" and "BlockCrash".
 */
using System;
using Alpha;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>The play scene: services, walls, the board's game manager, the pages and the pool's prefabs.</summary>
public static partial class Scenes
{
    /// <summary>Everything the play scene holds; the editor scene reuses it without Director.</summary>
    private static void BuildGame(bool withDirector)
    {
        MakeCamera();
        // The EventSystem is made first so that Director, when requested, can receive it in its
        // eventSystem field.
        var eventSystem = Obj("EventSystem").AddComponent<EventSystem>();
        if (withDirector)
        {
            Set(Obj("Director").AddComponent<Director>(), "eventSystem", eventSystem);
        }
        // The pool receives the whole prefab array when it is created; GameManager later requests
        // these prefabs by name.
        Set(Obj("ObjectPoolManager").AddComponent<ObjectPoolManager>(), "objects", PoolPrefabs());
        Obj("SpriteManager").AddComponent<BNB.SpriteManager>();
        Obj("Root").AddComponent<Data.SaveData.Root>();
        BuildWalls();
        // LevelPage starts inactive and carries its own coin text and the OptimizedScrollRect
        // child "Levels".
        GameObject level = Inactive(Obj("LevelPage"));
        Set(level.AddComponent<LevelPage>(), "pageCamera", cam, "coinText", Text(level, "coins"),
            "rect", Add<OptimizedScrollRect>(level, "Levels"));
        BuildPlayPage();
        BuildPopups();
    }

    /// <summary>The walls up, down, left and right on layer BG around the view; the floor stops the balls.</summary>
    private static void BuildWalls()
    {
        GameObject bg = Obj("BG");
        var walls = new BoxCollider2D[4];
        string[] names = { "up", "down", "left", "right" };
        // These are parallel arrays indexed up, down, left, right. The side walls sit at x ±3.25,
        // and the 6.5-wide horizontal walls span exactly -3.25..3.25 between them.
        float[] xs = { 0f, 0f, -3.25f, 3.25f };
        float[] ys = { 4.6f, -3.2f, 0.7f, 0.7f };
        for (int i = 0; i < 4; i++)
        {
            walls[i] = Add<BoxCollider2D>(bg, names[i], xs[i], ys[i]);
            walls[i].gameObject.layer = 8;
            // Side walls are 7.8 tall and centred on y 0.7, so they reach from 0.7 − 3.9 = −3.2 to
            // 0.7 + 3.9 = 4.6, the y of the down and up walls.
            walls[i].size = i < 2 ? new Vector2(6.5f, 0.1f) : new Vector2(0.1f, 7.8f);
        }
        walls[1].gameObject.AddComponent<BgBottomCollider>();
        // BgHandler gets the array in up, down, left, right order, so index 1 is the bottom
        // collider that also carries BgBottomCollider.
        Set(bg.AddComponent<BgHandler>(), "camera", cam, "collider2Ds", walls);
    }

    /// <summary>PlayPage with its labels, and GameManager's parts: joystick, score, stop-ball hint, tutorial, booster.</summary>
    private static void BuildPlayPage()
    {
        // The page is made inactive before its children and handlers are wired.
        GameObject go = Inactive(Obj("PlayPage"));
        var page = go.AddComponent<PlayPage>();
        var ballText = Add<TextMeshPro>(go, "balls", 0f, -3.5f);
        // This SortingGroup on the ball counter is handed to TutorialHandler below as
        // ballTextSortingGroup, so both refer to one component.
        var sorting = ballText.gameObject.AddComponent<SortingGroup>();
        Set(page, "pageCamera", cam, "canvasScaler", go.AddComponent<CanvasScaler>(), "ballText", ballText,
            "levelInfo", Text(go, "level"), "coinText", Text(go, "coins"), "btnColorThemeIcon", Add<Image>(go, "btnColorTheme"));

        GameObject score = Obj("Score", go, 0f, 5f);
        Set(score.AddComponent<ScoreHandler>(), "progress", Add<Image>(score, "scoreBar"), "score", Text(score, "score"),
            "stars", Labels(score, "star", 3, "*"));

        GameObject stick = Obj("Joystick", go, 0f, -4.5f);
        var slider = stick.AddComponent<Slider>();
        slider.minValue = 0f;
        slider.maxValue = 1f;
        // The slider runs from 0 to 1 and starts at 0.5, the value that GameManager.GetDirection
        // turns into a straight-up shot.
        slider.value = 0.5f;
        // Shell.Tap looks up "JoystickHandler.OnSliderChangeValue" here and sets the handler's
        // slider field to the tapped value before calling the method, as a real drag would.
        Bindings["JoystickHandler.OnSliderChangeValue"] = "slider";
        // btnStopBall is made once and shared: JoystickHandler gets the object, and
        // StopBallHandler uses its transform as the hint's pivot.
        GameObject stop = Btn(go, "btnStopBall", "stop balls");
        Set(stick.AddComponent<JoystickHandler>(), "touchArea", Obj("touchArea", stick), "handleImage", Add<Image>(stick, "handle"),
            "btnStopBall", stop, "btnHammer", Btn(go, "btnHammer", "hammer"), "btnAddBall", Btn(go, "btnAddBall", "add ball"),
            "btnUndo", Btn(go, "btnUndo", "undo"), "slider", slider);

        GameObject hint = Obj("StopBallHint", go);
        Set(hint.AddComponent<StopBallHandler>(), "glow", Label(hint, "glow", "hint: stop the balls"), "pivot", stop.transform);

        GameObject tutorial = Obj("Tutorial", go);
        var tutorialHandler = tutorial.AddComponent<TutorialHandler>();
        Set(tutorialHandler, "text", Text(tutorial, "tutorial"), "hand", Label(tutorial, "hand", "(hand)").transform,
            "boosterTutorial", Label(tutorial, "boosterTutorial", "Collect boosters to fill the gauge! (OK)"),
            "boosterTutorial2", Label(tutorial, "boosterTutorial2", "The gauge is full: tap the booster!"),
            "ballTextSortingGroup", sorting, "camera", cam);

        GameObject booster = Obj("BoosterHandler", go);
        GameObject button = Btn(booster, "btnBooster", "booster");
        // The booster button's state controller drives an Image added to the same button object.
        var state = button.AddComponent<ButtonStateControler>();
        Set(state, "image", button.AddComponent<Image>());
        var boosterHandler = booster.AddComponent<BoosterHandler>();
        Set(boosterHandler, "gauge", Add<Image>(booster, "gaugeBar"), "boosterButton", state);

        GameObject gm = Obj("GameManager");
        var guide = Add<GuideLine>(gm, "GuideLine");
        Set(guide, "camera", cam);
        var manager = gm.AddComponent<GameManager>();
        // The handler fields are read back with GetComponent from the objects built above, so
        // those sections must come before this one or GameManager would receive nulls.
        Set(manager, "camera", cam, "guideLine", guide, "joystickHandler", stick.GetComponent<JoystickHandler>(),
            "scoreHandler", score.GetComponent<ScoreHandler>(), "stopBallHandler", hint.GetComponent<StopBallHandler>(),
            "tutorialHandler", tutorialHandler, "boosterHandler", boosterHandler);
        Fill(manager);
        Fill(boosterHandler);
    }

    /// <summary>The pool's prefabs, named as the code asks for them.</summary>
    private static GameObject[] PoolPrefabs()
    {
        // The bomb is built on its own so its spark label can be set before it joins the list; it
        // is a solid block (trigger false).
        GameObject bomb = Block<BombBlock>("BombBlock", false);
        Set(bomb.GetComponent<BombBlock>(), "spark", Label(bomb, "spark", "spark"));
        // Only the ball gets a Rigidbody2D and a CircleCollider2D besides its sprite.
        GameObject ball = Visual("Ball", typeof(Rigidbody2D));
        ball.AddComponent<CircleCollider2D>();
        Set(ball.AddComponent<Ball>(), "spriteRenderer", ball.GetComponent<SpriteRenderer>());
        GameObject item = Visual("BallItem");
        Set(item.AddComponent<BallItem>(), "spriteRenderer", item.GetComponent<SpriteRenderer>());
        // ScoreEffect shows text, so it is built with a TextMeshPro instead of through Visual.
        GameObject score = new GameObject("ScoreEffect", typeof(TextMeshPro));
        Set(score.AddComponent<ScoreEffect>(), "scoreText", score.GetComponent<TextMeshPro>());
        GameObject guide = Visual("Guide");
        Set(guide.AddComponent<Guide>(), "spriteRenderer", guide.GetComponent<SpriteRenderer>());
        // The trigger flag makes BoxBlock and BombBlock solid colliders, while BallAddBlock,
        // BoosterBlock and ItemBlock are triggers that do not collide physically. These names are
        // the ones GameManager.GetPrefabName returns.
        GameObject[] list =
        {
            Block<BoxBlock>("BoxBlock", false), Block<BallAddBlock>("BallAddBlock", true), bomb,
            Block<BoosterBlock>("BoosterBlock", true), Block<ItemBlock>("ItemBlock", true), ball, item,
            Visual("BlockCrash", typeof(BlockCrash)), Visual("BallAdder", typeof(BallAdder)), Visual("FireLine", typeof(FireLine)),
            Visual("ItemLine", typeof(ItemLine)), Visual("BoosterItemGet", typeof(BoosterItem)), Visual("RubyItem", typeof(RubyItem)),
            score, guide, LevelWidget(),
        };
        foreach (GameObject go in list)
        {
            // Every object in the array becomes a prefab, and the same array, in this order, is
            // what the pool receives.
            Host.MakePrefab(go);
        }
        return list;
    }

    /// <summary>An object with a SpriteRenderer and the given components.</summary>
    private static GameObject Visual(string name, params Type[] types)
    {
        // The SpriteRenderer always comes first, then the extra types in the order given; with
        // none, the object has only the renderer.
        var go = new GameObject(name, typeof(SpriteRenderer));
        foreach (Type t in types)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>A block: sprite, damage sprite on a child, a box collider (a trigger for items) and the block class.</summary>
    private static GameObject Block<T>(string name, bool trigger) where T : CBlock
    {
        GameObject go = Visual(name);
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.56f, 0.56f);
        box.isTrigger = trigger;
        var block = go.AddComponent<T>();
        // The damage renderer lives on a child named "damage", apart from the SpriteRenderer on
        // the block's root.
        Set(block, "spriteRenderer", go.GetComponent<SpriteRenderer>(), "damageSpriteRenderer", Add<SpriteRenderer>(go, "damage"));
        Fill(block);
        return go;
    }

    /// <summary>A level-select cell; its collider (on the UI layer) lists it in `screen` so `tap LevelWidget[N]...` can pick it.</summary>
    private static GameObject LevelWidget()
    {
        GameObject go = Visual("LevelWidget");
        go.layer = 5;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        var widget = go.AddComponent<LevelWidget>();
        GameObject pudding = Obj("pudding", go);
        // Shell.Screen reads this widget's levelData field by name and prints its level counted
        // from 1, followed by the texts of these child labels.
        Set(widget, "stars", Labels(go, "star", 3, "*"), "textLevel", Text(go, "level"), "goLock", Label(go, "lock", "locked"),
            "arrows", new[] { Obj("arrowLeft", go), Obj("arrowRight", go), Obj("arrowUp", go) },
            "puddingAnimation", pudding.AddComponent<PuddingAnimation>(), "arrow", Obj("arrow", go), "pudding", pudding,
            "ruby", Label(go, "ruby", "reward"));
        return go;
    }
}
