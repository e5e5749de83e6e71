/*
 * Static entry point that forwards parsing to JSONNode.Parse.
 */
namespace ZENTANIX.SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
