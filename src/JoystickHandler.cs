/*
 * Links a UI slider, used as an aiming joystick, to GameManager. Pressing starts aiming, and
 * dragging forwards slider values while the press stays inside. Releasing either commits the value
 * through MoveAsJoystickUp or, if the press no longer counts, snaps the slider back to its middle.
 * isUse tracks a press in progress and isClickSlider tracks whether that press still counts.
 * SetJoystick swaps which action buttons are shown, depending on whether aiming is allowed.
 */
using BNB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JoystickHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject touchArea;
    [SerializeField]
    private Image handleImage;
    [SerializeField]
    private GameObject btnStopBall;
    [SerializeField]
    private GameObject btnHammer;
    [SerializeField]
    private GameObject btnAddBall;
    [SerializeField]
    private GameObject btnUndo;

    [SerializeField]
    private Slider slider;

    private bool isClickSlider;
    private bool isUse;
    public bool IsUse => isUse;

    public void Init()
    {
        isUse = false;
        isClickSlider = false;
        slider.interactable = true;
        SetJoystick(true);
    }

    public void SetJoystick(bool canMove)
    {
        if (canMove == true)
        {
            handleImage.color = Color.white;
        }
        else
        {
            handleImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        touchArea.SetActive(canMove);
        // When canMove is false, this object is hidden as well, so its pointer handlers stop
        // receiving events until it is shown again.
        gameObject.SetActive(canMove);
        btnHammer.SetActive(canMove);
        btnAddBall.SetActive(canMove);
        btnStopBall.SetActive(canMove == false);
        btnUndo.SetActive(canMove == false);
    }

    public void Reset()
    {
        // Puts the slider at the middle of its range; for a 0 to 1 slider that is 0.5.
        slider.value = (slider.minValue + slider.maxValue) * 0.5f;
    }

    public void OnSliderPointerUp(Slider slider)
    {
        if (isClickSlider == true)
        {
            Alpha.Singleton<GameManager>.Instance.MoveAsJoystickUp(slider.value);
        }
        else
        {
            Reset();
        }

        isUse = false;
        isClickSlider = false;
    }

    private void OnSliderPointerDown()
    {
        isUse = true;
        isClickSlider = true;
        Alpha.Singleton<GameManager>.Instance.JoystickDown();
    }

    /// <summary>
    /// Leaving the slider stops value changes from being forwarded and stops the slider from taking
    /// input until the pointer enters again.
    /// </summary>
    private void OnSliderPointerExit()
    {
        isClickSlider = false;
        slider.interactable = false;
        Alpha.Singleton<GameManager>.Instance.JoystickExit();
    }

    private void OnSliderPointerEnter()
    {
        // Re-entering during the same press resumes forwarding and sends the current value at
        // once.
        if (isUse == true)
        {
            isClickSlider = true;
            Alpha.Singleton<GameManager>.Instance.MoveAsJoystick(slider.value);
        }

        slider.interactable = true;
    }

    public void OnSliderChangeValue(float value)
    {
        if (isClickSlider == true)
        {
            Alpha.Singleton<GameManager>.Instance.MoveAsJoystick(value);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnSliderPointerDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        OnSliderPointerUp(slider);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnSliderPointerEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnSliderPointerExit();
    }
}
