/*
 * Logout request: the common request fields plus the required NameID of the subject being logged
 * out, written in the assertion namespace, along with an optional session index and an optional
 * expiry.
 */
using System.Xml;
using System.Xml.Serialization;
using Seriously.Attributes;

namespace SAML.Protocol;

[XmlRoot("LogoutRequest", Namespace = NamespaceProvider.NS_samlp)]
[NamespaceBinding("samlp", NamespaceProvider.NS_samlp)]
[NamespaceBinding("saml", NamespaceProvider.NS_saml)]
internal class LogoutRequestType : RequestAbstractType
{
    [XmlElement("NameID", Namespace = NamespaceProvider.NS_saml)]
    internal required NameIdType NameId { get; init; }

    [XmlAttribute] internal string? SessionIndex { get; init; }

    [XmlAttribute] internal DateTime? NotOnOrAfter { get; init; }
}
