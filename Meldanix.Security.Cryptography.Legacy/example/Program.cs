/*
 * Round-trips one string, and a copy of it in a temp folder file, through the library's Cryptor,
 * through SymmetricCryptoProvider once for each CryptoAlgorithm value, and through
 * TempFileEncryptionHelper by password and by DPAPI. Each result is printed next to its source.
 * The cipher file is shared: each step overwrites it before reading it back.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Meldanix.Security.Cryptography.Legacy;

namespace CryptoExample
{
    /// <summary>
    /// Round-trips a string and a file through each encryption helper of the library and prints
    /// what came back.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string text = args.Length > 0 ? args[0] : "Fax archived to the DMS";
            string folder = Path.Combine(Path.GetTempPath(), "CryptoExample");
            // CreateDirectory does nothing when the folder exists, so reruns reuse it and
            // overwrite the same three files.
            Directory.CreateDirectory(folder);
            string plainFile = Path.Combine(folder, "plain.txt");
            string cipherFile = Path.Combine(folder, "cipher.bin");
            string roundTripFile = Path.Combine(folder, "roundtrip.txt");
            File.WriteAllText(plainFile, text);

            using (Cryptor cryptor = new Cryptor())
            {
                string encrypted = cryptor.Encrypt(text);
                Console.WriteLine("Cryptor string: {0} -> {1}", encrypted, cryptor.Decrypt(encrypted));
                cryptor.EncryptFile(plainFile, cipherFile);
                cryptor.DecryptFile(cipherFile, roundTripFile);
                Console.WriteLine("Cryptor file: {0}", File.ReadAllText(roundTripFile));
            }

            foreach (CryptoAlgorithm algorithm in Enum.GetValues(typeof(CryptoAlgorithm)))
            {
                // DES takes an 8-byte key and every other value here a 16-byte one.
                Key key = new Key(new byte[algorithm == CryptoAlgorithm.DES ? 8 : 16]);
                // Seeding Random with the enum value makes each algorithm's key the same on every
                // run.
                new Random((int)algorithm).NextBytes(key.Bytes);
                // The IV length follows the block size: 16 bytes for Rijndael's default 128-bit
                // block, 8 bytes for every other value.
                byte[] algorithmIV = new byte[algorithm == CryptoAlgorithm.Rijndael ? 16 : 8];
                using (SymmetricCryptoProvider provider = new SymmetricCryptoProvider(key, algorithm))
                {
                    string encrypted = provider.Encrypt(text, algorithmIV);
                    Console.WriteLine("SymmetricCryptoProvider {0}: {1} -> {2}", algorithm, encrypted, provider.Decrypt(encrypted, algorithmIV));
                }
            }

            TempFileEncryptionHelper[] helpers = { new TempFileEncryptionHelper("secret"), new TempFileEncryptionHelper(DataProtectionScope.CurrentUser) };
            string[] names = { "password", "DPAPI" };
            for (int i = 0; i < helpers.Length; i++)
            {
                // Disposing the writer flushes the text and closes the helper's stream before the
                // same file is opened for reading.
                using (StreamWriter writer = new StreamWriter(helpers[i].GetEncryptedStreamToWrite(cipherFile)))
                {
                    writer.Write(text);
                }
                using (StreamReader reader = new StreamReader(helpers[i].GetDecryptedStreamToRead(cipherFile)))
                {
                    Console.WriteLine("TempFileEncryptionHelper by {0}: {1}", names[i], reader.ReadToEnd());
                }
            }
        }
    }
}
