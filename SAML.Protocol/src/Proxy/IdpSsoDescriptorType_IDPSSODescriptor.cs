/*
 * Wraps an md:IDPSSODescriptor XML element and exposes its metadata as typed properties that read
 * from and write to that element directly, with no separate copy of the data. Instances come from
 * DeserializeUnchecked, which parses a whole reader, or from the internal constructor, which the
 * entity descriptor wrapper uses around an existing element. The public constructor builds a fresh
 * element in a given document instead. Getters query the element on every read. Init accessors
 * append child elements in the order the object initializer runs, so that order becomes the
 * document order.
 */
namespace SAML.Protocol.Proxy;

using global::System;
using global::System.Xml;

using global::System.Linq;
using global::System.Collections.Generic;

public class IdpSsoDescriptorType_IDPSSODescriptor : SsoDescriptorType
{

    /// <summary>
    /// Whitespace is preserved so the loaded tree matches the input text. The root element is
    /// wrapped without any check of its name or namespace.
    /// </summary>
    public static new IdpSsoDescriptorType_IDPSSODescriptor DeserializeUnchecked(XmlReader reader)
    {
        var xmlDoc = new XmlDocument { PreserveWhitespace = true };

        xmlDoc.Load(reader);

        var root = xmlDoc.DocumentElement;

        if (root == null) throw new Exception("The XML document is empty.");

        return new(root, out _);

    }

    protected IdpSsoDescriptorType_IDPSSODescriptor(XmlElement carrier) : base(carrier)
    {
        // A parsed element is left as it is, so signed metadata still verifies; the getter reads
        // a missing attribute as false.
    }

    /// <summary>
    /// SetsRequiredMembers lets callers wrap an existing element without an object initializer. The
    /// out parameter only gives this overload a signature distinct from the protected one, and it
    /// is always set to null.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
    internal IdpSsoDescriptorType_IDPSSODescriptor(XmlElement carrier, out object witness) : this(carrier)
    {
        witness = null!;
    }

    /// <summary>
    /// The new element belongs to doc but is not attached anywhere. Writing "false" here makes the
    /// attribute appear in the output, and an initializer that sets the property afterwards
    /// overwrites it.
    /// </summary>
    public IdpSsoDescriptorType_IDPSSODescriptor(XmlDocument doc) : this(doc.CreateElement("md", "IDPSSODescriptor", "urn:oasis:names:tc:SAML:2.0:metadata"))
    {
        if (!Carrier_.HasAttribute("WantAuthnRequestsSigned")) WantAuthnRequestsSigned = false;
    }

    public bool WantAuthnRequestsSigned
    {
        // Parsed with XmlConvert, so only "true", "false", "1" or "0" are accepted; anything else
        // throws a FormatException. A missing attribute is false, the schema's default.
        get => Carrier_.HasAttribute("WantAuthnRequestsSigned") && XmlConvert.ToBoolean(Carrier_.GetAttribute("WantAuthnRequestsSigned"));
        // XmlConvert.ToString writes lowercase "true" or "false".
        init => Carrier_.SetAttribute("WantAuthnRequestsSigned", XmlConvert.ToString(value));
    }

    public IEnumerable<EndpointType_SingleSignOnService> SingleSignOnServices
    {
        // GetElementsByTagName matches descendants at any depth, not just direct children. The
        // query is lazy: each enumeration rereads the tree and builds new wrappers over the same
        // elements.
        get => Carrier_.GetElementsByTagName("SingleSignOnService", "urn:oasis:names:tc:SAML:2.0:metadata").OfType<XmlElement>().Select(node => node is XmlElement element ? new EndpointType_SingleSignOnService(element, out _) : throw new Seriously.Proxy.MissingProxyMemberException("Required element \"SingleSignOnService\" is missing!"));
        init
        {
            foreach (var item in value)
            {
                // AppendChild moves an element that is already in a tree, and throws if the
                // element was created in a different document.
                Carrier_.AppendChild(item.Carrier_);
            }
        }
    }

    public IEnumerable<EndpointType_NameIDMappingService> NameIdMappingServices
    {
        // Uses the same lazy, any-depth search as SingleSignOnServices.
        get => Carrier_.GetElementsByTagName("NameIDMappingService", "urn:oasis:names:tc:SAML:2.0:metadata").OfType<XmlElement>().Select(node => node is XmlElement element ? new EndpointType_NameIDMappingService(element, out _) : throw new Seriously.Proxy.MissingProxyMemberException("Required element \"NameIDMappingService\" is missing!"));
        init
        {
            foreach (var item in value)
            {
                Carrier_.AppendChild(item.Carrier_);
            }
        }
    }

    public IEnumerable<EndpointType_AssertionIDRequestService> AssertionIdRequestServices
    {
        get => Carrier_.GetElementsByTagName("AssertionIDRequestService", "urn:oasis:names:tc:SAML:2.0:metadata").OfType<XmlElement>().Select(node => node is XmlElement element ? new EndpointType_AssertionIDRequestService(element, out _) : throw new Seriously.Proxy.MissingProxyMemberException("Required element \"AssertionIDRequestService\" is missing!"));
        init
        {
            foreach (var item in value)
            {
                Carrier_.AppendChild(item.Carrier_);
            }
        }
    }

    public IEnumerable<string> AttributeProfiles
    {
        // Yields each element's text with entities decoded, so an empty element yields an empty
        // string.
        get => Carrier_.GetElementsByTagName("AttributeProfile", "urn:oasis:names:tc:SAML:2.0:metadata").OfType<XmlElement>().Select(node => node is XmlElement element ? element.InnerText : throw new Seriously.Proxy.MissingProxyMemberException("Required element \"AttributeProfile\" is missing!"));
        init
        {
            foreach (var item in value)
            {
                // Each string becomes a new md-prefixed element in the carrier's document.
                // Assigning InnerText escapes characters such as < and &.
                var element = Carrier_.OwnerDocument.CreateElement("md", "AttributeProfile", "urn:oasis:names:tc:SAML:2.0:metadata");
                element.InnerText = item;
                Carrier_.AppendChild(element);
            }
        }
    }

    public IEnumerable<AttributeType_Attribute> Attributes
    {
        // This search uses the assertion namespace, not metadata. It finds saml:Attribute elements
        // at any depth, including ones nested inside other children.
        get => Carrier_.GetElementsByTagName("Attribute", "urn:oasis:names:tc:SAML:2.0:assertion").OfType<XmlElement>().Select(node => node is XmlElement element ? new AttributeType_Attribute(element, out _) : throw new Seriously.Proxy.MissingProxyMemberException("Required element \"Attribute\" is missing!"));
        init
        {
            foreach (var item in value)
            {
                Carrier_.AppendChild(item.Carrier_);
            }
        }
    }

}
