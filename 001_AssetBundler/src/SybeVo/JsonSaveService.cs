/*
 * Saves objects as encrypted JSON files and loads them back, deleting a file that fails to load
 * and a file whose write failed.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using ZaldeTia;

namespace SybeVo
{
    public class JsonSaveService
    {
        public static T ReadFile<T>(string directoryPath, string fileName) where T : class
        {
            // The parts are simply joined, so directoryPath must end with a separator; e.g.
            // "Save/" and "a.json" give "Save/a.json".
            var path = directoryPath + fileName;
            try
            {
                string bDataEncrypt = File.ReadAllText(path);
                string bDataDecrypt = AESEncryption.Decrypt(bDataEncrypt);

                Debug.Log("JsonDeserialize: " + fileName);

                var data = JsonConvert.DeserializeObject<T>(bDataDecrypt);
                return data;
            }
            catch
            {
                // Any failure in reading, decrypting or parsing removes the file before
                // rethrowing, so a broken save is not read again.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                throw;
            }
        }

        public static void WriteFile<T>(string directoryPath, string fileName, T data) where T : class
        {
            var path = directoryPath + fileName;
            var writeStarted = false;
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                string bData = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                string bDataEncrypt = AESEncryption.Encrypt(bData);

                // This is set only right before the write, so a serialization or encryption
                // failure leaves an existing file untouched.
                writeStarted = true;
                File.WriteAllText(path, bDataEncrypt);
            }
            catch
            {
                if (writeStarted && File.Exists(path))
                {
                    File.Delete(path);
                }
                throw;
            }
        }
    }
}
