/*
 * Holds a fixed set of OpenID Connect endpoint URIs and returns them through IEndpointProvider,
 * reporting each lookup to analytics. Providers are built by chaining With* methods, each of which
 * copies the current instance through the protected constructor and changes one field, so earlier
 * instances are never modified. Only the string constructor sends an init event; copies keep the
 * source's analytics parameters.
 */
using System;
using System.Threading.Tasks;
using TCPAnalyticsSDK;
using TCPAnalyticsSDK.src.model;
using BrimetoCloud.Common;
using BrimetoCloud.Common.Core;

namespace Brimeto.ID
{
    public class FixedEndpointProvider : IEndpointProvider
    {
        #region Constructor
        /// <summary>
        /// All endpoints start null until a With* method supplies them.
        /// </summary>
        public FixedEndpointProvider(string productName = null)
        {
            _gaParameters.ProductName = productName;
            _gaParameters.ClientName = GetType().Assembly.GetName().Name;
            _gaParameters.ClientVersion = GetType().Assembly.GetName().Version.ToString();
            TCPAnalytics.SendInitEvent(GetType().Name, _gaParameters);
        }

        /// <summary>
        /// Copies every endpoint and the analytics parameters without sending another init event.
        /// </summary>
        protected FixedEndpointProvider(FixedEndpointProvider that)
        {
            _authorizationEndpoint = that._authorizationEndpoint;
            _tokenEndpoint = that._tokenEndpoint;
            _userInfoEndpoint = that._userInfoEndpoint;
            _tokenRevocationEndpoint = that._tokenRevocationEndpoint;
            _endSessionEndpoint = that._endSessionEndpoint;
            _jwksEndpoint = that._jwksEndpoint;
            _deviceAuthorizationEndpoint = that._deviceAuthorizationEndpoint;
            _gaParameters = that._gaParameters;
        }

        public FixedEndpointProvider WithAuthorizationEndpoint(Uri authorizationEndpoint)
        {
            // The object initializer runs after the copy constructor, so only this one field
            // differs from the source.
            return new FixedEndpointProvider(this)
            {
                _authorizationEndpoint = authorizationEndpoint
            };
        }

        public FixedEndpointProvider WithTokenEndpoint(Uri tokenEndpoint)
        {
            return new FixedEndpointProvider(this)
            {
                _tokenEndpoint = tokenEndpoint
            };
        }

        public FixedEndpointProvider WithUserInfoEndpoint(Uri userInfoEndpoint)
        {
            return new FixedEndpointProvider(this)
            {
                _userInfoEndpoint = userInfoEndpoint
            };
        }

        public FixedEndpointProvider WithTokenRevocationEndpoint(Uri tokenRevocationEndpoint = null)
        {
            return new FixedEndpointProvider(this)
            {
                _tokenRevocationEndpoint = tokenRevocationEndpoint ?? (_tokenEndpoint != null ? new Uri(_tokenEndpoint.GetLeftPart(UriPartial.Authority) + "/revoke", UriKind.Absolute) : null)
            };
        }

        public FixedEndpointProvider WithEndSessionEndpoint(Uri endSessionEndpoint)
        {
            return new FixedEndpointProvider(this)
            {
                _endSessionEndpoint = endSessionEndpoint
            };
        }

        public FixedEndpointProvider WithJWKSEndpoint(Uri jwksEndpoint)
        {
            return new FixedEndpointProvider(this)
            {
                _jwksEndpoint = jwksEndpoint
            };
        }

        public FixedEndpointProvider WithDeviceAuthorizationEndpoint(Uri deviceAuthorizationEndpoint)
        {
            return new FixedEndpointProvider(this)
            {
                _deviceAuthorizationEndpoint = deviceAuthorizationEndpoint,
            };
        }

        /// <summary>
        /// Sets every endpoint in one call, with the same revocation fallback as
        /// WithTokenRevocationEndpoint.
        /// </summary>
        [Obsolete("Use of fluent methods is preferred")]
        public FixedEndpointProvider(Uri authorizationEndpoint = null,
                                     Uri tokenEndpoint = null,
                                     Uri userInfoEndpoint = null,
                                     Uri tokenRevocationEndpoint = null,
                                     Uri jwksEndpoint = null,
                                     Uri endSessionEndpoint = null,
                                     Uri deviceAuthorizationEndpoint = null)
            : this((string)null)
        {
            _authorizationEndpoint = authorizationEndpoint;
            _tokenEndpoint = tokenEndpoint;
            _userInfoEndpoint = userInfoEndpoint;
            // Reads the constructor argument, not the field, so the fallback uses the token
            // endpoint passed in this same call.
            _tokenRevocationEndpoint = tokenRevocationEndpoint ?? (tokenEndpoint != null ? new Uri(tokenEndpoint.GetLeftPart(UriPartial.Authority) + "/revoke", UriKind.Absolute) : null);
            _jwksEndpoint = jwksEndpoint;
            _endSessionEndpoint = endSessionEndpoint;
            _deviceAuthorizationEndpoint = deviceAuthorizationEndpoint;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Each Retrieve method returns the stored Uri or null if it was never set.
        /// </summary>
        public async Task<Uri> RetrieveAuthorizationEndpoint()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveAuthorizationEndpoint", _gaParameters);
            return await Task.FromResult(_authorizationEndpoint);
        }

        /// <summary>
        /// DeviceAuthorizationTokenProvider reads AbsoluteUri from this result, so a null token
        /// endpoint fails there.
        /// </summary>
        public async Task<Uri> RetrieveTokenEndpoint()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveTokenEndpoint", _gaParameters);
            return await Task.FromResult(_tokenEndpoint);
        }

        public async Task<Uri> RetrieveUserInfoEndpoint()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveUserInfoEndpoint", _gaParameters);
            return await Task.FromResult(_userInfoEndpoint);
        }

        public async Task<Uri> RetrieveTokenRevocationEndpoint()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveTokenRevocationEndpoint", _gaParameters);
            return await Task.FromResult(_tokenRevocationEndpoint);
        }

        public async Task<Uri> RetrieveEndSessionEndpoint()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveEndSessionEndpoint", _gaParameters);
            return await Task.FromResult(_endSessionEndpoint);
        }

        public async Task<Uri> RetrieveJSONWebKeySetEndpoint()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveJSONWebKeySetEndpoint", _gaParameters);
            return await Task.FromResult(_jwksEndpoint);
        }

        /// <summary>
        /// Used by DeviceAuthorizationTokenProvider.CreateAuthorization, which needs it to be set.
        /// </summary>
        public async Task<Uri> RetrieveDeviceAuthorizationEndpoint()
        {
            await new SynchronizationContextRemover();
            TCPAnalytics.SendMethodEvent("RetrieveDeviceAuthorizationEndpoint", _gaParameters);
            return await Task.FromResult(_deviceAuthorizationEndpoint);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// All endpoint fields are assigned only while constructing, including inside the With*
        /// initializers.
        /// </summary>
        private Uri _authorizationEndpoint;
        private Uri _tokenEndpoint;
        private Uri _userInfoEndpoint;
        private Uri _tokenRevocationEndpoint;
        private Uri _jwksEndpoint;
        private Uri _endSessionEndpoint;
        private Uri _deviceAuthorizationEndpoint;
        private GAParameters _gaParameters = new GAParameters();
        #endregion
    }
}
