using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using BrimetoCloud.Common.Core;

namespace Brimeto.ID
{
    /// <summary>
    /// Gives the claims of a JSON Web Token once its signature and lifetime check out.
    /// </summary>
    public class ValidatedClaimsetProvider
    {
        private readonly IKeySetProvider _keySetProvider;

        public ValidatedClaimsetProvider(IKeySetProvider keySetProvider)
        {
            _keySetProvider = keySetProvider;
        }

        /// <summary>
        /// The token's payload claims with their JSON types; a token whose signature does not match
        /// a key of the set, or that has expired, throws.
        /// </summary>
        public async Task<Dictionary<string, object>> RetrieveClaimset(string jwt)
        {
            await new SynchronizationContextRemover();
            var keySet = await _keySetProvider.RetrieveKeySet();
            var parameters = new TokenValidationParameters
            {
                IssuerSigningKeys = keySet.Select(kvp => new RsaSecurityKey(kvp.Value) { KeyId = kvp.Key }),
                ValidateIssuer = false,
                ValidateAudience = false,
                ValidateLifetime = true
            };
            new JwtSecurityTokenHandler().ValidateToken(jwt, parameters, out SecurityToken validatedToken);
            return JObject.Parse(Base64UrlEncoder.Decode(((JwtSecurityToken)validatedToken).RawPayload)).ToObject<Dictionary<string, object>>();
        }
    }
}
