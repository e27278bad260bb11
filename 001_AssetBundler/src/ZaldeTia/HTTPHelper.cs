/*
 * Maps between a URL's file extension, the MimeTypes enum and Content-Type strings. HTTPRequest
 * uses the extension mapping to choose the Content-Type header it sends.
 */
using System.IO;

namespace ZaldeTia
{
    public class HTTPHelper
    {
        public static MimeTypes MimeTypeFromUri ( System.Uri url )
        {
            // Only the last extension of the path counts, and matching is case-sensitive. For
            // example, "/data/list.json?x=1" gives ".json" because AbsolutePath excludes the
            // query, while ".JSON" falls through to Undefined.
            string      extension   = Path.GetExtension(url.AbsolutePath);

            switch (extension)
            {
                case ".html":
                    return MimeTypes.Html;
                case ".json":
                    return MimeTypes.Json;
                case ".mpac":
                    return MimeTypes.MsgPack;
                case ".txt":
                    return MimeTypes.Text;
                default:
                    return MimeTypes.Undefined;
            }
        }

        public static string MimeToContentType (MimeTypes type)
        {
            switch (type)
            {
                case MimeTypes.Html:
                    return "text/html";
                case MimeTypes.Json:
                    return "application/json";
                case MimeTypes.MsgPack:
                    return "application/msgpack";
                case MimeTypes.Text:
                    return "text/plain";
                default:
                    // Undefined and any unlisted value map to a wildcard type.
                    return "*/*";
            }
        }

        public static MimeTypes ContentToMimeType(string contentType)
        {
            // Parameters after the first semicolon are dropped, so "application/json;
            // charset=utf-8" maps to Json. The remaining comparison is exact, so different case or
            // leading spaces give Undefined.
            string[] split = contentType.Split(';');

            switch(split[0])
            {
                case "text/html":
                    return MimeTypes.Html;
                case "application/json":
                    return MimeTypes.Json;
                case "application/msgpack":
                    return MimeTypes.MsgPack;
                case "text/plain":
                    return MimeTypes.Text;
                default:
                    return MimeTypes.Undefined;
            }
        }
    }
}
