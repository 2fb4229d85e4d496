/*
 * Builds SAML AuthnRequests for one IdP, chosen by its position in the config's profile list, for
 * the redirect and POST bindings. It signs them with the certificate service's key when asked and
 * renders an HTML page that posts a request to the IdP on load.
 */
namespace SAML;

using Msg = Protocol.Extension.AuthnRequestTypeExtension;
using Proxy = Protocol.Proxy;
using SAML.Protocol.Extension;
using Serilog;
using static Protocol.Extension.SerializationExtension;


internal class SamlSP
{
    private SamlConfig config;
    private ICertificateService certificateService;
    public SamlSP(SamlConfig config, ICertificateService certificateService)
    {
        this.config = config;
        this.certificateService = certificateService;
    }

    /// <summary>
    /// Has three outcomes: an unsigned URL-encoded request; a signature carried in the query string
    /// by passing the key to UrlEncode; or, with debugSignInXml, a signature embedded in the XML
    /// with the URL left unsigned. An idpIndex outside IdpProfiles throws before anything is built.
    /// </summary>
    internal string PrepareAuthnRedirectRequest(int idpIndex, bool wantSigned, bool debugSignInXml = false)
    {
        var doc = new System.Xml.XmlDocument();
        Log.Debug("Preparing AuthnRequest to IdP (index) {idpIndex}", idpIndex);
        var forceAuthn = config.IdpProfiles[idpIndex].Inner.ForceAuthn;
        var msg = Msg.Generate(doc, config.AcsUrl, config.EntityId, idpIndex, forceAuthn);

        if ((config.DEBUG_FLAGS & DebugFlags.LOG_SAML_PROTOCOL) == DebugFlags.LOG_SAML_PROTOCOL)
        {
            Log.Debug(msg.ToXmlString());
        }

        if (wantSigned)
        {
            if (debugSignInXml)
            {
                msg.Sign(certificateService.SigningKey);
                return msg.UrlEncode(SamlHttpMessageKind.SamlRequest);
            }
            return msg.UrlEncode(SamlHttpMessageKind.SamlRequest, certificateService.SigningKey);
        }
        return msg.UrlEncode(SamlHttpMessageKind.SamlRequest);
    }

    internal (string, string?, string?) PrepareAuthnPostRequest(int idpIndex, bool wantSigned, bool signInXml)
    {
        var doc = new System.Xml.XmlDocument();
        Log.Debug("Preparing AuthnRequest to IdP (index) {idpIndex}", idpIndex);
        var forceAuthn = config.IdpProfiles[idpIndex].Inner.ForceAuthn;
        var msg = Msg.Generate(doc, config.AcsUrl, config.EntityId, idpIndex, forceAuthn);

        if ((config.DEBUG_FLAGS & DebugFlags.LOG_SAML_PROTOCOL) == DebugFlags.LOG_SAML_PROTOCOL)
        {
            Log.Debug(msg.ToXmlString());
        }

        // The non-short-circuit & gives the same result as && here; signInXml without wantSigned
        // falls through to SimpleSign with no key.
        if (wantSigned & signInXml)
        {
            msg.Sign(certificateService.SigningKey);
            // The embedded signature travels inside the Base64 message, so both optional strings
            // are null.
            return (msg.Base64Encode(), null, null);
        }
        return msg.SimpleSign(SamlHttpMessageKind.SamlRequest, wantSigned ? certificateService.SigningKey : null);
    }

    internal static string PreparePostBinding(string serviceUrl, string encodedRequest)
    {
        // The onload handler submits the form at once, and the Continue button lets the user
        // submit it when scripts do not run.
        return @$"<!DOCTYPE html>
<html>
<body onload=""document.forms[0].submit();"">
    <form id='saml' action='{serviceUrl}' method='post'>
        <input type='hidden' name='SAMLRequest' value='{encodedRequest}' />
        <input type=""submit"" value='Continue' />
    </form>
</body>
</html>";
    }

    /// <summary>
    /// Builds the same page, with the detached signature algorithm and signature added as hidden
    /// fields.
    /// </summary>
    internal static string PreparePostBinding(string serviceUrl, string encodedRequest, string sigAlg, string signature)
    {
        return @$"<!DOCTYPE html>
<html>
<body onload=""document.forms[0].submit();"">
    <form id='saml' action='{serviceUrl}' method='post'>
        <input type='hidden' name='SAMLRequest' value='{encodedRequest}' />
        <input type='hidden' name='SigAlg' value='{sigAlg}' />
        <input type='hidden' name='Signature' value='{signature}' />
        <input type=""submit"" value='Continue' />
    </form>
</body>
</html>";
    }
}
