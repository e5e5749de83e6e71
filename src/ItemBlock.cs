using UnityEngine;
using Alpha;

/// <summary>
/// RowHit, ColumnHit and MoveUp items: a passing ball hits every other block of the row or column,
/// or is sent upward. They stay on the board until they fall out at height -5.
/// </summary>
public class ItemBlock : CBlock
{
    public override void SetInfo()
    {
        life = 1;
    }

    public override void OnTrigger(Collider2D collider)
    {
        if (isRemove)
        {
            return;
        }

        if (TT == TileType.MoveUp)
        {
            Ball ball = collider.gameObject.GetComponent<Ball>();
            if (ball != null)
            {
                ball.MoveToUp();
            }
            return;
        }

        HitLine(TT == TileType.RowHit);
    }

    public override void OnCollistion(Collision2D collision)
    {
        return;
    }

    public override void MoveDown()
    {
        base.MoveDown();
        if (Height == -5)
        {
            isRemove = true;
            Singleton<GameManager>.Instance.RemoveBlock(this);
        }
    }

    /// <summary>
    /// Each visible block of the line is hit once, as a ball would (so a bomb blasts), and a pooled
    /// "ItemLine" shows along it.
    /// </summary>
    private void HitLine(bool isRow)
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        int width = gameManager.Width;
        int count = isRow ? width : gameManager.Slots.Count / width;

        for (int i = 0; i < count; i++)
        {
            int index = isRow ? (Height + 5) * width + i : i * width + x;
            CBlock block = gameManager.Slots[index].Block;

            if (block == null)      continue;
            if (block == this)      continue;
            if (block.IsRemove)     continue;
            if (block.Height > 7)   continue;

            block.OnCollistion(null);
        }

        GameObject itemLine = Singleton<ObjectPoolManager>.Instance.GetObject("ItemLine");
        itemLine.transform.position = myTransform.position;
        itemLine.transform.localEulerAngles = isRow ? Vector3.zero : new Vector3(0f, 0f, 90f);
    }
}
