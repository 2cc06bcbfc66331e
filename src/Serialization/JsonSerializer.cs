/*
 * Thin ISerializer wrapper over DataContractJsonSerializer for T, so properties bind by their
 * DataMember names.
 */
using System.IO;
using System.Runtime.Serialization.Json;

namespace OAuth2Authorizer.Serialization
{
    internal class JsonSerializer<T> : ISerializer<T>
    {
        private DataContractJsonSerializer _serializer;

        internal JsonSerializer()
        {
            // The serializer is built once per instance and reused for reads and writes.
            _serializer = new DataContractJsonSerializer(typeof(T));
        }

        public T ReadObject(Stream stream)
        {
            return (T)_serializer.ReadObject(stream);
        }

        public void WriteObject(Stream stream, T obj)
        {
            _serializer.WriteObject(stream, obj);
        }
    }
}
