using ProtoBuf;

namespace Data
{
    /// <summary>
    /// The whole data pack: the game's own data and the levels.
    /// </summary>
    [System.Serializable]
    [ProtoContract]
    public class Root
    {
        [ProtoMember(1)]
        public GameData gameData;
        [ProtoMember(2)]
        public PackData pack;
    }
}
