using UnityEngine;
using UnityEngine.UI;
using Alpha;

/// <summary>
/// Booster gauge: each booster collected fills a third; a full gauge makes the button usable, and
/// the button arms the next shot with power balls.
/// </summary>
public class BoosterHandler : MonoBehaviour
{
    private const int FULL_COUNT = 3;

    [SerializeField] private Image gauge;
    [SerializeField] private ButtonStateControler boosterButton;

    private int count;

    public bool IsArmed { get; private set; }

    public void Init()
    {
        count = 0;
        IsArmed = false;
        gauge.fillAmount = 0f;
        boosterButton.SetUsable(false);
    }

    public void UpdateGauge()
    {
        if (count >= FULL_COUNT)
        {
            return;
        }

        count++;
        gauge.fillAmount = (float)count / FULL_COUNT;

        if (count >= FULL_COUNT)
        {
            boosterButton.SetUsable(true);
            Singleton<GameManager>.Instance.tutorialHandler.CheckBooster2Tutorial();
        }
    }

    /// <summary>
    /// Works only with a full gauge while aiming; the gauge empties and the next shot is boosted.
    /// </summary>
    public void OnClickBooster()
    {
        if (count < FULL_COUNT || IsArmed)
        {
            return;
        }

        if (Singleton<GameManager>.Instance.State != GameManager.GAMESTATE.READY)
        {
            return;
        }

        APSound.Play("btn");
        IsArmed = true;
        count = 0;
        gauge.fillAmount = 0f;
        boosterButton.SetUsable(false);
    }

    /// <summary>
    /// Called by the shot: answers whether it is boosted and disarms.
    /// </summary>
    public bool Use()
    {
        bool isArmed = IsArmed;
        IsArmed = false;
        return isArmed;
    }
}
