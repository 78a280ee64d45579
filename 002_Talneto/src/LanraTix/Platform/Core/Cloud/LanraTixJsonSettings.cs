using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud
{
    /// <summary>
    /// JSON.NET settings for the cloud's models: a type with [SerializeField] fields is written and read
    /// through those fields under their own names, as Unity's serializer does, and Unity's value types through their
    /// public fields; other types as usual.
    /// Nulls are left out and unknown members ignored.
    /// </summary>
    public static class LanraTixJsonSettings
    {
        public static JsonSerializerSettings CreateDefaultSettings()
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new SerializeFieldContractResolver(),
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
        }

        private sealed class SerializeFieldContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Unity's value types (Vector2, Color...) are written as their public fields, as Unity's serializer writes them:
                // their computed properties (a vector's 'normalized') would loop.
                if (objectType.IsValueType && objectType.Namespace == "UnityEngine")
                    return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
                var fields = objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsDefined(typeof(SerializeField), false)).Cast<MemberInfo>().ToList();
                return fields.Count > 0 ? fields : base.GetSerializableMembers(objectType);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo)
                {
                    property.Readable = property.Writable = true;
                }

                return property;
            }
        }
    }
}
