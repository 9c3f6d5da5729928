/*
 * Serializes a value for its static type T into memory with DataContractJsonSerializer and returns
 * the bytes as UTF-8 text.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    /// JSON through the framework's DataContractJsonSerializer.
    /// </summary>
    public static class Json
    {
        public static string SerializeJSON<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                // Enum members come out as numbers, as the USER_ACTIVITY payload test expects.
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
