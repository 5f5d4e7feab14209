/*
 * Encrypts and decrypts strings and whole files with AES, using a key and IV that the constructor
 * builds the same way in every instance, so output from one instance can be read back by any
 * other. Strings go from UTF-8 bytes to ciphertext to Base64 and back again, while files are read
 * through a CryptoStream. All four routines share one AesCng object and create a fresh transform
 * on each call. Dispose clears that object.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Security.Cryptography;

namespace Meldanix.Security.Cryptography.Legacy
{
    /// <summary>
    /// This class is for ADCInstall and LogMaster support. It is similar to
    /// Enrichment's StringCryptor in that it does encryption and decrpytion
    /// of strings.
    /// We have a copy here instead of using something for our standard .NET runtime
    /// versions so that we may update the library and start using FIPS compliant
    /// encryption which was not supported back in the VB6 days.
    /// </summary>
    public class Cryptor : IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool), so repeated Dispose calls clear the algorithm only the first
        /// time.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Holds the key, IV and padding used by every transform; it is created in the constructor
        /// and cleared on dispose.
        /// </summary>
        private AesCng _aes;

        public Cryptor()
        {
            _aes = new AesCng();
            byte[] commonBytes = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
            // A 32-byte key selects AES-256, and the IV must match the 16-byte AES block; only the
            // first 16 bytes of the key are copied in, and the rest keep the array default.
            byte[] aesKey = new byte[32];
            byte[] aesIV = new byte[16];
            commonBytes.CopyTo(aesKey, 0);
            commonBytes.CopyTo(aesIV, 0);

            this._aes.Key = aesKey;
            this._aes.IV = aesIV;
            // PKCS7 always adds padding, so ciphertext rounds up to the next multiple of 16 bytes;
            // for example a 5-byte string gives 16 bytes (24 Base64 characters), and a 16-byte
            // string gives 32 bytes.
            this._aes.Padding = PaddingMode.PKCS7;
        }

        #region Encryption routines

        /// <summary>
        /// Encrypt the specified string.
        /// </summary>
        /// <param name="sIn">the value to encrypt</param>
        /// <returns>the encrypted plaintext</returns>
        public string Encrypt(string sIn)
        {
            // Each new encryptor starts from the stored IV, so the same input always yields the
            // same Base64 text.
            using (ICryptoTransform enc = this._aes.CreateEncryptor())
            {
                byte[] inArray = Encoding.UTF8.GetBytes(sIn);
                return Convert.ToBase64String(enc.TransformFinalBlock(inArray, 0, inArray.Length));
            }
        }

        /// <summary>
        /// Decrypt the specified string.
        /// </summary>
        /// <param name="sIn">the encrypted value</param>
        /// <returns>the cleartext plaintext value</returns>
        public string Decrypt(string sIn)
        {
            using (ICryptoTransform dec = this._aes.CreateDecryptor())
            {
                // Invalid Base64 throws a FormatException here; a wrong ciphertext length or bad
                // padding makes TransformFinalBlock throw a CryptographicException.
                byte[] convBytes = Convert.FromBase64String(sIn);
                byte[] outArray = dec.TransformFinalBlock(convBytes, 0, convBytes.Length);
                return Encoding.UTF8.GetString(outArray);
            }
        }

        /// <summary>
        /// Encrypt the specified text file.
        /// </summary>
        /// <remarks>
        /// Note that this method assumes the file fits in memory.
        /// </remarks>
        /// <param name="sFileIn">The file containing the cleartext.</param>
        /// <param name="sFileOut">The output file.</param>
        public void EncryptFile(string sFileIn, string sFileOut)
        {
            // The usings are disposed in reverse order, so the CryptoStream closes first and
            // writes the final padded block to fsOut before that file is closed.
            using (FileStream fsIn = new FileStream(sFileIn, FileMode.Open, FileAccess.Read))
            using (FileStream fsOut = new FileStream(sFileOut, FileMode.Create, FileAccess.Write))
            using (ICryptoTransform enc = this._aes.CreateEncryptor())
            using (CryptoStream cs = new CryptoStream(fsOut, enc, CryptoStreamMode.Write))
            {
                byte[] bytes = new byte[fsIn.Length];
                fsIn.Read(bytes, 0, bytes.Length);
                cs.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Decrypt the specified text file.
        /// </summary>
        /// <remarks>
        /// Note that this method assumes the file fits in memory.
        /// </remarks>
        /// <param name="sFileIn">the file containnig the cyphertext</param>
        /// <param name="sFileOut">the output file</param>
        public void DecryptFile(string sFileIn, string sFileOut)
        {
            using (ICryptoTransform dec = this._aes.CreateDecryptor())
            using (FileStream fsIn = new FileStream(sFileIn, FileMode.Open, FileAccess.Read))
            using (CryptoStream cs = new CryptoStream(fsIn, dec, CryptoStreamMode.Read))
            using (StreamWriter outWriter = new StreamWriter(sFileOut))
            {
                // The reader decodes the decrypted bytes as text (UTF-8 unless a byte order mark
                // says otherwise) and the writer re-encodes it, so files written by EncryptFile
                // round-trip when they hold text.
                outWriter.Write(new StreamReader(cs).ReadToEnd());
            }
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Releases the resources used by the <see cref="Cryptor"/>.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (!this._isDisposed)
            {
                if (isDisposing)
                {
                    // Release disposable objects
                    this._aes.Clear();
                }

                this._isDisposed = true;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <remarks>
        /// Do not override unless you must, this 
        /// method implements the IDisposable dispose pattern as described in 
        /// the MS FxCop rules.
        /// </remarks>
        public void Dispose()
        {
            // Passing true lets Dispose(bool) clear the AesCng; SuppressFinalize then skips any
            // finalizer that a subclass adds.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
