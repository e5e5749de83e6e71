/*
 * Pickup block that adds a ball: the first trigger contact plays a sound, asks GameManager to
 * create a ball item at its position and removes the block, while ball collisions and hits are
 * ignored.
 */
using UnityEngine;
using Alpha;

public class BallAddBlock : CBlock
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
        // Set before anything else, so later triggers in the same contact return early.
        isRemove = true;

        APSound.Play("addball");

        Singleton<GameManager>.Instance.CreateBallItem(myTransform.position);
        Singleton<GameManager>.Instance.RemoveBlock(this);        
    }

    public override void HitBlock()
    {
        return;
    }

    public override void OnCollistion(Collision2D collision)
    {
        return;
    }
    
    /// <summary>
    /// A block that moves down to height -5 is removed without granting its ball.
    /// </summary>
    public override void MoveDown()
    {
        base.MoveDown();
        if (Height == -5)
        {
            isRemove = true;
            Singleton<GameManager>.Instance.RemoveBlock(this);
        }
    }
}
