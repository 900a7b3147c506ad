/*
 * Gives the service's RSA signing keys by key id, for checking token signatures.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Brimeto.ID
{
    public interface IKeySetProvider
    {
        Task<Dictionary<string, RSACryptoServiceProvider>> RetrieveKeySet();
    }
}
