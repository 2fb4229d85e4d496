/*
 * Parses an XML byte array and logs it at debug level, re-indented with each attribute on its own
 * line; malformed XML throws from the load step.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace SAML;

// Pretty-print utilities.
internal static class Pprint
{
    public static void DebugXml(byte[] text)
    {
        var xmldoc = new XmlDocument();
        using (var xmlReader = XmlReader.Create(new MemoryStream(text)))
        {
            xmldoc.Load(xmlReader);
        }

        var output = new StringBuilder();
        using (var xmlWriter = XmlWriter.Create(output, new XmlWriterSettings { Indent = true, NewLineOnAttributes = true }))
        {
            xmldoc.Save(xmlWriter);
        }
        Log.Debug("{Response}", output.ToString());
    }
}
