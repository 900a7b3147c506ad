// Stand-in for the sign-in service (OAuth 2 / OpenID Connect endpoints), a plain one: it signs the
// configured user in at once, with no login page, keeps codes and tokens in memory and signs every
// token with an RSA key made at start.
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace IdentityServer
{
    /// <summary>
    /// An HTTP answer: a status, a redirect or a JSON body.
    /// </summary>
    public class Reply
    {
        public int Status = 200;
        public string Location;
        public string Json;
    }

    /// <summary>
    /// The service's endpoints. Each answer is computed from the request.
    /// </summary>
    public class SignInService
    {
        private class Grant
        {
            public string ClientId;
            public string RedirectUri;
            public string CodeChallenge;
            public string Subject;
            public string UserCode;
            public DateTime Expiry;
            public bool Approved;
            public bool Denied;
        }

        private readonly RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider(2048);
        private readonly SigningCredentials _credentials;
        private readonly string _kid = Guid.NewGuid().ToString("N");
        private readonly JObject _profile;
        private readonly ConcurrentDictionary<string, Grant> _codes = new ConcurrentDictionary<string, Grant>();
        private readonly ConcurrentDictionary<string, Grant> _refreshTokens = new ConcurrentDictionary<string, Grant>();
        private readonly ConcurrentDictionary<string, Grant> _devices = new ConcurrentDictionary<string, Grant>();
        private readonly ConcurrentDictionary<string, JwtPayload> _accessTokens = new ConcurrentDictionary<string, JwtPayload>();

        /// <summary>The client secrets it checks, by client id; other clients are public.</summary>
        public readonly Dictionary<string, string> ClientSecrets = new Dictionary<string, string>();
        public int AccessTokenLifetime = 3600;
        public int DeviceCodeLifetime = 300;
        /// <summary>Whether a refresh answers with a new refresh token, or keeps the one given.</summary>
        public bool RotateRefreshTokens = true;

        public SignInService(string email, string givenName, string familyName, string picture)
        {
            _credentials = new SigningCredentials(new RsaSecurityKey(_rsa) { KeyId = _kid }, SecurityAlgorithms.RsaSha256);
            _profile = new JObject
            {
                ["sub"] = email,
                ["email"] = email,
                ["email_verified"] = true,
                ["given_name"] = givenName,
                ["family_name"] = familyName,
                ["picture"] = picture
            };
        }

        public Reply Handle(string method, Uri url, string authorization, string body)
        {
            var query = HttpUtility.ParseQueryString(url.Query);
            var form = HttpUtility.ParseQueryString(body ?? "");
            switch (method + " " + url.AbsolutePath)
            {
                case "GET /authorize": return Authorize(query);
                case "POST /token": return Token(form, authorization);
                case "POST /device_authorization": return DeviceAuthorization(form, url.GetLeftPart(UriPartial.Authority));
                case "GET /device": return Device(query);
                case "POST /revoke":
                    _refreshTokens.TryRemove(form["token"] ?? "", out _);
                    return new Reply();
                case "GET /logout":
                    return query["post_logout_redirect_uri"] == null ? new Reply() : Redirect(query["post_logout_redirect_uri"], "state", query["state"]);
                case "GET /jwks": return Jwks();
                case "GET /userinfo":
                    var token = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7) : "";
                    return _accessTokens.TryGetValue(token, out var claims) && claims.ValidTo > DateTime.UtcNow
                        ? new Reply { Json = claims.SerializeToJson() }
                        : Error(401, "invalid_token");
                default: return Error(404, "not_found");
            }
        }

        private Reply Authorize(NameValueCollection query)
        {
            if (query["response_type"] != "code" || query["client_id"] == null || query["redirect_uri"] == null)
            {
                return Error(400, "invalid_request");
            }
            var code = NewSecret();
            _codes[code] = new Grant { ClientId = query["client_id"], RedirectUri = query["redirect_uri"], CodeChallenge = query["code_challenge"], Subject = (string)_profile["sub"] };
            return Redirect(query["redirect_uri"], "code", code, "state", query["state"]);
        }

        private Reply Token(NameValueCollection form, string authorization)
        {
            var clientId = Client(form, authorization, out bool authenticated);
            if (!authenticated)
            {
                return Error(401, "invalid_client");
            }
            Grant grant;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    if (!_codes.TryRemove(form["code"] ?? "", out grant) || grant.ClientId != clientId || grant.RedirectUri != form["redirect_uri"]
                        || (grant.CodeChallenge != null && grant.CodeChallenge != Challenge(form["code_verifier"] ?? "")))
                    {
                        return Error(400, "invalid_grant");
                    }
                    return Tokens(grant);
                case "refresh_token":
                    if (!(RotateRefreshTokens ? _refreshTokens.TryRemove(form["refresh_token"] ?? "", out grant) : _refreshTokens.TryGetValue(form["refresh_token"] ?? "", out grant)))
                    {
                        return Error(400, "invalid_grant");
                    }
                    return Tokens(grant, RotateRefreshTokens);
                case "client_credentials":
                    if (authorization == null || !authorization.StartsWith("Basic "))
                    {
                        return Error(401, "invalid_client");
                    }
                    return Tokens(new Grant { ClientId = clientId, Subject = clientId });
                case "urn:ietf:params:oauth:grant-type:device_code":
                    if (!_devices.TryGetValue(form["device_code"] ?? "", out grant))
                    {
                        return Error(400, "invalid_grant");
                    }
                    if (grant.Expiry < DateTime.UtcNow) return Error(400, "expired_token");
                    if (grant.Denied) return Error(400, "access_denied");
                    // This stub never answers slow_down, however often the device polls within the
                    // 5-second interval, although the client's DeviceAuthorizationStatus expects
                    // that error from the service.
                    if (!grant.Approved) return Error(400, "authorization_pending");
                    _devices.TryRemove(form["device_code"], out _);
                    return Tokens(grant);
                default:
                    return Error(400, "unsupported_grant_type");
            }
        }

        private Reply DeviceAuthorization(NameValueCollection form, string baseAddress)
        {
            var deviceCode = NewSecret();
            var userCode = deviceCode.Substring(0, 8).ToUpperInvariant();
            _devices[deviceCode] = new Grant { ClientId = form["client_id"], UserCode = userCode, Subject = (string)_profile["sub"], Expiry = DateTime.UtcNow.AddSeconds(DeviceCodeLifetime) };
            return new Reply
            {
                Json = new JObject
                {
                    ["device_code"] = deviceCode,
                    ["user_code"] = userCode,
                    ["verification_uri"] = baseAddress + "/device",
                    ["verification_uri_complete"] = baseAddress + "/device?user_code=" + userCode,
                    ["interval"] = 5,
                    ["expires_in"] = DeviceCodeLifetime
                }.ToString()
            };
        }

        /// <summary>
        /// The verification page: approves the device with the user code, or denies it.
        /// </summary>
        private Reply Device(NameValueCollection query)
        {
            foreach (var grant in _devices.Values)
            {
                if (grant.UserCode == query["user_code"])
                {
                    grant.Denied = query["deny"] != null;
                    grant.Approved = !grant.Denied;
                    return new Reply { Json = new JObject { ["approved"] = grant.Approved }.ToString() };
                }
            }
            return Error(400, "invalid_request");
        }

        private Reply Jwks()
        {
            var key = _rsa.ExportParameters(false);
            var jwk = new JObject
            {
                ["kty"] = "RSA",
                ["use"] = "sig",
                ["alg"] = "RS256",
                ["kid"] = _kid,
                ["n"] = Base64UrlEncoder.Encode(key.Modulus),
                ["e"] = Base64UrlEncoder.Encode(key.Exponent)
            };
            return new Reply { Json = new JObject { ["keys"] = new JArray(jwk) }.ToString() };
        }

        /// <summary>
        /// New access and refresh tokens for the grant's subject, and an id token for a user.
        /// </summary>
        private Reply Tokens(Grant grant, bool newRefreshToken = true)
        {
            var user = grant.Subject == (string)_profile["sub"];
            var claims = user ? (JObject)_profile.DeepClone() : new JObject { ["sub"] = grant.Subject };
            claims["aud"] = grant.ClientId;
            claims["exp"] = DateTimeOffset.UtcNow.AddSeconds(AccessTokenLifetime).ToUnixTimeSeconds();
            claims["jti"] = NewSecret();
            var payload = JwtPayload.Deserialize(claims.ToString());
            var accessToken = Sign(payload);
            _accessTokens[accessToken] = payload;
            var json = new JObject
            {
                ["access_token"] = accessToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = AccessTokenLifetime
            };
            if (newRefreshToken)
            {
                var refreshToken = NewSecret();
                _refreshTokens[refreshToken] = grant;
                json["refresh_token"] = refreshToken;
            }
            if (user)
            {
                claims["jti"] = NewSecret();
                json["id_token"] = Sign(JwtPayload.Deserialize(claims.ToString()));
            }
            return new Reply { Json = json.ToString() };
        }

        private string Sign(JwtPayload payload)
        {
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(new JwtHeader(_credentials), payload));
        }

        /// <summary>
        /// The client of a token request, from Basic credentials or client_id; authenticated
        /// unless the client has a secret that the credentials do not give.
        /// </summary>
        private string Client(NameValueCollection form, string authorization, out bool authenticated)
        {
            string clientId = form["client_id"], secret = null;
            if (authorization != null && authorization.StartsWith("Basic "))
            {
                var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
                clientId = credentials[0];
                secret = credentials.Length > 1 ? credentials[1] : null;
            }
            authenticated = clientId != null && (!ClientSecrets.TryGetValue(clientId, out var expected) || expected == secret);
            return clientId;
        }

        private static string Challenge(string codeVerifier)
        {
            using (var sha256 = SHA256.Create())
            {
                return Base64UrlEncoder.Encode(sha256.ComputeHash(Encoding.ASCII.GetBytes(codeVerifier)));
            }
        }

        private static string NewSecret()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static Reply Redirect(string uri, params string[] parameters)
        {
            var location = new StringBuilder(uri);
            for (var i = 0; i < parameters.Length; i += 2)
            {
                if (parameters[i + 1] != null)
                {
                    location.Append(location.ToString().Contains("?") ? '&' : '?').Append(parameters[i]).Append('=').Append(Uri.EscapeDataString(parameters[i + 1]));
                }
            }
            return new Reply { Status = 302, Location = location.ToString() };
        }

        private static Reply Error(int status, string error)
        {
            return new Reply { Status = status, Json = new JObject { ["error"] = error }.ToString() };
        }
    }
}
