/*
 * Plain brick whose sprite is picked by index.
 */
using UnityEngine;
using Alpha;

public class BoxBlock : CBlock
{
    public override void SetSprite(int index)
    {
        // For example, index 3 loads "obj_brick_3".
        string spriteName = string.Format("obj_brick_{0}", index);
        spriteRenderer.sprite = Singleton<BNB.SpriteManager>.Instance.GetSprite(spriteName);
    }
}
