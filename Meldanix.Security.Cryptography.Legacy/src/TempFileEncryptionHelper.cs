/*
 * Gives out file streams whose content is AES-CBC encrypted, in one of two layouts chosen by the
 * constructor. The password constructor derives a 16-byte key and an IV from a shared master key,
 * salted with the password's SHA-1 hash, and marks the instance as version 1; its header, which
 * holds that hash, is written inside the encrypted data. The DPAPI constructor draws a random
 * 32-byte key and IV, protects the key with ProtectedData and marks version 2; its header, holding
 * the scope, protected key and IV, is written in clear ahead of the ciphertext. Reading follows
 * the instance's version. Version 2 replaces the instance key and IV with those from the file
 * header before building the decryptor, while version 1 compares the decrypted header hash with
 * its own.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Meldanix.Security.Cryptography.Legacy
{
    /// <summary>
    /// Helper class used for encrypting and decrypting files.
    /// </summary>    
    public class TempFileEncryptionHelper
    {
        /// <summary>
        /// The static master key for temp file encryption.
        /// </summary>
        private readonly static byte[] MASTER_KEY = Passwords.Key128Bit.Bytes;        

        /// <summary>
        /// The size of the initialization vector used for encrypting and decrypting files.
        /// </summary>
        private const int IV_SIZE = 16; // Uses 128-bit IV
        
        /// <summary>
        /// The AES key: 16 bytes in version 1 and 32 in version 2. In version 2 it is overwritten
        /// by every file header that is read.
        /// </summary>
        private byte[] _key;
        
        /// <summary>
        /// Set only in version 2: the DPAPI-protected form of _key that is stored in the file
        /// header.
        /// </summary>
        private byte[] _protectedKey;
        
        /// <summary>
        /// Set only in version 1: the 20-byte SHA-1 of the password, used as the derivation salt
        /// and as the header checked on read.
        /// </summary>
        private byte[] _passwordHash;
        
        /// <summary>
        /// Always 16 bytes, the AES block size that CBC requires for its IV.
        /// </summary>
        private byte[] _iv = new byte[IV_SIZE];

        private int _keySize;

        /// <summary>
        /// Chooses the header layout and where it is placed, for both writing and reading.
        /// </summary>
        private byte _version;

        private DataProtectionScope _protectionScope;

        /// <summary>
        /// Only version-2 headers are compared with this value; a file whose first byte differs is
        /// rejected.
        /// </summary>
        private const byte CURRENT_VERSION = 2;

        /// <summary>
        /// Instatiates a new instance of the TempFileEncryptionHelper using the specified password.
        /// </summary>
        /// <param name="password">The password.</param>
        public TempFileEncryptionHelper(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            // Version 1 uses IV_SIZE as the key length, which gives a 128-bit AES key.
            _keySize = IV_SIZE;
            _key = new byte[_keySize];
            _version = 1;

            //get SHA-1 Password Hash using CNG Provider
            using (SHA1Cng alg = new SHA1Cng())
            {
                // Encoding.ASCII maps each non-ASCII character to '?' before hashing.
                _passwordHash = alg.ComputeHash(Encoding.ASCII.GetBytes(password));
            }

            //Derive key and IV from the master key, salted with the password hash
            Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(MASTER_KEY, _passwordHash, 2000);   //2000 : num of iterations
            // With _keySize 16 this asks PBKDF2 for 32 bytes: bytes 0–15 become the key and bytes
            // 16–31 the IV. The same password always yields the same pair, which lets a separately
            // constructed instance read the file.
            byte[] derivedBytes = rfc.GetBytes(2 * _keySize);

            //Split the derived bytes into the true Key and IV to use throughout the 
            //file encryption and decryption of the file.
            Buffer.BlockCopy(derivedBytes, 0, _key, 0, _keySize);
            Buffer.BlockCopy(derivedBytes, _keySize, _iv, 0, _keySize);
        }

        /// <summary>
        /// Constructor for encrypting and decrypting files using the Windows Data Protection API (DPAPI).
        /// This Protection method requires the user to have a User Profile on the machine loaded, otherwise,
        /// use the Password option instead.
        /// </summary>
        public TempFileEncryptionHelper(DataProtectionScope scope)
        {
            _protectionScope = scope;

            // 32 bytes gives a 256-bit AES key.
            _keySize = 32;
            _version = 2;

            _key = new byte[_keySize];

            using(RNGCryptoServiceProvider cspProvider = new RNGCryptoServiceProvider())
            {                
                // Key and IV are random for each instance; another instance can read the file only
                // because the header carries the protected key and the IV.
                cspProvider.GetBytes(_key);
                cspProvider.GetBytes(_iv);
            }

            // Unprotect on read must use the same scope and entropy bytes that Protect used here.
            _protectedKey = ProtectedData.Protect(_key, Passwords.DPAPIEntropy.Bytes, _protectionScope);
        }

        /// <summary>
        /// Get a stream that can be used to write encrypted content to a file.
        /// </summary>
        /// <param name="filepath">The full filepath to encrypt.</param>
        /// <returns>An encrypting stream.</returns>
        public Stream GetEncryptedStreamToWrite(string filepath)
        {
            if (filepath == null)
            {
                throw new ArgumentNullException("filepath");
            }

            // FileMode.Create truncates any existing file at filepath.
            FileStream fileStream = File.Open(filepath, FileMode.Create, FileAccess.Write);

            // On any failure the file stream is disposed and the exception rethrown. On success
            // the returned CryptoStream wraps fileStream, and disposing it closes the file.
            try
            {
                // Add shared/local version header
                if(_version == 2)
                {
                    // The version-2 header goes straight to fileStream, before any CryptoStream
                    // exists, so it stays in clear and can be parsed before decryption starts.
                    writeVersionTwoHeader(fileStream);
                }

                // Encrypt file contents
                using (global::Security.Cryptography.AesCng aes = new global::Security.Cryptography.AesCng())
                {
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.ISO10126;
                    // _keySize * 8 gives 128 bits for version 1 and 256 for version 2, matching
                    // the length of _key passed to CreateEncryptor.
                    aes.KeySize = _keySize * 8;

                    CryptoStream cryptoStream = new CryptoStream(fileStream, aes.CreateEncryptor(_key, _iv), CryptoStreamMode.Write);

                    // Add local version header
                    if(_version == 1)
                    {
                        // The version-1 header is written through cryptoStream, so it becomes the
                        // first 25 bytes of encrypted content: 1 version byte, a 4-byte length and
                        // 20 hash bytes.
                        writeVersionOneHeader(cryptoStream);
                    }

                    return cryptoStream;
                }
            }
            catch
            {
                fileStream.Dispose();
                throw;
            }
        }

        private void writeVersionOneHeader(Stream stream)
        {
            // The writer is not disposed because disposing a BinaryWriter would close the stream
            // it writes to.
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(_version);
            writer.Write(_passwordHash.Length);
            writer.Write(_passwordHash);
        }

        private void writeVersionTwoHeader(Stream stream)
        {
            // This is the same 1024-byte limit that verifyVersionTwo enforces on read.
            if (_protectedKey.Length > 1024)
            {
                throw new Exception(string.Format("Header: Invalid key length {0}.", _protectedKey.Length));
            }

            BinaryWriter writer = new BinaryWriter(stream);

            // The layout is 1 version byte, a 4-byte scope, a 4-byte key length, the key, a 2-byte
            // IV length and 16 IV bytes, all little-endian; a 200-byte protected key makes a
            // 227-byte header. The order must match verifyVersionTwo.
            writer.Write(_version);
            writer.Write((int)_protectionScope);
            writer.Write(_protectedKey.Length);
            writer.Write(_protectedKey);
            writer.Write((UInt16)_iv.Length);
            writer.Write(_iv);
        }

        /// <summary>
        /// Get a stream that can be used to read encrypted content to a file.
        /// </summary>
        /// <param name="filepath">The full filepath to contents to read/decrypt.</param>
        /// <returns>An decrypting stream.</returns>
        public Stream GetDecryptedStreamToRead(string filepath)
        {
            if (filepath == null)
            {
                throw new ArgumentNullException("filepath");
            }

            // FileShare.Read lets other readers open the file while it is decrypted, but not
            // writers.
            FileStream fileStream = File.Open(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);

            try
            {
                if(_version == 2)
                {
                    // This must run before CreateDecryptor, because it replaces _key and _iv with
                    // the file's values and leaves fileStream at the first ciphertext byte.
                    verifyVersionTwo(fileStream);
                }

                using (global::Security.Cryptography.AesCng aes = new global::Security.Cryptography.AesCng())
                {
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.ISO10126;
                    aes.KeySize = _keySize * 8;

                    CryptoStream cryptoStream = new CryptoStream(fileStream, aes.CreateDecryptor(_key, _iv), CryptoStreamMode.Read);

                    if(_version == 1)
                    {
                        // The header is decrypted as the first bytes read, so the returned stream
                        // starts at the caller's content.
                        verifyVersionOne(cryptoStream);
                    }
                    
                    return cryptoStream;
                }
            }
            catch
            {
                fileStream.Dispose();
                throw;
            }
        }

        private void verifyVersionOne(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            // The version byte is read only to move past it.
            reader.ReadByte();
            int hashLength = reader.ReadInt32();

            // Lengths above 255 are rejected before ReadBytes allocates a buffer; a SHA-1 hash is
            // 20 bytes.
            if (hashLength > byte.MaxValue)
            {
                throw new Exception(string.Format("Header: Invalid hash length {0}.", hashLength));
            }

            // Get password hash.
            byte[] passwordHash = reader.ReadBytes(hashLength);

            // ReadBytes returns fewer bytes at end of stream, so a truncated header fails the
            // length comparison in verifyPasswordHash.
            if (!verifyPasswordHash(passwordHash))
            {
                throw new Exception(string.Format("Stream is corrupt. Header cannot be verified."));
            }
        }

        private void verifyVersionTwo(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            byte streamVersion = reader.ReadByte();
            if(streamVersion != CURRENT_VERSION)
            {
                throw new Exception(string.Format("Header: Unsupported version {0} found.", streamVersion));
            }

            int scope = reader.ReadInt32();
            // The scope stored in the file replaces the instance's, so Unprotect uses the scope
            // the writer chose.
            _protectionScope = (DataProtectionScope)scope;

            if (!_protectionScope.Equals(DataProtectionScope.CurrentUser) &&
                !_protectionScope.Equals(DataProtectionScope.LocalMachine))
            {
                throw new Exception(string.Format("Header: Invalid protection scope."));
            }

            int lengthOfProtectedKey = reader.ReadInt32();

            // This bounds the size of protectedKey and also rejects a negative length.
            if (lengthOfProtectedKey > 1024 || lengthOfProtectedKey < 0)
            {
                throw new Exception(string.Format("Header: Invalid key length {0}.", lengthOfProtectedKey));
            }

            byte[] protectedKey = reader.ReadBytes(lengthOfProtectedKey);
            // Unprotect throws CryptographicException when the data was protected for another user
            // or machine or with other entropy.
            _key = ProtectedData.Unprotect(protectedKey, Passwords.DPAPIEntropy.Bytes, _protectionScope);
            _protectedKey = protectedKey;

            UInt16 ivLength = reader.ReadUInt16();
            // Only a 16-byte IV is accepted, matching IV_SIZE.
            if (ivLength != IV_SIZE)
            {
                throw new Exception(string.Format("Header: Invalid IV length {0}.", ivLength));
            }

            // The file's IV replaces the instance IV, so the decryptor is built from what the
            // writer used.
            _iv = reader.ReadBytes(ivLength);
        }

        /// <summary>
        /// Verifies that the input password hash matches the internal hash.
        /// </summary>
        /// <param name="passwordHash"></param>
        private bool verifyPasswordHash(byte[] passwordHash)
        {
            // Returns false at the first difference in length or content; two equal 20-byte arrays
            // return true.
            if (passwordHash.Length != _passwordHash.Length)
            {
                return false;
            }

            for (int i = 0; i < passwordHash.Length; i++)
            {
                if (passwordHash[i] != _passwordHash[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
