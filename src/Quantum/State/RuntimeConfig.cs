/*
 * Holds the per-session configuration and converts it to and from UTF-8 JSON with Newtonsoft. It
 * uses a resolver that serializes public instance fields only, so properties and private fields
 * are not written or read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Quantum.Retimed.Assets;

namespace Quantum
{
    [Serializable]
    public partial class RuntimeConfig
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { ContractResolver = new FieldsOnlyResolver() };

        public int Seed;
        public MapLink Map;
        public SimulationConfigLink SimulationConfig;
        public RecordingFlags RecordingFlags;
        public RoundSettings RoundSettings;

        public static byte[] ToByteArray(RuntimeConfig config) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(config, JsonSettings));

        public static RuntimeConfig FromByteArray(byte[] data) => JsonConvert.DeserializeObject<RuntimeConfig>(Encoding.UTF8.GetString(data), JsonSettings);

        private sealed class FieldsOnlyResolver : DefaultContractResolver
        {
            /// <summary>
            /// Returning only fields means any data kept in properties is dropped on a round trip
            /// through ToByteArray and FromByteArray.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>().ToList();
        }
    }
}
