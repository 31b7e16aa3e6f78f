/*
 * Wraps RSA with keys passed as Base64 strings: BouncyCastle generates and parses the keys, and
 * .NET's RSACryptoServiceProvider encrypts and decrypts. DebugEncryption logs a sample exchange in
 * four steps. It makes a fresh client key pair and encrypts the client public key for the game
 * key. Then it decrypts a payload with the client private key into a player token and encrypts
 * that token for the game key.
 */
using System.Text;
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.X509;
using UnityEngine;

public class DUELSEncryption
{
    public static void DebugEncryption()
    {
        string gamePublicKey = "GAME_PUBLIC_KEY_PLACEHOLDER";

        // client key
        string clientPublicKey = "CLIENT_PUBLIC_KEY_PLACEHOLDER";

        Debug.Log("gamePublicKey: " + gamePublicKey + "\n" + "clientPublicKey: " + clientPublicKey);

        //request
        var clientKeyPair = KeyPair.Generate(1024);
        var encryptedPayloadRequest = Crypto.Encrypt(gamePublicKey, clientKeyPair.Public);
        Debug.Log("encryptedPayloadRequest: " + encryptedPayloadRequest);

        var encryptedPayload = "ENCRYPTED_PAYLOAD_PLACEHOLDER";

        //payload parse
        var playerToken = Crypto.Decrypt(clientKeyPair.Private, encryptedPayload);

        Debug.Log("playerTokenExample: " + playerToken);

        //payload creation

        var encryptedAuthToken = Crypto.Encrypt(gamePublicKey, playerToken);

        Debug.Log("encryptedAuthTokenExample: " + encryptedAuthToken);
    }

    public class KeyPair
    {
        public readonly string Public;
        public readonly string Private;

        public KeyPair(string publicKey = null, string privateKey = null)
        {
            Public = publicKey;
            Private = privateKey;
        }

        /// <summary>
        /// The private key is DER-encoded PKCS#8 PrivateKeyInfo and the public key is DER-encoded
        /// SubjectPublicKeyInfo, each as Base64. These are the forms that Crypto's factory calls
        /// parse back.
        /// </summary>
        public static KeyPair Generate(short keySize = 1024)
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), keySize));
            var keyPair = generator.GenerateKeyPair();

            var privateKeyInfo = PrivateKeyInfoFactory.CreatePrivateKeyInfo(keyPair.Private);
            var privateDerEncoded = privateKeyInfo.ToAsn1Object().GetDerEncoded();
            var privateKeyString = Convert.ToBase64String(privateDerEncoded);

            var publicKeyInfo = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(keyPair.Public);
            var publicDerEncoded = publicKeyInfo.ToAsn1Object().GetDerEncoded();
            var publicKeyString = Convert.ToBase64String(publicDerEncoded);

            return new KeyPair(publicKeyString, privateKeyString);
        }
    }

    public class Crypto
    {
        public static string Encrypt(string publicKey, string payload)
        {
            var rsaKeyParameters = (RsaKeyParameters) PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
            var parameters = DotNetUtilities.ToRSAParameters(rsaKeyParameters);
            var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(parameters);
            // Passing false selects PKCS#1 v1.5 padding, so the UTF-8 payload can be at most the
            // key size in bytes minus 11. For example, a 1024-bit key allows 117 bytes, and longer
            // input throws.
            var encrypted = rsa.Encrypt(Encoding.UTF8.GetBytes(payload), false);
            return Convert.ToBase64String(encrypted);
        }

        public static string Decrypt(string privateKey, string encryptedPayload)
        {
            var rsaKeyParameters =
                (RsaPrivateCrtKeyParameters) PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey));
            var parameters = DotNetUtilities.ToRSAParameters(rsaKeyParameters);
            var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(parameters);
            // Expects Base64 ciphertext made with the matching public key and the same v1.5
            // padding, and decodes the plaintext as UTF-8.
            var decrypted = rsa.Decrypt(Convert.FromBase64String(encryptedPayload), false);
            return Encoding.UTF8.GetString(decrypted);
        }
    }
}
