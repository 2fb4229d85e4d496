/*
 * Attribute-mapped SAML metadata. An entity descriptor base with validity, cache duration and
 * entity ID is specialised into a service provider form that holds an SPSSODescriptor and an
 * identity provider form that holds an IDPSSODescriptor. Both descriptors inherit key descriptors
 * and logout endpoints, then add their own endpoints and signing flags. NamespaceProvider supplies
 * the namespace URIs as constants so that they can appear in attribute arguments.
 */
using System.Xml;
using System.Xml.Serialization;
using Seriously.Attributes;
using XmlArrayItemAttribute = System.Xml.Serialization.XmlArrayItemAttribute;

namespace SAML.Protocol;

internal class _EntityDescriptorType : Signable
{
    [XmlAttribute("validUntil")] internal required DateTime ValidUntil { get; init; }

    /// <summary>
    /// Kept as a string tagged with the XML duration type, not parsed into a TimeSpan.
    /// </summary>
    [XmlAttribute("cacheDuration", DataType = "duration")]
    internal string? CacheDuration { get; init; }

    [XmlAttribute("entityID")] internal required string EntityId { get; init; }

    /// <summary>
    /// Optional here, unlike the required ID on message types.
    /// </summary>
    [XmlAttribute("ID")] internal string? Id { get; init; }
}

[XmlRoot("EntityDescriptor", Namespace = NamespaceProvider.NS_md)]
[NamespaceBinding("md", NamespaceProvider.NS_md)]
internal class SpSso_EntityDescriptorType : _EntityDescriptorType
{
    [XmlElement("SPSSODescriptor")] internal required SpSsoDescriptorType SpSsoDescriptor { get; init; }
}

/// <summary>
/// Shares the EntityDescriptor root name with the service provider form. The saml prefix is bound
/// here because identity provider metadata can list saml:Attribute elements.
/// </summary>
[XmlRoot("EntityDescriptor", Namespace = NamespaceProvider.NS_md)]
[NamespaceBinding("saml", NamespaceProvider.NS_saml)]
[NamespaceBinding("md", NamespaceProvider.NS_md)]
internal class Idp_EntityDescriptorType : _EntityDescriptorType
{
    [XmlElement("IDPSSODescriptor")] internal required IdpSsoDescriptorType IdpSsoDescriptor { get; init; }
}

internal class RoleDescriptorType
{
    [XmlAttribute("ID")] internal string? Id { get; init; }

    /// <summary>
    /// Defaults to the SAML 2.0 protocol namespace URI.
    /// </summary>
    [XmlAttribute("protocolSupportEnumeration")]
    internal string ProtocolSupportEnumeration { get; init; } = NamespaceProvider.NS_samlp;
}

internal class SsoDescriptorType : RoleDescriptorType
{
    [XmlElement("SingleLogoutService")] internal EndpointType[] SingleLogoutServices { get; init; } = [];

    /// <summary>
    /// Marked required despite the empty default, so callers must still set it in the initializer.
    /// </summary>
    [XmlElement("KeyDescriptor")] internal required KeyDescriptorType[] KeyDescriptors { get; init; } = [];
}

[NamespaceBinding("ds", NamespaceProvider.NS_ds, true)]
internal class KeyDescriptorType
{
    [XmlAttribute("use")] internal string? Use { get; init; }

    /// <summary>
    /// The key material stays an untyped ds:KeyInfo element and, unlike the other members, can be
    /// reassigned after construction.
    /// </summary>
    [XmlElement("KeyInfo", Namespace = NamespaceProvider.NS_ds)]
    internal required XmlElement KeyInfo { get; set; }
}

internal class IdpSsoDescriptorType : SsoDescriptorType
{
    [XmlAttribute] internal bool WantAuthnRequestsSigned { get; init; }

    [XmlElement("SingleSignOnService")] internal EndpointType[] SingleSignOnServices { get; init; } = [];

    [XmlElement("NameIDMappingService")] internal EndpointType[] NameIdMappingServices { get; init; } = [];

    [XmlElement("AssertionIDRequestService")]
    internal EndpointType[] AssertionIdRequestServices { get; init; } = [];

    [XmlElement("AttributeProfile")] internal string[] AttributeProfiles { get; init; } = [];

    [XmlElement("Attribute", Namespace = NamespaceProvider.NS_saml)]
    internal AttributeType[] Attributes { get; init; } = [];
}

internal class SpSsoDescriptorType : SsoDescriptorType
{
    [XmlAttribute] internal bool AuthnRequestsSigned { get; init; }

    /// <summary>
    /// Defaults to true, while AuthnRequestsSigned defaults to false.
    /// </summary>
    [XmlAttribute] internal bool WantAssertionsSigned { get; init; } = true;

    /// <summary>
    /// Nullable with no default, unlike the other endpoint arrays, which start empty.
    /// </summary>
    [XmlElement("AssertionConsumerService")]
    internal IndexedEndpointType[]? AssertionConsumerServices { get; init; }
}

internal class EndpointType
{
    [XmlAttribute] internal required string Binding { get; init; }

    [XmlAttribute] internal required string Location { get; init; }

    [XmlAttribute] internal string? ResponseLocation { get; init; }
}

internal class IndexedEndpointType : EndpointType
{
    [XmlAttribute("index")] internal required int Index { get; init; }

    [XmlAttribute("isDefault")] internal bool IsDefault { get; init; }
}

public class NamespaceProvider
{
    public const string NS_samlp = "urn:oasis:names:tc:SAML:2.0:protocol";
    public const string NS_saml = "urn:oasis:names:tc:SAML:2.0:assertion";
    public const string NS_ds = "http://www.w3.org/2000/09/xmldsig#";
    public const string NS_md = "urn:oasis:names:tc:SAML:2.0:metadata";
}
