/*
 * Customizes Json.NET contracts in two ways. Types implementing IReferenceData or IMasterData are
 * serialized with reference tracking, so a repeated instance is written once with $id and later as
 * $ref. Every type also loses the property serialized under the name Transient.
 * DefaultContractResolver caches the contracts it resolves, so each hook runs once per type.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Brinotec.Common;
using Brinotec.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brinotec.Infrastructure.Json
{
    public class ContractResolver : DefaultContractResolver
    {
        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);

            // GetInterfaces also returns interfaces inherited through base classes, so a subclass
            // of such a type is tracked by reference too.
            if (objectType.GetInterfaces().Any(x => x == typeof(IReferenceData) || x == typeof(IMasterData)))
            {
                contract.IsReference = true;
            }
            else
            {
                // Setting false explicitly means only the two interfaces turn reference tracking
                // on, even where a JsonObject attribute or a serializer-wide
                // PreserveReferencesHandling asks for it.
                contract.IsReference = false;
            }
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);

            // The match is case-sensitive and uses the serialized name. A member renamed to
            // Transient by an attribute is removed, one named transient is not, and only the first
            // match is removed.
            JsonProperty jsonProperty = properties.FirstOrDefault(x => x.PropertyName == "Transient");

            if (jsonProperty != null)
            {
                properties.Remove(jsonProperty);
            }

            return properties;
        }
    }
}
