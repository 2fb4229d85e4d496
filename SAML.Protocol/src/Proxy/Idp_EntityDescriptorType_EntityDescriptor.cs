/*
 * Wraps an md:EntityDescriptor element whose one required child is an identity provider
 * descriptor. A new instance built from a document declares the saml and md prefixes on its own
 * element. The required IdpSsoDescriptor property, supplied in the object initializer, then
 * appends the descriptor's element beneath it.
 */
namespace SAML.Protocol.Proxy;

using global::System;
using global::System.Xml;

public class Idp_EntityDescriptorType_EntityDescriptor : _EntityDescriptorType
{

    /// <summary>
    /// Follows the same parse path as the descriptor class: whitespace is kept and the root is
    /// wrapped without checking its name.
    /// </summary>
    public static new Idp_EntityDescriptorType_EntityDescriptor DeserializeUnchecked(XmlReader reader)
    {
        var xmlDoc = new XmlDocument { PreserveWhitespace = true };

        xmlDoc.Load(reader);

        var root = xmlDoc.DocumentElement;

        if (root == null) throw new Exception("The XML document is empty.");

        return new(root, out _);

    }

    protected Idp_EntityDescriptorType_EntityDescriptor(XmlElement carrier) : base(carrier)
    {
    }

    [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
    internal Idp_EntityDescriptorType_EntityDescriptor(XmlElement carrier, out object witness) : this(carrier)
    {
        witness = null!;
    }

    public Idp_EntityDescriptorType_EntityDescriptor(XmlDocument doc) : this(doc.CreateElement("md", "EntityDescriptor", "urn:oasis:names:tc:SAML:2.0:metadata"))
    {
        // These declarations let the saml and md prefixes used by child elements resolve at the
        // entity's root when it is serialized.
        Carrier_.SetAttribute("xmlns:saml", "urn:oasis:names:tc:SAML:2.0:assertion");
        Carrier_.SetAttribute("xmlns:md", "urn:oasis:names:tc:SAML:2.0:metadata");
    }

    public required IdpSsoDescriptorType_IDPSSODescriptor IdpSsoDescriptor
    {
        // The indexer finds the first direct child with this name and namespace. Each read creates
        // a new wrapper, and a missing child throws instead of returning null.
        get => Carrier_["IDPSSODescriptor", "urn:oasis:names:tc:SAML:2.0:metadata"] is XmlElement element ? new(element, out _) : throw new Seriously.Proxy.MissingProxyMemberException("Required element \"IDPSSODescriptor\" is missing!");
        // The descriptor's element must come from the same document, or AppendChild throws.
        init => Carrier_.AppendChild(value.Carrier_);
    }

}
