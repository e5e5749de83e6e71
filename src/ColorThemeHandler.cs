/*
 * Keeps the colour theme in PlayerPrefs and broadcasts changes to registered callbacks. Listeners
 * run before the new value is saved, so a callback that calls GetColorTheme still reads the
 * previous theme.
 */
using UnityEngine;

public class ColorThemeHandler
{
    const string COLOR_THEME_KEY = "COLOR_THEME_KEY";
    static System.Action<COLORTHEME> OnChangeColorTheme;

    public static void AddController(System.Action<COLORTHEME> callback)
    {
        OnChangeColorTheme += callback;
    }

    public static void RemoveController(System.Action<COLORTHEME> callback)
    {
        OnChangeColorTheme -= callback;
    }

    public static COLORTHEME GetColorTheme()
    {
        // Returns theme 0 when nothing has been saved.
        return (COLORTHEME)PlayerPrefs.GetInt(COLOR_THEME_KEY, 0);
    }

    public static void ChangeColorTheme(COLORTHEME colortheme)
    {
        if (OnChangeColorTheme != null)
        {
            OnChangeColorTheme(colortheme);
        }
        PlayerPrefs.SetInt(COLOR_THEME_KEY, (int)colortheme);
        PlayerPrefs.Save();
    }
}
