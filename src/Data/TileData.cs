/*
 * Protobuf-serialized tile record made of type, life and move range. The parameterless constructor
 * sets all three to zero.
 */
using ProtoBuf;

namespace Data;

[System.Serializable]
[ProtoContract]
public class TileData
{
    [ProtoMember(1)]
    public int type;
    [ProtoMember(2)]
    public int life;
    [ProtoMember(3)]
    public int moveRange;

    public TileData()
    {
        type = 0;
        life = 0;
        moveRange = 0;
    }

    public TileData(int type, int life, int moveRange)
    {
        this.type = type;
        this.life = life;
        this.moveRange = moveRange;
    }
}
