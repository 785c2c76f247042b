// Stand-in for the JsonFx v1 library (JsonFx.Json): JsonReader hands the text on to Newtonsoft.Json;
// IDataReader is the reader contract that src/JsonFx/Xml/XmlDataReader implements.
using System;
using System.IO;
using Newtonsoft.Json;

namespace JsonFx.Json
{
    /// <summary>A reader of one content type into objects of a given type.</summary>
    public interface IDataReader
    {
        string ContentType { get; }
        object Deserialize(TextReader input, Type type);
    }

    public class JsonReader
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
        };

        /// <summary>Reads the JSON text into a T; throws on malformed text.</summary>
        public static T Deserialize<T>(string value) => JsonConvert.DeserializeObject<T>(value, Settings);
    }
}
