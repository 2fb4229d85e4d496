/*
 * Tells whether a SAML message carried over HTTP is a request or a response.
 */
namespace SAML.Protocol.Extension;

public enum SamlHttpMessageKind
{
    SamlRequest,
    SamlResponse
}
