// The RSA job of DUELSEncryption: a generated key pair encrypts and decrypts; another key fails.
using System;
using Xunit;

namespace Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptedTextDecryptsWithItsKeyAndNotWithAnother()
        {
            var keys = DUELSEncryption.KeyPair.Generate();
            string cipher = DUELSEncryption.Crypto.Encrypt(keys.Public, "score=1234");
            Assert.NotEqual("score=1234", cipher);
            Assert.Equal("score=1234", DUELSEncryption.Crypto.Decrypt(keys.Private, cipher));

            var other = DUELSEncryption.KeyPair.Generate();
            Assert.ThrowsAny<Exception>(() => DUELSEncryption.Crypto.Decrypt(other.Private, cipher));
        }
    }
}
