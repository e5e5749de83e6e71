/*
 * Drives one pickup that turns into a ball. Init shows the pickup sprite, and MoveAndChange runs a
 * coroutine that drops the pickup, swaps in the ball sprite, waits until GameManager reports an
 * end point, moves it there and then hides it. The coroutine handle is kept so that a later Init
 * can stop a run part-way, and IsChanged reports whether the swap has happened.
 */
using BNB;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BallItem : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    private Transform myTransform;
    private bool isChanged;

    public bool IsChanged => isChanged;
    private Coroutine coroutine;

    private void Awake()
    {
        myTransform = transform;
    }

    public void Init()
    {
        // Stopping a running sequence first keeps an old coroutine from swapping the sprite or
        // hiding the renderer after this reset.
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        isChanged = false;
        spriteRenderer.enabled = true;
        spriteRenderer.sprite = Alpha.Singleton<SpriteManager>.Instance.GetSprite("item_addball");
    }

    public void MoveAndChange(Vector3 endPos)
    {
        coroutine = StartCoroutine(CoChangeBall(endPos));
    }

    public void MoveDown()
    {
        // Only x is kept from the local position, while y and z are fixed values; DOMove tweens
        // the world position over 0.5 s.
        var pos = new Vector3(myTransform.localPosition.x, -3.05f, 99f);
      transform.DOMove(pos, 0.5f);
    }

    public void MoveEndPoint(Vector3 endPos)
    {
      myTransform.DOMove(endPos, 0.3f);
    }

    public void ChangeBall()
    {
        isChanged = true;
        spriteRenderer.sprite = Alpha.Singleton<SpriteManager>.Instance.GetSprite("obj_ball");           
        var pos = new Vector3(myTransform.localPosition.x, -3.115f, 0f);
        myTransform.localPosition = pos;
    }

    private IEnumerator CoChangeBall(Vector3 endPos)
    {
        MoveDown();

        // The wait matches MoveDown's 0.5 s tween, so the swap happens when the drop ends.
        yield return new WaitForSeconds(0.5f);

        ChangeBall();

        // Polls once per frame and stays parked until an end point exists.
        while (Alpha.Singleton<GameManager>.Instance.HasEndPoint == false)
        {
            yield return new WaitForEndOfFrame();
        }

        MoveEndPoint(Alpha.Singleton<GameManager>.Instance.EndPoint);

        yield return new WaitForSeconds(0.3f);

        spriteRenderer.enabled = false;

        coroutine = null;
    }
}
