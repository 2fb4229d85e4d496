/*
 * SAML response: a status response that may carry a plain assertion typed as AssertionType or an
 * encrypted assertion kept as raw XML, both in the assertion namespace.
 */
using System.Xml;
using System.Xml.Serialization;
using Seriously.Attributes;

namespace SAML.Protocol;

[XmlRoot("Response", Namespace = NamespaceProvider.NS_samlp)]
[NamespaceBinding("samlp", NamespaceProvider.NS_samlp)]
[NamespaceBinding("saml", NamespaceProvider.NS_saml)]
internal class ResponseType : StatusResponseType
{
    [XmlElement(Namespace = NamespaceProvider.NS_saml)]
    internal AssertionType? Assertion { get; init; }

    [XmlElement(Namespace = NamespaceProvider.NS_saml)]
    internal XmlElement? EncryptedAssertion { get; init; }
}
