// Stand-in for the maker's random helper.
namespace Alpha
{
    /// <summary>Random indices.</summary>
    public class MSRandom
    {
        /// <summary>A random index in [0, count).</summary>
        public int GetUniqueIndex(int count) => UnityEngine.Random.Range(0, count);
    }
}
