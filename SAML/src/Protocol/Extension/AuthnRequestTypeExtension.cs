/*
 * Builds a SAML authentication request as the root of a given XML document. Its ID begins with a
 * letter that encodes the identity-provider index, so the later response can be routed back to the
 * profile that sent it.
 */
using SAML.Protocol.Proxy;
using System.Xml;

namespace SAML.Protocol.Extension;

public static class AuthnRequestTypeExtension
{
    internal static AuthnRequestType_AuthnRequest Generate(
        XmlDocument doc,
        string assertionConsumerServiceUrl,
        string entityId,
        int idpIndex, bool forceAuthn)
    {
        AuthnRequestType_AuthnRequest authnRequest =
            new AuthnRequestType_AuthnRequest(doc)
            {
                Id = SamlBaseTypeExtension.GenId(idpIndex),
                IssueInstant = DateTime.UtcNow,
                AssertionConsumerServiceUrl = assertionConsumerServiceUrl,
                Issuer = new IssuerType_Issuer(doc) { Name = entityId },
                NameIdPolicy = new(doc)
            };
        if (forceAuthn)
        {
            authnRequest.ForceAuthn = true;
        }

        // The request becomes the document element, so the document must not have a root yet, or
        // AppendChild throws.
        doc.AppendChild(authnRequest.Carrier_);
        return authnRequest;
    }
}
