/*
 * RC4 packaged as a SymmetricAlgorithm, so it hands out ICryptoTransform objects like the built-in
 * ciphers. CreateEncryptor and CreateDecryptor both build an RC4Transform from the key alone,
 * because RC4 XORs data with a key stream and the same stream undoes it. Each transform carries
 * its own stream position. Data encrypted by one transform must therefore be decrypted by a fresh
 * transform from the same key, starting at the same byte.
 */
using System;
using System.Security.Cryptography;

namespace Meldanix.Security.Cryptography.Legacy
{
    /// <summary>
    /// The RC4 stream cipher as a <see cref="SymmetricAlgorithm"/>. RC4 has no blocks, padding or
    /// initial vector: the IV, mode and padding settings are accepted and ignored.
    /// </summary>
    public sealed class RC4Managed : SymmetricAlgorithm
    {
        public RC4Managed()
        {
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(8, 8, 0) };
            // Keys of 40 to 2048 bits in whole bytes, that is 5 to 256 bytes; the schedule below
            // reads at most 256 key bytes, so even the longest key is fully used.
            LegalKeySizesValue = new KeySizes[] { new KeySizes(40, 2048, 8) };
            BlockSizeValue = 8;
            KeySizeValue = 128;
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new RC4Transform(rgbKey);
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new RC4Transform(rgbKey);
        }

        public override void GenerateKey()
        {
            KeyValue = new byte[KeySizeValue / 8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(KeyValue);
            }
        }

        public override void GenerateIV()
        {
            // A one-byte placeholder, since RC4 never reads the IV.
            IVValue = new byte[1];
        }

        /// <summary>
        /// One RC4 key stream; encryption and decryption are the same operation.
        /// </summary>
        private sealed class RC4Transform : ICryptoTransform
        {
            private readonly byte[] _state = new byte[256];
            private int _i;
            private int _j;

            public RC4Transform(byte[] key)
            {
                if (key == null || key.Length == 0)
                {
                    throw new CryptographicException("RC4 needs a key.");
                }
                for (int n = 0; n < 256; n++)
                {
                    _state[n] = (byte)n;
                }
                // Key scheduling: m moves by the current state entry and the next key byte,
                // repeating the key as needed; with a 5-byte key, key[n % 5] gives key[0] again at
                // n = 5, 10 and so on.
                for (int n = 0, m = 0; n < 256; n++)
                {
                    m = (m + _state[n] + key[n % key.Length]) & 0xFF;
                    swap(n, m);
                }
            }

            public int InputBlockSize { get { return 1; } }
            public int OutputBlockSize { get { return 1; } }
            public bool CanTransformMultipleBlocks { get { return true; } }
            /// <summary>
            /// False because the state keeps moving; reusing a transform would continue the stream
            /// instead of restarting it.
            /// </summary>
            public bool CanReuseTransform { get { return false; } }

            public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
            {
                for (int n = 0; n < inputCount; n++)
                {
                    _i = (_i + 1) & 0xFF;
                    _j = (_j + _state[_i]) & 0xFF;
                    swap(_i, _j);
                    // The & 0xFF masks keep every index in 0 to 255, e.g. 200 + 100 = 300 becomes
                    // 44.
                    outputBuffer[outputOffset + n] = (byte)(inputBuffer[inputOffset + n] ^ _state[(_state[_i] + _state[_j]) & 0xFF]);
                }
                return inputCount;
            }

            public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
            {
                // An empty final block gives an empty array; there is no padding to add or strip.
                byte[] output = new byte[inputCount];
                TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
                return output;
            }

            public void Dispose()
            {
                // Clears the key-derived state once the transform is done.
                Array.Clear(_state, 0, _state.Length);
            }

            private void swap(int a, int b)
            {
                byte t = _state[a];
                _state[a] = _state[b];
                _state[b] = t;
            }
        }
    }
}
