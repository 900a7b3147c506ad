/*
 * Returns an RSA key set supplied at construction, keyed by string, as an IKeySetProvider.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using BrimetoCloud.Common;
using BrimetoCloud.Common.Core;

namespace Brimeto.ID
{
    public class FixedKeySetProvider : IKeySetProvider
    {
        private readonly Dictionary<string, RSACryptoServiceProvider> _keyset;

        public FixedKeySetProvider(Dictionary<string, RSACryptoServiceProvider> keyset)
        {
            _keyset = keyset;
        }
        public async Task<Dictionary<string, RSACryptoServiceProvider>> RetrieveKeySet()
        {
            await new SynchronizationContextRemover();
            // Hands back the same dictionary instance each time, so changes to it are visible to
            // every caller.
            return await Task.FromResult(_keyset);
        }
    }
}
