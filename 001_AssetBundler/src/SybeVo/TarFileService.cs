/*
 * Reads a tar archive into a list of name and byte pairs, keeping the archive's entry order. It
 * also writes such a list back out as a new archive, holding each entry's bytes in memory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Tar;

namespace SybeVo {
    public struct TarInfo {
        public string nameTag;
        public byte[] data;
        public TarInfo(string nameTag, byte[] data) {
            this.nameTag = nameTag;
            this.data = data;
        }
    }

    public class TarFileService {

        public static List<TarInfo> ReadFile(string path) {

            List<TarInfo> data = null;

            data = new List<TarInfo>();

            using(var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using(var tarfs = new TarInputStream(fs)) {
                TarEntry next;
                while((next = tarfs.GetNextEntry()) != null) {
                    using(var ms = new MemoryStream()) {
                        byte[] buffer = new byte[32 * 1024];
                        int len = 0;
                        // Read returns only the current entry's bytes and returns 0 at its end, so
                        // each entry is copied in 32 KB chunks until then.
                        while ((len = tarfs.Read(buffer, 0, buffer.Length)) > 0) {
                            ms.Write(buffer, 0, len);
                        }
                        data.Add(new TarInfo(next.Name, ms.ToArray()));
                    }
                }
            }
            return data;
        }

        public static void WriteFile(string path, List<TarInfo> infoList) {
            using(FileStream fs = File.Create(path)) {
                using(TarOutputStream tfs = new TarOutputStream(fs)) {
                    // An empty list produces an archive with no entries.
                    foreach(var info in infoList) {
                        var tarEntry = TarEntry.CreateTarEntry(info.nameTag);
                        // The size must be in the header before PutNextEntry, because the tar
                        // header carries the entry length.
                        tarEntry.Size = info.data.Length;
                        tfs.PutNextEntry(tarEntry);
                        tfs.Write(info.data, 0, info.data.Length);
                        tfs.CloseEntry();
                    }
                }
            }
        }
    }
}
