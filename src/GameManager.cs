/*
 * Runs one level's turn loop over a board of blocks, balls and ball items taken from the object
 * pool. Init lays out Slots and Blocks from the level's tiles and adds the balls. The joystick
 * methods aim while State is READY, and MoveAsJoystickUp takes undo data and starts CoShoot. Balls
 * report landing through StopBall, and launchedCount and returnedCount feed CheckTurnEnd, which
 * starts CoEndTurn once every ball is both launched and back. CoEndTurn moves the rows, releases
 * removed blocks, rebuilds Slots, and then either returns to READY or raises OnGameResult. Release
 * must run before the next Init, because Init adds to Blocks and BallList without clearing them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alpha;
using DG.Tweening;

/// <summary>
/// Runs one level: builds the board from the pool, aims and shoots the balls, gathers them on the
/// floor, ends the turn (rows move down, clear or fail), and undoes a shot or revives.
/// </summary>
public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// READY allows aiming and shooting; SHOOT accepts landings, stop and undo; END ignores all of
    /// these.
    /// </summary>
    public enum GAMESTATE { READY, SHOOT, END }

    /// <summary>
    /// Eleven columns; a tile's x is its list index modulo WIDTH.
    /// </summary>
    private const int WIDTH = 11;
    private const int TOP_HEIGHT = 7;
    private const float CELL = 0.58f;
    private const float FLOOR_Y = -3.115f;
    /// <summary>
    /// Seconds between two balls leaving the launch point.
    /// </summary>
    private const float SHOOT_INTERVAL = 0.08f;

    [SerializeField] private Camera camera;
    [SerializeField] private GuideLine guideLine;
    [SerializeField] private JoystickHandler joystickHandler;
    [SerializeField] private ScoreHandler scoreHandler;
    [SerializeField] private StopBallHandler stopBallHandler;
    public TutorialHandler tutorialHandler;
    public BoosterHandler boosterHandler;

    /// <summary>
    /// Raised with the ball count and the pending bonus count.
    /// </summary>
    public event System.Action<int, int> OnUpdateBallCount;
    /// <summary>
    /// Raised with whether the board was cleared and with the star count.
    /// </summary>
    public event System.Action<bool, int> OnGameResult;
    public event System.Action OnUpdateCoin;

    public GAMESTATE State { get; private set; }
    public int Width => WIDTH;
    /// <summary>
    /// Slots form a flat list, row by row: slot index = (height + 5) * WIDTH + x, so height −5 is
    /// row 0.
    /// </summary>
    public List<BlockSlot> Slots { get; private set; } = new List<BlockSlot>();
    public List<CBlock> Blocks { get; private set; } = new List<CBlock>();
    public List<Ball> BallList { get; private set; } = new List<Ball>();
    /// <summary>
    /// EndPoint is meaningful only while HasEndPoint is true, and HasEndPoint is cleared at every
    /// shot.
    /// </summary>
    public bool HasEndPoint { get; private set; }
    public Vector3 EndPoint { get; private set; }

    private List<BallItem> ballItems = new List<BallItem>();
    private float camSize;
    private float cellSize;
    private Vector3 launchPoint;
    private float aimValue = 0.5f;
    private int bonusCount;
    /// <summary>
    /// launchedCount counts the balls already sent this shot; returnedCount counts those already
    /// back or counted as back.
    /// </summary>
    private int launchedCount;
    private int returnedCount;
    private bool isBoosterShot;
    /// <summary>
    /// Each coroutine field is null while that coroutine is not running; StopTurnCoroutines clears
    /// both.
    /// </summary>
    private Coroutine shootCoroutine;
    private Coroutine endCoroutine;

    private ObjectPoolManager Pool => Singleton<ObjectPoolManager>.Instance;

    /// <summary>
    /// Row y of the level starts at Height y; slots cover Height -5 up to the top row (at least 7).
    /// </summary>
    public void Init(Data.LevelData level)
    {
        camSize = camera.orthographicSize;
        // The cell shrinks with a smaller camera and never grows: a camSize of 5.68 or more gives
        // 0.58, and a camSize of 5 gives about 0.511.
        cellSize = CELL * Mathf.Min(camSize / 5.68f, 1f);
        launchPoint = new Vector3(0f, FLOOR_Y, 0f);

        // There are at least 8 rows plus 5 below: height 10 gives 15 rows (165 slots), height 3
        // gives 13 rows (143 slots).
        int rows = Mathf.Max(level.height, TOP_HEIGHT + 1) + 5;
        Slots = new List<BlockSlot>();
        for (int i = 0; i < rows * WIDTH; i++)
        {
            Slots.Add(new BlockSlot());
        }

        for (int i = 0; level.tiles != null && i < level.tiles.Count; i++)
        {
            Data.TileData tile = level.tiles[i];
            // Type values outside 0..(int)TileType.Booster leave the cell empty.
            if (tile.type < 0 || tile.type > (int)TileType.Booster)
            {
                continue;
            }

            int x = i % WIDTH;
            int height = i / WIDTH;
            // Tile 25 gives x 3, height 2 and slot (2 + 5) * 11 + 3 = 80.
            int index = (height + 5) * WIDTH + x;
            CBlock block = Pool.GetObject<CBlock>(GetPrefabName((TileType)tile.type));
            block.Init(camSize, index, x, height);
            block.TT = (TileType)tile.type;
            block.Life = tile.life;
            block.SetInfo();
            block.SetSprite(tile.type);
            block.ChangeOrderInLayer(0);
            block.myTransform.position = GetPosition(x, height);
            Blocks.Add(block);
            Slots[index].Block = block;
        }

        // A level with zero or negative ballCount still gets one ball.
        AddBalls(Mathf.Max(level.ballCount, 1));

        scoreHandler.Init(level.star1, level.star2, level.star3);
        joystickHandler.Init();
        joystickHandler.Reset();
        aimValue = 0.5f;
        stopBallHandler.Init();
        guideLine.Init();
        boosterHandler.Init();

        bonusCount = 0;
        isBoosterShot = false;
        HasEndPoint = false;
        State = GAMESTATE.READY;

        // The tutorial receives the level number counted from 1.
        tutorialHandler.CheckTutorial(level.index + 1);
        OnUpdateBallCount?.Invoke(BallList.Count, bonusCount);
    }

    /// <summary>
    /// Gives every block, ball and ball item back to the pool and stops the turn.
    /// </summary>
    public void Release()
    {
        // Coroutines stop first so that CoShoot or CoEndTurn cannot act on objects that are about
        // to go back to the pool.
        StopTurnCoroutines();

        for (int i = 0; i < Blocks.Count; i++)
        {
            // Tweens are killed before release so that none keeps moving a pooled object.
            DOTween.Kill(Blocks[i]);
            Pool.Release(Blocks[i].gameObject);
        }
        Blocks.Clear();
        Slots.Clear();

        for (int i = 0; i < BallList.Count; i++)
        {
            DOTween.Kill(BallList[i].GetTransform);
            Pool.Release(BallList[i].gameObject);
        }
        BallList.Clear();
        ReleaseBallItems();

        guideLine.Init();
        stopBallHandler.Stop();
        tutorialHandler.Release();
        HasEndPoint = false;
        State = GAMESTATE.END;
    }

    public void JoystickDown()
    {
        DrawGuideLine(aimValue);
    }

    public void MoveAsJoystick(float value)
    {
        aimValue = value;
        DrawGuideLine(value);
    }

    public void JoystickExit()
    {
        guideLine.Init();
    }

    /// <summary>
    /// The shot: undo data is taken, a new combo starts and the balls leave one by one.
    /// </summary>
    public void MoveAsJoystickUp(float value)
    {
        // Only a READY board shoots, so a second release during a shot is ignored.
        if (State != GAMESTATE.READY)
        {
            return;
        }

        aimValue = value;
        State = GAMESTATE.SHOOT;

        // Every slot and the score are snapshotted before the score resets, so Undo can return to
        // this point.
        for (int i = 0; i < Slots.Count; i++)
        {
            Slots[i].SetUndoData();
        }
        scoreHandler.SetUndoData();
        scoreHandler.Reset();

        joystickHandler.SetJoystick(false);
        guideLine.Init();
        stopBallHandler.Stop();
        stopBallHandler.StartTime();
        tutorialHandler.NextTutorial();

        // Use decides once per shot, and every ball launched in this shot carries the flag.
        isBoosterShot = boosterHandler.Use();
        HasEndPoint = false;
        launchedCount = 0;
        returnedCount = 0;
        shootCoroutine = StartCoroutine(CoShoot(GetDirection(value)));
    }

    /// <summary>
    /// Restarts the stop-ball timer for a block hit and answers its damage (2 while boosted).
    /// </summary>
    public int OnHitBlock()
    {
        stopBallHandler.Reset();
        return isBoosterShot ? 2 : 1;
    }

    /// <summary>
    /// Hides a removed block (it stays in its slot until the turn ends); a brick scores and crashes.
    /// </summary>
    public void RemoveBlock(CBlock block)
    {
        block.Hide();

        // Item blocks neither score nor show a crash.
        if (IsItem(block.TT))
        {
            return;
        }

        scoreHandler.UpdateScore(block.myTransform.position);
        ShowCrash(block.myTransform.position);
    }

    public void CreateBallItem(Vector3 pos)
    {
        BallItem ballItem = Pool.GetObject<BallItem>("BallItem");
        ballItem.transform.position = pos;
        ballItem.Init();
        // The item heads for EndPoint and is counted in bonusCount; it becomes a real ball only
        // when the turn ends.
        ballItem.MoveAndChange(EndPoint);
        ballItems.Add(ballItem);

        bonusCount++;
        OnUpdateBallCount?.Invoke(BallList.Count, bonusCount);
    }

    /// <summary>
    /// The floor: the first ball stops where it landed and makes the end point; later ones fly to it.
    /// </summary>
    public void StopBall(GameObject go)
    {
        // Landings are ignored outside a shot or once the end of the turn has begun.
        if (State != GAMESTATE.SHOOT || endCoroutine != null)
        {
            return;
        }

        Ball ball = go.GetComponent<Ball>();
        // A ball that is not moving or not in BallList is ignored, so a second floor contact by
        // the same ball is not counted twice.
        if (ball == null || !ball.IsMove || !BallList.Contains(ball))
        {
            return;
        }

        ball.StopInPlace();

        if (HasEndPoint)
        {
            ball.MoveToEndPoint(EndPoint, OnBallBack);
            return;
        }

        // The first ball keeps its x, is snapped to FLOOR_Y and counts as back at once.
        EndPoint = new Vector3(ball.GetTransform.position.x, FLOOR_Y, 0f);
        HasEndPoint = true;
        ball.GetTransform.position = EndPoint;
        OnBallBack();
    }

    /// <summary>
    /// Brings every ball still out to the end point, or to the launch point when none has landed.
    /// </summary>
    public void StopAllBall()
    {
        if (State != GAMESTATE.SHOOT || endCoroutine != null)
        {
            return;
        }

        // No more balls leave after this point.
        if (shootCoroutine != null)
        {
            StopCoroutine(shootCoroutine);
            shootCoroutine = null;
        }

        // If nothing has landed yet, every ball returns to where it was shot from.
        if (!HasEndPoint)
        {
            EndPoint = launchPoint;
            HasEndPoint = true;
        }

        // For example, 10 balls with 4 launched gives waiting 6. Those six are placed on the end
        // point and counted as returned at once, while launched balls still moving fly back and
        // count through OnBallBack.
        int waiting = BallList.Count - launchedCount;
        for (int i = 0; i < BallList.Count; i++)
        {
            if (i >= launchedCount)
            {
                BallList[i].GetTransform.position = EndPoint;
            }
            else if (BallList[i].IsMove)
            {
                BallList[i].StopInPlace();
                BallList[i].MoveToEndPoint(EndPoint, OnBallBack);
            }
        }

        // Marking all balls as launched lets CheckTurnEnd pass once the flying balls are back; if
        // none is still out, the turn ends right here.
        launchedCount = BallList.Count;
        returnedCount += waiting;
        CheckTurnEnd();
    }

    /// <summary>
    /// While balls fly: they return to the launch point, blocks get their life back, the score,
    /// the booster gauge and this shot's ball items are undone.
    /// </summary>
    public void Undo()
    {
        if (State != GAMESTATE.SHOOT || endCoroutine != null)
        {
            return;
        }

        // Stopping the coroutines and resetting every ball also kills their return tweens, so no
        // late OnBallBack from this shot is counted.
        StopTurnCoroutines();
        stopBallHandler.Stop();

        for (int i = 0; i < BallList.Count; i++)
        {
            ResetBall(BallList[i]);
        }

        // Only occupied slots are restored; Slots still holds the blocks broken during this shot.
        for (int i = 0; i < Slots.Count; i++)
        {
            if (Slots[i].Block != null)
            {
                Slots[i].Undo();
            }
        }

        scoreHandler.Undo();
        boosterHandler.Undo();
        ReleaseBallItems();
        bonusCount = 0;
        isBoosterShot = false;
        HasEndPoint = false;

        // launchPoint is unchanged, so the next shot starts from the same place.
        SetReady();
    }

    /// <summary>
    /// Removes the bricks of the three lowest rows and goes on aiming.
    /// </summary>
    public void Revival()
    {
        for (int i = Blocks.Count - 1; i >= 0; i--)
        {
            CBlock block = Blocks[i];
            // A height below −2 means −3, −4, −5 and anything lower, and items are kept. Walking
            // backwards keeps RemoveAt from skipping entries.
            if (!IsItem(block.TT) && block.Height < -2)
            {
                ShowCrash(block.myTransform.position);
                DOTween.Kill(block);
                Pool.Release(block.gameObject);
                Blocks.RemoveAt(i);
            }
        }

        RebuildSlots();
        OnUpdateCoin?.Invoke();
        // State returns from END to READY and the joystick is set up again.
        SetReady();
    }

    private void DrawGuideLine(float value)
    {
        if (State != GAMESTATE.READY)
        {
            return;
        }

        // An armed booster draws the golden guide instead.
        if (boosterHandler.IsArmed)
        {
            guideLine.UpdateGuideLineGoldenAim(launchPoint, GetDirection(value));
        }
        else
        {
            guideLine.UpdateGuideLine(launchPoint, GetDirection(value));
        }
    }

    /// <summary>
    /// Slider value 0..1: the middle is straight up, the ends 10 degrees above level.
    /// </summary>
    private Vector3 GetDirection(float value)
    {
        value = Mathf.Clamp(value, 0f, 1f);
        // A value of 0 gives 170°, 0.5 gives 90° and 1 gives 10°; since x is the cosine, low
        // values aim left and high values aim right.
        float angle = (170f - 160f * value) * Mathf.PI / 180f;
        return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
    }

    private Vector3 GetPosition(int x, int height)
    {
        // Columns are centred on x 0: column 0 sits at −5 cells and column 10 at +5. Height −5 is
        // half a cell above the floor; with a cellSize of 0.58, height 0 is at −3.115 + 5.5 × 0.58
        // = 0.075.
        return new Vector3((x - (WIDTH - 1) * 0.5f) * cellSize, FLOOR_Y + (height + 5.5f) * cellSize, 0f);
    }

    private IEnumerator CoShoot(Vector3 dir)
    {
        for (int i = 0; i < BallList.Count; i++)
        {
            if (i > 0)
            {
                // The first ball leaves at once, and each later one waits SHOOT_INTERVAL.
                yield return new WaitForSeconds(SHOOT_INTERVAL);
            }

            BallList[i].GetTransform.position = launchPoint;
            BallList[i].SetBooster(isBoosterShot);
            BallList[i].Move(dir);
            // This is updated per ball so StopAllBall knows which balls are still waiting.
            launchedCount = i + 1;
        }

        shootCoroutine = null;
    }

    private void OnBallBack()
    {
        returnedCount++;
        CheckTurnEnd();
    }

    private void CheckTurnEnd()
    {
        // Both counts must cover every ball and no end may already be running, so CoEndTurn starts
        // only once per shot.
        if (returnedCount >= BallList.Count && launchedCount >= BallList.Count && endCoroutine == null)
        {
            endCoroutine = StartCoroutine(CoEndTurn());
        }
    }

    /// <summary>
    /// Every ball is back: removed blocks leave, bonus balls join, the rows move down, then the
    /// board decides clear, fail or the next aim.
    /// </summary>
    private IEnumerator CoEndTurn()
    {
        stopBallHandler.Stop();

        if (ballItems.Count > 0)
        {
            // Waits until every ball item has finished changing, then pauses briefly.
            while (ballItems.Exists(item => !item.IsChanged))
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
        }

        // The next shot starts where the first ball landed.
        launchPoint = EndPoint;
        ReleaseBallItems();

        if (bonusCount > 0)
        {
            // Bonus balls join at the new launch point, and a BallAdder effect appears there.
            AddBalls(bonusCount);
            Pool.GetObject("BallAdder").transform.position = launchPoint;
            bonusCount = 0;
        }

        for (int i = 0; i < BallList.Count; i++)
        {
            ResetBall(BallList[i]);
        }
        isBoosterShot = false;
        OnUpdateBallCount?.Invoke(BallList.Count, bonusCount);

        for (int i = 0; i < Blocks.Count; i++)
        {
            // Blocks already removed are not moved; they are released just below.
            if (!Blocks[i].IsRemove)
            {
                Blocks[i].MoveDown();
            }
        }

        for (int i = Blocks.Count - 1; i >= 0; i--)
        {
            CBlock block = Blocks[i];
            // Removed blocks, and Infinity blocks at height −5 or lower, go back to the pool;
            // walking backwards keeps the indices valid.
            if (block.IsRemove || (block.TT == TileType.Infinity && block.Height <= -5))
            {
                DOTween.Kill(block);
                Pool.Release(block.gameObject);
                Blocks.RemoveAt(i);
            }
        }
        // Slots are rebuilt from each block's Index after the move.
        RebuildSlots();

        yield return new WaitForSeconds(0.2f);

        bool hasBrick = false;
        bool isBottom = false;
        for (int i = 0; i < Blocks.Count; i++)
        {
            // Items, Infinity blocks and blocks without life do not count as bricks.
            if (IsItem(Blocks[i].TT) || Blocks[i].TT == TileType.Infinity || Blocks[i].Life <= 0)
            {
                continue;
            }

            hasBrick = true;
            isBottom |= Blocks[i].Height <= -5;
        }

        // Play continues only while bricks remain and none has reached height −5; otherwise the
        // board is cleared (no brick left) or failed (a brick at the bottom).
        if (hasBrick && !isBottom)
        {
            endCoroutine = null;
            SetReady();
            yield break;
        }

        State = GAMESTATE.END;
        // Lets the score bar finish filling so the star count is final.
        yield return new WaitForSeconds(1f);
        endCoroutine = null;
        OnGameResult?.Invoke(!hasBrick, scoreHandler.starCount);
    }

    private void SetReady()
    {
        State = GAMESTATE.READY;
        joystickHandler.Init();
        OnUpdateBallCount?.Invoke(BallList.Count, bonusCount);
    }

    private void AddBalls(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Ball ball = Pool.GetObject<Ball>("Ball");
            // Balls use sorting order 2, which puts them above the blocks set to order 0 in Init.
            ball.ChangeOrderInLayer(2);
            BallList.Add(ball);
            ResetBall(ball);
        }
    }

    private void ResetBall(Ball ball)
    {
        // Killing the tweens first stops a pending return flight from moving the ball or calling
        // OnBallBack later.
        DOTween.Kill(ball.GetTransform);
        ball.StopInPlace();
        ball.Init(camSize);
        ball.GetTransform.position = launchPoint;
        ball.SetVisible(true);
    }

    private void ReleaseBallItems()
    {
        for (int i = 0; i < ballItems.Count; i++)
        {
            DOTween.Kill(ballItems[i].transform);
            Pool.Release(ballItems[i].gameObject);
        }
        ballItems.Clear();
    }

    private void RebuildSlots()
    {
        for (int i = 0; i < Slots.Count; i++)
        {
            Slots[i].Block = null;
        }

        for (int i = 0; i < Blocks.Count; i++)
        {
            int index = Blocks[i].Index;
            // Blocks whose index falls outside the slot range get no slot.
            if (index >= 0 && index < Slots.Count)
            {
                Slots[index].Block = Blocks[i];
            }
        }
    }

    private void StopTurnCoroutines()
    {
        if (shootCoroutine != null)
        {
            StopCoroutine(shootCoroutine);
            shootCoroutine = null;
        }

        if (endCoroutine != null)
        {
            StopCoroutine(endCoroutine);
            endCoroutine = null;
        }
    }

    private void ShowCrash(Vector3 pos)
    {
        Pool.GetObject("BlockCrash").transform.position = pos;
    }

    private static bool IsItem(TileType type)
    {
        // These types are items: they never score, never count as bricks and survive a revival.
        return type == TileType.RowHit || type == TileType.ColumnHit || type == TileType.MoveUp
            || type == TileType.BallAdd || type == TileType.Booster;
    }

    private static string GetPrefabName(TileType type)
    {
        switch (type)
        {
            case TileType.BallAdd:   return "BallAddBlock";
            case TileType.Bomb:      return "BombBlock";
            case TileType.Booster:   return "BoosterBlock";
            // Three item kinds share the ItemBlock prefab; any type not listed here, Infinity
            // included, uses BoxBlock.
            case TileType.RowHit:
            case TileType.ColumnHit:
            case TileType.MoveUp:    return "ItemBlock";
            default:                 return "BoxBlock";
        }
    }
}
