/*
 * Wraps another IPersistantStorage so values are stored as Base64 of DPAPI-protected UTF-8 bytes,
 * while keys pass through unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Brimeto.ID
{
    public class EncryptedStorage : IPersistantStorage
    {
        /// <summary>
        /// The secret is used as DPAPI optional entropy, so reading needs the same bytes.
        /// </summary>
        public EncryptedStorage(IPersistantStorage storage, byte[] secret)
        {
            _storage = storage;
            _secret = secret;
        }

        public void SetItem(string key, string value)
        {
            // Protects for the current Windows user, so only that user, with the same secret, can
            // read the value back.
            _storage.SetItem(key, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), _secret, DataProtectionScope.CurrentUser)));
        }

        public string GetItem(string key)
        {
            // Reverses SetItem: Base64 decode, unprotect, then UTF-8 decode.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(_storage.GetItem(key)), _secret, DataProtectionScope.CurrentUser));
        }

        public void RemoveItem(string key)
        {
            _storage.RemoveItem(key);
        }

        private readonly IPersistantStorage _storage;
        private readonly byte[] _secret;
        private static byte[] _additionalEntropy = {0, 0, 0, 0, 0};
    }
}
