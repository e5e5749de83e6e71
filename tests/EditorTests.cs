/*
 * Drives the level editor scene through scripted input and checks its boards, labels and level
 * files. Every test starts with UseDataCopy so that saves and the CSV export write into a fresh
 * data folder. Load("edit") then opens the editor, and Run sends the taps, pointer overs and
 * waits. The private helpers read the live EditorManager. Tile reduces a board cell to its type,
 * life and move range so that each assertion fits on one line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level editor: painting the board, lives, height, level files, play and CSV export.</summary>
public class EditorTests : GameTest
{
    /// <summary>
    /// Looked up on every access, so it always reads the manager of the scene that is loaded at the
    /// time.
    /// </summary>
    private static EditorManager Manager => Host.Find("EditorManager").GetComponent<EditorManager>();

    private static string Label(string name)
    {
        // Newlines become spaces, so a wrapped label compares as a single line such as "total:20
        // life avg:9".
        return Host.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text.Replace("\n", " ");
    }

    private static (TileType, int, int) Tile(int index)
    {
        Data.TileData data = Manager.tileList[index].tileData;
        // The stored type is an int, and the cast turns it into a TileType so that it can be
        // compared with the enum values in the tests.
        return ((TileType)data.type, data.life, data.moveRange);
    }

    /// <summary>Left paints the chosen type (the same type again cycles life x1..x3), right removes, middle opens the life input, [ and ] move the range; the labels count live.</summary>
    [Fact]
    public void PaintsTilesWithTheMouse()
    {
        UseDataCopy();
        Load("edit");
        // The second "over 4 0" comes with no wait and leaves life at 10, so repeated clicks only
        // cycle the life after the waits used below.
        Run("tap EditPage.OnClickMakeBoard", "tap EditPage.OnClickObstacles Bomb", "over 4 0", "over 4 0");
        Assert.Equal((TileType.Bomb, 10, 0), Tile(0));
        var lives = new List<int>();
        // With the same type selected, each later click adds 10 life and wraps: 10 goes to 20,
        // then 30, then back to 10.
        for (int i = 0; i < 3; i++)
        {
            Run("wait 0.2", "over 4 0");
            lives.Add(Tile(0).Item2);
        }
        Assert.Equal(new[] { 20, 30, 10 }, lives);
        // Board cell indices are 4 below the number given to over, so "over 5 1" removes tile 1.
        Run("over 5 1");
        Assert.Equal((TileType.None, 10, 0), Tile(1));
        Run("wait 0.2", "over 5 0");
        Assert.Equal((TileType.Bomb, 10, 0), Tile(1));
        Run("wait 0.2", "over 4 2", "wait 0.2", "over 4 0");
        var input = (GameObject)Scenes.Get(Manager.tileList[0], "inputField");
        Assert.Equal((true, 10), (input.activeSelf, Tile(0).Item2));
        // EditTile[4] is the input for tileList[0], and ending the edit hides the field and keeps
        // the typed life of 7.
        Run("tap EditTile[4].OnValueCanged 7", "tap EditTile[4].OnEndEvent");
        Assert.Equal((false, TileType.Bomb, 7), (input.activeSelf, Tile(0).Item1, Tile(0).Item2));
        // Each ] raises the move range and [ lowers it, so two presses give tile 4 a range of 2
        // and one press gives tile 5 a range of -1.
        Run("tap EditPage.OnClickObstacles Infinity", "wait 0.2", "over 6 0", "over 7 1", "over 8 ]", "over 8 ]", "over 9 [");
        Assert.Equal((TileType.Infinity, 10, 0), Tile(2));
        Assert.Equal((TileType.None, 10, 0), Tile(3));
        Assert.Equal((2, -1), (Tile(4).Item3, Tile(5).Item3));
        Assert.Equal("total:20 life avg:9", Label("average"));
        Assert.Equal("normal:18 ld:0 lu:0 rd:0 ru:0 rowhit:0 columnhit:0 moveup:0 fixed:0 infinityfixed:1 co:0 cc:0 fco:0 fcc:0 bomb:2 balladd:0 booster:0",
            Label("counts"));
    }

    /// <summary>A row's life input sets that row, the all-board input every tile; the height adds rows on top or removes them.</summary>
    [Fact]
    public void SetsRowAndBoardLifeAndHeight()
    {
        UseDataCopy();
        Load("edit");
        Run("tap EditPage.OnClickMakeBoard", "tap LineTile[26].OnEndEdit 5");
        Assert.Equal(new[] { 5, 10 }, new[] { Tile(0).Item2, Tile(21).Item2 });
        // The second entry is not a number and changes nothing, so every tile keeps life 3.
        Run("tap EditPage.OnLifeEndEdit 3", "tap EditPage.OnLifeEndEdit x");
        Assert.All(Manager.tileList, t => Assert.Equal(3, t.tileData.life));
        Run("tap EditPage.OnHeightEndEdit 4", "tap EditPage.OnChangeHeight");
        // Rows have 11 tiles, so a height of 4 gives 44 tiles. Tile 21 keeps its life of 3, and
        // tile 22 is in a new row at the default life of 10.
        Assert.Equal((44, 4, 3, 10), (Manager.tileList.Count, Manager.lineList.Count, Tile(21).Item2, Tile(22).Item2));
        // The last tile sits in row 3, at x 2.3 and y 3 × 0.42.
        Assert.Equal(new Vector3(2.3f, 3 * 0.42f, 0f), Manager.tileList[43].transform.localPosition);
        Run("tap EditPage.OnHeightEndEdit 1", "tap EditPage.OnChangeHeight");
        Assert.Equal((11, 1), (Manager.tileList.Count, Manager.lineList.Count));
        // The screen dump lists one more "Tile(Clone)" line than the board's 11 tiles.
        Assert.Equal(11 + 1, Run("screen").Split('\n').Count(l => l.Contains("Tile(Clone)")));
    }

    /// <summary>Save writes the board and the level's values to the next free file; next, previous and load read files back (clamped to 1..last); play runs the saved level.</summary>
    [Fact]
    public void SavesLoadsAndPlaysALevelFile()
    {
        string folder = UseDataCopy() + "/Data/text/levels/";
        Load("edit");
        Run("tap EditPage.OnClickMakeBoard", "tap EditPage.OnClickObstacles Booster", "over 4 0", "over 5 1", "over 6 ]",
            "tap EditPage.OnBallCountEndEdit 3", "tap EditPage.OnStar1EndEdit 10", "tap EditPage.OnStar2EndEdit 20", "tap EditPage.OnStar3EndEdit 30",
            "tap EditPage.OnRewardEndEdit 5", "tap EditPage.OnClickSave");
        // Levels 1 to 10 already exist, so the first free file is 11.txt.
        string file = File.ReadAllText(folder + "11.txt");
        var saved = JsonUtility.FromJson<Data.LevelData>(file);
        Assert.Equal(new[] { 2, 3, 10, 20, 30, 5, 22 }, new[] { saved.height, saved.ballCount, saved.star1, saved.star2, saved.star3, saved.reward, saved.tiles.Count });
        Assert.Equal(new[] { (16, 10, 0), (-1, 10, 0), (0, 10, 1) }, saved.tiles.Take(3).Select(t => (t.type, t.life, t.moveRange)));
        // Previous from level 11 loads a board of 88 tiles with 25 balls.
        Assert.Contains("ballCount: [25]", Run("tap EditPage.OnClickPrevLevelLoad", "screen"));
        Assert.Equal(88, Manager.tileList.Count);
        // Two presses of next still show level 11, because loading never goes past the last file.
        Assert.Contains("level: [11]", Run("tap EditPage.OnClickNextLevelLoad", "tap EditPage.OnClickNextLevelLoad", "screen"));
        Assert.Equal(new[] { (TileType.Booster, 10, 0), (TileType.None, 10, 0), (TileType.Normal, 10, 1) }, new[] { Tile(0), Tile(1), Tile(2) });
        // Previous from level 1 stays on level 1 and loads its 22 tiles.
        string screen = Run("tap EditPage.OnLevelEndEdit 1", "tap EditPage.OnClickPrevLevelLoad", "screen");
        Assert.Contains("level: [1]", screen);
        Assert.Equal(22, Manager.tileList.Count);
        Run("tap EditPage.OnLevelEndEdit 11", "tap EditPage.OnClickLoad", "tap EditPage.OnClickPlay", "wait 1.5");
        screen = Run("screen");
        Assert.Contains("page: PlayPage", screen);
        Assert.Contains("balls: x3", screen);
        // The saved board holds 1 booster and 20 normal blocks, and the removed tile adds no
        // block.
        Assert.Equal((1, 20), (Blocks(TileType.Booster).Count, Blocks(TileType.Normal).Count));
        Assert.StartsWith("{\"key\":\"\",\"index\":0,\"tiles\":[{\"type\":16,\"life\":10,\"moveRange\":0},", file);
    }

    /// <summary>The CSV export writes a title row and one row of counts per level file, and leaves the current level on the board.</summary>
    [Fact]
    public void ExportsLevelCsv()
    {
        string folder = UseDataCopy();
        Load("edit");
        string first = File.ReadAllText(folder + "/Data/text/levels/1.txt");
        Run("tap EditPage.SaveCSV", "wait 1.5", "tap EditPage.OnClickSave");
        // Saving right after the export writes level 1 back exactly as JsonUtility reads and
        // rewrites it, so the export leaves the loaded level unchanged.
        Assert.Equal(JsonUtility.ToJson(JsonUtility.FromJson<Data.LevelData>(first)), File.ReadAllText(folder + "/Data/text/levels/1.txt"));
        string[] rows = File.ReadAllLines(folder + "/Data/text/level.csv").Where(l => l != "").ToArray();
        // One title row and one row for each of the 10 level files.
        Assert.Equal(11, rows.Length);
        Assert.StartsWith("level_index,height,ballCount,rowhitCount,", rows[0]);
        for (int i = 1; i <= 10; i++)
        {
            var level = JsonUtility.FromJson<Data.LevelData>(File.ReadAllText(folder + "/Data/text/levels/" + i + ".txt"));
            // The life total and the average leave out negative types and the listed types. The
            // average uses integer division.
            var counted = level.tiles.Where(t => t.type >= 0 && !new[] { 5, 6, 7, 9, 15, 16 }.Contains(t.type)).ToList();
            // Counts the tiles of each type from 5 to 16, in that order.
            var counts = Enumerable.Range(5, 12).Select(t => level.tiles.Count(x => x.type == t));
            string expected = string.Join(",", new[] { i, level.height, level.ballCount }.Concat(counts)
                .Concat(new[] { counted.Sum(t => t.life), counted.Sum(t => t.life) / counted.Count }));
            Assert.Equal(expected, rows[i]);
        }
    }
}
