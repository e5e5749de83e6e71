using UnityEngine;

/// <summary>
/// Data whose player record is kept in PlayerPrefs as JSON under the holder's key.
/// </summary>
public abstract class ContextHolder<T> where T : class, new()
{
    private T context;

    /// <summary>
    /// PlayerPrefs key of the record; without one the record lives in memory only.
    /// </summary>
    protected abstract string ContextKey { get; }

    /// <summary>
    /// A property, so the JSON of the holder itself leaves it out.
    /// </summary>
    public T record
    {
        get
        {
            if (context == null)
            {
                context = LoadContext();
            }
            return context;
        }
    }

    public void SaveContext()
    {
        if (string.IsNullOrEmpty(ContextKey)) return;

        PlayerPrefs.SetString(ContextKey, JsonUtility.ToJson(record));
        PlayerPrefs.Save();
    }

    private T LoadContext()
    {
        if (!string.IsNullOrEmpty(ContextKey) && PlayerPrefs.HasKey(ContextKey))
        {
            T saved = JsonUtility.FromJson<T>(PlayerPrefs.GetString(ContextKey));
            if (saved != null) return saved;
        }
        return new T();
    }
}
