/*
 * Reads a form-encoded body into a new T. The text is split into a collection, and each key that
 * matches a property's DataMember name sets that property by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace OAuth2Authorizer.Serialization
{
    internal class FormEncodedSerializer<T> : ISerializer<T>
    {
        private NameValueCollectionSerializer _serializer = new NameValueCollectionSerializer();

        public T ReadObject(Stream stream)
        {
            var nvc = _serializer.ReadObject(stream);
            // T needs a public parameterless constructor; the object is built even for an empty
            // body, which yields default property values.
            var obj = (T)Activator.CreateInstance(typeof(T));

            if (nvc != null && nvc.Count > 0)
            {
                var properties = new Dictionary<string, PropertyInfo>();
                foreach (var prop in obj.GetType().GetProperties())
                {
                    // Every public property must carry DataMember, or dataMember is null and the next
                    // line throws; a repeated name also throws.
                    var dataMember = (DataMemberAttribute)prop.GetCustomAttributes(
                                        typeof(DataMemberAttribute), false).SingleOrDefault();
                    properties.Add(dataMember.Name, prop);
                }
                foreach (var key in nvc.AllKeys)
                {
                    // Unmatched keys are ignored and values are assigned as strings, e.g.
                    // access_token=abc sets the property whose DataMember name is access_token to
                    // "abc".
                    if (properties.ContainsKey(key))
                        properties[key].SetValue(obj, nvc[key], null);
                }
            }
            return obj;
        }

        public void WriteObject(Stream stream, T obj)
        {
        }
    }
}
