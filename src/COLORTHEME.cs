/// <summary>
/// Day or night colouring of the play page and its parts.
/// </summary>
public enum COLORTHEME
{
    DAY,
    NIGHT,
}
