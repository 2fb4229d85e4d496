/*
 * Logout response: a status response whose root is bound to samlp, with an optional Reason
 * attribute added.
 */
using System.Xml;
using System.Xml.Serialization;
using Seriously.Attributes;

namespace SAML.Protocol;

[XmlRoot("LogoutResponse", Namespace = NamespaceProvider.NS_samlp)]
[NamespaceBinding("samlp", NamespaceProvider.NS_samlp)]
[NamespaceBinding("saml", NamespaceProvider.NS_saml)]
internal class LogoutResponseType : StatusResponseType
{
    [XmlAttribute] internal string? Reason { get; init; }
}
