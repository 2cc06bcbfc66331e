/*
 * Converts between form-encoded text and NameValueCollection: reading drains a stream into UTF-8
 * text and parses it, and writing joins pairs with '=' and '&'. GetCollection is also used on its
 * own for token forms, and GetFormEncodedString for authorize URL extras.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace OAuth2Authorizer.Serialization
{
    internal class NameValueCollectionSerializer : ISerializer<NameValueCollection>
    {
        private static readonly int bufferSize = 4096;

        public NameValueCollection ReadObject(Stream stream)
        {
            var bytes = new MemoryStream();
            var buffer = new byte[bufferSize];
            int read = 0;
            // Copies in 4096-byte chunks until Read returns 0, so the whole stream is consumed.
            while((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                bytes.Write(buffer, 0, read);
            return GetCollection(Encoding.UTF8.GetString(bytes.ToArray()));
        }

        public void WriteObject(Stream stream, NameValueCollection obj)
        {
            var writeThis = GetFormEncodedString(obj);
            var bytes = Encoding.UTF8.GetBytes(writeThis);
            stream.Write(bytes, 0, bytes.Length);
        }

        internal NameValueCollection GetCollection(string formEncodedString)
        {
            var collection = new NameValueCollection();
            // Empty segments from '&&' or a trailing '&' are skipped, so an empty string gives an
            // empty collection.
            foreach (var pair in formEncodedString.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Split at the first "=" only, so "a=b=c" keeps "b=c", and "a" gives "a" with an
                // empty value; keys and values are URL decoded.
                var pieces = pair.Split(new char[] { '=' }, 2);
                collection.Add(HttpUtility.UrlDecode(pieces[0]), pieces.Length > 1 ? HttpUtility.UrlDecode(pieces[1]) : string.Empty);
            }
            return collection;
        }

        internal string GetFormEncodedString(NameValueCollection parameters)
        {
            var concatenatedParams = string.Empty;
            if (parameters != null && parameters.Count > 0)
            {
                // Keys and values are joined as given, without URL encoding; a null or empty
                // collection gives an empty string.
                parameters.AllKeys.ToList().ForEach(key => { concatenatedParams += string.Format("{0}={1}&", key, parameters[key]); });
                // Drops the trailing '&', e.g. {a=1, b=2} gives a=1&b=2.
                concatenatedParams = concatenatedParams.Substring(0, concatenatedParams.Length - 1);
            }
            return concatenatedParams;
        }
    }
}
