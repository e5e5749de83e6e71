/*
 * Controls one row of the level editor: an input field beside the row sets the life of every
 * EditTile it was given. The first Init overload pushes its life onto the cells at once; the
 * second only shows the stored life and leaves the cells as they are. When editing ends, a parsed
 * integer is applied to the cells, and text that does not parse changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineTile : MonoBehaviour {

    [SerializeField]
    private Canvas canvas;


    [SerializeField]
    private InputField inputField;

    private EditTile[] editTiles;

    private int life = 10;

    public void Init(Camera cam, int life, EditTile[] editTiles) {
        this.life = life;
        inputField.text = string.Format("{0}", life);

        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = cam;

        this.editTiles = editTiles;
        ChangeLinkTiles(life);
    }

    public void Init(Camera cam, EditTile[] editTiles) {
        inputField.text = string.Format("{0}", life);

        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = cam;

        this.editTiles = editTiles;
    }

    public void ChangeLife(int value) {

        life = value;
        inputField.text = string.Format("{0}", value);
        ChangeLinkTiles(value);
    }

    public void OnChanged(string value) {
    }

    public void OnEndEdit(string value) {
        int result = 0;
        if(int.TryParse(value, out result)) {
            ChangeLinkTiles(result);
        }
    }

    /// <summary>
    /// editTiles is only set by Init, so this needs Init to have run.
    /// </summary>
    private void ChangeLinkTiles(int value) {
        for(int i = 0; i <editTiles.Length;i++ ) {
            editTiles[i].ChangeLife(value);
        }
    }
}
