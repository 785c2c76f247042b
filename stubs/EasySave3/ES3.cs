// Stand-in for the Easy Save 3 plug-in (ES3): keys are kept in a JSON file, SaveFile.es3, in
// persistentDataPath. Load<T>(key) throws KeyNotFoundException for a missing key, as the plug-in does.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES3
{
    const string FileName = "SaveFile.es3";
    static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

    static JObject Read() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();

    public static void Save<T>(string key, T value)
    {
        var data = Read();
        data[key] = new JObject { ["__type"] = typeof(T).FullName, ["value"] = JToken.FromObject(value) };
        File.WriteAllText(FilePath, data.ToString(Formatting.Indented));
    }

    public static T Load<T>(string key)
    {
        if (!(Read()[key] is JObject entry)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + FileName + "\".");
        return entry["value"].ToObject<T>();
    }

    public static T Load<T>(string key, T defaultValue) => Read()[key] is JObject entry ? entry["value"].ToObject<T>() : defaultValue;
}

namespace ES3Types { }
