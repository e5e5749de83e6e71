/*
 * Times how long the ball has been moving once StartTime is called. After five seconds, it shows a
 * glow and pulses the pivot between scales 1 and 1.05 with an endless yoyo tween. Stop ends the
 * timer, hides the glow, kills the tween and restores the scale.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class StopBallHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject glow;
    [SerializeField]
    private Transform pivot;

    private float deltaTime;
    private Coroutine coroutine;

    public void Init()
    {
        deltaTime = 0f;
        glow.SetActive(false);
    }

    public void Reset()
    {
        deltaTime = 0f;
    }

    public void StartTime()
    {
        coroutine = StartCoroutine(CoTime());
    }

    public void Stop()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        deltaTime = 0f;
        glow.SetActive(false);
        DOTween.Kill(pivot);
        pivot.localScale = Vector3.one;
    }

    private IEnumerator CoTime()
    {
        bool isDone = false;

        while (isDone == false)
        {
            deltaTime += Time.deltaTime;

            // Animation starts once, and the glow check below then ends the loop on that same
            // frame.
            if (deltaTime >= 5f)
            {
                Animation();
            }

            isDone = glow.activeSelf;

            yield return new WaitForEndOfFrame();
        }

        coroutine = null;
    }

    private void Animation()
    {
        glow.SetActive(true);
        // The tween is tagged with pivot so that Stop can kill it by that id.
        pivot.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.3f).SetLoops(-1, LoopType.Yoyo).SetId(pivot);
    }
}
