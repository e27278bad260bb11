/*
 * Blocking file helpers used by the I/O queue: whole-file byte and line reads, plus byte or
 * single-line text writes.
 */
using UnityEngine;
using System.IO;

namespace SybeVo {
    public class ByteDataService {

        public static byte[] ReadFile(string path) {

            byte[] data = null;

            using(FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                using(BinaryReader reader = new BinaryReader(fs)) {
                    // Reads the entire stream in one call; the length is cast to int, which limits
                    // this to files under 2 GB.
                    data = reader.ReadBytes((int)reader.BaseStream.Length);
                }
            }

            return data;
        }

        public static string[] ReadFileAsLines(string path) {
            return File.ReadAllLines(path);
        }

        public static void WriteFile(string path, byte[] data) {
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// The text is written as one line followed by a line break.
        /// </summary>
        public static void WriteFile(string path, string text) {
            File.WriteAllLines(path, new []{ text });
        }
    }
}
