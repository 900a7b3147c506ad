/*
 * Gives, asynchronously, the address of each sign-in service endpoint; the key-set and token
 * providers ask for it just before each request they make.
 */
using System;
using System.Threading.Tasks;

namespace Brimeto.ID
{
    public interface IEndpointProvider
    {
        Task<Uri> RetrieveAuthorizationEndpoint();
        Task<Uri> RetrieveTokenEndpoint();
        Task<Uri> RetrieveUserInfoEndpoint();
        Task<Uri> RetrieveTokenRevocationEndpoint();
        Task<Uri> RetrieveEndSessionEndpoint();
        Task<Uri> RetrieveJSONWebKeySetEndpoint();
        Task<Uri> RetrieveDeviceAuthorizationEndpoint();
    }
}
