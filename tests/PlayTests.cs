using System.Collections.Generic;
using System.Linq;
using Alpha;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing a level, the booster, tutorials, the day/night theme and the play rules.</summary>
public class PlayTests : GameTest
{
    private static T Field<T>(object target, string name)
    {
        return (T)Scenes.Get(target, name);
    }

    private static string SpriteOf(object target)
    {
        return Field<SpriteRenderer>(target, "spriteRenderer").sprite.name;
    }

    /// <summary>Plays level 2 with its board replaced: rows bottom first, cells "type/life" or "." split by spaces.</summary>
    private string PlayBoard(params string[] rows)
    {
        LoadLaterRun();
        while (APPopupManager.CurrentPopup != null)
        {
            APPopupManager.CurrentPopup.Hide();
        }
        Data.LevelData level = DataContainer<Data.Root>.Data.pack.levels[1];
        level.height = rows.Length;
        level.tiles = rows.SelectMany(r => r.Split(' ').Concat(Enumerable.Repeat(".", 11)).Take(11))
            .Select(c => c.Contains('/') ? new Data.TileData(int.Parse(c.Split('/')[0]), int.Parse(c.Split('/')[1]), 0) : new Data.TileData(-1, 0, 0))
            .ToList();
        APPageManager.Change("PlayPage", level);
        return Run("wait 1.5");
    }

    /// <summary>The ball lands on the floor at x.</summary>
    private static void Land(Ball ball, float x)
    {
        ball.GetTransform.position = new Vector3(x, -3.2f, 0f);
        Host.Collide(ball.gameObject, Host.Find("down"));
    }

    /// <summary>Level 1's board and labels, the guide line, hits with score, combo and stars, the floor's gathering point (a non-ball ignored), the stop-ball hint, stop-all, and the clear's result.</summary>
    [Fact]
    public void PlaysLevelOneToItsResult()
    {
        string aim = PlayLevel(1) + Run("tap JoystickHandler.OnPointerDown", "tap JoystickHandler.OnSliderChangeValue 0.3", "screen");
        Assert.Contains("balls: x8", aim);
        Assert.Contains("level: LEVEL-1", aim);
        Assert.Matches("guide dots: [1-9]", aim);
        List<CBlock> bricks = Blocks(TileType.Normal);
        Assert.Equal(new[] { 1, 1, 1, 2, 2 }, bricks.Select(b => b.Life));

        Run("tap JoystickHandler.OnPointerUp", "wait 1");
        Assert.Equal(GameManager.GAMESTATE.SHOOT, Game.State);
        bricks.Concat(bricks.Skip(3)).ToList().ForEach(Hit);
        Assert.All(bricks, b => Assert.True(b.IsRemove));
        Host.Collide(Host.Find("up"), Host.Find("down"));
        Assert.False(Game.HasEndPoint);
        Land(Game.BallList[0], 1.2f);
        Land(Game.BallList[1], -1f);
        Assert.Equal(new Vector3(1.2f, -3.115f, 0f), Game.EndPoint);

        string flying = Run("wait 4", "screen");
        Assert.Contains("score: 150", flying);
        Assert.Contains("star3: *", flying);
        Assert.Contains("scoreBar: 100%", flying);
        Assert.DoesNotContain("glow:", flying);
        Assert.Contains("glow: hint: stop the balls", Run("wait 1.2", "screen"));

        string end = EndTurn() + Run("screen");
        Assert.All(Game.BallList, b => Assert.Equal(1.2f, b.GetTransform.position.x, 3));
        Assert.Equal(GameManager.GAMESTATE.END, Game.State);
        Assert.Contains("popups: ResultPopup", end);
        Assert.Contains("success: Clear!", end);
    }

    /// <summary>Items: row and column lines hit their line once, move-up turns the ball up, the extra ball joins at the turn's end, the booster fills the gauge; line items stay.</summary>
    [Fact]
    public void ItemsActWhenABallPasses()
    {
        PlayBoard("5/1 0/3 0/3 . 7/1 . 15/1 . 16/1 . 0/3", ". . . . . . . . . . 6/1", ". . . . . . . . . . 0/3");
        List<CBlock> bricks = Blocks(TileType.Normal);
        Shoot();
        Hit(Blocks(TileType.RowHit)[0]);
        Hit(Blocks(TileType.ColumnHit)[0]);
        Assert.Equal(new[] { 2, 2, 1, 2 }, bricks.Select(b => b.Life));
        Assert.Equal(2, Host.SceneObjects.Count(g => g.activeInHierarchy && g.GetComponent<ItemLine>() != null));

        Rigidbody2D body = Game.BallList[0].GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(1f, -6f);
        Hit(Blocks(TileType.MoveUp)[0]);
        Assert.True(body.velocity.y > 0f);

        Hit(Blocks(TileType.BallAdd)[0]);
        Hit(Blocks(TileType.Booster)[0]);
        string text = Run("screen");
        Assert.Contains("balls: x10+1", text);
        Assert.Contains("gaugeBar: 33%", text);

        Assert.Contains("balls: x11", EndTurn() + Run("screen"));
        Assert.Equal(11, Game.BallList.Count);
        Assert.Equal(new[] { TileType.RowHit, TileType.MoveUp, TileType.ColumnHit },
            Game.Blocks.Where(b => b.TT != TileType.Normal).Select(b => b.TT));
    }

    /// <summary>Three boosters fill the gauge and make the button usable (not before); undo takes back a booster collected in the shot; the armed aim draws the three-bounce golden line inside the walls, the shot's power balls take two life, and undoing it leaves the booster armed.</summary>
    [Fact]
    public void FullGaugeArmsAGoldenPowerShot()
    {
        PlayerPrefs.SetInt("SHOW_BOOSTER_TUTORIAL", 1);
        PlayerPrefs.SetInt("SHOW_BOOSTER2_TUTORIAL", 1);
        PlayLevel(4);
        List<CBlock> boosters = Blocks(TileType.Booster);
        Shoot();
        Hit(boosters[0]);
        Hit(boosters[1]);
        EndTurn();
        Run("tap BoosterHandler.OnClickBooster");
        Assert.False(Game.boosterHandler.IsArmed);
        Shoot();
        Hit(boosters[2]);
        Assert.Contains("btnBooster: booster\n", Run("screen").Replace("\r", ""));
        string undone = Run("tap GameManager.Undo", "wait 0.5", "screen");
        Assert.Contains("gaugeBar: 67%", undone);
        Assert.Contains("btnBooster: booster (off)", undone);
        Assert.False(boosters[2].IsRemove);
        Shoot();
        Hit(boosters[2]);
        Assert.Contains("gaugeBar: 100%", EndTurn() + Run("screen"));

        string aim = Run("tap BoosterHandler.OnClickBooster", "tap JoystickHandler.OnPointerDown", "tap JoystickHandler.OnSliderChangeValue 0.05", "screen");
        Assert.True(Game.boosterHandler.IsArmed);
        Assert.Contains("gaugeBar: 0%", aim);
        Assert.Equal(3, Host.SceneObjects.Count(g => g.activeInHierarchy && g.GetComponent<Guide>() is Guide d && SpriteOf(d) == "obj_ball"));
        Assert.All(Host.SceneObjects.Where(g => g.activeInHierarchy && g.GetComponent<Guide>() != null), g => Assert.InRange(g.transform.position.x, -3.25f, 3.25f));

        CBlock brick = Blocks(TileType.Normal)[0];
        for (int shot = 0; shot < 2; shot++)
        {
            Assert.True(Game.boosterHandler.IsArmed);
            Shoot(0.05f);
            Hit(brick);
            Assert.Equal(1, brick.Life);
            Assert.All(Game.BallList, b => Assert.Equal("obj_ball_power", SpriteOf(b)));
            Assert.False(Game.boosterHandler.IsArmed);
            Run("tap GameManager.Undo", "wait 0.5");
        }
    }

    /// <summary>Level 1 shows the aiming step with the hand, the shot brings the second step, which closes itself after two seconds.</summary>
    [Fact]
    public void LevelOneTutorialHasTwoSteps()
    {
        string first = PlayLevel(1) + Run("screen");
        Assert.Contains("tutorial: Tap and Drag", first);
        Assert.Contains("hand: (hand)", first);
        Assert.True(Game.tutorialHandler.IsTutorial);

        string second = Shoot() + Run("screen");
        Assert.Contains("tutorial: Perfect!", second);
        Assert.DoesNotContain("hand:", second);

        Assert.DoesNotContain("tutorial:", Run("wait 1.5", "screen"));
        Assert.False(Game.tutorialHandler.IsTutorial);
    }

    /// <summary>Level 4's first overlay lifts the boosters above it until OK; a full gauge opens the second while the balls fly, whose booster arms the next shot.</summary>
    [Fact]
    public void LevelFourBoosterOverlaysCloseWithOkAndBooster()
    {
        Assert.Contains("boosterTutorial: Collect boosters", PlayLevel(4) + Run("screen"));
        List<CBlock> boosters = Blocks(TileType.Booster);
        Assert.Equal(10, Field<SpriteRenderer>(boosters[0], "spriteRenderer").sortingOrder);

        Assert.DoesNotContain("boosterTutorial:", Run("tap TutorialHandler.OnClickOK", "screen"));
        Assert.Equal(0, Field<SpriteRenderer>(boosters[0], "spriteRenderer").sortingOrder);
        Assert.Equal(1f, boosters[0].myTransform.localScale.x, 3);

        Shoot();
        boosters.Take(3).ToList().ForEach(Hit);
        Assert.Contains("boosterTutorial2: The gauge is full", Run("screen"));
        Assert.DoesNotContain("boosterTutorial2:", Run("tap TutorialHandler.OnClickBooster", "screen"));
        Assert.True(Game.boosterHandler.IsArmed);
        Assert.False(Game.tutorialHandler.IsTutorial);
        EndTurn();
        Shoot();
        CBlock brick = Blocks(TileType.Normal)[0];
        Hit(brick);
        Assert.Equal(1, brick.Life);
    }

    /// <summary>Escape closes level 4's first booster overlay as OK does.</summary>
    [Fact]
    public void EscapeClosesTheFirstBoosterOverlay()
    {
        PlayLevel(4);
        Assert.DoesNotContain("boosterTutorial:", Run("key Escape", "wait 0.1", "screen"));
        Assert.False(Game.tutorialHandler.IsTutorial);
        Assert.Null(APPopupManager.CurrentPopup);
    }

    /// <summary>The play page's toggle turns every themed part to night, a restarted game keeps it, and it is locked while balls fly.</summary>
    [Fact]
    public void NightThemeIsFollowedAndKept()
    {
        void AssertNight()
        {
            PlayPage page = Host.Find("PlayPage").GetComponent<PlayPage>();
            Assert.Equal(Color.white, Field<TextMeshPro>(page, "ballText").color);
            Assert.Equal("icon_day", Field<Image>(page, "btnColorThemeIcon").sprite.name);
            Assert.Equal(new Color(37f / 255f, 29f / 255f, 24f / 255f), page.PageCamera.backgroundColor);
            Assert.Equal(Color.white, Field<TextMeshProUGUI>(Game.tutorialHandler, "text").color);
            Assert.Equal("obj_ball", SpriteOf(Game.BallList[0]));
            Assert.Equal(Color.white, Field<SpriteRenderer>(Blocks(TileType.Booster)[0], "spriteRenderer").color);
        }

        Assert.Contains("theme: NIGHT", PlayLevel(9) + Run("tap PlayPage.OnClickColorTheme", "screen"));
        AssertNight();

        Restart();
        Assert.Contains("theme: NIGHT", PlayLevel(9) + Run("screen"));
        AssertNight();
        Shoot();
        Assert.Contains("theme: NIGHT", Run("tap PlayPage.OnClickColorTheme", "screen"));
    }

    /// <summary>Turn end: removed blocks leave, the rest move one row (a cell) down, a hidden row comes into view, READY with the joystick; the next shot starts a new combo.</summary>
    [Fact]
    public void TurnEndMovesRowsDown()
    {
        PlayBoard("0/1 0/2", "", "", "", "", "", "", "", "0/1");
        List<CBlock> bricks = Blocks(TileType.Normal);
        Assert.False(bricks[2].GetComponent<Collider2D>().enabled);
        float y = bricks[1].myTransform.position.y;
        Shoot();
        Hit(bricks[0]);

        string text = EndTurn() + Run("screen");
        Assert.DoesNotContain(bricks[0], Game.Blocks);
        Assert.Equal(-1, bricks[1].Height);
        Assert.Equal(y - 0.58f, bricks[1].myTransform.position.y, 3);
        Assert.Equal(7, bricks[2].Height);
        Assert.True(bricks[2].GetComponent<Collider2D>().enabled);
        Assert.Equal(GameManager.GAMESTATE.READY, Game.State);
        Assert.Contains("Joystick: ", text);

        Shoot();
        Hit(bricks[1]);
        Hit(bricks[1]);
        Assert.Contains("score: 20", Run("wait 0.5", "screen"));
    }

    /// <summary>Infinity takes no damage, and neither it nor an item holds back the clear.</summary>
    [Fact]
    public void InfinityTakesNoDamageNorHoldsTheClear()
    {
        PlayBoard("0/1 9/1 15/1");
        Shoot();
        CBlock infinity = Blocks(TileType.Infinity)[0];
        Hit(infinity);
        Hit(infinity);
        Assert.Equal(1, infinity.Life);
        Assert.False(infinity.IsRemove);
        Hit(Blocks(TileType.Normal)[0]);

        Assert.Contains("success: Clear!", EndTurn() + Run("screen"));
        Assert.Equal(GameManager.GAMESTATE.END, Game.State);
    }

    /// <summary>A bomb clears the bricks of its own row only, sparing items, Infinity, Cc and Fcc.</summary>
    [Fact]
    public void BombClearsItsRowButSparesSpecials()
    {
        PlayBoard("14/1 0/5 11/5 13/5 9/1 5/1 6/1 7/1 15/1 16/1 0/5", "0/5");
        Shoot();
        Hit(Blocks(TileType.Bomb)[0]);
        Assert.Equal(new[] { "Bomb0", "Normal0", "Normal0" }, Game.Blocks.Where(b => b.IsRemove).Select(b => b.TT + "" + b.Height).OrderBy(s => s));
    }

    /// <summary>Undo while the balls fly brings back broken bricks, life, the score, the ball items, and READY with the balls home.</summary>
    [Fact]
    public void UndoRestoresLifeScoreAndBalls()
    {
        PlayLevel(2);
        Shoot();
        CBlock broken = Blocks(TileType.Normal)[0];
        CBlock hurt = Blocks(TileType.LU)[0];
        CBlock item = Blocks(TileType.BallAdd)[0];
        Hit(broken);
        Hit(hurt);
        Hit(item);
        Land(Game.BallList[0], 1f);
        Assert.Contains("score: 10", Run("screen"));

        string text = Run("tap GameManager.Undo", "wait 0.5", "screen");
        Assert.Contains("score: 0", text);
        Assert.Contains("balls: x10\n", text.Replace("\r", ""));
        Assert.Equal(new[] { 1, 2, 1 }, new[] { broken, hurt, item }.Select(b => b.Life));
        Assert.All(new[] { broken, hurt, item }, b => Assert.False(b.IsRemove));
        Assert.True(broken.GetComponent<Collider2D>().enabled);
        Assert.Equal(GameManager.GAMESTATE.READY, Game.State);
        Assert.All(Game.BallList, b => Assert.False(b.IsMove));
        Assert.All(Game.BallList, b => Assert.Equal(0f, b.GetTransform.position.x, 3));
    }
}
