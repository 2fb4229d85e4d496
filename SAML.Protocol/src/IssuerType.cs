/*
 * Issuer element: an optional Format attribute, with the issuer name as text content.
 */
using System.Xml.Serialization;

namespace SAML.Protocol;

internal class IssuerType
{
    [XmlAttribute] internal string? Format { get; init; }

    [XmlText] internal required string Name { get; init; }
}
