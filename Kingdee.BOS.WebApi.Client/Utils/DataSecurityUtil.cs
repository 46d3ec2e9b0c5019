/*
 * Encrypts text with an RSA public key that arrives in scrambled form. CipherText first
 * unscrambles the key string by recombining the nibbles of its characters. It then encrypts the
 * UTF-8 bytes of the text in one OAEP block with SHA-256 and returns the result as Base64. The
 * unscrambled key must be Base64 of a DER-encoded public key.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1;


using System;
using System.Text;

namespace Kingdee.BOS.WebApi.Client.Utils
{
    public class DataSecurityUtil
    {

        /// <summary>
        /// The plain text and the key both pass through unchanged to encryption; only the key is
        /// unscrambled first.
        /// </summary>
        internal static string CipherText(string plainText, string publicKeyInfo)
        {
            string publicKey = ToPlainText(publicKeyInfo);
            return EncryptForJava(plainText, publicKey);
        }


        private static string ToPlainText(string cipherText)
        {

            if (cipherText == null || string.IsNullOrWhiteSpace(cipherText))
            {

                // Null, empty or whitespace input is returned as is.
                return cipherText;
            }


            // Each character becomes two big-endian bytes, and only the second (low) byte of each
            // is read. Every two input characters yield one output character, so the input length
            // must be even.
            byte[] textBytes = Encoding.BigEndianUnicode.GetBytes(cipherText);

            int textBytesLen = textBytes.Length;

            byte[] plainBytes = new byte[textBytesLen / 2];

            for (int i = 0; i < textBytesLen; i += 4)
            {

                byte low = textBytes[i + 1];

                byte high = textBytes[i + 3];

                int low1 = (low & 0x0F) << 4; // 转16进制相关

                int low2 = low & 0xF0; // 转16进制相关


                int high1 = high & 0x0F; // 转16进制相关

                int high2 = (high & 0xF0) >> 4; // 转16进制相关

                // Example: characters 0x0012 and 0x0034 give low=0x12 and high=0x34, which make
                // bytes 0x23 and 0x14, so the output character is 0x2314.
                plainBytes[i / 2] = Convert.ToByte(low1 | high2);

                plainBytes[i / 2 + 1] = Convert.ToByte(low2 | high1);

            }

            return Encoding.BigEndianUnicode.GetString(plainBytes, 0, plainBytes.Length);
        }


        private static string EncryptForJava(string encryptString, string javaPublicKey, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }
            return EncryptByPublicKey(encryptString, javaPublicKey, encoding);

        }


        // 公钥执行加密
        private static string EncryptByPublicKey(string s, string key, Encoding encoding)
        {
            // 使用 OAEPEncoding + RsaEngine + SHA256Digest 的组合用于兼容 javaRSA Scurity算法提供器
            IAsymmetricBlockCipher cipher = new OaepEncoding(new RsaEngine(), new Sha256Digest());
            cipher.Init(true, GetPublicKeyParameter(key));
            byte[] data = encoding.GetBytes(s);
            // All the data goes through one block, so it must fit one RSA block minus the OAEP
            // overhead: at most 190 bytes for a 2048-bit key.
            byte[] cipherData = cipher.ProcessBlock(data, 0, data.Length);
            return Convert.ToBase64String(cipherData);
        }

        private static AsymmetricKeyParameter GetPublicKeyParameter(string s)
        {
            byte[] buffer = Convert.FromBase64String(s);
            Asn1Object.FromByteArray(buffer);
            return PublicKeyFactory.CreateKey(buffer);
        }

    }
}
