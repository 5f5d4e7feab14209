/*
 * Wraps one SymmetricAlgorithm instance and a fixed key so callers can encrypt and decrypt
 * strings, byte arrays or streams. A string is turned into bytes by the current Encoding and run
 * through an encryptor built from the key and the caller's IV. The result comes back as Base64,
 * and decryption reverses those steps. Padding and Cipher are only stored in fields; they are
 * copied onto the shared algorithm object at the start of every operation, so a change takes
 * effect on the next call. String IVs are read as Base64, and Dispose clears the algorithm object
 * that every other method uses.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Meldanix.Security.Cryptography.Legacy
{
    /// <summary>
    /// Performs symmetric encryption and decryption, using algorithms 
    /// from the System.Security.Cryptography namespace.
    /// This class is meant only for encrypting data and storing 
    /// it in Base64 format that may then be later stored in a database, written 
    /// to disk or serialized in a Web XML Service and from there, decrypted 
    /// using SymmetricCryptoProvider.  The SymmetricCryptoProvider will 
    /// not provide an initial vector to use, nor will it choose a proper
    /// one - the caller is responsible for using an appropriate initial vector 
    /// such that this class can perform a correct encryption and decryption.
    /// 
    /// <p>Common mode of operation using this class:</p>
    /// 
    /// <code>
    /// Encryption:
    /// 
    /// SymmetricCryptoProvider sec = new SymmetricCryptoProvider(myKey, CryptoAlgorithm.TripleDES);
    /// String encString = sec.Encrypt(mySource, myInitialVector);
    /// 
    /// Decryption:
    /// 
    /// SymmetricCryptoProvider sec = new SymmetricCryptoProvider(myKey, CryptoAlgorithm.TripleDES);
    /// String decString = sec.Decrypt(myBase64EncryptedData, myInitialVector);
    /// </code>
    /// 
    /// Note that, in the common mode of operation above, the caller must remember what 
    /// initalVector was used to encrypt and be able to supply it again in the decrypt call,
    /// where it will be used to decrypt.  Failing to do so will cause the call to not decrypt 
    /// what has been encrypted potentially throwing exceptions - in short, remember what 
    /// your initial vector is.
    /// 
    /// You can select the padding if you wish to use anything other than PKCS7 padding;
    /// the default cipher mode is cipher block chaining.
    /// </summary>
    public sealed class SymmetricCryptoProvider : System.IDisposable
    {
        /// <summary>
        /// The key to encrypt our value against.  All encryptions and decryptions in this class are symmetrical
        /// to this key.
        /// </summary>
        private byte[] _key;

        /// <summary>
        /// The underlying provider doing the encryption and decryption.
        /// </summary>
        private SymmetricAlgorithm _csp;

        /// <summary>
        /// The encoding used when converting between strings and bytes when encrypting 
        /// and decrypting values.
        /// </summary>
        private Encoding _encoding;

        /// <summary>
        /// The padding mode used on the underlying buffer
        /// </summary>
        private PaddingMode _padding;

        /// <summary>
        /// The cipher mode to use when performing symmetric encryption.
        /// </summary>
        private CipherMode _cipher;

        /// <summary>
        /// Flag to mark the dispose.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Hidden default constructor.
        /// </summary>
        private SymmetricCryptoProvider()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SymmetricCryptoProvider class.
        /// </summary>
        /// <param name="key">Secret key used for encyrption and decryption.</param>
        /// <param name="algorithm">Cryptographic algorithm to use to encrypt and decrypt.</param>
        public SymmetricCryptoProvider(Key key, CryptoAlgorithm algorithm)
        {
            // Every encryptor and decryptor is built from these bytes, so their length must be one
            // the chosen algorithm accepts, or CreateEncryptor/CreateDecryptor throws when an
            // operation starts.
            _key = key.Bytes;
            // An unlisted enum value makes getCryptoProvider throw, so construction fails before
            // the defaults below are set.
            _csp = getCryptoProvider(algorithm);

            _padding = PaddingMode.PKCS7;
            _cipher = CipherMode.CBC;
            // With ASCII, each character above 127 becomes '?', so such text does not round-trip
            // unless Encoding is changed on both the encrypting and the decrypting side.
            _encoding = Encoding.ASCII;
        }

        /// <summary>
        /// Initializes a new instance of the SymmetricCryptoProvider class.
        /// </summary>
        /// <param name="key">Secret key used for encyrption and decryption.</param>
        /// <param name="algorithm">Symmetric algorithm to use to encrypt and decrypt.</param>
        public SymmetricCryptoProvider(Key key, System.Security.Cryptography.SymmetricAlgorithm algorithm)
        {
            _key = key.Bytes;
            // The caller's object is kept by reference. This class overwrites its Padding and Mode
            // on each operation and calls Clear on it in Dispose, so any other holder of that
            // object sees those effects.
            _csp = algorithm;
            _padding = PaddingMode.PKCS7;
            _cipher = CipherMode.CBC;
            _encoding = Encoding.ASCII;
        }
        /// <summary>
        /// Gets/Sets the padding mode of the algorithm.
        /// </summary>
        public PaddingMode Padding
        {
            get
            {
                return _padding;
            }
            set
            {
                // IsDefined rejects integers cast to PaddingMode that name no member. For example,
                // (PaddingMode)99 throws ApplicationException and _padding keeps its old value.
                if (System.Enum.IsDefined(typeof(PaddingMode), value))
                {
                    _padding = value;
                }
                else
                {
                    throw new System.ApplicationException("Invalid Padding Mode!");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the cipher mode of the algorithm.
        /// </summary>
        public CipherMode Cipher
        {
            get
            {
                return _cipher;
            }
            set
            {
                // Same check as Padding: an undefined CipherMode value throws instead of being
                // stored.
                if (System.Enum.IsDefined(typeof(CipherMode), value))
                {
                    _cipher = value;
                }
                else
                {
                    throw new System.ApplicationException("Invalid Cipher Mode!");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the Encoding used during all encryption and decryption.
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                return _encoding;
            }
            set
            {
                // Every string Encrypt and Decrypt call uses this value, so both sides of a round
                // trip must set the same encoding.
                _encoding = value;
            }
        }

        /// <summary>
        /// Performs symmetric encryption on source, based on the crypto provider and key provided
        /// in the constructor.
        /// </summary>
        /// <param name="source">String to encrypt into a Base64 encrypted value.</param>
        /// <param name="iv">Initial vector to use with source.</param>
        /// <returns>Base64 encoded encrypted string.</returns>
        public string Encrypt(string source, string iv)
        {
            // The IV string is Base64. A null or empty string yields an all-zero array one block
            // long (see getIVBytes).
            return Encrypt(source, getIVBytes(iv));
        }

        /// <summary>
        /// Performs symmetric encryption on the source given the initial value and the current 
        /// crypto provider.
        /// </summary>
        /// <param name="source">String to encrypt.</param>
        /// <param name="iv">Initial value to use with source.</param>
        /// <returns>Base64 encoded encrypted string.</returns>
        public string Encrypt(string source, byte[] iv)
        {
            byte[] sourceBytes = _encoding.GetBytes(source);
            sourceBytes = Encrypt(sourceBytes, iv);

            // Base64 makes the ciphertext storable as text; for example, 16 cipher bytes become 24
            // characters.
            return System.Convert.ToBase64String(sourceBytes);
        }

        /// <summary>
        /// Performs symmetric encryption on the source given the initial value and the current 
        /// crypto provider.
        /// </summary>
        /// <param name="source">Byte array to encrypt.</param>
        /// <param name="iv">Initial value to use with source.</param>
        /// <returns>Encrypted byte array.</returns>
        public byte[] Encrypt(byte[] source, byte[] iv)
        {
            // The transform captures Padding and Mode when it is created, so they are pushed onto
            // the shared _csp just before CreateEncryptor; a later change to the properties cannot
            // affect this call.
            _csp.Padding = _padding;
            _csp.Mode = _cipher;

            System.IO.MemoryStream ms = new MemoryStream();

            // Disposing the CryptoStream at the end of the using block flushes the final block and
            // adds padding. Under PKCS7 with an 8-byte block, 5 input bytes give 8 output bytes
            // and 8 input bytes give 16.
            using (CryptoStream encStream = new CryptoStream(ms, _csp.CreateEncryptor(_key, iv), CryptoStreamMode.Write))
            {
                encStream.Write(source, 0, source.Length);
            }
     
            // MemoryStream.ToArray still returns the data after the CryptoStream has closed ms on
            // disposal.
            return ms.ToArray();
        }

        /// <summary>
        /// Performs the decryption of the source string using symmetric decryption as 
        /// specified in the constructor.
        /// </summary>
        /// <param name="source">Base64 encrypted value.</param>
        /// <param name="iv">The initial vector to use during symmetric decryption.</param>
        /// <returns>The clear string value, encoded in the current scheme.</returns>
        public string Decrypt(string source, string iv)
        {
            return Decrypt(source, getIVBytes(iv));
        }

        /// <summary>
        /// Perfroms symetric decryption on the source given the crypto algorithm and key in the constructor.
        /// </summary>
        /// <param name="source">Encrypted text encoded in Base64.</param>
        /// <param name="iv">The initial value to use wtih symmetric decryption.</param>
        /// <returns>Decrypted text encoded in the encoding of the current encoding scheme.</returns>
        public string Decrypt(string source, byte[] iv)
        {
            // FromBase64String throws FormatException when the text is not valid Base64.
            byte[] encryptedBytes = System.Convert.FromBase64String(source);

            // The plaintext bytes are turned back into text with the current Encoding, which must
            // match the one used to encrypt.
            return _encoding.GetString(Decrypt(encryptedBytes, iv));
        }

        /// <summary>
        /// Performs symmetric decryption on the source bytes based on the current scheme contained within 
        /// this class.
        /// </summary>
        /// <param name="source">Encrypted byte array.</param>
        /// <param name="iv">The initial vector to use during symmetric decryption.</param>
        /// <returns>Clear text byte array.</returns>
        public byte[] Decrypt(byte[] source, byte[] iv)
        {
            // The settings are pushed just before CreateDecryptor for the same reason as in
            // Encrypt; they must equal the values used when encrypting.
            _csp.Padding = _padding;
            _csp.Mode = _cipher;

            MemoryStream ms = new MemoryStream();

            // The decryptor runs in Write mode: ciphertext is pushed in and plaintext collects in
            // ms. Padding is checked and stripped when the stream is disposed, so a wrong key, IV
            // or padding setting typically surfaces there as a CryptographicException.
            using (CryptoStream decStream = new CryptoStream(ms, _csp.CreateDecryptor(_key, iv), System.Security.Cryptography.CryptoStreamMode.Write))
            {
                decStream.Write(source, 0, source.Length);
            }
            
            return ms.ToArray();
        }

        /// <summary>
        /// Creates a new crypo provider based on the Crypto algorithm enum.
        /// </summary>
        /// <param name="algorithm">Enum representing the type of crypto provider to create.</param>
        /// <returns>The corresponding SymmetricAlgorithm corresponding to the provided algorithm.</returns>
        private SymmetricAlgorithm getCryptoProvider(CryptoAlgorithm algorithm)
        {
            SymmetricAlgorithm alg = null;
            
            // Each case creates a new algorithm instance held only by this provider; Rijndael maps
            // to AesCng here.
            switch (algorithm)
            {
                case CryptoAlgorithm.RC2:
                    alg = new RC2CryptoServiceProvider();
                    break;
                case CryptoAlgorithm.RC4:
                    alg = new RC4Managed();
                    break;
                case CryptoAlgorithm.DES:
                    alg = new DESCryptoServiceProvider();
                    break;
                case CryptoAlgorithm.TripleDES:
                    alg = new global::Security.Cryptography.TripleDESCng();
                    break;
                case CryptoAlgorithm.Rijndael:
                    alg = new global::Security.Cryptography.AesCng();
                    break;
                default:
                    // Any other value, including an integer cast to CryptoAlgorithm, ends
                    // construction with an ApplicationException.
                    throw new System.ApplicationException("Invalid Cryptographic Algorithm");
            }
            
            return alg;
        }

        /// <summary>
        /// Converts a Base64 encoded string into a byte array.
        /// </summary>
        /// <param name="base64IV">Value to convert, encoded in Base64</param>
        /// <returns>The converted byte array, if base64IV is not null and has a length greater than 0.  Else,
        /// returns a zero array of the algorithm's block size.</returns>
        private byte[] getIVBytes(string base64IV)
        {
            byte[] valBytes;
            
            // Null and empty take the same branch; any other string must be valid Base64 or
            // FromBase64String throws.
            if (base64IV != null && base64IV.Length > 0)
            {
                valBytes = System.Convert.FromBase64String(base64IV);
            }
            else
            {
                // BlockSize is in bits, so a 64-bit block gives an 8-byte all-zero array and a
                // 128-bit block gives a 16-byte one.
                valBytes = new byte[_csp.BlockSize / 8];
            }
            return valBytes;
        }

        /// <summary>
        /// Disposes of this cryptographic provider.
        /// </summary>
        public void Dispose()
        {
            // The flag turns repeated Dispose calls into no-ops.
            if (!_isDisposed)
            {
                _csp.Clear();
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Creates a write-only stream based on the original stream for encryption.
        /// </summary>
        /// <param name="stream">Original stream to wrap.</param>
        /// <param name="iv">Initialization vector</param>
        /// <returns>Stream wrapped for encryption.</returns>
        public Stream WrapStreamForEncryption(Stream stream, byte[] iv)
        {
            // The settings are pushed just as in Encrypt. The returned stream keeps the transform
            // created here, so later changes to Padding or Cipher do not affect it.
            _csp.Padding = _padding;
            _csp.Mode = _cipher;
            // Writes pass through the encryptor into stream. The caller must dispose the returned
            // stream, or call FlushFinalBlock, for the padded last block to be written, and
            // disposing it also disposes stream.
            return new CryptoStream(stream, _csp.CreateEncryptor(_key, iv), CryptoStreamMode.Write);
        }

        /// <summary>
        /// Creates a read-only stream based on the original stream for decryption.
        /// </summary>
        /// <param name="stream">Original stream to wrap.</param>
        /// <param name="iv">Initialization vector</param>
        /// <returns>Stream wrapped for decryption.</returns>
        public Stream WrapStreamForDecryption(Stream stream, byte[] iv)
        {
            _csp.Padding = _padding;
            _csp.Mode = _cipher;
            // Reads pull ciphertext from stream and return plaintext; padding is checked and
            // removed when the end of the underlying stream is reached.
            return new CryptoStream(stream, _csp.CreateDecryptor(_key, iv), CryptoStreamMode.Read);
        }
    }
}
