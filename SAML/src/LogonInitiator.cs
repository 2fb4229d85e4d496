/*
 * Serves the route that starts a SAML sign-on toward one identity provider. BuildLogonInitiator
 * maps a GET on the profile's SP route to either a redirect handler or a POST handler, chosen once
 * by the profile's sign-on method. Each handler first saves the user's later landing page in the
 * SSOFROM cookie. It then asks SamlSP for an authentication request and either redirects to the
 * service URL with it or writes a POST form page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using SAML.Protocol.Extension;
using Serilog;

namespace SAML;

/// <summary>
/// Build /sp_start route handler.
/// </summary>
internal class LogonInitiator(int idpIndex, IdpProfile profile, SamlConfig conf)
{
    /// <summary>
    /// The profile's values are read once here; the handlers use these copies.
    /// </summary>
    private readonly int idpIndex = idpIndex;
    private readonly IdpProfile idpProfile = profile;
    private readonly SamlConfig config = conf;
    private readonly bool wantSigned = profile.WantAuthnRequestsSigned;
    private readonly string serviceUrl = profile.SignOnServiceUrl;
    private readonly string spRoute = profile.SpRoute;
    /// <summary>
    /// This is the inverse of UseSimpleSign, and only the POST handler passes it on.
    /// </summary>
    private readonly bool signInXml = !profile.Inner.UseSimpleSign;

    internal void BuildLogonInitiator(WebApplication app)
    {
        switch (idpProfile.SignOnMethod)
        {
            case BindingMethod.REDIRECT:
                app.MapGet(
                    spRoute,
                    OnStartSpLogonRedirect
                );
                break;
            case BindingMethod.POST:
                app.MapGet(
                    spRoute,
                    OnStartSpLogonPost
                );
                break;
            // Any other binding throws while the routes are being mapped, not during a request.
            default:
                throw new NotSupportedException($"Unsupported sign-on binding: {idpProfile.SignOnMethod}");
        }
    }

    private async Task OnStartSpLogonPost(HttpContext context, SamlSP sp)
    {
        SetStartPage(context);

        var (base64, sigAlg, signature) = sp.PrepareAuthnPostRequest(
            idpIndex,
            wantSigned, signInXml
        );

        // A non-null sigAlg selects the overload that also carries the signature, which is
        // asserted non-null along with it.
        if (sigAlg != null)
        {
            await context.Response.WriteAsync(SamlSP.PreparePostBinding(serviceUrl, base64, sigAlg, signature!));
        }
        else
        {
            await context.Response.WriteAsync(SamlSP.PreparePostBinding(serviceUrl, base64));
        }
    }

    private void OnStartSpLogonRedirect(HttpContext context, SamlSP sp)
    {
        SetStartPage(context);

        var encodedRequest = sp.PrepareAuthnRedirectRequest(idpIndex, wantSigned, false);
        var logonUrl = serviceUrl.AddEncodedQueryParams(encodedRequest);
        context.Response.Redirect(logonUrl);
    }

    private void SetStartPage(HttpContext context)
    {
        // Save the referrer URL to the SSOFROM cookie
        string? referrerUrl = context.Request.Headers.Referer.FirstOrDefault();
        // If it's the legacy link (WebAuth's url, return to where we came.
        var ssoFrom = config.SsoStartPage;
        // Without a Referer, or when resolution returns null, the landing page stays SsoStartPage.
        if (referrerUrl != null)
        {
            var resolved = config.ResolveReferrerQuery(referrerUrl);
            if (resolved != null)
            {
                ssoFrom = SessionBroker.RemoveUrlXY(resolved);
            }
        }

        // should block browser's access since this won't be used by client-side code.
        context.Response.Cookies.Append("SSOFROM", ssoFrom, new CookieOptions()
        {
            HttpOnly = true,
            SameSite = SameSiteMode.None,
            Secure = true,
        });
    }
}
