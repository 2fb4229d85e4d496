/*
 * Implements SAML single logout for a service provider, whether the logout starts locally or at an
 * identity provider. OnStartSpLogout resets the login cookies. When the IdP profile supports SLO,
 * it then redirects the browser to the IdP with a LogoutRequest built by PrepareLogoutRequest.
 * LogoutMessageService maps a GET and a POST route for each profile; both feed an XmlReader into
 * OnReceiveLogoutMessage, which passes responses to HandleLogoutResponse and requests to
 * HandleLogoutRequest. Validation failures are thrown as exceptions and turned into 400 or 503
 * status codes, and session changes go through the shared SessionManager.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Serilog;
using Serilog.Events;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using SAML.Protocol.Extension;
using Saml = SAML.Protocol.Proxy;

namespace SAML;

internal class LogoutService
{
    public LogoutService(SamlConfig conf, ICertificateService spCertificates, SessionManager sessionManager)
    {
        _conf = conf;
        _spCertificates = spCertificates;
        _sessionManager = sessionManager;
    }

    private readonly SamlConfig _conf;
    private readonly ICertificateService _spCertificates;
    private readonly SessionManager _sessionManager;


    #region SP Logout Service

    /// <summary>
    /// Route handler for an SP-initiated logout; every path ends in a redirect, to WaLogonUrl when
    /// the IdP is not contacted and to the IdP's logout URL otherwise.
    /// </summary>
    internal static void OnStartSpLogout(HttpContext context, LogoutService logoutService, SamlConfig conf)
    {
        // Captured from the request, so the SSOLOGIN test below sees the value the browser sent,
        // not the "0" appended to the response just after.
        var cookies = context.Request.Cookies;

        // These cookies are written before any branch, so the local login is reset even when the
        // IdP is never contacted.
        context.Response.Cookies.Append("SAMLTOKEN", "RESET");
        context.Response.Cookies.Append("SSOLOGIN", "0");
        // Expires is set to now plus 1500 milliseconds, so the browser keeps this marker only for
        // about a second and a half.
        context.Response.Cookies.Append("SAML_REDIRECTED", "1", new CookieOptions
        {
            Expires = DateTimeOffset.UtcNow.AddMilliseconds(1500)
        });

        // A null result leaves no principal or IdP index to put in a LogoutRequest, so the user is
        // sent straight to the logon page.
        var samlCookie = SamlCookie.FromCookies(cookies);
        if (samlCookie == null)
        {
            context.Response.Redirect(conf.WaLogonUrl);
            return;
        }

        // Only the second and third positions of the deconstructed cookie, the principal and the
        // IdP index, are used here.
        var (_, principal, idpIndex, _, _, _) = samlCookie;
        var profile = conf.IdpProfiles[idpIndex];

        // When the incoming SSOLOGIN cookie is already "0", no LogoutRequest is sent and the user
        // goes straight to the logon page.
        if (cookies["SSOLOGIN"] == "0") {
            context.Response.Redirect(conf.WaLogonUrl);
            return;
        }

        // Profiles without SLO are logged out locally and handed to RedirectLogout with a success
        // message.
        if (!profile.SLO)
        {
            Log.Information("Logged {user} out.", principal);
            context.RedirectLogout(conf.WaLogonUrl, "Logout successfully.");
            return;
        }

        // SLO can be enabled while no logout URL is configured; that case is logged and ends in a
        // plain redirect to the logon page.
        var logoutServiceUrl = profile.LogoutServiceUrl;
        if (logoutServiceUrl is null)
        {
            Log.Information("{idp} doesn't support SLO.", profile.Name);
            context.Response.Redirect(conf.WaLogonUrl);
            return;
        }

        // The request is signed and deflated into query parameters that are appended to the IdP's
        // logout URL, as the HTTP-Redirect binding expects.
        logoutService.InitiateSpLogout(idpIndex, principal, out var encodedRequest);
        var spLogoutUrl = logoutServiceUrl.AddEncodedQueryParams(encodedRequest);
        if (Log.IsEnabled(LogEventLevel.Debug))
        {
            Log.Debug("Report to: {url}", spLogoutUrl);
        }
        context.Response.Redirect(spLogoutUrl);
    }

    /// <summary>
    /// Builds the LogoutRequest and encodes it as a SAMLRequest message with the SP signing key;
    /// the request Id is logged together with the principal.
    /// </summary>
    private void InitiateSpLogout(int idpIndex, string principal, out string encodedRequest)
    {
        var request = PrepareLogoutRequest(idpIndex, principal);
        encodedRequest = request.UrlEncode(SamlHttpMessageKind.SamlRequest, signingKey: _spCertificates.SigningKey, deflate: true);
        Log.Information("SP-LOGOUT-INITIATED: {user} {id}", principal, request.Id);
    }

    /// <summary>
    /// Resets the logout state SessionManager keeps for this principal under the given IdP index.
    /// </summary>
    public void FinishLogout(int idpIndex, string principal)
    {
        _sessionManager.ResetLogoutState(principal, idpIndex);
    }

    /// <summary>
    /// Builds a LogoutRequest issued under SpMetadataUri for the principal's NameID, with an Id
    /// from GenId(idpIndex), and embeds a signature when one is produced.
    /// </summary>
    private Saml.LogoutRequestType_LogoutRequest PrepareLogoutRequest(int idpIndex, string principal)
    {
        var doc = new XmlDocument();
        var request = new Saml.LogoutRequestType_LogoutRequest(doc)
        {
            Issuer = new Saml.IssuerType_Issuer(doc) { Name = _conf.SpMetadataUri },
            Id = SamlBaseTypeExtension.GenId(idpIndex),
            IssueInstant = DateTime.UtcNow,
            NameId = new Saml.NameIdType_NameID(doc) { Id = principal }
        };

        // The carrier becomes the document root before the signature is created and inserted, and
        // before OuterXml is logged below.
        doc.AppendChild(request.Carrier_);

        var signature = request.GetSignatureElement(_spCertificates.SigningKey);
        // When GetSignatureElement returns null, the XML carries no embedded signature, though
        // UrlEncode still receives the signing key.
        if (signature is not null)
        {
            var carrier = request.Carrier_;
            // Inserting after FirstChild places the signature second among the request's children
            // rather than at the front.
            carrier.InsertAfter(signature, carrier.FirstChild);
        }

        // The full XML is logged only when the LOG_SAML_PROTOCOL bit is set in DEBUG_FLAGS.
        if ((_conf.DEBUG_FLAGS & DebugFlags.LOG_SAML_PROTOCOL) != 0)
        {
            Log.Debug("logout request:\n{xml}", doc.OuterXml);
        }

        return request;
    }

    /// <summary>
    /// VerifyAndSelectProfile reports which profile the response belongs to; any index other than
    /// idpIndex, the index of the route that received it, is rejected before the response is
    /// verified.
    /// </summary>
    private bool HandleLogoutResponse(Saml.LogoutResponseType_LogoutResponse response, int idpIndex, bool verifySignature = false)
    {
        response.VerifyAndSelectProfile(_conf.IdpProfiles, out var profileIdx);
        _ = _conf.IdpProfiles[idpIndex];
        if (profileIdx != idpIndex)
        {
            throw new InvalidDocumentException("Logout response doesn't correspond to a request from the SP.");
        }

        // False when the IdP answered with a status other than Success.
        return VerifyLogoutResponse(response, _conf.IdpProfiles[idpIndex], verifySignature);
    }

    /// <summary>
    /// Optionally checks the XML signature against the profile's signing certificate, then requires
    /// the issuer to equal the profile's EntityId; these failures throw, while a non-Success status
    /// only yields false.
    /// </summary>
    private static bool VerifyLogoutResponse(
        Saml.LogoutResponseType_LogoutResponse response,
        IdpProfile profile,
        bool verifySignature = false)
    {
        if (verifySignature)
        {
            // Verify's result is compared with true, so both false and null count as failure.
            if (response.Verify(profile.CertificateSign) != true)
                throw new InvalidDocumentException("Cannot verify the integrity of the logout response.");
        }

        if (response.Issuer.Name != profile.EntityId)
        {
            throw new InvalidDocumentException("The assertion's issuer doesn't match the IdP's profile.");
        }

        // Only the exact Success URI returns true; every other status code counts as a refusal.
        string statusCode = response.Status.StatusCode.Value;
        if (statusCode == "urn:oasis:names:tc:SAML:2.0:status:Success")
        {
            Log.Information("IDP-LOGOUT-IDP-APPROVED: {id}", response.InResponseTo);
            return true;
        }
        else
        {
            // Only the last colon-separated segment is logged, e.g.
            // "urn:oasis:names:tc:SAML:2.0:status:Requester" becomes "Requester"; with no colon,
            // LastIndexOf gives -1 and the whole string is kept.
            Log.Information(
                "IDP-LOGOUT-IDP-REJRECTED: {status} {id}",
                statusCode.Substring(statusCode.LastIndexOf(':') + 1),
                response.InResponseTo);
            return false;
        }
    }

    /// <summary>
    /// Verifies an IdP-initiated LogoutRequest, ends the principal's local session and returns an
    /// encoded, deflated SAMLResponse that the caller appends to the IdP's logout URL.
    /// </summary>
    private string HandleLogoutRequest(
        Saml.LogoutRequestType_LogoutRequest request,
        int idpIndex,
        string srcIP,
        bool verifySignature = false)
    {
        if ((_conf.DEBUG_FLAGS & DebugFlags.LOG_SAML_PROTOCOL) == DebugFlags.LOG_SAML_PROTOCOL)
        {
            Log.Debug("Logout Request: {req}", request.ToXmlString());
        }

        // The issuer, signature and expiry checks throw before any session state is changed.
        var principal = VerifyLogoutRequest(request, _conf.IdpProfiles[idpIndex], verifySignature);

        // Invalidate current login's cookie when I recieve logout request from IdP.
        _sessionManager.Logout(principal, idpIndex);

        var requestId = request.Id;
        // request.Id is echoed as InResponseTo so the IdP can pair the response with its request.
        var response = PrepareLogoutResponse(idpIndex, requestId, requestId);
        Log.Information("IDP-LOGOUT-SP-APPROVED: {principal} [{ip}]", principal, srcIP);
        return response.UrlEncode(
            SamlHttpMessageKind.SamlResponse,
            signingKey: _spCertificates.SigningKey,
            deflate: true);
    }

    /// <summary>
    /// Returns the NameID to log out after checking the issuer, the optional signature and
    /// NotOnOrAfter, in that order; the first failure throws InvalidDocumentException.
    /// </summary>
    private static string VerifyLogoutRequest(
        Saml.LogoutRequestType_LogoutRequest request,
        IdpProfile profile,
        bool verifySignature = false)
    {
        if (request.Issuer.Name != profile.EntityId)
        {
            throw new InvalidDocumentException("The logout request's issuer doesn't match the IdP's profile.");
        }

        if (verifySignature)
        {
            if (request.Verify(profile.CertificateSign) != true)
                throw new InvalidDocumentException("Cannot verify the integrity of the logout response.");
        }

        // NotOnOrAfter is optional, and a missing value never expires; a present one rejects the
        // request only once it is strictly earlier than the current UTC time.
        if (request.NotOnOrAfter is { } expiration &&
            expiration < DateTime.UtcNow)
        {
            throw new InvalidDocumentException($"The logout request has expired on {expiration}");
        }

        return request.NameId.Id;
    }

    /// <summary>
    /// Builds a LogoutResponse with status Success, issued under SpMetadataUri; no signature is
    /// embedded here, and the SP signing key is passed only later to UrlEncode.
    /// </summary>
    private Saml.LogoutResponseType_LogoutResponse PrepareLogoutResponse(int idpIndex, string principal, string requestId)
    {
        var doc = new XmlDocument();
        var response = new Saml.LogoutResponseType_LogoutResponse(doc)
        {
            InResponseTo = requestId,
            Issuer = new Saml.IssuerType_Issuer(doc) { Name = _conf.SpMetadataUri },
            Id = SamlBaseTypeExtension.GenId(idpIndex),
            IssueInstant = DateTime.UtcNow,
            Status = new Saml.StatusType_Status(doc)
            {
                StatusCode = new Saml.CodeType_StatusCode(doc)
                {
                    Value = "urn:oasis:names:tc:SAML:2.0:status:Success"
                }
            }
        };

        doc.AppendChild(response.Carrier_);

        return response;
    }

    #endregion

    /// <summary>
    /// One instance per IdP profile: it keeps the profile's index and maps that profile's SLO
    /// route, so messages arriving on the route are handled under that index.
    /// </summary>
    internal class LogoutMessageService
    {
        private int _idpIndex;
        private IdpProfile _profile;

        public LogoutMessageService(int idpIndex, IdpProfile profile)
        {
            _idpIndex = idpIndex;
            _profile = profile;
        }

        /// <summary>
        /// Routes are mapped only when SLO is enabled and a logout URL exists; GET and POST share
        /// SpSloRoute.
        /// </summary>
        internal void BuildLogoutService(WebApplication app)
        {
            if (_profile.SLO && _profile.LogoutServiceUrl != null)
            {
                Log.Information("SLO for `{id}` has been enabled.", _profile.Name);
                app.MapGet(_profile.SpSloRoute, OnReceiveLogoutMessageGet);
                app.MapPost(_profile.SpSloRoute, OnReceiveLogoutMessagePost);
            }
        }

        /// <summary>
        /// Shared by both bindings: provideReader yields the message kind and an XmlReader over the
        /// decoded XML, and verifySignature says whether an embedded XML signature must still be
        /// checked.
        /// </summary>
        private void OnReceiveLogoutMessage(
            HttpContext context,
            LogoutService logoutService,
            SamlConfig conf,
            Func<(SamlHttpMessageKind?, XmlReader)> provideReader,
            bool verifySignature)
        {
            var clientIP = context.Connection.RemoteIpAddress;
            try
            {
                // provideReader runs inside the try, so an InvalidDocumentException it throws
                // becomes a 400 below.
                var (kind, xrContainer) = provideReader();
                // A null kind means neither a SAMLRequest nor a SAMLResponse was found.
                if (kind is null)
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    return;
                }
                // The using starts only after the null-kind check, so the null reader returned by
                // the POST path is never disposed.
                using var xr = xrContainer;

                switch (kind)
                {
                case SamlHttpMessageKind.SamlResponse:
                    // Any embedded-signature check happens afterwards in HandleLogoutResponse; on
                    // GET the query-string signature was already checked inside provideReader.
                    var response = Saml.LogoutResponseType_LogoutResponse.DeserializeUnchecked(xr);

                    context.RedirectLogout(conf.WaLogonUrl, logoutService.HandleLogoutResponse(response, _idpIndex, verifySignature)
                        ? "Logout successfully." : "Logout was refused by the identity provider.");
                    return;

                case SamlHttpMessageKind.SamlRequest:
                    // Without a logout URL there is nowhere to send the answer, so the handler
                    // returns with the default status and no redirect.
                    if (conf
                        .IdpProfiles[_idpIndex]
                        .LogoutServiceUrl is not string logoutServiceUrl)
                    {
                        return;
                    }

                    var request = Saml.LogoutRequestType_LogoutRequest.DeserializeUnchecked(xr);
                    // A null remote address is logged as "UNIX_SOCKET".
                    var encodedResponse = logoutService.HandleLogoutRequest(
                        request,
                        _idpIndex,
                        clientIP?.ToString() ?? "UNIX_SOCKET", verifySignature);
                    context.Response.Redirect(logoutServiceUrl.AddEncodedQueryParams(encodedResponse));
                    return;
                }
                // Reached only when kind is neither of the two handled values.
                throw new UnreachableException();
            }
            catch (InvalidDocumentException ex)
            {
                Log.Information("IDP-LOGOUT-IGNORE: Invalid Mesage. [{ip}]", clientIP);
                if (Log.IsEnabled(LogEventLevel.Debug))
                {
                    Log.Debug("\t{ex}", ex.Message);
                }
                // Messages with a wrong issuer, failed signature, expired date or a response from
                // another profile end here with 400.
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
            }
            catch (Seriously.Proxy.MissingProxyMemberException ex)
            {
                Log.Information("IDP-LOGOUT-IGNORE: SAML Protocol Error. [{ip}]", clientIP);
                if (Log.IsEnabled(LogEventLevel.Debug))
                {
                    Log.Debug("\t{ex}", ex.Message);
                }
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
            }
            catch (UnsupportedSignatureAlgorithmException ex)
            {
                Log.Error("Logout message is signed using an unsupported method: {method}", ex.Message);
                // An unsupported signature algorithm is logged as an error and answered with 503
                // rather than 400.
                context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            }
            catch (Exception ex)
            {
                // Any other exception is logged by message at Information and in full at Debug,
                // then answered with 503.
                Log.Information("Unhandled exception in processing Logout message.\n\t{msg}", ex.Message);
                Log.Debug("{ex}", ex);
                context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
            }
        }

        /// <summary>
        /// HTTP-Redirect binding: UrlDecode checks the query-string signature against the profile's
        /// certificate, so the later XML signature check is switched off.
        /// </summary>
        private void OnReceiveLogoutMessageGet(
            HttpContext context,
            LogoutService logoutService,
            SamlConfig conf)
        {
            OnReceiveLogoutMessage(
                context,
                logoutService,
                conf,
                provideReader: () =>
                {
                    var idpCert = conf.IdpProfiles[_idpIndex].CertificateSign;
                    var reader = context.Request.QueryString.UrlDecode(idpCert, out var kind, out var verified);
                    // A message of known kind whose signature is not confirmed (false or null) is
                    // disposed and rejected; with a null kind the reader is passed on and the
                    // caller answers 400.
                    if (kind is not null && verified is not true)
                    {
                        reader?.Dispose();
                        throw new InvalidDocumentException("Cannot verify the integrity of the logout message.");
                    }
                    return (kind, reader);
                },
                verifySignature: false
            );
        }

        /// <summary>
        /// HTTP-POST binding: the XML comes from a form field and is decoded without verification,
        /// so verifySignature is true and the embedded signature is checked after deserialization.
        /// </summary>
        private void OnReceiveLogoutMessagePost(
            HttpContext context,
            LogoutService logoutService,
            SamlConfig conf)
        {
            OnReceiveLogoutMessage(
                context,
                logoutService,
                conf,
                provideReader: () =>
                {
                    var form = context.Request.Form;
                    string encoded;
                    SamlHttpMessageKind kind;
                    // SAMLResponse is tested first, so a form containing both fields is handled as
                    // a response; only the field's first value is used.
                    if (form.ContainsKey("SAMLResponse"))
                    {
                        kind = SamlHttpMessageKind.SamlResponse;
                        encoded = form["SAMLResponse"]![0]!;
                    }
                    else if (form.ContainsKey("SAMLRequest"))
                    {
                        kind = SamlHttpMessageKind.SamlRequest;
                        encoded = form["SAMLRequest"]![0]!;
                    }
                    else
                    {
                        // A null kind paired with a null reader makes the shared handler answer
                        // 400 without touching the reader.
                        return (default(SamlHttpMessageKind?), null!);
                    }
                    var reader = encoded.IntoXmlReaderUnchecked(out _, false);
                    return (kind, reader);
                },
                verifySignature: true
            );
        }
    }
}
