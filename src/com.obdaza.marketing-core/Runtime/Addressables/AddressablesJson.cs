/*
 * Reads and writes JSON with Utf8Json, taking every formatter from
 * AddressablesJsonResolver.Instance.
 */
using Utf8Json;
using System.IO;

namespace NORLAFEN.Addressables
{
    public class AddressablesJson
    {
        private static readonly IJsonFormatterResolver _resolver = AddressablesJsonResolver.Instance;
        public static T Deserialize<T>(Stream stream)
        {
            return Utf8Json.JsonSerializer.Deserialize<T>(stream, _resolver);
        }

        public static Stream Serialize<T>(T value, Stream stream)
        {
            Utf8Json.JsonSerializer.Serialize<T>(stream,value,_resolver);
            // Returns the caller's own stream, so callers such as the version writer can cast it
            // back and read its bytes.
            return stream;
        }
    }
}
