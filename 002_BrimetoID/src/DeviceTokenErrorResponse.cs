/*
 * Holds the error and error_description fields of a failed token response.
 */
using Newtonsoft.Json;

namespace Brimeto.ID
{
    public class DeviceTokenErrorResponse
    {
		[JsonProperty("error")]
		public string Error { get; set; }
		[JsonProperty("error_description")]
		public string ErrorDescription { get; set; }
	}
}
