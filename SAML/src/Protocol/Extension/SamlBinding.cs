/*
 * Parameter names that carry SAML requests and responses in HTTP messages.
 */
namespace SAML.Protocol.Extension;

public static class SamlBinding {
    public const string SAMLREQUEST = "SAMLRequest";
    public const string SAMLRESPONSE = "SAMLResponse";
}
