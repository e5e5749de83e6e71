/*
 * BombBlock is a CBlock that, once a hit leaves its life at zero or below, plays a sound, removes
 * the removable blocks in its own row of GameManager's slot array and places a pooled FireLine
 * effect at its position. Hide and Show switch the spark object together with the base visuals.
 */
using UnityEngine;
using Alpha;

public class BombBlock : CBlock
{
    [SerializeField] GameObject spark;

    /// <summary>
    /// The empty body means no base SetInfo logic runs for bombs.
    /// </summary>
    public override void SetInfo()
    {
        return;
    }

    public override void Hide()
    {
        base.Hide();
        spark.SetActive(false);
    }

    public override void Show()
    {
        base.Show();
        spark.SetActive(true);
    }

    public override void OnCollistion(Collision2D collision)
    {
        // The base handler runs first, so the life check below sees the value after this hit.
        base.OnCollistion(collision);

        if (life <= 0)
        {
            APSound.Play("bomb");

            CBlock block = null;
            // Heights start at -5, so Height + 5 is the row from 0. Example: Width 11, Height -3,
            // x 4 gives tx 26 and row start 22.
            int tx = (Height + 5) * Singleton<GameManager>.Instance.Width + x;
            int startIndex = tx - (tx % Singleton<GameManager>.Instance.Width);
            // Clears the whole row from its start.
            for (int i = startIndex; i < startIndex + Singleton<GameManager>.Instance.Width; ++i)
            {
                block = Singleton<GameManager>.Instance.Slots[i].Block;

                if (block == null)          continue;
                // Skips the bomb itself, which also sits in this row.
                if (this == block)          continue;
                if (block.IsRemove)         continue;
                // Item, special and fixed tiles are not destroyed by the blast.
                if (block.TT == TileType.Cc)        continue;
                if (block.TT == TileType.Fcc)       continue;
                if (block.TT == TileType.RowHit)    continue;
                if (block.TT == TileType.ColumnHit) continue;
                if (block.TT == TileType.MoveUp)    continue;
                if (block.TT == TileType.Infinity) continue;
                if (block.TT == TileType.BallAdd)   continue;
                if (block.TT == TileType.Booster)   continue;
                
                block.RemoveBlock();
            }

            GameObject fireLine = Singleton<ObjectPoolManager>.Instance.GetObject("FireLine");
            fireLine.transform.position = myTransform.position;
            // Rotation is reset on every use, so the effect always appears unrotated.
            fireLine.transform.localEulerAngles = Vector3.zero;
        }
    }
}
