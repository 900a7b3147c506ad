/*
 * Downloads the service's JSON Web Key Set on every call and turns each RSA entry into an
 * RSACryptoServiceProvider keyed by its kid, which ValidatedClaimsetProvider uses to check token
 * signatures. The address comes from the endpoint provider each time, and nothing is cached
 * between calls.
 */
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using BrimetoCloud.Common.Core;

namespace Brimeto.ID
{
    /// <summary>
    /// Reads the signing keys from the service's JSON Web Key Set endpoint.
    /// </summary>
    public class OpenIdKeySetProvider : IKeySetProvider
    {
        private readonly IEndpointProvider _endpointProvider;

        public OpenIdKeySetProvider(IEndpointProvider endpointProvider)
        {
            _endpointProvider = endpointProvider;
        }

        /// <summary>
        /// The set's RSA keys by their "kid".
        /// </summary>
        public async Task<Dictionary<string, RSACryptoServiceProvider>> RetrieveKeySet()
        {
            await new SynchronizationContextRemover();
            using (var client = new HttpClient())
            {
                var endpoint = await _endpointProvider.RetrieveJSONWebKeySetEndpoint();
                var keySet = JObject.Parse(await client.GetStringAsync(endpoint));
                var keys = new Dictionary<string, RSACryptoServiceProvider>();
                // A set with no "keys" member gives null here, and the loop throws.
                foreach (var key in keySet["keys"])
                {
                    // Entries of any other key type are skipped, so the result can be empty.
                    if ((string)key["kty"] != "RSA")
                    {
                        continue;
                    }
                    var rsa = new RSACryptoServiceProvider();
                    // Only the public modulus and exponent are imported; both are base64url text
                    // without padding.
                    rsa.ImportParameters(new RSAParameters
                    {
                        Modulus = Base64UrlEncoder.DecodeBytes((string)key["n"]),
                        Exponent = Base64UrlEncoder.DecodeBytes((string)key["e"])
                    });
                    // The indexer is used rather than Add, so a repeated kid replaces the earlier
                    // key instead of throwing.
                    keys[(string)key["kid"]] = rsa;
                }
                return keys;
            }
        }
    }
}
