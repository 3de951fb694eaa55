/*
 * Adds a type's public static properties to the instance members Json.NET's default resolver
 * already picks, so both get serialized.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Veltatec.Serialization.ContractResolvers
{
    public class StaticPropertyContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = base.GetSerializableMembers(objectType);

            // Without FlattenHierarchy, static properties inherited from base types are not
            // returned.
            var staticProperties = objectType.GetProperties(BindingFlags.Public | BindingFlags.Static);

            members.AddRange(staticProperties);

            return members;
        }
    }
}
