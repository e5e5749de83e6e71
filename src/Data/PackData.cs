/*
 * Holds a pack's levels in a list that starts out empty.
 */
using System.Collections.Generic;

namespace Data;

[System.Serializable]
public class PackData
{
    public List<LevelData> levels;

    public PackData()
    {
        levels = new List<LevelData>();
    }
}
