/*
 * Builds and edits the level editor board. The board is a grid 11 cells wide, stored row by row in
 * tileList, plus one LineTile per row in lineList, each bound to that row's 11 cells. MakeBoard
 * rebuilds everything, either with defaults or from saved TileData; ChangeBoard adds or removes
 * whole rows at the high end; RemoveBoard destroys it all. Index i in tileList maps to column i %
 * 11 and row i / 11, so both lists must stay in step with height for the row ranges to line up.
 * The mouse wheel scrolls the whole board vertically.
 */
using System.Collections.Generic;
using UnityEngine;
using Data;

public class EditorManager : MonoBehaviour {

    [SerializeField]
    private GameObject editTilePrefab;

    [SerializeField]
    private GameObject lineTilePrefab;

    [SerializeField]
    private Transform tiles;

    /// <summary>
    /// Row-major order: row r occupies indices r*11 through r*11+10.
    /// </summary>
    public List<EditTile> tileList = new List<EditTile>();

    public List<LineTile> lineList = new List<LineTile>();

    private const int width = 11;

    /// <summary>
    /// Row count of the current board; ChangeBoard compares the requested height against it to
    /// decide whether to add or remove rows.
    /// </summary>
    private int height;

    private void Update() {
        // Wheel up moves the board down and wheel down moves it up, by 10 units per second of
        // frame time, with no limit.
        if(Input.GetAxis("Mouse ScrollWheel") > 0 ) {
            tiles.Translate(0,-Time.deltaTime*10, 0);
        }
        else if(Input.GetAxis("Mouse ScrollWheel") < 0 ) {
            tiles.Translate(0, Time.deltaTime*10,  0);
        }
    }

    // Use this for initialization
    public void MakeBoard (Camera cam, int height) {

        RemoveBoard();

        this.height = height;
        EditTile editTile = null;
        // Every cell starts with type 0, life 10 and move range 0.
        for(int i = 0; i < width*height; i++) {
            editTile = Instantiate(editTilePrefab).GetComponent<EditTile>();
            editTile.gameObject.transform.parent = tiles;
            editTile.gameObject.transform.localScale = Vector3.one * 0.7f;
            editTile.gameObject.transform.localEulerAngles = Vector3.zero;

            int x = i % width;
            int y = i / width;
            float heightPos = 0.42f;
            // Columns are 0.4 apart starting at -1.7, so column 0 sits at -1.7 and column 10 at
            // 2.3; rows are 0.42 apart starting at y 0.
            editTile.gameObject.transform.localPosition = new Vector3(x*0.4f-1.7f, y* heightPos, 0);
            editTile.Init(cam, 0, 10, 0);
            tileList.Add(editTile);
        }

        LineTile lineTile = null;
        for (int i = 0; i < height; i++) {
            lineTile = Instantiate(lineTilePrefab).GetComponent<LineTile>();
            lineTile.gameObject.transform.parent = tiles;
            lineTile.gameObject.transform.localScale = Vector3.one*1.2f;
            lineTile.gameObject.transform.localEulerAngles = Vector3.zero;

            float heightPos = 0.42f;
            lineTile.gameObject.transform.localPosition = new Vector3(-2.4f, i * heightPos, 0);
            // Each row's LineTile receives an array of that row's cells (row 2 gets indices 22 to
            // 32), and this Init overload pushes life 10 onto all of them.
            lineTile.Init(cam, 10, tileList.GetRange(i * width, width).ToArray());
            lineList.Add(lineTile);
        }
    }

    /// <summary>
    /// Reads datas[i] for every i below 11 * height in row order, so a shorter list throws an index
    /// error.
    /// </summary>
    public void MakeBoard(Camera cam, int height, List<TileData> datas) {

        RemoveBoard();

        this.height = height;
        EditTile editTile = null;
        for (int i = 0; i < width * height; i++) {
            editTile = Instantiate(editTilePrefab).GetComponent<EditTile>();
            editTile.gameObject.transform.parent = tiles;
            editTile.gameObject.transform.localScale = Vector3.one * 0.7f;
            editTile.gameObject.transform.localEulerAngles = Vector3.zero;

            int x = i % width;
            int y = i / width;
            float heightPos = 0.42f;
            editTile.gameObject.transform.localPosition = new Vector3(x * 0.4f - 1.7f, y * heightPos, 0);
            editTile.Init(cam, datas[i].type, datas[i].life, datas[i].moveRange);
            tileList.Add(editTile);
        }

        LineTile lineTile = null;
        for (int i = 0; i < height; i++) {
            lineTile = Instantiate(lineTilePrefab).GetComponent<LineTile>();
            lineTile.gameObject.transform.parent = tiles;
            lineTile.gameObject.transform.localScale = Vector3.one * 1.2f;
            lineTile.gameObject.transform.localEulerAngles = Vector3.zero;

            float heightPos = 0.42f;
            lineTile.gameObject.transform.localPosition = new Vector3(-2.4f, i * heightPos, 0);
            // Uses the Init overload that pushes no life, so the lives loaded per cell are kept.
            lineTile.Init(cam, tileList.GetRange(i * width, width).ToArray());
            lineList.Add(lineTile);
        }
    }

    public void ChangeBoard(Camera cam, int height) {

        //내려가면 타일 지우기
        if (this.height > height) {
            int value = this.height - height;

            // Shrinking by value rows removes the last 11 * value cells. Going from 5 rows to 3
            // starts at Count 55, so removeIndex is 32 and indices 54 down to 33 are removed.
            int removeIndex = tileList.Count - 1 - (width * value);
            for (int i = tileList.Count - 1; i > removeIndex; i--) {
                Destroy(tileList[i].gameObject);
                tileList.RemoveAt(i);
            }

            // Then removes the last value line tiles in the same way.
            removeIndex = lineList.Count - 1 - value;
            for (int i = lineList.Count - 1; i > removeIndex; i--) {
                Destroy(lineList[i].gameObject);
                lineList.RemoveAt(i);
            }
        }
        else if(this.height < height) {
            int value = height - this.height;
            // New cells continue the row-major indexing from the current count, so they fill the
            // next rows up.
            int maxIndex = tileList.Count + value * width;
            EditTile editTile = null;
            for (int i = tileList.Count; i < maxIndex; i++) {
                editTile = Instantiate(editTilePrefab).GetComponent<EditTile>();
                editTile.gameObject.transform.parent = tiles;
                editTile.gameObject.transform.localScale = Vector3.one * 0.7f;
                editTile.gameObject.transform.localEulerAngles = Vector3.zero;

                int x = i % width;
                int y = i / width;
                float heightPos = 0.42f;
                editTile.gameObject.transform.localPosition = new Vector3(x * 0.4f - 1.7f, y * heightPos, 0);
                // Added rows get the default values, and their LineTiles below push no life onto
                // them.
                editTile.Init(cam, 0, 10, 0);
                tileList.Add(editTile);
            }

            maxIndex = lineList.Count + value;
            LineTile lineTile = null;
            for (int i = lineList.Count; i < maxIndex; i++) {
                lineTile = Instantiate(lineTilePrefab).GetComponent<LineTile>();
                lineTile.gameObject.transform.parent = tiles;
                lineTile.gameObject.transform.localScale = Vector3.one * 1.2f;
                lineTile.gameObject.transform.localEulerAngles = Vector3.zero;

                float heightPos = 0.42f;
                lineTile.gameObject.transform.localPosition = new Vector3(-2.4f, i * heightPos, 0);
                // GetRange reads the cells added just above, so the cell loop must run before this
                // one.
                lineTile.Init(cam, tileList.GetRange(i * width, width).ToArray());
                lineList.Add(lineTile);
            }
        }

        this.height = height;
    }

    /// <summary>
    /// Each LineTile passes the value on to every cell in its row, so the whole board gets one
    /// life.
    /// </summary>
    public void ChangeAllLife(int value) {
        for(int i = 0; i < lineList.Count; i++) {
            lineList[i].ChangeLife(value);
        }
    }

    /// <summary>
    /// Destroy takes effect later in the frame while the lists are cleared at once, so MakeBoard
    /// can refill them straight after this call.
    /// </summary>
    public void RemoveBoard() {
        for (int i = 0; i < tileList.Count; i++) {
            Destroy(tileList[i].gameObject);
        }

        for (int i = 0; i < lineList.Count; i++) {
            Destroy(lineList[i].gameObject);
        }

        tileList.Clear();
        lineList.Clear();
    }

}
