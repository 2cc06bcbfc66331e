/*
 * Emits at run time a data-contract class of string properties to receive a token reply, plus an
 * AsAccessTokenResponse method that turns an instance into AccessTokenResponse. The calls must go
 * BuildType, then BuildProperty for access token, token type and any extras in that order, then
 * BuildConverterMethod, and only then ResponseType. The converter reads properties by position,
 * and a created type takes no new members.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace OAuth2Authorizer.Framework
{
    internal class ResponseTypeBuilder
    {
        private List<PropertyBuilder> _properties = new List<PropertyBuilder>();
        private TypeBuilder _builder;
        /// <summary>
        /// Each read calls CreateType, which finishes the type, so read it only after every Build
        /// call.
        /// </summary>
        internal Type ResponseType { get { return _builder.CreateType(); } }

        internal void BuildType(string typeName)
        {
            AssemblyName name = new AssemblyName("dynamo");
            // Each call makes a fresh run-only dynamic assembly and module, so each built type
            // lives in its own assembly.
            AssemblyBuilder assemblyBuilder = AssemblyBuilder.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run);
            ModuleBuilder module = assemblyBuilder.DefineDynamicModule(assemblyBuilder.GetName().Name);
            _builder = module.DefineType(typeName, TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit, typeof(object), null);
            // DataContract on the type makes serializers map only members marked DataMember.
            var ctorInfo = typeof(DataContractAttribute).GetConstructor(Type.EmptyTypes);
            var customAttrib = new CustomAttributeBuilder(ctorInfo, new object[] { });
            _builder.SetCustomAttribute(customAttrib);
        }

        internal void BuildProperty(string propertyName, string dataMemberName)
        {
            var field = _builder.DefineField("_" + propertyName, typeof(string), FieldAttributes.Private);
            var property = _builder.DefineProperty(propertyName, PropertyAttributes.HasDefault, typeof(string), null);
            var getterSetterAttributes = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;
            // Getter IL loads this, reads the field and returns it; the setter below loads this
            // and the value and stores the field.
            var getMethodBuilder = _builder.DefineMethod("get_" + propertyName, getterSetterAttributes, typeof(string), Type.EmptyTypes);
            var ilGenerator = getMethodBuilder.GetILGenerator();
            ilGenerator.Emit(OpCodes.Ldarg_0);
            ilGenerator.Emit(OpCodes.Ldfld, field);
            ilGenerator.Emit(OpCodes.Ret);

            var setMethodBuilder = _builder.DefineMethod("set_" + propertyName, getterSetterAttributes, null, new Type[] {typeof(string)});
            ilGenerator = setMethodBuilder.GetILGenerator();
            ilGenerator.Emit(OpCodes.Ldarg_0);
            ilGenerator.Emit(OpCodes.Ldarg_1);
            ilGenerator.Emit(OpCodes.Stfld, field);
            ilGenerator.Emit(OpCodes.Ret);
            
            property.SetGetMethod(getMethodBuilder);
            property.SetSetMethod(setMethodBuilder);

            // DataMember(Name = dataMemberName) ties the property to that reply key, e.g. property
            // AccessToken to access_token.
            var ctorInfo = typeof(DataMemberAttribute).GetConstructor(Type.EmptyTypes);
            var nameProp = typeof (DataMemberAttribute).GetProperty("Name");
            var customAttrib = new CustomAttributeBuilder(ctorInfo, new object[] {}, new PropertyInfo[] {nameProp}, new object[] { dataMemberName });
            property.SetCustomAttribute(customAttrib);

            // BuildConverterMethod relies on this list order: indexes 0 and 1 feed the
            // constructor.
            _properties.Add(property);
        }

        internal void BuildConverterMethod()
        {
            // The emitted IL amounts to: var r = new AccessTokenResponse(this.p0, this.p1);
            // r.ResponseTokens.Add(name, value) for each later property; return r.
            var converter = _builder.DefineMethod("AsAccessTokenResponse", MethodAttributes.Public, typeof(AccessTokenResponse), Type.EmptyTypes);
            var ilGenerator = converter.GetILGenerator();
            ilGenerator.DeclareLocal(typeof(AccessTokenResponse));

            ilGenerator.Emit(OpCodes.Ldarg_0);
            // At least two properties must exist, or indexing the list throws while emitting.
            ilGenerator.Emit(OpCodes.Call, _properties[0].GetGetMethod());
            ilGenerator.Emit(OpCodes.Ldarg_0);
            ilGenerator.Emit(OpCodes.Call, _properties[1].GetGetMethod());
            var ctorInfo = typeof(AccessTokenResponse).GetConstructor(new Type[] { typeof(string), typeof(string) });
            ilGenerator.Emit(OpCodes.Newobj, ctorInfo);
            ilGenerator.Emit(OpCodes.Stloc_0);

            if(_properties.Count > 2)
            {
                for (int i = 2; i < _properties.Count; i++)
                {
                    ilGenerator.Emit(OpCodes.Ldloc_0);
                    var mi = typeof (AccessTokenResponse).GetMethod("get_ResponseTokens");
                    ilGenerator.Emit(OpCodes.Callvirt, mi);
                    // Extras are keyed by property name, not reply key; BuildResponseType passes
                    // the same string for both, so a property scope read from scope ends up in
                    // ResponseTokens["scope"].
                    ilGenerator.Emit(OpCodes.Ldstr, _properties[i].Name);
                    ilGenerator.Emit(OpCodes.Ldarg_0);
                    ilGenerator.Emit(OpCodes.Call, _properties[i].GetGetMethod());
                    var add = typeof (System.Collections.Specialized.NameValueCollection).GetMethod("Add", new Type[] {typeof (string), typeof(string)});
                    ilGenerator.Emit(OpCodes.Callvirt, add);
                }
            }
            ilGenerator.Emit(OpCodes.Ldloc_0);
            ilGenerator.Emit(OpCodes.Ret);
        }
    }
}
