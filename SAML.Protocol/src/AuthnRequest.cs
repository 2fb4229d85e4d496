/*
 * Authentication request: the common request fields plus an optional assertion consumer URL, an
 * optional ForceAuthn flag and a required name ID policy.
 */
using System.Xml;
using System.Xml.Serialization;
using Seriously.Attributes;

namespace SAML.Protocol;

[XmlRoot("AuthnRequest", Namespace = NamespaceProvider.NS_samlp)]
[NamespaceBinding("samlp", NamespaceProvider.NS_samlp)]
[NamespaceBinding("saml", NamespaceProvider.NS_saml)]
internal class AuthnRequestType : RequestAbstractType
{
    [XmlAttribute("AssertionConsumerServiceURL")]
    internal string? AssertionConsumerServiceUrl { get; init; }

    /// <summary>
    /// Uses set rather than init, so the flag can still be changed after construction.
    /// </summary>
    [XmlAttribute("ForceAuthn")] internal bool? ForceAuthn { get; set; }

    [XmlElement("NameIDPolicy")] internal required NameIdPolicyType NameIdPolicy { get; init; }
}

internal class NameIdPolicyType
{
    [XmlAttribute]
    internal string? Format { get; init; } = "urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress";
}
