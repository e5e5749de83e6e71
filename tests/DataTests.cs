/*
 * xUnit tests on the GameTest base that check the level pack, saved progress, the SimpleJSON
 * parser and writer, pooled effects and a few play-scene parts, all against the stubbed engine.
 * Scene tests drive the game the way the host would: Load or PlayLevel builds a scene, Run sends
 * text commands such as "tap", "wait" and "screen", and results are read back through Host.Find,
 * Host.SceneObjects and component fields. The JSON tests call the parser directly and need no
 * scene. The persistence test resets the host and clears DataContainer's static cache itself, so
 * its second run cannot reuse the first run's objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alpha;
using UnityEngine;
using Xunit;
using ZENTANIX.SimpleJSON;

/// <summary>The level pack and saved progress, SimpleJSON, the pool's effects and the play scene's small parts.</summary>
public class DataTests : GameTest
{
    /// <summary>The pack read through DataBuilder holds exactly the ten text levels, in order, keyed level_1..level_10.</summary>
    [Fact]
    public void PackHoldsTheTenTextLevels()
    {
        Data.Root root = DataContainer<Data.Root>.Data;
        Assert.Equal("game", root.gameData.key);
        Assert.Equal(10, root.pack.levels.Count);
        for (int i = 0; i < 10; i++)
        {
            Data.LevelData level = root.pack.levels[i];
            // The pack is 0-based and the files are 1-based, so pack entry i pairs with file i+1:
            // entry 0 must carry index 0 and key level_1 and match 1.txt.
            var text = JsonUtility.FromJson<Data.LevelData>(File.ReadAllText(Application.dataPath + "/Data/text/levels/" + (i + 1) + ".txt"));
            Assert.Equal((i, "level_" + (i + 1)), (level.index, level.key));
            Assert.Equal(new[] { text.height, text.ballCount, text.star1, text.star2, text.star3, text.reward },
                new[] { level.height, level.ballCount, level.star1, level.star2, level.star3, level.reward });
            // Tiles are compared in order by type, life and moveRange only, so other tile fields
            // may differ between the text file and the pack.
            Assert.Equal(text.tiles.Select(t => (t.type, t.life, t.moveRange)), level.tiles.Select(t => (t.type, t.life, t.moveRange)));
        }
    }

    /// <summary>Level 1 cleared in one run shows its stars, and level 2 open, on the level page of a later run.</summary>
    [Fact]
    public void ProgressPersistsAcrossRuns()
    {
        PlayLevel(1);
        Shoot();
        // The loop checks Life rather than a fixed hit count, so it ends only once Hit has brought
        // every normal block down to zero.
        foreach (CBlock block in Blocks(TileType.Normal))
        {
            while (block.Life > 0)
            {
                Hit(block);
            }
        }
        EndTurn();
        // Order matters: the host is reset, DataContainer's private static data field is set to
        // null by reflection so the root from the first run is dropped, and only then are the
        // scenes registered again.
        Host.Reset();
        typeof(DataContainer<Data.Root>).GetField("data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Scenes.Register();
        // The two outputs are joined into one string, and the page and level lines are searched
        // for in the "screen" part.
        string text = Load("play") + Run("screen");
        Data.Root root = DataContainer<Data.Root>.Data;
        // currentLevelIndex is 0-based like the pack, so 1 is level_2, the same level the screen
        // lists as open below.
        Assert.Equal(1, root.gameData.record.currentLevelIndex);
        Assert.Equal((true, 3), (root.pack.levels[0].record.isClear, root.pack.levels[0].record.starCount));
        Assert.Contains("page: LevelPage", text);
        // The trailing newline pins each text to the end of a line, so level 1 must end exactly in
        // three stars then 1, and level 3 must end in "locked".
        Assert.Contains("level 1: * * * 1" + Environment.NewLine, text);
        Assert.Contains("level 2: 2" + Environment.NewLine, text);
        Assert.Contains("level 3: locked" + Environment.NewLine, text);
    }

    /// <summary>Parsed objects, strings, numbers and booleans, written back as text, JSON and binary.</summary>
    [Fact]
    public void JsonParsesAndWritesBack()
    {
        // After C# unescaping, the JSON text gives "s" the value a"b\c, a newline, then d; the
        // leading and trailing spaces must be skipped.
        JSONNode node = JSON.Parse(" {\"s\": \"a\\\"b\\\\c\\nd\", \"o\": {\"i\": -12, \"d\": 1.5, \"t\": true, \"f\": false}} ");
        JSONNode o = node["o"];
        Assert.Equal((2, "a\"b\\c\nd", 4), (node.Count, node["s"].Value, o.Count));
        // The tag follows the number's form: -12 is read as IntValue and 1.5 as DoubleValue.
        Assert.Equal((-12, JSONBinaryTag.IntValue, 1.5, JSONBinaryTag.DoubleValue), (o["i"].AsInt, o["i"].Tag, o["d"].AsDouble, o["d"].Tag));
        Assert.Equal((true, false), (o["t"].AsBool, o["f"].AsBool));
        // ToString quotes every value, numbers and booleans included, puts ", " between pairs and
        // writes no space after a colon.
        Assert.Equal("{\"s\":\"a\\\"b\\\\c\\nd\", \"o\":{\"i\":\"-12\", \"d\":\"1.5\", \"t\":\"true\", \"f\":\"false\"}}", node.ToString());
        // With an empty prefix, each pair sits on its own line indented three spaces with " : ",
        // and a newline comes before the closing brace.
        Assert.Equal("{ \n   \"i\" : \"-12\", \n   \"d\" : \"1.5\", \n   \"t\" : \"true\", \n   \"f\" : \"false\"\n}", o.ToString(""));
        // ToJSON keeps numbers bare ("i": -12), and parsing that text again gives the same
        // ToString result as the original node.
        string json = node.ToJSON(0).ToString();
        Assert.Contains("\"i\": -12, ", json);
        Assert.Equal(node.ToString(), JSON.Parse(json).ToString());
        var stream = new MemoryStream();
        // Binary layout: a Class tag byte, an Int32 count of 4, then for each pair a
        // length-prefixed key, a tag byte and the value; "d" is written as FloatValue with a
        // 4-byte single even though it was parsed as DoubleValue.
        o.Serialize(new BinaryWriter(stream));
        var reader = new BinaryReader(new MemoryStream(stream.ToArray()));
        Assert.Equal((JSONBinaryTag.Class, 4), ((JSONBinaryTag)reader.ReadByte(), reader.ReadInt32()));
        Assert.Equal(("i", JSONBinaryTag.IntValue, -12), (reader.ReadString(), (JSONBinaryTag)reader.ReadByte(), reader.ReadInt32()));
        Assert.Equal(("d", JSONBinaryTag.FloatValue, 1.5f), (reader.ReadString(), (JSONBinaryTag)reader.ReadByte(), reader.ReadSingle()));
        Assert.Equal(("t", JSONBinaryTag.BoolValue, true), (reader.ReadString(), (JSONBinaryTag)reader.ReadByte(), reader.ReadBoolean()));
        Assert.Equal(("f", JSONBinaryTag.BoolValue, false), (reader.ReadString(), (JSONBinaryTag)reader.ReadByte(), reader.ReadBoolean()));
        // Truncating the stream lets it be reused, so the bytes compared below are only those of
        // the string node.
        stream.SetLength(0);
        node["s"].Serialize(new BinaryWriter(stream));
        // A string is a Value tag followed by a BinaryWriter string: one length byte, 7, for the
        // seven UTF-8 bytes, and then the bytes themselves.
        Assert.Equal(new byte[] { (byte)JSONBinaryTag.Value, 7 }.Concat(System.Text.Encoding.UTF8.GetBytes("a\"b\\c\nd")), stream.ToArray());
    }

    /// <summary>A missing key reads empty without adding itself, and joins its parent (once) when assigned.</summary>
    [Fact]
    public void JsonMissingKeyAddsItselfWhenAssigned()
    {
        JSONNode node = JSON.Parse("{\"a\":1}");
        // Reading a missing key returns a JSONLazyCreator and leaves Count at 1; its Value, text,
        // AsInt and child Count all read empty or zero.
        JSONNode missing = node["b"];
        Assert.IsType<JSONLazyCreator>(missing);
        Assert.Equal((1, "", "", 0, 0, false), (node.Count, missing.Value, missing.ToString(), missing.AsInt, missing["x"].Count, missing.AsBool));
        // Assigning through two missing levels creates both "b" and "c", which shows up as
        // "b":{"c":"5"}.
        node["b"]["c"].AsInt = 5;
        node["d"].Value = "v";
        missing = node["e"];
        // The same lazy node is used twice, once by index and once through Add, yet "e" appears
        // only once in the output, holding both x and y.
        missing["x"] = new JSONData(1.5f);
        missing.Add("y", new JSONData(true));
        Assert.Equal("{\"a\":\"1\", \"b\":{\"c\":\"5\"}, \"d\":\"v\", \"e\":{\"x\":\"1.5\", \"y\":\"true\"}}", node.ToString());
        Assert.Equal((1.5f, 5), (missing["x"].AsFloat, node["b"]["c"].AsInt));
    }

    /// <summary>Escapes are read and written both ways, and malformed text is rejected.</summary>
    [Fact]
    public void JsonEscapesAndParseErrors()
    {
        Assert.Equal("A/\t\b\f\r", JSON.Parse("\"\\u0041\\/\\t\\b\\f\\r\"").Value);
        Assert.Equal("\\t\\b\\f\\r", JSONNode.Escape("\t\b\f\r"));
        // Position 5 is the 0-based index of the '}' in {"a":}, the first place where a value was
        // expected.
        Assert.Equal("JSON parse error at 5: expected a value", Assert.Throws<Exception>(() => JSON.Parse("{\"a\":}")).Message);
        foreach (string bad in new[] { "", "[1]", "{a:1}", "{\"a\" 1}", "{\"a\":1", "\"abc", "\"\\u00G1\"", "nul", "-", "{} x" })
        {
            Assert.Throws<Exception>(() => JSON.Parse(bad));
        }
        // A null input raises ArgumentNullException instead of the parse error.
        Assert.Throws<ArgumentNullException>(() => JSON.Parse(null));
    }

    /// <summary>Each pooled effect releases itself after its time (the coin calls back on landing), and the pool hands it out again.</summary>
    [Fact]
    public void PooledEffectsReleaseThemselves()
    {
        Load("play");
        ObjectPoolManager pool = Singleton<ObjectPoolManager>.Instance;
        bool landed = false;
        pool.GetObject<RubyItem>("RubyItem").StartMove(Vector3.zero, new Vector3(1f, 2f, 0f), () => landed = true);
        pool.GetObject<ScoreEffect>("ScoreEffect").Show(7, Vector3.zero);
        // ScoreEffect and RubyItem were taken as components above, so their GameObjects are looked
        // up by their "(Clone)" names.
        var effects = new (string name, float seconds, GameObject go)[]
        {
            ("FireLine", 0.5f, pool.GetObject("FireLine")), ("ItemLine", 0.5f, pool.GetObject("ItemLine")), ("ScoreEffect", 0.5f, Host.Find("ScoreEffect(Clone)")),
            ("RubyItem", 1.2f, Host.Find("RubyItem(Clone)")), ("BlockCrash", 2f, pool.GetObject("BlockCrash")),
            ("BoosterItemGet", 2f, pool.GetObject("BoosterItemGet")), ("BallAdder", 3.5f, pool.GetObject("BallAdder")),
        };
        Assert.Equal("7", Host.Find("ScoreEffect(Clone)").GetComponent<TMPro.TextMeshPro>().text);
        float elapsed = 0f;
        // Each group is checked 0.05 s before and 0.05 s after its lifetime. Tracing the times:
        // wait 0.45, then 0.1 reaches 0.55; for 1.2 the wait is 1.2 - 0.05 - 0.55 = 0.6, giving
        // 1.15, then 1.25; for 2 it is 0.7; for 3.5 it is 1.4.
        foreach (var group in effects.GroupBy(e => e.seconds))
        {
            // InvariantCulture keeps the decimal point a '.' in the command text whatever the
            // machine's culture is.
            Run("wait " + (group.Key - 0.05f - elapsed).ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.All(group, e => Assert.True(e.go.activeSelf, e.name));
            // The landing callback must not have fired at 1.15 s and must have fired by 1.95 s, so
            // it comes with the coin's 1.2 s release.
            Assert.Equal(group.Key > 1.2f, landed);
            Run("wait 0.1");
            elapsed = group.Key + 0.05f;
            Assert.All(group, e => Assert.False(e.go.activeSelf, e.name));
        }
        Assert.True(landed);
        Assert.Equal(new Vector3(1f, 2f, 0f), effects[3].go.transform.position);
        // Among all the recorded sounds, "line" and "ruby" must each appear exactly once, in that
        // order.
        Assert.Equal(new[] { "line", "ruby" }, APSound.Played.Where(n => n == "line" || n == "ruby"));
        // A released effect is handed out again: the pool must return the very same object for
        // each name.
        Assert.All(effects, e => Assert.Same(e.go, pool.GetObject(e.name)));
    }

    /// <summary>Button press scaling, the usable state, the shine's spin and the walls sized to the camera.</summary>
    [Fact]
    public void SmallPartsFollowInputAndCamera()
    {
        Load("play");
        var scale = Host.Find("btnHammer").GetComponent<ButtonScaleUpDown>();
        var steps = new List<float>();
        // Enter alone leaves the scale at 1, down raises it to 1.1, leaving while held returns it
        // to 1, re-entering while held gives 1.1 again, and up and a final exit both give 1.
        // Values are rounded to two places before they are compared.
        foreach (Action<UnityEngine.EventSystems.PointerEventData> press in new Action<UnityEngine.EventSystems.PointerEventData>[]
            { scale.OnPointerEnter, scale.OnPointerDown, scale.OnPointerExit, scale.OnPointerEnter, scale.OnPointerUp, scale.OnPointerExit })
        {
            // Null event data is passed, so these handlers must work without reading their
            // argument.
            press(null);
            steps.Add((float)Math.Round(scale.transform.localScale.x, 2));
        }
        Assert.Equal(new[] { 1f, 1.1f, 1f, 1.1f, 1f, 1f }, steps);
        GameObject booster = Host.Find("btnBooster");
        var state = booster.GetComponent<ButtonStateControler>();
        // Being usable switches the Button and ButtonScaleUpDown on or off together and sets the
        // image alpha to 1 or 0.5.
        state.SetUsable(true);
        Assert.Equal((true, true, 1f), (booster.GetComponent<UnityEngine.UI.Button>().enabled, booster.GetComponent<ButtonScaleUpDown>().enabled, booster.GetComponent<UnityEngine.UI.Image>().color.a));
        state.SetUsable(false);
        Assert.Equal((false, false, 0.5f), (booster.GetComponent<UnityEngine.UI.Button>().enabled, booster.GetComponent<ButtonScaleUpDown>().enabled, booster.GetComponent<UnityEngine.UI.Image>().color.a));
        var shine = new GameObject("shine").AddComponent<ShineRotate>();
        shine.zSpeed = 90f;
        // At 90 degrees per second, one second of frames should turn z to about 90; the 88 to 92
        // range allows for frame rounding.
        Run("wait 1");
        Assert.InRange(shine.transform.localEulerAngles.z, 88f, 92f);
        Camera cam = Camera.main;
        // The "up" wall spans the camera's visible width, 2 × orthographicSize × aspect, and the
        // "left" wall spans its visible height, both checked to 3 decimals.
        Assert.Equal(2f * cam.orthographicSize * cam.aspect, Host.Find("up").GetComponent<BoxCollider2D>().size.x, 3);
        Assert.Equal(2f * cam.orthographicSize, Host.Find("left").GetComponent<BoxCollider2D>().size.y, 3);
    }

    /// <summary>The aiming line puts its dots from the launch point up to the wall it hits, its ball mark just inside that wall.</summary>
    [Fact]
    public void GuideLineDotsReachTheWall()
    {
        PlayLevel(1);
        Run("tap JoystickHandler.OnPointerDown", "tap JoystickHandler.OnSliderChangeValue 0.5");
        List<Vector3> dots = Dots(out Vector3 mark);
        // The mark must be at 0.98 × (4.6 - 0.05) = 4.459.
        Assert.Equal(0.98f * (4.6f - 0.05f), mark.y, 3);
        // 1 + 50 + 6 = 57 means 56 dots are expected; all of them lie between -3.115 and the mark.
        Assert.Equal(1 + 50 + 6, dots.Count + 1);
        Assert.All(dots, d => Assert.InRange(d.y, -3.115f, mark.y));
        Run("tap JoystickHandler.OnSliderChangeValue 0.1");
        dots = Dots(out mark);
        // A low slider value aims left: the mark must sit at 0.97 × (-3.25 + 0.05) = -3.104, with
        // 1 + 23 + 6 = 30, so 29 dots.
        Assert.Equal(0.97f * (-3.25f + 0.05f), mark.x, 3);
        Assert.Equal(1 + 23 + 6, dots.Count + 1);
        Assert.All(dots, d => Assert.InRange(d.x, mark.x - 0.01f, 0f));
    }

    private static List<Vector3> Dots(out Vector3 mark)
    {
        // Only active Guide objects count. Single requires exactly one obj_ball sprite, which
        // becomes the mark; the obj_guide ones are the dots, in SceneObjects order.
        var guides = Host.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<Guide>() != null).ToList();
        mark = guides.Single(g => g.GetComponent<SpriteRenderer>().sprite.name == "obj_ball").transform.position;
        return guides.Where(g => g.GetComponent<SpriteRenderer>().sprite.name == "obj_guide").Select(g => g.transform.position).ToList();
    }
}
