/// <summary>
/// Seasonal look chosen at loading.
/// </summary>
public enum THEME
{
    NORMAL,
    XMAS,
}
