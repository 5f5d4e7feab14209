namespace Meldanix.Security.Cryptography.Legacy
{
    /// <summary>
    /// Holds the raw bytes of a secret key.
    /// </summary>
    public class Key
    {
        /// <summary>
        /// Initializes a new instance of the Key class with the specified key bytes.
        /// </summary>
        /// <param name="bytes">The key material.</param>
        public Key(byte[] bytes)
        {
            Bytes = bytes;
        }

        /// <summary>
        /// Gets the key material.
        /// </summary>
        public byte[] Bytes { get; private set; }
    }

    /// <summary>
    /// The symmetric algorithms a <see cref="SymmetricCryptoProvider"/> can be created for.
    /// </summary>
    public enum CryptoAlgorithm
    {
        RC2,
        RC4,
        DES,
        TripleDES,
        Rijndael
    }

    /// <summary>
    /// Fixed key material shared by the encryption helpers of this library.
    /// </summary>
    internal static class Passwords
    {
        /// <summary>
        /// The 128-bit master key that temp file keys are derived from.
        /// </summary>
        public static readonly Key Key128Bit = new Key(new byte[] { 61, 215, 158, 186, 66, 222, 210, 151, 7, 39, 248, 172, 26, 27, 175, 80 });

        /// <summary>
        /// The additional entropy passed to the Data Protection API.
        /// </summary>
        public static readonly Key DPAPIEntropy = new Key(new byte[] { 164, 161, 222, 28, 15, 199, 53, 185, 223, 210, 150, 181, 241, 3, 220, 254 });
    }
}
