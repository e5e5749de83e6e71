/*
 * Protobuf-serialized description of one level, holding its tiles, height, reward, ball count and
 * three star values, plus a key that also serves as the context key for its Record.
 */
using System.Collections.Generic;

using ProtoBuf;
using UnityEngine;

namespace Data;

[System.Serializable]
[ProtoContract]
public class LevelData : ContextHolder<LevelData.Record>
{
    public class Record
    {
        public bool isClear;
        public bool isClearAnimation;
        public int starCount;
    }

    /// <summary>
    /// Tags 100 and 99 sit apart from the 1–7 range, and changing any tag number stops data
    /// serialized under the old number from being read.
    /// </summary>
    [ProtoMember(100)]
    public string key;
    [ProtoMember(99)]
    public int index;
    [ProtoMember(1)]
    public List<TileData> tiles;
    [ProtoMember(2)]
    public int height;
    [ProtoMember(3)]
    public int reward;
    [ProtoMember(4)]
    public int ballCount;
    [ProtoMember(5)]
    public int star1;
    [ProtoMember(6)]
    public int star2;
    [ProtoMember(7)]
    public int star3;
    protected override string ContextKey => key;

    public LevelData()
    {
        tiles = null;
        height = 0;
        reward = 0;
        ballCount = 0;
    }
}
