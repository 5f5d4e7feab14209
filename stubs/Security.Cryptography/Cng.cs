// Stand-in for the CLR Security library's Security.Cryptography.AesCng and TripleDESCng, which
// NuGet does not serve. Each hands its work on to the framework's AES and Triple DES providers
// with the same key, IV, mode and padding.
using System.Security.Cryptography;

namespace Security.Cryptography
{
    public sealed class AesCng : Aes
    {
        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return provider().CreateEncryptor(rgbKey, rgbIV);
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return provider().CreateDecryptor(rgbKey, rgbIV);
        }

        public override void GenerateKey()
        {
            KeyValue = provider().Key;
        }

        public override void GenerateIV()
        {
            IVValue = provider().IV;
        }

        private AesCryptoServiceProvider provider()
        {
            return new AesCryptoServiceProvider { KeySize = KeySize, Mode = Mode, Padding = Padding };
        }
    }

    public sealed class TripleDESCng : TripleDES
    {
        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return provider().CreateEncryptor(rgbKey, rgbIV);
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return provider().CreateDecryptor(rgbKey, rgbIV);
        }

        public override void GenerateKey()
        {
            KeyValue = provider().Key;
        }

        public override void GenerateIV()
        {
            IVValue = provider().IV;
        }

        private TripleDESCryptoServiceProvider provider()
        {
            return new TripleDESCryptoServiceProvider { KeySize = KeySize, Mode = Mode, Padding = Padding };
        }
    }
}
