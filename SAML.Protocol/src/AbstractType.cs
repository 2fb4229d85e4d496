/*
 * Common attribute-mapped bases for SAML messages: every message has a required ID and issue
 * instant plus a version defaulting to 2.0, and requests add an optional destination, consent and
 * extensions and a required issuer.
 */
using System.Xml;
using System.Xml.Serialization;
using Seriously.Attributes;

namespace SAML.Protocol;

internal abstract class SamlBaseType : Signable
{
    [XmlAttribute("ID")] internal required string Id { get; init; }

    [XmlAttribute] internal required DateTime IssueInstant { get; init; }

    [XmlAttribute] internal string Version { get; init; } = "2.0";
}

internal abstract class RequestAbstractType : SamlBaseType
{
    [XmlAttribute] internal string? Destination { get; init; }

    [XmlAttribute] internal string? Consent { get; init; }

    [XmlElement(Namespace = NamespaceProvider.NS_saml)]
    internal required IssuerType Issuer { get; init; }

    [XmlElement] internal XmlElement? Extensions { get; init; }
}
