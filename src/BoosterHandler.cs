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
    private int undoCount;
    private bool undoArmed;

    public bool IsArmed { get; private set; }

    public void Init()
    {
        SetGauge(0, false);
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
    /// Works only with a full gauge while aiming or while the balls fly; the gauge empties and the
    /// next shot is boosted.
    /// </summary>
    public void OnClickBooster()
    {
        if (count < FULL_COUNT || IsArmed)
        {
            return;
        }

        if (Singleton<GameManager>.Instance.State == GameManager.GAMESTATE.END)
        {
            return;
        }

        APSound.Play("btn");
        SetGauge(0, true);
    }

    /// <summary>
    /// Called by the shot: keeps the gauge and armed state for Undo, answers whether it is boosted
    /// and disarms.
    /// </summary>
    public bool Use()
    {
        undoCount = count;
        undoArmed = IsArmed;
        IsArmed = false;
        return undoArmed;
    }

    /// <summary>
    /// The gauge and armed state as they were before the undone shot.
    /// </summary>
    public void Undo()
    {
        SetGauge(undoCount, undoArmed);
    }

    private void SetGauge(int count, bool isArmed)
    {
        this.count = count;
        IsArmed = isArmed;
        gauge.fillAmount = (float)count / FULL_COUNT;
        boosterButton.SetUsable(count >= FULL_COUNT);
    }
}
