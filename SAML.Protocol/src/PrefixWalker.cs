/*
 * Sets one prefix on an element and, recursively, on every descendant element, skipping nodes that
 * are not elements.
 */
using System.Xml;

namespace SAML.Protocol;

internal static class PrefixWalker
{
    internal static void AttachPrefix(XmlElement xml, string prefix, string ns)
    {
        xml.Prefix = prefix;
        foreach (var child in xml.ChildNodes.OfType<XmlElement>())
            AttachPrefix(child, prefix, ns);
    }
}
