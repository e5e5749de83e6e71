/*
 * Drives one editable cell of the level editor grid. It holds a TileData (type, life, move range),
 * shows the type as a sprite and the life as text, and reacts to the mouse and keys while the
 * pointer is over it. Init must run first, because it creates tileData and sets the removed state
 * that ChangeType reads for colouring. A left click paints the editor's selected type, or cycles a
 * life multiplier when the type already matches. A right click marks the cell removed with type
 * -1, and a middle click opens the life input field.
 */
using TMPro;
using UnityEngine;
using Data;
using UnityEngine.UI;

public class EditTile : MonoBehaviour {

    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private GameObject inputField;

    [SerializeField]
    private Sprite[] sprites;

    [SerializeField]
    private SpriteRenderer spriteRenderer;

    [SerializeField]
    private TextMeshPro textLife;

    [SerializeField]
    private LineRenderer lineRenderer;

    public TileData tileData;

    /// <summary>
    /// Life before the click multiplier; a left click on a matching type sets life to baseLife
    /// times mulCount.
    /// </summary>
    private int baseLife;

    private bool isRemove;

    /// <summary>
    /// Cycles 1, 2, 3, then back to 1, so with baseLife 10, repeated matching clicks give 20, 30,
    /// then 10 again.
    /// </summary>
    private int mulCount = 1;

    /// <summary>
    /// Starts at 0.2 so the first click counts at once. Update adds frame time only while it is
    /// below 0.2, and OnMouseOver needs at least 0.1 since the last click, which spaces out the
    /// effects of a held button.
    /// </summary>
    private float deltaTime = 0.2f;

	// Use this for initialization
	public void Init(Camera cam, int type, int life, int moveRange) {
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = cam;

        inputField.SetActive(false);

        if (tileData == null) {
            tileData = new TileData(type, life, moveRange);
        }
        else {
            tileData.type = type;
            tileData.life = life;
            tileData.moveRange = moveRange;
        }

        isRemove = false;
        baseLife = life;
        textLife.text = string.Format("{0}", life);
        // Type -1 means removed: the cell is tinted red, and isRemove stops ChangeType from
        // resetting that tint.
        if (type != -1) {
            spriteRenderer.color = Color.white;
        }
        else {
            isRemove = true;
            spriteRenderer.color = Color.red;
        }

        ChangeType(type);
        UpdateMoveRender();
	}

    public void ChangeLife(int life) {
        baseLife = life;
        tileData.life = life;
        textLife.text = string.Format("{0}", life);
    }

    public void ChangeType(int type) {
        tileData.type = type;
        // A negative type keeps the previous sprite, so only the red colour marks a removed cell.
        if (type >= 0) {
            spriteRenderer.sprite = sprites[type];
        }
        if (isRemove == false) {
            if(type == 13 || type == 12) {
                spriteRenderer.color = Color.blue;
            }
            else {
                spriteRenderer.color = Color.white;
            }
        }
    }
	
    // Update is called once per frame
	void Update () {
		
        if(deltaTime < 0.2f) {
            deltaTime += Time.deltaTime;
        }

	}

    private void OnMouseOver() {

        if(deltaTime >= 0.1f) { 
            if (Input.GetMouseButton(0)) {
                // Left clicks do nothing while the life input field is open.
                if (inputField.activeSelf) {
                    return;
                }
                deltaTime = 0f;
                if(isRemove) {
                    isRemove = false;
                    spriteRenderer.color = Color.white;
                    ChangeType(EditPage.selectType);
                    
                }
                else { //선택 타입이랑 같은가?
                    if (EditPage.selectType != tileData.type) {
                        ChangeType(EditPage.selectType);
                    }
                    else {
                        mulCount++;
                        if (mulCount >= 4) {
                            mulCount = 1;
                        }
                        tileData.life = baseLife * mulCount;
                        textLife.text = string.Format("{0}", tileData.life);
                    }
                }

            }
            else if(Input.GetMouseButton(2)) {
                deltaTime = 0f;
                inputField.SetActive(true);
           }
        }
        // The right button skips the deltaTime check and re-marks the cell removed on every frame
        // it is held.
        if (Input.GetMouseButton(1)) {
            isRemove = true;
            spriteRenderer.color = Color.red;
            ChangeType(-1);
        }

        // The [ and ] keys change moveRange by one with no bound, so it can go negative and the
        // line then points left.
        if(Input.GetKeyUp("[")) {
            tileData.moveRange -= 1;
            UpdateMoveRender();
        } else if(Input.GetKeyUp("]")) {
            tileData.moveRange += 1;
            UpdateMoveRender();
        }
    }

    public void OnValueCanged(string s) {
        int value = tileData.life;
        // Unparseable text keeps the old life. A typed life is also the new base for the click
        // multiplier.
        if (int.TryParse(s, out value)) {
            baseLife = tileData.life = value;
        }
        textLife.text = string.Format("{0}", tileData.life);
        Debug.Log("aaaaaaaaA");
    }

    public void OnEndEvent() {
        inputField.SetActive(false);
    }

    private void UpdateMoveRender() {
        Vector3[] pos = new Vector3[2];
        pos[0] = Vector3.zero;
        // Each move-range step is 0.58 units along x, so range 3 draws a 1.74-unit line starting
        // at (0,0,0).
        pos[1] = new Vector3(tileData.moveRange * 0.58f, 0,0);
        lineRenderer.SetPositions(pos);
    }

}
