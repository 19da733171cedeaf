using Newtonsoft.Json;

/// <summary>
/// JSON for settings and the server's messages, with the field names of JsonUtility. Unlike it,
/// reads dictionaries too.
/// </summary>
public static class JsonHelper
{
    /// <summary>
    /// Empty or unreadable text gives default(T), so a first start with no settings reads null.
    /// </summary>
    public static T ToObject<T>(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return default(T);
        }
        try
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch (JsonException)
        {
            return default(T);
        }
    }

    public static string ToJson(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }
}
