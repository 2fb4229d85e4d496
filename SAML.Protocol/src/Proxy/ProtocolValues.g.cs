namespace SAML.Protocol.Proxy;

/// <summary>
/// Binding URNs that the metadata proxies compare endpoints against.
/// </summary>
public static class ProtocolValues
{
    public const string _urn_oasis_names_tc_SAML_2_0_bindings_HTTP_Redirect = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
    public const string _urn_oasis_names_tc_SAML_2_0_bindings_HTTP_POST = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
}
