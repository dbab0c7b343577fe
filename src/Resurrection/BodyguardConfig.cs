/*
 * Describes a bodyguard for JSON storage, with only the properties marked [JsonProperty]
 * serialized because of OptIn.
 */
using Newtonsoft.Json;

namespace Resurrection
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BodyguardConfig
    {
        [JsonProperty]
        public string ModelName { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        /// <summary>
        /// The live ped is runtime-only and is not restored when the JSON is loaded.
        /// </summary>
        [JsonIgnore]
        public GTA.Ped ped { get; set; }

        [JsonProperty]
        public bool FollowState { get; set; } = true;

        [JsonProperty]
        public bool AllowFight { get; set; } = true; 
    }
}
