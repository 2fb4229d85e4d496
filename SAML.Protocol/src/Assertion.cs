/*
 * Models a SAML assertion and its parts as attribute-annotated types. The assertion reuses the
 * common ID and instant base, requires an issuer, and nests an optional subject and attribute
 * statement. Conditions, Advice and attribute values stay raw XmlElement content rather than typed
 * members.
 */
using System.Xml;
using System.Xml.Serialization;
using Seriously.Attributes;

namespace SAML.Protocol;

[XmlRoot("Assertion", Namespace = NamespaceProvider.NS_saml)]
[NamespaceBinding("samlp", NamespaceProvider.NS_samlp)]
[NamespaceBinding("saml", NamespaceProvider.NS_saml)]
internal class AssertionType : SamlBaseType
{
    internal required IssuerType Issuer { get; init; }

    internal SubjectType? Subject { get; init; }

    internal XmlElement? Conditions { get; init; }

    internal XmlElement? Advice { get; init; }

    [XmlElement] internal AttributeStatementType? AttributeStatement { get; init; }
}

/// <summary>
/// Empty base shared by the attribute and authentication statement types.
/// </summary>
internal class StatementAbstractType
{
}

internal class AttributeStatementType : StatementAbstractType
{
    /// <summary>
    /// Holds one attribute as raw XML rather than as an AttributeType.
    /// </summary>
    internal required XmlElement Attribute { get; init; }
}

[XmlRoot("Attribute", Namespace = NamespaceProvider.NS_saml)]
[NamespaceBinding("saml", NamespaceProvider.NS_saml, true)]
internal class AttributeType
{
    [XmlAttribute] internal required string Name { get; init; }

    [XmlAttribute] internal string? NameFormat { get; init; }

    [XmlAttribute] internal string? FriendlyName { get; init; }

    internal required XmlElement AttributeValue { get; init; }
}

internal class AuthnStatementType : StatementAbstractType
{
    [XmlAttribute] internal required DateTime AuthnInstant { get; init; }

    [XmlAttribute] internal string? SessionIndex { get; init; }
}

internal class SubjectType
{
    [XmlElement("NameID")] internal NameIdType? NameId { get; init; }

    internal required SubjectConfirmationType SubjectConfirmation { get; init; }
}

internal class NameIdType
{
    [XmlAttribute] internal string? NameQualifier { get; init; }

    [XmlAttribute] internal string? SPNameQualifier { get; init; }

    [XmlAttribute] internal string? Format { get; init; }

    [XmlAttribute("SPProvidedID")] internal string? SPProvidedId { get; init; }

    /// <summary>
    /// The identifier is the element's text content, not an attribute.
    /// </summary>
    [XmlText] internal required string Id { get; init; }
}

internal class SubjectConfirmationType
{
    internal required SubjectConfirmationDataType SubjectConfirmationData { get; init; }
}

/// <summary>
/// All three attributes are required, so a subject confirmation can only be built with an expiry, a
/// recipient and the ID of the request it answers.
/// </summary>
internal class SubjectConfirmationDataType
{
    [XmlAttribute] internal required DateTime NotOnOrAfter { get; init; }

    [XmlAttribute] internal required string Recipient { get; init; }

    [XmlAttribute] internal required string InResponseTo { get; init; }
}
