/*
 * Handles the identity provider's reply at the assertion consumer endpoint. OnReceiveLogonResponse
 * passes the request to HandleLogon, which reads the SAMLResponse form field, deserializes it,
 * checks it through VerifyResponseChecked and VerifyResponse, and then logs the user in through
 * SsoTcpguiClient to get a token. From that token it builds the session cookies and the target
 * URL. On success the cookies go out with a short-lived SAML_REDIRECTED marker and a redirect; on
 * any failure SSOLOGIN is set to 0 and the browser goes to the logon page, with a msg parameter
 * when verification produced a reason.
 */
using Microsoft.AspNetCore.Http;
using SAML.Protocol.Proxy;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ResponseType_Response = SAML.Protocol.Proxy.ResponseType_Response;
using SAML.Protocol.Extension;
using System.Net.Mail;
using System.Web;

namespace SAML;

/// <summary>
/// Used to set up cookies and redirection when the SAML Identity Provider sends us a response.
/// </summary>
internal class SamlLogon
{
    private SamlConfig config;
    private SsoTcpguiClient ssoHelper;

    public SamlLogon(SamlConfig config, SsoTcpguiClient ssoHelper)
    {
        this.config = config;
        this.ssoHelper = ssoHelper;
    }

    /// <summary>
    /// Verifies the response, set up LSID and cookies for the new login session.
    /// </summary>
    /// <param name="context"></param>
    internal static void OnReceiveLogonResponse(HttpContext context, SamlLogon logon)
    {
        logon.OnReceiveLogonResponseInternal(context);
    }

    private void OnReceiveLogonResponseInternal(HttpContext context)
    {
        LogonInfo? logonInfo = HandleLogon(context, out var reason);
        // Null signifies the request didn't contain a valid identity.
        if (logonInfo is null)
        {
            Log.Debug("Didn't get authencation Url. Going back to the main page.");
            context.Response.Cookies.Append("SSOLOGIN", "0");

            // With a null reason, ?. yields null and the concatenation adds nothing; otherwise the
            // text is URL-encoded as UTF-8.
            string? errorMsg = reason?.Let(it => "&msg=" + HttpUtility.UrlEncode(it, new UTF8Encoding()));
            context.Response.Redirect(config.WaLogonUrl + errorMsg);
            return;
        }
        logonInfo.Cookies.ForEach(cookie => cookie.AppendInto(context.Response.Cookies));
        // This marker cookie expires 1.5 seconds after it is issued.
        context.Response.Cookies.Append("SAML_REDIRECTED", "1", new CookieOptions()
        {
            Expires = DateTimeOffset.UtcNow.AddMilliseconds(1500)
        });
        context.Response.Redirect(logonInfo.Url);
    }

    /// <summary>
    /// Validate the response and forge the session cookie.
    /// </summary>
    /// <returns>null if the response fails.</returns>
    public LogonInfo? HandleLogon(HttpContext context, out string? reason)
    {
        // Only a verification error sets reason; every other failure returns null with no message
        // for the logon page.
        reason = null;

        var request = context.Request;
        var remoteIp = context.Connection.RemoteIpAddress;

        if ((config.DEBUG_FLAGS & DebugFlags.LOG_SAML_PROTOCOL) == DebugFlags.LOG_SAML_PROTOCOL)
        {
            Log.Debug("SAML Response size: {size}B", request.ContentLength);
        }

        Log.Information("LOGON-RECEIVED: {remoteIp}", remoteIp);

        ResponseType_Response response;

        string? responseBody = request.Form["SAMLResponse"].FirstOrDefault();
        if (string.IsNullOrWhiteSpace(responseBody))
        {
            Log.Information("LOGON-REJECT: the request doesn't contain a SAMLReponse.");
            return null;
        }

        // Starts empty because the call that fills it may throw first, and both catch blocks log
        // it.
        byte[] assertion = [];
        try
        {
            // The outer try catches failures while building the reader and the inner try catches
            // deserialization failures; both return null.
            using var reader = responseBody.IntoXmlReaderUnchecked(out assertion, false);

            try
            {
                response = ResponseType_Response.DeserializeUnchecked(reader);
            }
            catch (Exception ex)
            {
                Log.Information("LOGON-REJECT: Fail to deserialize assertion");
                Log.Debug("{Assertion}", Encoding.UTF8.GetString(assertion));
                Log.Debug("{ex}", ex);
                return null;
            }
        }
        catch (Exception ex)
        {
            Log.Information("LOGON-REJECT: Fail to parse response XML");
            if (ex is InvalidOperationException xml)
            {
                Log.Debug(
                    "Exception when loading SAML Response:\n{Ex}\n{InnerEx}\n{Assertion}",
                    xml.Message, xml.InnerException?.Message, Encoding.UTF8.GetString(assertion));
            }
            Log.Debug("{ex}", ex);
            return null;
        }

        if ((config.DEBUG_FLAGS & DebugFlags.LOG_SAML_PROTOCOL) == DebugFlags.LOG_SAML_PROTOCOL)
        {
            Log.Debug("Assertion: {Assertion}", Encoding.UTF8.GetString(assertion));
        }

        var userEmail = VerifyResponseChecked(response, out reason, out int idpIndex, out var notOnOrAfter);
        if (userEmail == null)
        {
            Log.Information("LOGON-REJECTED: invalid identity [{ip}].", remoteIp);
            return null;
        }
        Log.Information("LOGON-APPROVED: <{userEmail}> [{ip}]", userEmail, remoteIp);

        string token;
        DateTimeOffset xValidUntil;
        int generation;
        try
        {
            // A failure here logs and returns null without a reason, so the logon page shows no
            // msg.
            token = ssoHelper.LoginAs(userEmail, out xValidUntil, out generation);
            if ((config.DEBUG_FLAGS & DebugFlags.LOG_TCPGUI) == DebugFlags.LOG_TCPGUI)
            {
                Log.Debug("LSV> ***OK***");
            }
        }
        catch (Exception ex)
        {
            if (ex is XException x) x.LogError();
            else if (ex is TcpguiTimeoutException) Log.Error("LISTSERV connection timed out during renewal.\n\t{msg}", ex.Message);
            return null;
        }

        string? sso = request.Cookies["SSOFROM"];
        // A missing or empty SSOFROM cookie falls back to the configured start page.
        var ssoFrom = string.IsNullOrEmpty(sso)
                ? config.SsoStartPage
                : sso;

        // The landing query comes right after '?', followed by X=token and Y=URL-encoded email.
        // For example, base W, landing A=1 and token T give W?A=1&X=T&Y=<encoded email>. Only the
        // email is encoded here.
        var url = string.Format("{0}?{3}&X={1}&Y={2}", config.WaUri.ToString(), token, HttpUtility.UrlEncode(userEmail), ssoFrom);


        // The subject confirmation's NotOnOrAfter sets the session end when present; otherwise the
        // end is SessionTimeout minutes from now, so 30 gives now plus 30 minutes.
        DateTimeOffset validUntil = notOnOrAfter == null
                ? DateTimeOffset.UtcNow.AddMinutes(config.SessionTimeout)
                : new(notOnOrAfter.Value);

        // Parse cookies and forge a new session.
        SamlCookie samlCookie = new(token, userEmail, idpIndex, validUntil, xValidUntil, generation);
        Cookie walogin = new("WALOGIN", "RESET");
        // SSOLOGIN lasts until the session end. SSORENEW holds xValidUntil as Unix seconds and
        // expires at that same moment.
        Cookie ssoLogin = new("SSOLOGIN", "1", new() { Expires = validUntil });
        Cookie ssoRenew = new("SSORENEW", xValidUntil.ToUnixTimeSeconds().ToString(),
                new() { Expires = xValidUntil });

        // Remove this cookie to prevent potential loop.
        Cookie ssoFromCookie = new("SSOFROM", "",
                new CookieOptions() { Expires = DateTime.Now.AddDays(-1) });

        // The cookies are appended to the response in this list order.
        List<Cookie> newCookies = [
            samlCookie,
            walogin,
            ssoLogin,
            ssoRenew,
            ssoFromCookie,
        ];
        return new LogonInfo(url, newCookies);
    }

    private string? VerifyResponseChecked(
        ResponseType_Response response,
        out string? reason,
        out int idpIndex,
        out DateTime? notOnOrAfter)
    {
        // Any exception from verification becomes reason text, a null email and an idpIndex of -1.
        reason = null;
        try
        {
            return VerifyResponse(response, out idpIndex, out notOnOrAfter);
        }
        catch (Exception e)
        {
            if ((config.DEBUG_FLAGS & DebugFlags.LOG_SAML_PROTOCOL) == DebugFlags.LOG_SAML_PROTOCOL)
            {
                Log.Debug(e.Message);
            }
            // The exception message goes into reason and, from there, into the logon page's msg
            // parameter.
            reason = "An error was encountered.\r\n" + e.Message;
            notOnOrAfter = null;
            idpIndex = -1;
            return null;
        }
    }

    /// <summary>
    /// Verify the integrity of the response.
    /// </summary>
    private string VerifyResponse(
        ResponseType_Response response,
        out int idpIndex,
        out DateTime? notOnOrAfter)
    {
        // Find the matching profile.
        var profile = response.VerifyAndSelectProfile(config.IdpProfiles, out idpIndex);

        var cert = profile.CertificateSign;
        bool signedAssertion = false;
        // Verify returns a nullable bool: true marks the response signature as good, false
        // rejects, and null continues so the assertion's own signature must verify.
        var responseVerified = response.Verify(cert);
        if (responseVerified is true)
        {
            signedAssertion = true;
        }
        else if (responseVerified is false)
        {
            throw new InvalidDocumentException("Cannot verify the response's signature.");
        }

        // The status must equal the SAML success URI exactly.
        if (response.Status.StatusCode.Value != "urn:oasis:names:tc:SAML:2.0:status:Success")
        {
            throw new InvalidDocumentException("The authentication request was unsuccessful: " + response.Status.StatusCode.Value);
        }

        var assertion = response.Assertion ?? throw new InvalidDocumentException("The response contains no assertion.");
        // An assertion inside a verified response is not checked again; otherwise its Verify must
        // return exactly true.
        if (!signedAssertion && assertion.Verify(cert) is not true)
        {
            throw new InvalidDocumentException("Cannot verify the assertion's signature.");
        }
        // The issuer must equal the selected profile's entity ID.
        if (assertion.Issuer.Name != profile.EntityId)
        {
            if ((config.DEBUG_FLAGS & DebugFlags.LOG_SAML_PROTOCOL) == DebugFlags.LOG_SAML_PROTOCOL)
                Log.Debug("Issuer: {Issuer} - Expected: {Expected}", assertion.Issuer.Name, profile.EntityId);
            throw new InvalidDocumentException("The assertion's issuer doesn't match the IdP's profile.");
        }

        // Recipient must match the endpoint URI and response must be within validity.
        var subject = assertion.Subject ?? throw new InvalidDocumentException("No subject is found in the response.");
        var subjectConfirmation = subject.SubjectConfirmation.SubjectConfirmationData;
        // The value is returned before the checks below; if one of them throws,
        // VerifyResponseChecked replaces it with null.
        notOnOrAfter = subjectConfirmation.NotOnOrAfter;

        if (subjectConfirmation.Recipient != config.AcsUrl)
            throw new InvalidDocumentException(
                "The recipient (" + subjectConfirmation.Recipient + ") doesn't match the ACS URI.");

        // When NotOnOrAfter is null, the lifted comparison is false and no expiry is enforced.
        if (DateTime.UtcNow > subjectConfirmation.NotOnOrAfter)
            throw new InvalidDocumentException($"Response has expired on {subjectConfirmation.NotOnOrAfter}.");

        var nameIdentity = subject.NameId;
        // The NameID must be non-empty and parse as a mail address; its Format is only logged, not
        // checked.
        if (string.IsNullOrEmpty(nameIdentity?.Id) || !MailAddress.TryCreate(nameIdentity?.Id, out _))
        {
            Log.Error("The SAML response does not contain a valid identity: {Format} - {Identity}",
                nameIdentity?.Format, nameIdentity?.Id);
            throw new InvalidDocumentException($"Identity \"{nameIdentity?.Id ?? "<null>"}\" is not an email address.");
        }

        return nameIdentity.Id;
    }
}
