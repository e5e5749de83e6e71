/*
 * Runs an in-editor level designer that edits, counts and stores levels as numbered JSON text
 * files. Load and Load(int) read a file and copy its values into the fields and input boxes, then
 * rebuild the board through editorManager. The end-edit handlers only change fields, and nothing
 * reaches disk until Save writes the board tiles and those fields back to the file for levelIndex.
 * Update recounts the board's tiles by type every frame, and CoSaveCSV relies on that recount
 * after each load to build a spreadsheet of all levels. OnClickPlay plays the file as saved, not
 * the board as edited.
 */
using Alpha;
using PriveLio;
using Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditPage : APPageHandler
{
    /// <summary>
    /// Owns the board: its tileList is read by Update and Save, and it is rebuilt or changed
    /// through MakeBoard, ChangeBoard, RemoveBoard and ChangeAllLife.
    /// </summary>
    [SerializeField]
    private EditorManager editorManager;
    [SerializeField]
    private InputField inputBallCount;
    [SerializeField]
    private InputField inputStar1;
    [SerializeField]
    private InputField inputStar2;
    [SerializeField]
    private InputField inputStar3;
    [SerializeField]
    private InputField inputHeight;
    [SerializeField]
    private InputField level;
    [SerializeField]
    private InputField reward;
    [SerializeField]
    private TextMeshProUGUI avgBlock;
    [SerializeField]
    private TextMeshProUGUI blockCount;
    /// <summary>
    /// The level-wide values written by Save; they are set by the end-edit handlers and by a load.
    /// </summary>
    private int rewardCount = 0;
    private int ballCount = 0;
    private int star1Score = 0;
    private int star2Score = 0;
    private int star3Score = 0;
    /// <summary>
    /// One-based number of the level file that Load and Save use; as a serialized field, its
    /// starting value can be set in the inspector.
    /// </summary>
    [SerializeField]
    private int levelIndex = 1;
    /// <summary>
    /// Row count passed to the board builder; OnDidEnter resets it to 11 before loading.
    /// </summary>
    private int height = 11;
    /// <summary>
    /// The counters below are rebuilt from scratch by Update each frame and read back by CoSaveCSV
    /// after each level it loads.
    /// </summary>
    private int totalBlock = 0;
    private int totalLife = 0;
    private int normalCount = 0;
    private int ldCount = 0;
    private int luCount = 0;
    private int rdCount = 0;
    private int ruCount = 0;
    private int rowHitCount = 0;
    private int columnHitCount = 0;
    private int moveupCount = 0;
    private int fixedCount = 0;
    private int infinityfixedCount = 0;
    private int coCount = 0;
    private int ccCount = 0;
    private int fcoCount = 0;
    private int fccCount = 0;
    private int bombCount = 0;
    private int balladdCount = 0;
    private int boosterCount = 0;

    /// <summary>
    /// Tile type picked in the palette, stored as the int of a TileType; it is static, so one value
    /// is shared. OnDidEnter resets it to Normal.
    /// </summary>
    public static int selectType = 0;

    /// <summary>
    /// Skips all work while the board has no tiles, so both texts keep their last values. Example:
    /// tiles Normal life 3, Normal life 4 and RowHit give totalBlock 2, totalLife 7 and a life
    /// average of 3, because the division is integer.
    /// </summary>
    void Update()
    {
        if (editorManager.tileList.Count > 0)
        {
            totalBlock = 0;
            totalLife = 0;
            normalCount = 0;
            ldCount = 0;
            luCount = 0;
            rdCount = 0;
            ruCount = 0;
            rowHitCount = 0;
            columnHitCount = 0;
            moveupCount = 0;
            fixedCount = 0;
            infinityfixedCount = 0;
            coCount = 0;
            ccCount = 0;
            fcoCount = 0;
            fccCount = 0;
            bombCount = 0;
            balladdCount = 0;
            boosterCount = 0;
            // A type value matched by none of the branches falls through to the totals, the same
            // as the listed counted types.
            for (int i = 0; i < editorManager.tileList.Count; i++)
            {
                if (editorManager.tileList[i].tileData.type == (int)TileType.Normal)
                {
                    normalCount++;
                }                
                else if (editorManager.tileList[i].tileData.type == (int)TileType.LD)
                {
                    ldCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.LU)
                {
                    luCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.RD)
                {
                    rdCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.RU)
                {
                    ruCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.RowHit)
                {
                    // Types that end with continue are counted by type but left out of totalBlock
                    // and totalLife, and so out of the life average.
                    rowHitCount++;
                    continue;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.ColumnHit)
                {                    
                    columnHitCount++;
                    continue;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.MoveUp)
                {
                    moveupCount++;
                    continue;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.Fixed)
                {
                    fixedCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.Infinity)
                {
                    infinityfixedCount++;
                    continue;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.Co)
                {
                    coCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.Cc)
                {
                    ccCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.Fco)
                {
                    fcoCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.Fcc)
                {
                    fccCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.Bomb)
                {                    
                    bombCount++;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.BallAdd)
                {                    
                    balladdCount++;
                    continue;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.Booster)
                {
                    boosterCount++;
                    continue;
                }
                else if (editorManager.tileList[i].tileData.type == (int)TileType.None)
                {
                    continue;
                }
                // Reached for Normal, LD, LU, RD, RU, Fixed, Co, Cc, Fco, Fcc, Bomb and any
                // unlisted value.
                totalBlock++;
                totalLife += editorManager.tileList[i].tileData.life;
            }
            // Guards the division. When every tile is a skipped type, avgBlock keeps its previous
            // text.
            if (totalBlock > 0)
            {
                avgBlock.text = string.Format("total:{0}\nlife avg:{1}", totalBlock, totalLife/totalBlock);
            }
            blockCount.text = string.Format("normal:{0}\nld:{1}\nlu:{2}\nrd:{3}\nru:{4}\nrowhit:{5}\ncolumnhit:{6}\nmoveup:{7}\nfixed:{8}\ninfinityfixed:{9}\nco:{10}\ncc:{11}\nfco:{12}\nfcc:{13}\nbomb:{14}\nballadd:{15}\nbooster:{16}", normalCount, ldCount, luCount, rdCount, ruCount, rowHitCount, columnHitCount, moveupCount, fixedCount, infinityfixedCount, coCount, ccCount, fcoCount, fccCount, bombCount, balladdCount, boosterCount);
        }
    }

    public override void OnWillEnter(object param)
    {

    }

    /// <summary>
    /// Resets the editable values and then loads levelIndex. If that file is missing, Load returns
    /// early, so these defaults stay, no board is built, and the input boxes keep whatever text
    /// they showed.
    /// </summary>
    public override void OnDidEnter(object param)
    {
        ballCount = 0;
        star1Score = 0;
        star2Score = 0;
        star3Score = 0;
        height = 11;
        selectType = (int)TileType.Normal;
        rewardCount = 0;
        level.text = string.Format("{0}", levelIndex);
        Load();
    }

    /// <summary>
    /// Tears the board down as the page starts to leave.
    /// </summary>
    public override void OnWillLeave()
    {
        editorManager.RemoveBoard();
    }

    public override void OnDidLeave()
    {

    }

    /// <summary>
    /// Reads the saved file rather than the board, so unsaved edits are not played, and a missing
    /// file does nothing. Each tile is rebuilt from its type, life and moveRange into a new
    /// Data.TileData list.
    /// </summary>
    public void OnClickPlay()
    {
        LevelData _data = LoadForPlay();
        if (_data == null)
        {
            return;
        }
        Data.LevelData data = new Data.LevelData();
        data.ballCount = _data.ballCount;
        data.height = _data.height;
        data.index = _data.index;
        data.key = _data.key;
        data.reward = _data.reward;        
        data.star1 = _data.star1;
        data.star2 = _data.star2;
        data.star3 = _data.star3;
        data.tiles = new List<Data.TileData>();
        for (int i = 0; i < _data.tiles.Count; i++)
        {
            data.tiles.Add(new Data.TileData(_data.tiles[i].type, _data.tiles[i].life, _data.tiles[i].moveRange));
        }
        APPageManager.Change("PlayPage", data);
    }

    public void OnClickSave()
    {
        Save();
    }

    public void OnClickLoad()
    {
        Load();
    }

    /// <summary>
    /// Steps back one level, never below 1. If that file is missing, the label shows the new number
    /// while the board keeps the previous level.
    /// </summary>
    public void OnClickPrevLevelLoad()
    {
        levelIndex--;
        if (levelIndex <= 0)
        {
            levelIndex = 1;
        }        
        level.text = string.Format("{0}", levelIndex);
        Load();
    }

    /// <summary>
    /// Clamps to the highest consecutive existing file, one below the first missing index, and
    /// not below 1.
    /// </summary>
    public void OnClickNextLevelLoad()
    {
        // Example: with files 1 to 7 present, GetNextLevelIndex returns 8, so stepping from 7 to 8
        // falls back to 7. With no files it returns 1, and Max(0, 1) keeps 1.
        levelIndex++;
        int index = GetNextLevelIndex();

        if (levelIndex >= index)
        {
            levelIndex = Mathf.Max(index - 1, 1);
        }
        level.text = string.Format("{0}", levelIndex);
        Load();
    }

    public void OnClickMakeBoard()
    {
        // Points levelIndex at the first free file number, so a later Save creates a new file
        // instead of overwriting; the board is built from height alone, with no tile data.
        levelIndex = GetNextLevelIndex();
        level.text = string.Format("{0}", levelIndex);
        editorManager.MakeBoard(PageCamera, height);
    }   

    /// <summary>
    /// Non-numeric text is ignored and the field keeps its previous value; nothing is written until
    /// Save. The next handlers follow the same pattern.
    /// </summary>
    public void OnBallCountEndEdit(string value)
    {
        int input;
        if (int.TryParse(value, out input))
        {
            ballCount = input;
        }
    }

    public void OnRewardEndEdit(string value)
    {
        int input;
        if (int.TryParse(value, out input))
        {
            rewardCount = input;
        }
    }

    public void OnStar1EndEdit(string value)
    {
        int input;
        if (int.TryParse(value, out input))
        {
            star1Score = input;
        }
    }

    public void OnStar2EndEdit(string value)
    {
        int input;
        if (int.TryParse(value, out input))
        {
            star2Score = input;
        }
    }

    public void OnStar3EndEdit(string value)
    {
        int input;
        if (int.TryParse(value, out input))
        {
            star3Score = input;
        }
    }

    /// <summary>
    /// Life is pushed straight onto the board tiles and is not kept in a field, so it takes effect
    /// through their tileData when saved.
    /// </summary>
    public void OnLifeEndEdit(string value)
    {
        int input;
        if (int.TryParse(value, out input))
        {
            editorManager.ChangeAllLife(input);
        }
    }

    public void OnHeightEndEdit(string value)
    {
        int input;
        if (int.TryParse(value, out input))
        {
            height = input;
        }
    }

    /// <summary>
    /// Only changes the index, with no load and no lower clamp, unlike the previous-level button.
    /// </summary>
    public void OnLevelEndEdit(string value)
    {
        int input = 1;
        if (int.TryParse(value, out input))
        {
            levelIndex = input;
        }        
    }

    /// <summary>
    /// Applies the stored height to the board; OnHeightEndEdit on its own does not resize it.
    /// </summary>
    public void OnChangeHeight()
    {
        editorManager.ChangeBoard(PageCamera, height);
    }

    public void OnClickObstacles(GameObject go)
    {
        // The button's GameObject name must match a TileType member name exactly, or Enum.Parse
        // throws an ArgumentException.
        selectType = (int)(TileType)Enum.Parse(typeof(TileType), go.name);
    }

    /// <summary>
    /// Collects each tile's tileData in board order and serializes it together with height,
    /// ballCount, the three star scores and reward. The file for levelIndex is overwritten.
    /// File.WriteAllText throws if the levels folder does not exist.
    /// </summary>
    private void Save()
    {
        List<TileData> tileData = new List<TileData>();
        for (int i = 0; i < editorManager.tileList.Count; i++)
        {
            tileData.Add(editorManager.tileList[i].tileData);
        }
        string jsondata = JsonUtility.ToJson(new LevelData() { tiles = tileData, height = height, ballCount = ballCount, star1 = star1Score, star2 = star2Score, star3 = star3Score, reward = rewardCount});
        string path = GetFilePath();
        string file = string.Format("{0}/{1}.txt", path, levelIndex);
        File.WriteAllText(file, jsondata);
    }
    public void SaveCSV()
    {
        // Runs the export as a coroutine on this component so it can wait between loads.
        StartCoroutine(CoSaveCSV());
    }

    /// <summary>
    /// Coroutine that loads each level in turn and writes one CSV row per level to
    /// Data/text/level.csv, then loads the current level again.
    /// </summary>
    private IEnumerator CoSaveCSV()
    {
        // The header has 17 columns, and each row below must fill the same positions in the same
        // order.
        List<string[]> rowData = new List<string[]>();
        string[] titles = new string[17];
        titles[0] = "level_index";
        titles[1] = "height";
        titles[2] = "ballCount";
        titles[3] = "rowhitCount";
        titles[4] = "columhitCount";
        titles[5] = "moveupCount";
        titles[6] = "fixedCount";
        titles[7] = "infinityfixedCount";
        titles[8] = "coCount";
        titles[9] = "ccCount";
        titles[10] = "fcoCount";        
        titles[11] = "fccCount";
        titles[12] = "bombCount";
        titles[13] = "balladdCount";
        titles[14] = "boosterCount";
        titles[15] = "totalLife";
        titles[16] = "avgLife";
        rowData.Add(titles);

        // Covers only the unbroken run of files from 1; any level after a gap is left out.
        int lastLevel = GetNextLevelIndex();
        for (int i = 1; i < lastLevel; i++)
        {
            Load(i);
            // The pause lets Update run on the newly built board, so the counters read below
            // belong to level i. height and ballCount come straight from Load.
            yield return new WaitForSeconds(0.1f);
            string[] datas = new string[17];
            datas[0] = i.ToString();
            datas[1] = height.ToString();
            datas[2] = ballCount.ToString();
            datas[3] = rowHitCount.ToString();
            datas[4] = columnHitCount.ToString();
            datas[5] = moveupCount.ToString();
            datas[6] = fixedCount.ToString();
            datas[7] = infinityfixedCount.ToString();
            datas[8] = coCount.ToString();
            datas[9] = ccCount.ToString();
            datas[10] = fcoCount.ToString();
            datas[11] = fccCount.ToString();
            datas[12] = bombCount.ToString();
            datas[13] = balladdCount.ToString();
            datas[14] = boosterCount.ToString();
            datas[15] = totalLife.ToString();
            // Uses the same truncating integer average as Update, with 0 when no counted blocks
            // exist.
            datas[16] = (totalBlock > 0 ? totalLife / totalBlock : 0).ToString();
            rowData.Add(datas);
        }
        // Puts the current level back on the board, so a later save writes its own file.
        Load();

        // Copies the rows into a jagged array and joins each row with commas; no value is quoted.
        string[][] output = new string[rowData.Count][];

        for (int i = 0; i < output.Length; i++)
        {
            output[i] = rowData[i];
        }

        int length = output.GetLength(0);
        string delimiter = ",";

        StringBuilder sb = new StringBuilder();

        for (int index = 0; index < length; index++)
            sb.AppendLine(string.Join(delimiter, output[index]));

        // A fixed path under the data folder that does not depend on the postfix, unlike the level
        // files.
        string filePath = Application.dataPath + "/Data/text/level.csv";

        // CreateText replaces any existing file. WriteLine after the AppendLine calls adds one
        // more line break, so the file ends with an empty line.
        StreamWriter outStream = File.CreateText(filePath);
        outStream.WriteLine(sb);
        outStream.Close();
    }

    /// <summary>
    /// Builds the same path as GetFilePath plus "/&lt;levelIndex&gt;.txt". A missing file returns
    /// silently and changes nothing.
    /// </summary>
    private void Load()
    {
        string path;
        if (string.IsNullOrEmpty(DataContainer<Root>.GetPostfix()))
        {
            path = Application.dataPath + "/Data/text/levels/" + levelIndex.ToString() + ".txt";
        }
        else
        {
            path = Application.dataPath + "/Data/text/" + DataContainer<Root>.GetPostfix() + "/levels/" + levelIndex.ToString() + ".txt";
        }
        if (!File.Exists(path))
        {
            return;
        }
        using (StreamReader sr = new StreamReader(path))
        {
            string jsondata = sr.ReadToEnd();
            LevelData data = JsonUtility.FromJson<LevelData>(jsondata);
            height = data.height;
            ballCount = data.ballCount;
            star1Score = data.star1;
            star2Score = data.star2;
            star3Score = data.star3;
            rewardCount = data.reward;

            inputBallCount.text = string.Format("{0}", ballCount);
            inputStar1.text = string.Format("{0}", star1Score);
            inputStar2.text = string.Format("{0}", star2Score);
            inputStar3.text = string.Format("{0}", star3Score);
            inputHeight.text = string.Format("{0}", height);
            reward.text = string.Format("{0}", rewardCount);
            editorManager.MakeBoard(PageCamera, height, data.tiles);
        }
    }

    /// <summary>
    /// Same as Load but for the given index, leaving levelIndex untouched, so Save still targets
    /// the current level.
    /// </summary>
    private void Load(int _levelIndex)
    {
        string path;
        if (string.IsNullOrEmpty(DataContainer<Root>.GetPostfix()))
        {
            path = Application.dataPath + "/Data/text/levels/" + _levelIndex.ToString() + ".txt";
        }
        else
        {
            path = Application.dataPath + "/Data/text/" + DataContainer<Root>.GetPostfix() + "/levels/" + _levelIndex.ToString() + ".txt";
        }
        if (!File.Exists(path))
        {
            return;
        }
        using (StreamReader sr = new StreamReader(path))
        {
            string jsondata = sr.ReadToEnd();
            LevelData data = JsonUtility.FromJson<LevelData>(jsondata);
            height = data.height;
            ballCount = data.ballCount;
            star1Score = data.star1;
            star2Score = data.star2;
            star3Score = data.star3;
            rewardCount = data.reward;

            inputBallCount.text = string.Format("{0}", ballCount);
            inputStar1.text = string.Format("{0}", star1Score);
            inputStar2.text = string.Format("{0}", star2Score);
            inputStar3.text = string.Format("{0}", star3Score);
            inputHeight.text = string.Format("{0}", height);
            reward.text = string.Format("{0}", rewardCount);
            editorManager.MakeBoard(PageCamera, height, data.tiles);
        }
    }

    /// <summary>
    /// Parses the file for levelIndex without touching the board, the fields or the input boxes;
    /// returns null when the file does not exist.
    /// </summary>
    private LevelData LoadForPlay()
    {
        string path;
        if (string.IsNullOrEmpty(DataContainer<Root>.GetPostfix()))
        {
            path = Application.dataPath + "/Data/text/levels/" + levelIndex.ToString() + ".txt";
        }
        else
        {
            path = Application.dataPath + "/Data/text/" + DataContainer<Root>.GetPostfix() + "/levels/" + levelIndex.ToString() + ".txt";
        }
        if (!File.Exists(path))
        {
            return null;
        }
        using (StreamReader sr = new StreamReader(path))
        {
            string jsondata = sr.ReadToEnd();
            LevelData data = JsonUtility.FromJson<LevelData>(jsondata);
            return data;
        }
    }

    /// <summary>
    /// The levels folder sits directly under Data/text, or under a subfolder named by the postfix
    /// when one is set.
    /// </summary>
    private static string GetFilePath()
    {
        string path;
        if (string.IsNullOrEmpty(DataContainer<Root>.GetPostfix()))
        {
            path = Application.dataPath + "/Data/text/levels";
        }
        else
        {
            path = Application.dataPath + "/Data/text/" + DataContainer<Root>.GetPostfix() + "/levels";
        }
        return path;
    }

    /// <summary>
    /// Probes 1.txt, 2.txt and so on and returns the first missing number. Example: files 1, 2, 3
    /// and 5 give 4, so levels after a gap are not counted.
    /// </summary>
    private static int GetNextLevelIndex()
    {
        int index = 1;
        string path;
        if (string.IsNullOrEmpty(DataContainer<Root>.GetPostfix()))
        {
            path = Application.dataPath + "/Data/text/levels/" + index.ToString() + ".txt";
        }
        else
        {
            path = Application.dataPath + "/Data/text/" + DataContainer<Root>.GetPostfix() + "/levels/" + index.ToString() + ".txt";
        }
        while (File.Exists(path))
        {
            index++;
            if (string.IsNullOrEmpty(DataContainer<Root>.GetPostfix()))
            {
                path = Application.dataPath + "/Data/text/levels/" + index.ToString() + ".txt";
            }
            else
            {
                path = Application.dataPath + "/Data/text/" + DataContainer<Root>.GetPostfix() + "/levels/" + index.ToString() + ".txt";
            }
        }
        return index;
    }
 }
