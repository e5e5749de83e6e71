/*
 * Loads one T from the Resources TextAsset named "data" plus a postfix, deserializes its bytes
 * with DataBuilder, and caches it in a static field. Each closed type T has its own cache, so
 * every later read of Data returns that same object.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Gives static access to the data pack, read once from the Resources TextAsset "data" + postfix.
/// </summary>
public class DataContainer<T> : MonoBehaviour where T : class
{
    private static T data;
    private static string postfix = string.Empty;

    public static T Data
    {
        get
        {
            if (data == null)
            {
                data = Load();
            }
            return data;
        }
    }

    /// <summary>
    /// Takes effect only before the first read of Data, because cached data is never loaded again.
    /// </summary>
    public static void SetPostfix(string value)
    {
        postfix = value;
    }

    public static string GetPostfix()
    {
        return postfix;
    }

    private static T Load()
    {
        TextAsset asset = Resources.Load("data" + postfix) as TextAsset;
        using (MemoryStream stream = new MemoryStream(asset.bytes))
        {
            return (T)new global::DataBuilder.DataBuilder().Deserialize(stream, null, typeof(T));
        }
    }
}
