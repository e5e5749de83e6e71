using ProtoBuf;

namespace Data
{
    /// <summary>
    /// Game-wide data; its record holds the player's progress.
    /// </summary>
    [System.Serializable]
    [ProtoContract]
    public class GameData : ContextHolder<GameData.Record>
    {
        public class Record
        {
            public int currentLevelIndex;
        }

        [ProtoMember(100)]
        public string key;

        protected override string ContextKey => key;
    }
}
