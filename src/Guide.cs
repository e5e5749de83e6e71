/*
 * Switches a guide dot between the ball image, which GuideLine uses at hit points, and the plain
 * guide image.
 */
using UnityEngine;

public class Guide : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    public void SetImage(bool isBall)
    {
        if (isBall == true)
        {
            spriteRenderer.sprite = Alpha.Singleton<BNB.SpriteManager>.Instance.GetSprite("obj_ball");
        }
        else
        {
            spriteRenderer.sprite = Alpha.Singleton<BNB.SpriteManager>.Instance.GetSprite("obj_guide");
        }
    }
}
