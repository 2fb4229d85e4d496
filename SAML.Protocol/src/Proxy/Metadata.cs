using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Seriously.Attributes;
using Seriously.Proxy;

namespace SAML.Protocol.Proxy;

/// <summary>
/// <para>
/// Representation of SAML 2.0 "EntityDescriptorType" element.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.3.2
/// </remarks>
public class SpSso_EntityDescriptorType_EntityDescriptor : _EntityDescriptorType
{
    /// <summary>
    /// Wraps the document root as an EntityDescriptor with no check of its name or namespace; an
    /// input without a root throws.
    /// </summary>
    public static SpSso_EntityDescriptorType_EntityDescriptor DeserializeUnchecked(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new SpSso_EntityDescriptorType_EntityDescriptor(root, witness: out _);
    }

    protected SpSso_EntityDescriptorType_EntityDescriptor(XmlElement carrier) : base(carrier) { }

    /// <summary>
    /// Used when the element already exists, so the compiler does not demand that SpSsoDescriptor
    /// be set.
    /// </summary>
    [SetsRequiredMembers]
    internal SpSso_EntityDescriptorType_EntityDescriptor(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public SpSso_EntityDescriptorType_EntityDescriptor(XmlDocument doc) : this(carrier: doc.CreateElement(prefix: "md", localName: "EntityDescriptor", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata"))
    {
        // Only the md prefix is declared, because every element this type builds is in the
        // metadata namespace.
        Carrier_.SetAttribute(name: "xmlns:md", value: "urn:oasis:names:tc:SAML:2.0:metadata");
    }

    /// <summary>
    /// | <c>SPSSODescriptor</c> | <c><a href="#type-SSODescriptorType">SPSSODescriptorType</a></c> Element | 1 | Metadata for the SAML service provider's general SSO role. See Section 2.4.3.
    /// </summary>
    public required SpSsoDescriptorType_SPSSODescriptor SpSsoDescriptor
    {
        // The first SPSSODescriptor in the metadata namespace is taken and each read builds a new
        // wrapper; if none is present, it throws.
        get => Carrier_[localname: "SPSSODescriptor", ns: "urn:oasis:names:tc:SAML:2.0:metadata"]?.Let(it => new SpSsoDescriptorType_SPSSODescriptor(it, witness: out _)) ?? throw new MissingProxyMemberException(message: "Required element \"SPSSODescriptor\" is missing!");
        // The descriptor element is appended as is, so it has to come from the same XmlDocument.
        init => Carrier_.AppendChild(newChild: value.Carrier_);
    }
}

/// <summary>
/// <para>
/// Abstract representation of SAML 2.0 "_EntityDescriptorType" element.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.3.2
/// </remarks>
public class _EntityDescriptorType : Signable
{
    /// <summary>
    /// Wraps any root element as the base entity descriptor type, for callers that do not need the
    /// SP role.
    /// </summary>
    public static _EntityDescriptorType DeserializeUnchecked(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new _EntityDescriptorType(root, witness: out _);
    }

    protected _EntityDescriptorType(XmlElement carrier) : base(carrier) { }

    [SetsRequiredMembers]
    internal _EntityDescriptorType(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Upper time limit beyond which the metadata should not be considered current.
    /// </summary>
    public required DateTime ValidUntil
    {
        // RoundtripKind keeps the time zone form, for example 2030-01-01T00:00:00Z reads back as a
        // UTC DateTime; a missing attribute throws.
        get => Carrier_.HasAttribute("validUntil")
                   ? Carrier_.GetAttribute("validUntil").Let(it => XmlConvert.ToDateTime(it, XmlDateTimeSerializationMode.RoundtripKind))
                   : throw new MissingProxyMemberException(message: "Required attribute \"validUntil\" is missing!");
        // Writes the value back with its kind preserved, so a UTC value round-trips with the Z
        // suffix.
        init => Carrier_.SetAttribute("validUntil", XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind));
    }

    /// <inheritdoc cref="AccessorDeclaration_OptionalAttribute"/>
    public string? CacheDuration
    {
        get => Carrier_.HasAttribute("cacheDuration")
                   ? Carrier_.GetAttribute("cacheDuration")
                   : null;
        // The duration is kept as a raw string, so no format check is made on read or write.
        init => value?.Also(it => Carrier_.SetAttribute("cacheDuration", it));
    }

    /// <summary>
    /// Unique identifier for this entity.
    /// </summary>
    public required string EntityId
    {
        get => Carrier_.HasAttribute("entityID")
                   ? Carrier_.GetAttribute("entityID")
                   : throw new MissingProxyMemberException(message: "Required attribute \"entityID\" is missing!");
        // The value is written as given; a null would not be caught here.
        init => Carrier_.SetAttribute("entityID", value);
    }

    /// <summary>
    /// Reads and writes the ID attribute; null leaves it absent.
    /// </summary>
    public string? Id
    {
        get => Carrier_.HasAttribute("ID")
                   ? Carrier_.GetAttribute("ID")
                   : null;
        init => value?.Also(it => Carrier_.SetAttribute("ID", it));
    }
}

/// <summary>
/// <para>
/// Representation of SAML 2.0 "SpSsoDescriptorType_SPSSODescriptor" element.
/// </para>
///
/// <para>
/// Extensions of SsoDescriptorType for use by service providers.
/// </para>
/// </summary>
/// <remarks>
/// See <a href="http://docs.oasis-open.org/security/saml/v2.0/saml-metadata-2.0-os.pdf">SAML 2.0 Metadata Specification</a>, Section 2.4.3.2
/// </remarks>
public class SpSsoDescriptorType_SPSSODescriptor : SsoDescriptorType
{
    /// <summary>
    /// Wraps the document root as an SP descriptor, leaving it as it is.
    /// </summary>
    public static SpSsoDescriptorType_SPSSODescriptor DeserializeUnchecked(XmlReader reader)
    {
        var doc = new XmlDocument { PreserveWhitespace = true };
        doc.Load(reader);

        var root = doc.DocumentElement ?? throw new Exception(message: "The XML document is empty.");
        return new SpSsoDescriptorType_SPSSODescriptor(root, witness: out _);
    }

    /// <summary>
    /// Runs on every wrap, including parsed input, which it leaves unchanged; the getters read a
    /// missing signing flag as false, the schema's default.
    /// </summary>
    protected SpSsoDescriptorType_SPSSODescriptor(XmlElement carrier) : base(carrier)
    {
    }

    /// <summary>
    /// Lets an existing descriptor be wrapped without setting the required KeyDescriptors again.
    /// </summary>
    [SetsRequiredMembers]
    internal SpSsoDescriptorType_SPSSODescriptor(XmlElement carrier, out object? witness) : this(carrier) => witness = null;

    /// <summary>
    /// Instantiates a new instance of this type that is bound to the created XML element.
    /// </summary>
    public SpSsoDescriptorType_SPSSODescriptor(XmlDocument doc) : this(carrier: doc.CreateElement(prefix: "md", localName: "SPSSODescriptor", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata"))
    {
        // A new descriptor asks for signed assertions and states both flags.
        if (!Carrier_.HasAttribute("WantAssertionsSigned")) WantAssertionsSigned = true;
        if (!Carrier_.HasAttribute("AuthnRequestsSigned")) AuthnRequestsSigned = false;
    }

    /// <summary>
    /// Boolean value that indicates whether the assertions received by this service provider are required to be signed. If the attribute is missing, it is false.
    /// </summary>
    public bool WantAssertionsSigned
    {
        // XmlConvert accepts only true, false, 1 or 0; any other text throws a FormatException.
        get => Carrier_.HasAttribute("WantAssertionsSigned") && XmlConvert.ToBoolean(Carrier_.GetAttribute("WantAssertionsSigned"));
        init => Carrier_.SetAttribute("WantAssertionsSigned", XmlConvert.ToString(value));
    }

    /// <summary>
    /// Boolean value that specifies whether the AuthnRequest messages sent by this service provider will be signed. If the attribute is missing, it is false.
    /// </summary>
    public bool AuthnRequestsSigned
    {
        get => Carrier_.HasAttribute("AuthnRequestsSigned") && XmlConvert.ToBoolean(Carrier_.GetAttribute("AuthnRequestsSigned"));
        init => Carrier_.SetAttribute("AuthnRequestsSigned", XmlConvert.ToString(value));
    }

    /// <summary>
    /// Indexed endpoints that receive the assertions issued to this service provider.
    /// </summary>
    public IEnumerable<IndexedEndpointType_AssertionConsumerService>? AssertionConsumerServices
    {
        // GetElementsByTagName searches every descendant, not just direct children, and the query
        // runs again on each enumeration.
        get => Carrier_
              ?.GetElementsByTagName(localName: "AssertionConsumerService", namespaceURI: "urn:oasis:names:tc:SAML:2.0:metadata")
               .OfType<XmlElement>()
               .Select(element => element?.Let(it => new IndexedEndpointType_AssertionConsumerService(it, witness: out _)) ?? throw new MissingProxyMemberException(message: "Required element \"AssertionConsumerService\" is missing!"));
        // Each endpoint is appended in turn, so assigning the list twice duplicates the elements.
        init
        {
            // A null list adds nothing.
            foreach (var it in value ?? [ ])
                Carrier_.AppendChild(newChild: it.Carrier_);
        }
    }
}
