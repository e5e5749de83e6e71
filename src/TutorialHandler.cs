/*
 * Runs in-level tutorials: scripted text steps with an optional animated hand, plus two one-time
 * booster overlays on level 4. CheckTutorial is the entry point. It clears any running tutorial
 * through Release, then either calls the level's setup method by name to fill the step queue and
 * starts CoTutorial, or shows the booster overlay once. Booster overlays raise booster blocks and
 * lower balls in the draw order, and OnClickOK, OnClickBooster and OnEscape restore it. IsTutorial
 * is true while a step or overlay is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TMPro;
using UnityEngine.Rendering;
using UnityEngine.UI;

using DG.Tweening;

using Alpha;

public class TutorialHandler : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] Transform hand;

    [SerializeField] GameObject boosterTutorial;
    [SerializeField] GameObject boosterTutorial2;
    [SerializeField] SortingGroup ballTextSortingGroup;
    [SerializeField] Camera camera;

    /// <summary>
    /// One tutorial step. isDone ends it, canBackButton lets escape end it, and a closeTime above
    /// zero ends it after that many seconds. A closeTime of zero waits for NextTutorial.
    /// </summary>
    class TutorialInfo
    {
        public string text;
        public bool isShowHand;
        public Vector2 handPos;
        public bool isDone;
        public bool canBackButton;
        public float closeTime;

        public TutorialInfo(string text, bool isShowHand, Vector2 handPos)
        {
            this.text = text;
            this.isShowHand = isShowHand;
            this.handPos = handPos;
            isDone = false;
            canBackButton = false;
            closeTime = 0f;
        }
    }

    TutorialInfo curInfo = null;
    Coroutine tutorialCoroutine = null;

    Queue<TutorialInfo> tutorialList = new Queue<TutorialInfo>();
    /// <summary>
    /// Maps a level number to the name of the method that fills the step queue. CheckTutorial calls
    /// it through SendMessage, so the name must match a method on this GameObject.
    /// </summary>
    Dictionary<int, string> tutorialDic = new Dictionary<int, string>() {
        {1, "Tutorial_1"}};

    public bool IsTutorial { get; private set; }
    public int CurrentLevel { get; private set; }

    void Awake()
    {
        // Removing before adding keeps the handler registered only once if Awake runs again.
        ColorThemeHandler.RemoveController(ChangeColorTheme);
        ColorThemeHandler.AddController(ChangeColorTheme);
    }

    void ChangeColorTheme(COLORTHEME colortheme)
    {
        // The day theme uses a brown text colour built from 0–255 channel values; any other theme
        // uses white.
        if (colortheme == COLORTHEME.DAY)
            text.color = new Color(107 / 255f, 66 / 255f, 38 / 255f);
        else
            text.color = Color.white;
    }

    public void CheckTutorial(int index)
    {
        ChangeColorTheme(ColorThemeHandler.GetColorTheme());

        // Release must come first: it stops a running coroutine and clears the overlays before the
        // new level's tutorial starts.
        Release();
        CurrentLevel = index;

        if (tutorialDic.ContainsKey(index))
        {
            // The queue is filled synchronously before CoTutorial starts. With an empty queue, the
            // coroutine would end at once and call Release.
            SendMessage(tutorialDic[index]);
            tutorialCoroutine = StartCoroutine(CoTutorial());
        }
        else
        {
            // The saved flag makes the booster overlay appear only the first time level 4 is
            // entered.
            if (index == 4 && !PlayerPrefs.HasKey("SHOW_BOOSTER_TUTORIAL"))
            {
                PlayerPrefs.SetInt("SHOW_BOOSTER_TUTORIAL", 1);
                PlayerPrefs.Save();
                Tutorial_Booster();
            }
        }
    }

    public void CheckBooster2Tutorial()
    {
        // Shown only on level 4 and only once, tracked by its own saved flag.
        if (CurrentLevel == 4 && !PlayerPrefs.HasKey("SHOW_BOOSTER2_TUTORIAL"))
        {
            PlayerPrefs.SetInt("SHOW_BOOSTER2_TUTORIAL", 1);
            PlayerPrefs.Save();
            Tutorial_Booster2();
        }
    }

    public void Tutorial_1()
    {
        tutorialList.Clear();
        // The first step waits for NextTutorial while the hand loops from its reset spot toward
        // (200, 95).
        TutorialInfo tutorial = new TutorialInfo("Tap and Drag\nto control balls’ way!", true, new Vector2(200f, 95f));
        tutorialList.Enqueue(tutorial);

        tutorial = new TutorialInfo("Perfect!\nLet’s you break all bricks!", false, Vector2.zero);
        // The second step closes itself after 2 seconds, or earlier on escape.
        tutorial.canBackButton = true;
        tutorial.closeTime = 2f;
        tutorialList.Enqueue(tutorial);
    }

    public void Tutorial_Booster()
    {
        IsTutorial = true;

        boosterTutorial.SetActive(true);

        for (int i = 0; i < GameManager.Instance.Blocks.Count; i++)
        {
            if (GameManager.Instance.Blocks[i].TT == TileType.Booster)
            {
                GameManager.Instance.Blocks[i].ChangeOrderInLayer(10);
                // Booster blocks are drawn above the overlay at order 10 and pulse toward a scale
                // of 1.2 forever. Each tween's id is the block itself, so OnClickOK or OnEscape
                // can kill it per block.
                GameManager.Instance.Blocks[i].myTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f)
                    .SetId(GameManager.Instance.Blocks[i])
                    .SetLoops(-1, LoopType.Yoyo);
            }
        }

        for (int i = 0; i < GameManager.Instance.BallList.Count; i++)
        {
            // Balls and their text sorting group drop to order 0 so they sit behind the overlay.
            GameManager.Instance.BallList[i].ChangeOrderInLayer(0);
        }

        ballTextSortingGroup.sortingOrder = 0;
    }

    public void Tutorial_Booster2()
    {
        IsTutorial = true;

        boosterTutorial2.SetActive(true);

        for (int i = 0; i < GameManager.Instance.BallList.Count; i++)
        {
            GameManager.Instance.BallList[i].ChangeOrderInLayer(0);
        }

        ballTextSortingGroup.sortingOrder = 0;
    }

    public void OnClickOK()
    {
        // Restores booster blocks to a scale tied to camera size: orthographicSize 5 gives 5 /
        // 5.68 ≈ 0.88, and any size of 5.68 or more is capped at 1. Killing the pulse without
        // completing it leaves a mid-pulse scale, so the scale is then set explicitly.
        float ratio = camera.orthographicSize / 5.68f;
        if (ratio > 1) ratio = 1f;

        for (int i = 0; i < GameManager.Instance.Blocks.Count; i++)
        {
            if (GameManager.Instance.Blocks[i].TT == TileType.Booster)
            {
                GameManager.Instance.Blocks[i].ChangeOrderInLayer(0);
                DOTween.Kill(GameManager.Instance.Blocks[i], false);
                GameManager.Instance.Blocks[i].myTransform.localScale = Vector3.one * ratio;
            }
        }

        // Balls and ball text return to order 2.
        for (int i = 0; i < GameManager.Instance.BallList.Count; i++)
        {
            GameManager.Instance.BallList[i].ChangeOrderInLayer(2);
        }

        ballTextSortingGroup.sortingOrder = 2;

        APSound.Play("btn");
        IsTutorial = false;
        boosterTutorial.SetActive(false);
    }

    public void OnClickBooster()
    {
        IsTutorial = false;
        // Ends the second booster overlay by passing the tap to the booster handler, then restores
        // the ball draw order.
        GameManager.Instance.boosterHandler.OnClickBooster();

        for (int i = 0; i < GameManager.Instance.BallList.Count; i++)
        {
            GameManager.Instance.BallList[i].ChangeOrderInLayer(2);
        }

        ballTextSortingGroup.sortingOrder = 2;

        boosterTutorial2.SetActive(false);
    }

    public void Release()
    {
        IsTutorial = false;
        DOTween.Kill(hand, false);
        text.gameObject.SetActive(false);
        // Puts the hand back at (0, 95), the start point of the looping move in CoTutorial.
        hand.transform.localPosition = new Vector3(0f, 95f, 0f);
        hand.gameObject.SetActive(false);
        curInfo = null;

        boosterTutorial.SetActive(false);
        boosterTutorial2.SetActive(false);

        // Stops a running step sequence. CoTutorial nulls this field itself before making its own
        // Release call.
        if (tutorialCoroutine != null)
        {
            StopCoroutine(tutorialCoroutine);
            tutorialCoroutine = null;
        }
    }

    public void HideTutorial()
    {
        // Hides only the text and hand; the current step and its coroutine keep running.
        text.gameObject.SetActive(false);
        hand.gameObject.SetActive(false);
    }

    public void NextTutorial()
    {
        // Does nothing when no step is active.
        if (curInfo == null) return;

        curInfo.isDone = true;
    }

    public void OnEscape()
    {
        // Escape on the first booster overlay undoes it the same way as OnClickOK, minus the click
        // sound. Otherwise it advances only a step that allows the back button.
        if (boosterTutorial.activeSelf)
        {
            float ratio = camera.orthographicSize / 5.68f;
            if (ratio > 1) ratio = 1f;

            for (int i = 0; i < GameManager.Instance.Blocks.Count; i++)
            {
                if (GameManager.Instance.Blocks[i].TT == TileType.Booster)
                {
                    GameManager.Instance.Blocks[i].ChangeOrderInLayer(0);
                    DOTween.Kill(GameManager.Instance.Blocks[i], false);
                    GameManager.Instance.Blocks[i].myTransform.localScale = Vector3.one * ratio;
                }
            }

            for (int i = 0; i < GameManager.Instance.BallList.Count; i++)
            {
                GameManager.Instance.BallList[i].ChangeOrderInLayer(2);
            }

            ballTextSortingGroup.sortingOrder = 2;

            IsTutorial = false;
            boosterTutorial.SetActive(false);
        }
        else if (curInfo != null && curInfo.canBackButton)
        {
            NextTutorial();
        }
    }

    IEnumerator CoTutorial()
    {
        float deltatime = 0f;

        // Show Tutorial
        while (tutorialList.Count > 0)
        {
            deltatime = 0f;
            IsTutorial = true;

            curInfo = tutorialList.Dequeue();

            text.gameObject.SetActive(true);
            text.text = curInfo.text;

            hand.gameObject.SetActive(curInfo.isShowHand);
            if (curInfo.isShowHand)
            {
                // Tweens from the hand's current position to the step's target in 1.6 s, looping
                // forever. The hand is the tween id, so Release or a hand-less step can kill it.
                DOTween.To(() => { return hand.localPosition; }, x => hand.localPosition = x, new Vector3(curInfo.handPos.x, curInfo.handPos.y, 0f), 1.6f)
                    .SetId(hand)
                    .SetLoops(-1);
            }
            else
            {
                DOTween.Kill(hand, false);
            }



            while (!curInfo.isDone)
            {
                deltatime += Time.deltaTime;
                // Checked once per frame. With closeTime 2, the step ends on the first frame where
                // accumulated time passes 2 s.
                if (curInfo.closeTime > 0f && curInfo.closeTime < deltatime)
                {
                    NextTutorial();
                }

                yield return new WaitForEndOfFrame();
            }
        }

        // Cleared before Release so Release does not try to stop the coroutine that is calling it.
        tutorialCoroutine = null;
        Release();
    }
}
