/*
 * Encrypts strings with Rijndael in CBC mode with PKCS7 padding and Base64 output, and decrypts
 * them back. The key comes from a seed file in the internal files path, which is generated and
 * written there on first use. Encryption and decryption must see the same file for a round trip to
 * work.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using ZaldeTia.UnityDataPath;

namespace ZaldeTia
{
    // AES同期暗号化(対称鍵暗号方式)
    public class AESEncryption
    {
        //AES初期化ベクトル
        private const string AesIV = @"!?VZZWS$#EDC4RF%JUU#$(*#J&)(<M>!";

        //暗号化
        public static string Encrypt(string text)
        {
            var aes = new RijndaelManaged();
            // A BlockSize of 256 requires a 32-byte IV, so the IV constant must stay 32 ASCII
            // characters long.
            aes.BlockSize = 256;
            aes.KeySize = 256;
            aes.IV = Encoding.ASCII.GetBytes(AesIV);
            // A generated seed is a GUID in "N" format, 32 hex characters, which as ASCII gives
            // the 32-byte key that KeySize 256 requires; an existing file must hold 32 ASCII
            // characters as well.
            aes.Key = Encoding.ASCII.GetBytes(getAesKey());
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            var encrypt = Encoding.ASCII.GetBytes(text);

            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                var encryptedData = encryptor.TransformFinalBlock(encrypt, 0, encrypt.Length);
                // Base64 keeps the ciphertext storable as text, as JsonSaveService writes it with
                // WriteAllText.
                var base64 = Convert.ToBase64String(encryptedData);

                return base64;
            }
        }

        //復号化
        public static string Decrypt(string text)
        {
            var aes = new RijndaelManaged();
            aes.BlockSize = 256;
            aes.KeySize = 256;
            aes.IV = Encoding.ASCII.GetBytes(AesIV);
            aes.Key = Encoding.ASCII.GetBytes(getAesKey());
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            // The input must be the Base64 text produced by Encrypt with the same seed file.
            var base64 = Convert.FromBase64String(text);

            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                var decryptedData = decryptor.TransformFinalBlock(base64, 0, base64.Length);
                var base64String = Encoding.ASCII.GetString(decryptedData);

                return base64String;
            }
        }

        /// <summary>
        /// Aes暗号化用のSeedデータを取得
        /// </summary>
        /// <returns>Seedデータ</returns>
        private static string getAesKey()
        {
            string seed = string.Empty;

            string path = DataPath.InternalFilesPath + "/seed.dat";
            if (File.Exists(path))
            {
                seed = File.ReadAllText(path);
            }
            else
            {
                // Generated once and persisted, so later runs reuse the same key; removing the
                // file means earlier ciphertexts no longer decrypt with the new key.
                seed = Guid.NewGuid().ToString("N");
                File.WriteAllText(path, seed);
                iOSFilePermission.SetFilePermission(path, iOSFilePermission.ProtectionType.Complete);
            }
            return seed;
        }
    }
}
