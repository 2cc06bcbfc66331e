using System.IO;

namespace OAuth2Authorizer.Serialization
{
    // I am Serializer for <T>
    internal interface ISerializer<T>
    {
        /// <summary>
        /// Reads one object of type T from the stream.
        /// </summary>
        T ReadObject(Stream stream);

        void WriteObject(Stream stream, T obj);
    }
}
