/// <summary>
/// Keeps the seasonal theme picked at loading.
/// </summary>
public static class ThemeController
{
    public static THEME CurrentTheme { get; private set; }

    public static void SetTheme(THEME theme)
    {
        CurrentTheme = theme;
    }
}
