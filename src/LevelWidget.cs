/*
 * Shows one level button on the level-select map: its number, the stars earned, a lock, a reward
 * marker and a path arrow toward the next level. Init reads the player's progress and the pack's
 * level list from DataContainer to decide what is shown. A click raises the static OnClickWidget
 * event with this level's data. The widget is flipped vertically when it wakes, and its arrow and
 * pudding objects are shown only while it is visible to a camera.
 */
using TMPro;
using UnityEngine;

public class LevelWidget : MonoBehaviour {

    [SerializeField]
    private GameObject[] stars;

    [SerializeField]
    private TextMeshProUGUI textLevel;

    [SerializeField]
    private GameObject goLock;

    [SerializeField]
    private GameObject[] arrows;

    [SerializeField]
    private PuddingAnimation puddingAnimation;

    [SerializeField]
    private GameObject arrow;

    [SerializeField]
    private GameObject pudding;
    [SerializeField]
    private GameObject ruby;

    public RectTransform myRectTransform { get; private set; }
    public Transform myTransform { get; private set; }

    private bool isLock = false;

    private Data.LevelData levelData;


    private void Awake() {
        myRectTransform = GetComponent<RectTransform>();
        myTransform = transform;

        myTransform.localScale = new Vector3(1, -1, 1);
        myTransform.localEulerAngles = Vector3.zero;
    }

    public void Init(int orderIndex, int levelIndex, Data.LevelData levelData) {
        puddingAnimation.enabled = true;

        this.levelData = levelData;

        textLevel.text = string.Format("{0}", levelIndex+1);
        goLock.SetActive(false);

        // arrows is indexed with the stars count, so it must have at least as many entries as
        // stars.
        for (int i = 0; i < stars.Length; i++) {
            arrows[i].SetActive(false);
            stars[i].SetActive(false);
        }

        // A level is locked when its index is past the player's current level index; a cleared
        // level ignores the lock when displayed.
        isLock = DataContainer<Data.Root>.Data.gameData.record.currentLevelIndex < levelIndex;
        ruby.SetActive(levelData.reward > 0);
        if (levelData.record.isClear) {
            // starCount must not exceed the number of star objects.
            for (int i = 0; i < levelData.record.starCount; i++) {
                stars[i].SetActive(true);
            }

            puddingAnimation.enabled = false;
            ruby.SetActive(false);
        }
        else {
            goLock.SetActive(isLock);
            puddingAnimation.enabled = !isLock;
        }

        // The pack's last level gets no arrow. Every fifth level uses arrows[2]. Other levels pick
        // arrows[1] or arrows[0] by whether orderIndex falls in an even or odd group of five;
        // orderIndex 7 is in group 1, so it gets arrows[0].
        if (levelIndex < DataContainer<Data.Root>.Data.pack.levels.Count-1) {
            if ((levelIndex + 1) % 5 == 0) {
                arrows[2].SetActive(true);
            }
            else {
                if ((orderIndex / 5) % 2 == 0)
                    arrows[1].SetActive(true);
                else
                    arrows[0].SetActive(true);
            }

        }
        ShowText(!isLock);
    }


    private void ShowText(bool isShow) {
        textLevel.gameObject.SetActive(isShow);
    }

    private void OnBecameVisible() {
        arrow.SetActive(true);
        pudding.SetActive(true);
    }

    private void OnBecameInvisible() {
        arrow.SetActive(false);
        pudding.SetActive(false);
    }

    public void OnClickLevelWidget() {
        // Locked levels ignore clicks unless the profile's cheat flag is on.
        if (isLock && PriveLio.Profile.IsEnableCheat == false)
            return;
        
        if (OnClickWidget != null)
            OnClickWidget(levelData);
    }

    public static System.Action<Data.LevelData> OnClickWidget = null;

}
