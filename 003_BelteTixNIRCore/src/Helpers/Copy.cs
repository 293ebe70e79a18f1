/*
 * Deep-copies an object by writing it to a memory stream with BinaryFormatter and reading it back,
 * so every type in the graph must be [Serializable].
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelteTix.NIR.Core.Helpers
{
    public static class Copy
    {
        /// <summary>
        /// Deep copy of a [Serializable] object graph by its runtime type.
        /// </summary>
        public static T DeepClone<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }

            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // Rewinds the stream, or Deserialize would start reading at the end of what was
                // just written.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
