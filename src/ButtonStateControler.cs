/*
 * Turns a button's interaction and its press-scale effect on or off together, and dims an optional
 * image when the button is disabled.
 */
using UnityEngine;

using UnityEngine.UI;


public class ButtonStateControler : MonoBehaviour
{
    Button button;
    ButtonScaleUpDown buttonScaleUpDown;

    [SerializeField]
    Image image;

    void Awake()
    {
        button = GetComponent<Button>();
        buttonScaleUpDown = GetComponent<ButtonScaleUpDown>();
    }

    public void SetUsable(bool isUsable)
    {
        if (button != null)
        {
            button.enabled = isUsable;
        }

        if (buttonScaleUpDown != null)
        {
            buttonScaleUpDown.enabled = isUsable;
        }

        if (image != null)
        {
            // The image is always reset to opaque white, so any other tint is replaced; the
            // disabled state is white at alpha 0.5.
            Color color = Color.white;
            if (isUsable)
            {
                image.color = color;
            }
            else
            {
                color.a = 0.5f;
                image.color = color;
            }
        }
    }
}
