/*
 * Picks a reply reader by the reply's content type.
 */
using System;
using System.Linq;

namespace OAuth2Authorizer.Serialization
{
    internal class SerializerFactory
    {
        public static ISerializer<T> CreateSerializer<T>(string contentType)
        {
            ISerializer<T> serializer = null;
            if (contentType.Contains("application/json"))
                serializer = new JsonSerializer<T>();
            // Checked second, so text/plain wins if both appear; any other type returns null.
            if (contentType.Contains("text/plain"))
                serializer = new FormEncodedSerializer<T>();
            return serializer;
        }
    }
}
