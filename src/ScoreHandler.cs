/*
 * Keeps the score, progress bar and three stars for a level. Each removed block calls UpdateScore,
 * which queues the block and shows a floating score. A single coroutine drains the queue, adding
 * ten times the running block count, so each later block is worth more. It then fills the bar
 * toward a target mapped from the score through the star thresholds. SetUndoData stores the score
 * and Undo restores it, redrawing the bar and stars at once. Reset zeroes the block count so the
 * next block scores 10 again.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreHandler : MonoBehaviour
{
    [SerializeField]
    private Image progress;
    [SerializeField]
    private TextMeshProUGUI score;
    [SerializeField]
    private GameObject[] stars;

    /// <summary>
    /// These are the scores at which the bar reaches 0.2, 0.6 and 1.0, the points where the first,
    /// second and third stars appear.
    /// </summary>
    private int star1Score;
    private int star2Score;
    private int star3Score;

    private int removeBlockCount;
    public int starCount { get; private set; }

    private int prevScore;
    private int currentScore;
    private int queueCount;

    private Coroutine coroutine;

    public void Init(int s1, int s2, int s3)
    {
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        starCount = 0;
        queueCount = 0;
        prevScore = 0;
        currentScore = 0;
        removeBlockCount = 0;
        progress.fillAmount = 0f;
        star1Score = s1;
        star2Score = s2;
        star3Score = s3;
        score.text = string.Format("{0}", currentScore);

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }
    }

    public void UpdateScore(Vector3 pos)
    {
        queueCount++;
        var effect = Alpha.Singleton<ObjectPoolManager>.Instance.GetObject<ScoreEffect>("ScoreEffect");
        // Shows the value the coroutine will add for this block; with two blocks already scored or
        // queued this turn, it shows 30.
        effect.Show((removeBlockCount + queueCount) * 10, pos);

        // The coroutine starts only for the first queued block; later calls just raise queueCount,
        // and the running loop picks them up.
        if(queueCount == 1 && coroutine == null)
        {
            coroutine = StartCoroutine(CoProgress());
        }
    }

    private IEnumerator CoProgress()
    {
        while(queueCount > 0)
        {
            removeBlockCount++;
            queueCount--;
            // With removeBlockCount now at 3, this block adds 30, so three blocks in a row give 10
            // + 20 + 30 = 60.
            currentScore += removeBlockCount * 10;
            score.text = string.Format("{0}", currentScore);

            float goalAmount = 0f;

            // The mapping is piecewise: up to star1 fills 0 to 0.2, star1 to star2 fills 0.2 to
            // 0.6, and beyond that fills 0.6 to 1.0. With thresholds 100, 300 and 600, a score of
            // 200 gives 0.2 + 0.4 * 100 / 200 = 0.4.
            if(progress.fillAmount < 1f)
            {
                if (currentScore <= star1Score)
                {
                    goalAmount = 0.2f * currentScore / star1Score;
                }
                else if (currentScore <= star2Score)
                {
                    goalAmount = 0.4f * (currentScore - star1Score) / (star2Score - star1Score);
                    goalAmount += 0.2f;
                }
                else
                {
                    goalAmount = 0.4f * (currentScore - star2Score) / (star3Score - star2Score);
                    goalAmount += 0.6f;
                }

                // The bar grows by one full bar per second of frame time, and is clamped to the
                // target below so it does not overshoot.
                while (progress.fillAmount < goalAmount)
                {
                    progress.fillAmount += Time.deltaTime;

                    // Crossing a threshold shows that star; StarAnimation ignores stars that are
                    // already shown, so each one pops only once.
                    if(progress.fillAmount >= 1f)
                    {
                        StarAnimation(stars[2]);
                    }
                    else if(progress.fillAmount >= 0.6f)
                    {
                        StarAnimation(stars[1]);
                    }
                    else if(progress.fillAmount >= 0.2f)
                    {
                        StarAnimation(stars[0]);
                    }

                    if (stars[2].activeSelf)
                    {
                        starCount = 3;
                    }
                    else if (stars[1].activeSelf)
                    {
                        starCount = 2;
                    }
                    else if (stars[0].activeSelf)
                    {
                        starCount = 1;
                    }
                    else
                    {
                        starCount = 0;
                    }

                    // A full bar ends the filling, and the check above then skips the bar for
                    // later blocks, which still add score.
                    if (progress.fillAmount >= 1f)
                    {
                        break;
                    }
                    
                    if (progress.fillAmount > goalAmount)
                    {
                        progress.fillAmount = goalAmount;
                    }

                    yield return new WaitForEndOfFrame(); 
                }
            }

            if(queueCount < 0)
            {
                queueCount = 0;
            }

            yield return new WaitForEndOfFrame();
        }

        coroutine = null;
    }
    private void StarAnimation(GameObject go)
    {
        if (go.activeSelf == true) return;

        go.SetActive(true);

        // The tween is tagged with the star object so StopStarAnimation can kill it by that id.
        var seq = DOTween.Sequence().SetId(go);
        seq.Append(go.transform.DOScale(Vector3.one * 1.5f, 0.1f));
        seq.Append(go.transform.DOScale(Vector3.one, 0.1f));
        seq.Play();
    }

    private void StopStarAnimation()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            DOTween.Kill(stars[i]);
            stars[i].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Called before a turn so that Undo can return to this score.
    /// </summary>
    public void SetUndoData()
    {
        prevScore = currentScore;
    }

    public void Undo()
    {
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        queueCount = 0;
        // Restores the saved score, so any blocks still queued when the coroutine was stopped are
        // dropped.
        currentScore = prevScore;
        score.text = string.Format("{0}", currentScore);

        float goalAmount = 0f;

        if (currentScore <= star1Score)
        {
            goalAmount = 0.2f * currentScore / star1Score;
        }
        else if (currentScore <= star2Score)
        {
            goalAmount = 0.4f * (currentScore - star1Score) / (star2Score - star1Score);
            goalAmount += 0.2f;
        }
        else
        {
            goalAmount = 0.4f * (currentScore - star2Score) / (star3Score - star2Score);
            goalAmount += 0.6f;
        }

        progress.fillAmount = goalAmount;
        StopStarAnimation();
        
        // Stars are set straight from the restored bar, without the pop animation.
        stars[0].SetActive(progress.fillAmount >= 0.2f);
        stars[1].SetActive(progress.fillAmount >= 0.6f);
        stars[2].SetActive(progress.fillAmount >= 1f);
        starCount = stars[2].activeSelf ? 3 : stars[1].activeSelf ? 2 : stars[0].activeSelf ? 1 : 0;
    }

    public void Reset()
    {
        removeBlockCount = 0;
    }
}
