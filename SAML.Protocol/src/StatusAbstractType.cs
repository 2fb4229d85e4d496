/*
 * Status response base: adds an optional InResponseTo attribute and a required Status. The Status
 * has a required StatusCode holding its value as an attribute, while its message and detail stay
 * raw XML.
 */
using System.Xml;
using System.Xml.Serialization;

namespace SAML.Protocol;

internal class StatusResponseType : RequestAbstractType
{
    [XmlAttribute] internal string? InResponseTo { get; init; }

    internal required StatusType Status { get; init; }
}

internal class StatusType
{
    [XmlElement] internal required CodeType StatusCode { get; init; }

    internal XmlElement? StatusMessage { get; init; }

    internal XmlElement? StatusDetail { get; init; }
}

internal class CodeType
{
    [XmlAttribute] internal required string Value { get; init; }
}
