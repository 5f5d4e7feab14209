/*
 * Exercises the cryptography helpers: Cryptor encrypts strings and whole files,
 * SymmetricCryptoProvider works over five algorithms with explicit keys and IVs, and
 * TempFileEncryptionHelper protects temporary files with a password or with the Windows data
 * protection API. Each test gets its own folder under the temp path, created in the constructor
 * and deleted with its contents in Dispose. xUnit builds a new instance for every test, so tests
 * never share files. The private write and read helpers wrap the helper's streams in a writer and
 * a reader, so disposing those also closes the streams.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Meldanix.Security.Cryptography.Legacy;
using Xunit;

namespace FaxConnector.Tests
{
    public class CryptographyTests : IDisposable
    {
        /// <summary>
        /// A GUID in N format has only hex digits, which gives a folder name that is unique and
        /// valid on every file system.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public CryptographyTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CryptorRoundTripsStringsAndFiles()
        {
            string plain = Path.Combine(_folder, "plain.txt"), cipher = Path.Combine(_folder, "cipher.bin"), back = Path.Combine(_folder, "back.txt");
            File.WriteAllText(plain, "line one\nline two");
            // The decrypted file is read only after the Cryptor has been disposed.
            using (Cryptor cryptor = new Cryptor())
            {
                string encrypted = cryptor.Encrypt("fax 1234");
                Assert.NotEqual("fax 1234", encrypted);
                Assert.Equal("fax 1234", cryptor.Decrypt(encrypted));

                cryptor.EncryptFile(plain, cipher);
                // Comparing bytes shows that the file was transformed and not merely copied.
                Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(cipher));
                cryptor.DecryptFile(cipher, back);
            }
            Assert.Equal("line one\nline two", File.ReadAllText(back));
        }

        [Theory]
        [InlineData(CryptoAlgorithm.RC2, 16, 8)]
        [InlineData(CryptoAlgorithm.RC4, 16, 8)]
        [InlineData(CryptoAlgorithm.DES, 8, 8)]
        [InlineData(CryptoAlgorithm.TripleDES, 24, 8)]
        [InlineData(CryptoAlgorithm.Rijndael, 32, 16)]
        public void SymmetricCryptoProviderRoundTripsEachAlgorithm(CryptoAlgorithm algorithm, int keyLength, int ivLength)
        {
            // Seeding Random with the length fixes the key and IV for each case, so a failure
            // repeats exactly. In the DES case both lengths are 8, so the key and the IV hold the
            // same bytes.
            byte[] keyBytes = new byte[keyLength], iv = new byte[ivLength];
            new Random(keyLength).NextBytes(keyBytes);
            new Random(ivLength).NextBytes(iv);
            using (SymmetricCryptoProvider provider = new SymmetricCryptoProvider(new Key(keyBytes), algorithm))
            {
                string encrypted = provider.Encrypt("Invoice 4711 from +1 555 0100", iv);
                // The second encryption uses a fresh IV and is only compared with the plain text,
                // so this line checks that the output never equals the input.
                Assert.NotEqual("Invoice 4711 from +1 555 0100", provider.Encrypt("Invoice 4711 from +1 555 0100", new byte[ivLength]));
                // Decrypt must be given the same IV that Encrypt used.
                Assert.Equal("Invoice 4711 from +1 555 0100", provider.Decrypt(encrypted, iv));
            }
        }

        [Fact]
        public void Rc4IsTheStandardCipher()
        {
            // The published RC4 test vector: key "Key", plaintext "Plaintext".
            using (SymmetricCryptoProvider provider = new SymmetricCryptoProvider(new Key(System.Text.Encoding.ASCII.GetBytes("Key")), CryptoAlgorithm.RC4))
            {
                // The IV is null because RC4 is a stream cipher and takes none.
                byte[] cipher = provider.Encrypt(System.Text.Encoding.ASCII.GetBytes("Plaintext"), null);
                // BitConverter joins the hex pairs with dashes, and removing them gives one string
                // to compare with the expected vector.
                Assert.Equal("BBF316E8D940AF0AD3", BitConverter.ToString(cipher).Replace("-", ""));
            }
        }

        [Fact]
        public void TempFileByPasswordRoundTripsAndRejectsAnotherPassword()
        {
            string file = Path.Combine(_folder, "temp.bin");
            // Each read uses a helper newly built from the password, so the key has to follow from
            // the password alone and not from state left by the writer.
            write(new TempFileEncryptionHelper("right"), file, "page one");
            Assert.Equal("page one", read(new TempFileEncryptionHelper("right"), file));
            // ThrowsAny also accepts derived exception types, so any failure caused by the wrong
            // password passes.
            Assert.ThrowsAny<Exception>(() => read(new TempFileEncryptionHelper("wrong"), file));
        }

        [Fact]
        public void TempFileByDpapiRoundTripsAndRejectsACorruptHeader()
        {
            string file = Path.Combine(_folder, "temp.bin");
            // CurrentUser scope ties the protected data to the account that runs the tests.
            TempFileEncryptionHelper helper = new TempFileEncryptionHelper(DataProtectionScope.CurrentUser);
            write(helper, file, "page two");
            Assert.Equal("page two", read(helper, file));

            // A helper that has read another's file writes with that file's key.
            string second = Path.Combine(_folder, "second.bin");
            TempFileEncryptionHelper other = new TempFileEncryptionHelper(DataProtectionScope.CurrentUser);
            Assert.Equal("page two", read(other, file));
            write(other, second, "page three");
            // A third helper, built fresh, reads the second file, so the key it was written with
            // can be recovered from the file alone.
            Assert.Equal("page three", read(new TempFileEncryptionHelper(DataProtectionScope.CurrentUser), second));

            byte[] bytes = File.ReadAllBytes(file);
            bytes[1] = 9; // the protection scope
            File.WriteAllBytes(file, bytes);
            // The read must fail with a message that names the scope byte, rather than carry on
            // with a wrong scope.
            Exception error = Assert.ThrowsAny<Exception>(() => read(helper, file));
            Assert.Contains("Invalid protection scope", error.Message);
        }

        private static void write(TempFileEncryptionHelper helper, string file, string text)
        {
            // Disposing the writer flushes the text and closes the encrypted stream, and this must
            // happen before the file is read.
            using (StreamWriter writer = new StreamWriter(helper.GetEncryptedStreamToWrite(file)))
            {
                writer.Write(text);
            }
        }

        private static string read(TempFileEncryptionHelper helper, string file)
        {
            // The reader owns the decrypted stream and closes it once ReadToEnd has returned.
            using (StreamReader reader = new StreamReader(helper.GetDecryptedStreamToRead(file)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
