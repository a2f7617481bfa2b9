namespace Encryption
{
    /// <summary>
    /// Encodes and decodes the file data of version-2 packs with the project's DES byte cipher
    /// (Encryption.TextCipher) under the pack format's fixed key.
    /// </summary>
    public class Decryptor
    {
        private const string PackKey = "FilePack";
        private TextCipher cipher = new TextCipher();

        /// <summary>
        /// Encodes data for a version-2 pack. The format has one key, so <paramref name="key"/>
        /// (the callers pass 0) selects nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] EncryptData(byte[] data, int key)
        {
            return cipher.EncryptDesBytes(data, PackKey);
        }

        /// <summary>Decodes what EncryptData wrote; null when the bytes do not decode.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] DecryptData(byte[] data)
        {
            return (byte[])cipher.DecryptDesBytes(data, PackKey).Value;
        }
    }
}
