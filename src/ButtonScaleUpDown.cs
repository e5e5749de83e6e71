/*
 * Scales a target transform up by a fixed factor while it is pressed and back to its starting
 * scale on release, driven by EventSystem pointer events. A press flag set on pointer down and
 * cleared on pointer up lets the pointer leaving and re-entering during a press shrink and then
 * re-grow the target.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonScaleUpDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Transform target;

    [SerializeField]
    private float scaleFactor = 1.1f;

    /// <summary>
    /// Captured once in Awake, and every press scales from it, so presses never compound: a
    /// starting scale of 1 always becomes 1.1, never 1.21.
    /// </summary>
    private Vector3 originScale = Vector3.zero;

    private bool isClick;

    void Awake()
    {
        isClick = false;
        if (target == null)
        {
            target = transform;
        }

        originScale = target.localScale;
    }

    public void OnMouseDown()
    {
        target.localScale = originScale * scaleFactor;
    }

    void OnMouseUp()
    {
        target.localScale = originScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isClick = true;
        OnMouseDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isClick = false;
        OnMouseUp();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isClick)
        {
            OnMouseDown();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (isClick)
        {
            OnMouseUp();
        }
    }
}
