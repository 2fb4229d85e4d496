using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Seriously.Proxy;

namespace SAML.Protocol.Proxy;

/// <summary>
/// <para>
/// Abstract representation of SAML 2.0 "SSODescriptorType" element.
/// </para>
///
/// <para>
/// Intermediary extensions for reuse by identity and service providers.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.2
/// </remarks>
public class SsoDescriptorType : RoleDescriptorType
{
    /// <summary>
    /// Wraps the document root as an SSO descriptor; this also sets the protocolSupportEnumeration
    /// default through the base constructor.
    /// </summary>
    public static SsoDescriptorType DeserializeUnchecked(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new SsoDescriptorType(root, witness: out _);
    }

    /// <summary>
    /// Only forwards to RoleDescriptorType, which fills in the protocol default.
    /// </summary>
    protected SsoDescriptorType(XmlElement carrier) : base(carrier) { }

    [SetsRequiredMembers]
    internal SsoDescriptorType(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Endpoints that support SAML 2.0 logout profiles. Entity metadata need not contain multiple endpoints of the same type, but SAML binding usage guidelines may call for specific numbers of endpoints. Endpoints MAY include indexes in order to be referenced by AuthnRequest.
    /// </summary>
    public IEnumerable<EndpointType_SingleLogoutService> SingleLogoutServices
    {
        // Matches SingleLogoutService at any depth under this element, and the lazy query reflects
        // later changes to the document.
        get => Carrier_
              .GetElementsByTagName(localName: "SingleLogoutService", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata")
               .OfType<XmlElement>()
               .Select(element => element?.Let(it => new EndpointType_SingleLogoutService(it, witness: out _)) ?? throw new MissingProxyMemberException(message: "Required element \"SingleLogoutService\" is missing!"));
        // Unlike AssertionConsumerServices, a null sequence here throws instead of adding
        // nothing.
        init
        {
            // Children are added in list order after any existing ones; nothing is removed first.
            foreach (var it in value)
                Carrier_.AppendChild(newChild: it.Carrier_);
        }
    }

    /// <summary>
    /// <para><em>
    /// SAML 2.0 Metadata Specification: "
    /// <see href="https://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">
    /// <c>https://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf</c>
    /// </see>
    /// ", Section 2.4.1.3: "
    /// <q cite="https://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf#page=28">
    /// This element provides information about the cryptographic keys that the entity uses to sign SAML messages or to authenticate during protocol exchanges. Multiple keys are used to allow for decoupling of keys used for different purposes or to permit smooth rollover of keys. Two keys MUST be considered equivalent, for example, if their certificate values are equal, or if they contain the same public key value, and that public key value is not contained within a certificate.
    /// </q>
    /// "
    /// </em></para>
    /// </summary>
    public required IEnumerable<KeyDescriptorType_KeyDescriptor> KeyDescriptors
    {
        // An empty result is allowed even though the member is required; the throw only covers a
        // null element, which OfType already rules out.
        get => Carrier_
              .GetElementsByTagName(localName: "KeyDescriptor", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata")
               .OfType<XmlElement>()
               .Select(element => element?.Let(it => new KeyDescriptorType_KeyDescriptor(it, witness: out _)) ?? throw new MissingProxyMemberException(message: "Required element \"KeyDescriptor\" is missing!"));
        // Each descriptor element is appended, so it has to belong to this document.
        init
        {
            // Assigning the same list again adds the key elements a second time.
            foreach (var it in value)
                Carrier_.AppendChild(newChild: it.Carrier_);
        }
    }
}

/// <summary>
/// <para>
/// Representation of SAML 2.0 "IndexedEndpointType_AssertionConsumerService" element.
/// </para>
///
/// <para>
/// Indexed endpoint type for AssertionConsumerService.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.4.1
/// </remarks>
public class IndexedEndpointType_AssertionConsumerService : EndpointType
{
    /// <summary>
    /// Wraps the root as an assertion consumer endpoint with no check of its element name.
    /// </summary>
    public static IndexedEndpointType_AssertionConsumerService DeserializeUnchecked(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new IndexedEndpointType_AssertionConsumerService(root, witness: out _);
    }

    /// <summary>
    /// This is the only path for existing elements; index and isDefault are not defaulted here.
    /// </summary>
    protected IndexedEndpointType_AssertionConsumerService(XmlElement carrier) : base(carrier) { }

    /// <summary>
    /// Lets a parsed endpoint be wrapped without setting Index, Binding and Location again.
    /// </summary>
    [SetsRequiredMembers]
    internal IndexedEndpointType_AssertionConsumerService(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public IndexedEndpointType_AssertionConsumerService(XmlDocument doc) : this(carrier: doc.CreateElement(prefix: "md", localName: "AssertionConsumerService", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata"))
    { }

    /// <summary>
    /// Attribute that indexes this endpoint.
    /// </summary>
    public required int Index
    {
        // XmlConvert.ToInt32 throws on text that is not an int, for example an index of 1.5.
        get => Carrier_.HasAttribute("index") ? XmlConvert.ToInt32(Carrier_.GetAttribute("index")) : throw new MissingProxyMemberException(message: "Required attribute \"index\" is missing!");
        init => Carrier_.SetAttribute("index", XmlConvert.ToString(value));
    }

    /// <summary>
    /// Attribute that specifies whether endpoint is default. Only one element out of indexed endpoints list SHOULD be set as default.
    /// </summary>
    public bool IsDefault
    {
        // isDefault is optional: an element that leaves it out is not the default.
        get => Carrier_.HasAttribute("isDefault") && XmlConvert.ToBoolean(Carrier_.GetAttribute("isDefault"));
        // Written as true or false.
        init => Carrier_.SetAttribute("isDefault", XmlConvert.ToString(value));
    }
}

/// <summary>
/// <para>
/// Representation of SAML 2.0 "RoleDescriptorType" element.
/// </para>
///
/// <para>
/// Generic role for reuse by providers.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.1
/// </remarks>
public class RoleDescriptorType : Seriously.Proxy.Proxy
{
    /// <summary>
    /// Wraps the root as a role descriptor; if the protocol attribute is absent, the constructor
    /// adds it.
    /// </summary>
    public static RoleDescriptorType DeserializeUnchecked(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new RoleDescriptorType(root, witness: out _);
    }

    /// <summary>
    /// Runs for every derived type, so any wrapped role element ends up carrying
    /// protocolSupportEnumeration.
    /// </summary>
    protected RoleDescriptorType(XmlElement carrier) : base(carrier)
    {
        // Here, we use the default value if the attribute is missing.
        if (!Carrier_.HasAttribute("protocolSupportEnumeration"))
            ProtocolSupportEnumeration = "urn:oasis:names:tc:SAML:2.0:protocol";
    }

    [SetsRequiredMembers]
    internal RoleDescriptorType(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <inheritdoc cref="AccessorDeclaration_OptionalAttribute"/>
    public string? Id
    {
        // ID is an attribute of the role descriptor; null leaves it absent.
        get => Carrier_.HasAttribute("ID")
                   ? Carrier_.GetAttribute("ID")
                   : null;
        init => value?.Also(it => Carrier_.SetAttribute("ID", it));
    }

    /// <inheritdoc cref="AccessorDeclaration_MandatoryAttribute"/>
    public string ProtocolSupportEnumeration
    {
        // Because the constructor fills this in, a missing value can only come from removing the
        // attribute after wrapping.
        get => Carrier_.HasAttribute("protocolSupportEnumeration") ? Carrier_.GetAttribute("protocolSupportEnumeration")
                                                                    : throw new MissingProxyMemberException(message: "Required attribute \"protocolSupportEnumeration\" is missing!");
        init => Carrier_.SetAttribute("protocolSupportEnumeration", value);
    }
}

/// <summary>
/// <para>
/// Abstract representation of SAML 2.0 "EndpointType" element.
/// </para>
///
/// <para>
/// Extension point for actual specification by derived schemas.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.4.3
/// </remarks>
public class EndpointType : Seriously.Proxy.Proxy
{
    /// <summary>
    /// Wraps the root as a generic endpoint.
    /// </summary>
    public static EndpointType DeserializeUnchecked(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new EndpointType(root, witness: out _);
    }

    protected EndpointType(XmlElement carrier) : base(carrier) { }

    [SetsRequiredMembers]
    internal EndpointType(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// The document argument is unused; it only gives derived types a separate constructor
    /// signature that takes an element they built.
    /// </summary>
    protected EndpointType(XmlDocument doc, XmlElement carrier) : this(carrier) { }

    /// <summary>
    /// SAML binding/transport supported by this endpoint.
    /// </summary>
    public required string Binding
    {
        // Binding and Location are stored as raw strings with no URI check.
        get => Carrier_.HasAttribute("Binding") ? Carrier_.GetAttribute("Binding")
                                                 : throw new MissingProxyMemberException(message: "Required attribute \"Binding\" is missing!");
        init => Carrier_.SetAttribute("Binding", value);
    }

    /// <summary>
    /// Endpoint location / URI to which request is presented.
    /// </summary>
    public required string Location
    {
        get => Carrier_.HasAttribute("Location") ? Carrier_.GetAttribute("Location")
                                                  : throw new MissingProxyMemberException(message: "Required attribute \"Location\" is missing!");
        init => Carrier_.SetAttribute("Location", value);
    }

    /// <summary>
    /// Optional endpoint location / URI to which response can be sent if different from message error URI.
    /// </summary>
    public string? ResponseLocation
    {
        get => Carrier_.HasAttribute("ResponseLocation")
                   ? Carrier_.GetAttribute("ResponseLocation")
                   : null;
        // Null omits the attribute.
        init => value?.Also(it => Carrier_.SetAttribute("ResponseLocation", it));
    }
}

/// <summary>
/// <para>
/// Representation of SAML 2.0 "EndpointType_SingleLogoutService" element.
/// </para>
///
/// <para>
/// Extension point for actual specification by derived schemas.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.4.3
/// </remarks>
public class EndpointType_SingleLogoutService : EndpointType
{
    /// <summary>
    /// Unlike the Unchecked versions, this returns null for an input without a root instead of
    /// throwing.
    /// </summary>
    public static EndpointType_SingleLogoutService? Deserialize(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        return doc.DocumentElement?.Let(it => new EndpointType_SingleLogoutService(it, witness: out _));
    }

    protected EndpointType_SingleLogoutService(XmlElement carrier) : base(carrier) { }

    /// <summary>
    /// Wraps an existing element without requiring Binding and Location to be set.
    /// </summary>
    [SetsRequiredMembers]
    internal EndpointType_SingleLogoutService(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public EndpointType_SingleLogoutService(XmlDocument doc) : base(doc, doc.CreateElement(prefix: "md", localName: "SingleLogoutService", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata"))
    { }
}

/// <summary>
/// <para>
/// Representation of SAML 2.0 "EndpointType_SingleSignOnService" element.
/// </para>
///
/// <para>
/// Extension point for actual specification by derived schemas.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.4.3
/// </remarks>
public class EndpointType_SingleSignOnService : EndpointType
{
    /// <summary>
    /// Returns null when the document has no root element.
    /// </summary>
    public static EndpointType_SingleSignOnService? Deserialize(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        return doc.DocumentElement?.Let(it => new EndpointType_SingleSignOnService(it, witness: out _));
    }

    protected EndpointType_SingleSignOnService(XmlElement carrier) : base(carrier) { }

    [SetsRequiredMembers]
    internal EndpointType_SingleSignOnService(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public EndpointType_SingleSignOnService(XmlDocument doc) : base(doc, doc.CreateElement(prefix: "md", localName: "SingleSignOnService", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata"))
    { }
}

/// <summary>
/// <para>
/// Representation of SAML 2.0 "EndpointType_NameIDMappingService" element.
/// </para>
///
/// <para>
/// Extension point for actual specification by derived schemas.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.4.3
/// </remarks>
public class EndpointType_NameIDMappingService : EndpointType
{
    /// <summary>
    /// Returns null when the document has no root element.
    /// </summary>
    public static EndpointType_NameIDMappingService? Deserialize(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        return doc.DocumentElement?.Let(it => new EndpointType_NameIDMappingService(it, witness: out _));
    }

    protected EndpointType_NameIDMappingService(XmlElement carrier) : base(carrier) { }

    [SetsRequiredMembers]
    internal EndpointType_NameIDMappingService(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public EndpointType_NameIDMappingService(XmlDocument doc) : base(doc, doc.CreateElement(prefix: "md", localName: "NameIDMappingService", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata"))
    { }
}

/// <summary>
/// <para>
/// Representation of SAML 2.0 "EndpointType_AssertionIDRequestService" element.
/// </para>
///
/// <para>
/// Extension point for actual specification by derived schemas.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.4.3
/// </remarks>
public class EndpointType_AssertionIDRequestService : EndpointType
{
    /// <summary>
    /// Returns null when the loaded document has no root element.
    /// </summary>
    public static EndpointType_AssertionIDRequestService? Deserialize(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        return doc.DocumentElement?.Let(it => new EndpointType_AssertionIDRequestService(it, witness: out _));
    }

    protected EndpointType_AssertionIDRequestService(XmlElement carrier) : base(carrier) { }

    [SetsRequiredMembers]
    internal EndpointType_AssertionIDRequestService(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public EndpointType_AssertionIDRequestService(XmlDocument doc) : base(doc, doc.CreateElement(prefix: "md", localName: "AssertionIDRequestService", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata"))
    { }
}

/// <summary>
/// <para>
/// Representation of SAML 2.0 "KeyDescriptorType_KeyDescriptor" element.
/// </para>
///
/// <para>
/// Extension point for actual specification by derived schemas.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.1.2
/// </remarks>
public class KeyDescriptorType_KeyDescriptor : Seriously.Proxy.Proxy
{
    /// <summary>
    /// Wraps the root as a key descriptor without checking its name.
    /// </summary>
    public static KeyDescriptorType_KeyDescriptor DeserializeUnchecked(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new KeyDescriptorType_KeyDescriptor(root, witness: out _);
    }

    protected KeyDescriptorType_KeyDescriptor(XmlElement carrier) : base(carrier) { }

    [SetsRequiredMembers]
    internal KeyDescriptorType_KeyDescriptor(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public KeyDescriptorType_KeyDescriptor(XmlDocument doc) : this(carrier: doc.CreateElement(prefix: "md", localName: "KeyDescriptor", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata"))
    { }

    /// <inheritdoc cref="AccessorDeclaration_OptionalAttribute"/>
    public string? Use
    {
        get => Carrier_.HasAttribute("use")
                   ? Carrier_.GetAttribute("use")
                   : null;
        // The use value is stored as given; null leaves it absent so the key is not limited to one
        // purpose.
        init => value?.Also(it => Carrier_.SetAttribute("use", it));
    }

    /// <summary>
    /// <para><em>
    /// XML signature specification: "
    /// <see href="https://www.w3.org/TR/xmldsig-core2/">
    /// <c>https://www.w3.org/TR/xmldsig-core2/</c>
    /// </see>
    /// ", Section 4.4.4: "
    /// <q cite="https://www.w3.org/TR/xmldsig-core2/#sec-KeyValue">
    /// An element that contains a single public key that may be useful in validating the signature. Structured formats for defining DSA and RSA public keys (sequences of integers) are defined in Signature Algorithms. Such keys may be used to represent a standalone key, or to include about an encryption key in a signature structure.
    /// </q>
    /// "
    /// </em></para>
    /// </summary>
    public required XmlElement KeyInfo
    {
        // Returns the live element and not a copy, so changes to it alter this document.
        get => Carrier_["KeyInfo", "http://www.w3.org/2000/09/xmldsig#"] ?? throw new MissingProxyMemberException(message: "Required element \"KeyInfo\" is missing!");
        // Any current KeyInfo is removed first, so only one stays, and the new one goes last among
        // the children.
        set
        {
            var oldElement = Carrier_["KeyInfo", "http://www.w3.org/2000/09/xmldsig#"];
            if (oldElement != null)
                Carrier_.RemoveChild(oldElement);

            // A deep import copies the value into this document, so an element from another
            // document can be passed; later edits to the original do not show here.
            var newElement = Carrier_.OwnerDocument.ImportNode(value, deep: true);
            Carrier_.AppendChild(newElement);
        }
    }
}
