/*
 * Turns a base64 string, optionally URL-encoded, into an XmlReader over the decoded bytes,
 * inflating them first when they are marked as deflated.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Web;

namespace SAML;

internal static class XmlExtension
{

    public static XmlReader IntoUrlDecodedXmlReaderUnchecked(this string content, out byte[] decoded, bool isDeflated)
    {
        return HttpUtility.UrlDecode(content).IntoXmlReaderUnchecked(out decoded, isDeflated);
    }

    public static XmlReader IntoXmlReaderUnchecked(this string content, out byte[] decoded, bool isDeflated)
    {
        try
        {
            // decoded hands back the bytes before decompression; a decoding failure is logged and
            // rethrown unchanged.
            decoded = Convert.FromBase64String(content);
            Stream stream = new MemoryStream(decoded);

            if (isDeflated)
            {
                // DeflateStream expects raw deflate data without a zlib or gzip header.
                stream = new DeflateStream(stream, CompressionMode.Decompress);
            }

            return XmlReader.Create(stream);
        }
        catch (Exception e)
        {
            Log.Information("Content doesn't have a valid BASE64 encoding or cannot be converted into XML.\n\t{msg}", e.Message);
            throw;
        }
    }
}
