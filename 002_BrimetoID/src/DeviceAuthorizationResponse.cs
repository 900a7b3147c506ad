/*
 * Holds a device authorization response deserialized by Newtonsoft.Json, with each property mapped
 * to its snake_case JSON name; Interval and ExpiresIn are plain integers and default to 0 when
 * absent.
 */
using Newtonsoft.Json;

namespace Brimeto.ID
{
    public class DeviceAuthorizationResponse
    {
        [JsonProperty("device_code")]
        public string DeviceCode { get; set; }

        [JsonProperty("user_code")]
        public string UserCode { get; set; }

        [JsonProperty("verification_uri")]
        public string VerificationUri { get; set; }

        [JsonProperty("verification_uri_complete")]
        public string VerificationUriComplete { get; set; }

        [JsonProperty("interval")]
        public int Interval { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
