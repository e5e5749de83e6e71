/// <summary>
/// Tile kinds of the level data; the editor's type buttons are named after them.
/// </summary>
public enum TileType
{
    Normal = 0,
    LD = 1,
    LU = 2,
    RD = 3,
    RU = 4,
    RowHit = 5,
    ColumnHit = 6,
    MoveUp = 7,
    Fixed = 8,
    Infinity = 9,
    Co = 10,
    Cc = 11,
    Fco = 12,
    Fcc = 13,
    Bomb = 14,
    BallAdd = 15,
    Booster = 16,
    None = -1,
}
