/*
 * Holds a redirect URL and the cookies to send with it; the Uri overload stores the string form.
 */
using System;
using System.Collections.Generic;
namespace SAML;

internal class LogonInfo(string url, List<Cookie> cookies)
{
    public LogonInfo(Uri uri, List<Cookie> cookies) : this(uri.ToString(), cookies)
    {
    }

    public string Url { get; } = url;
    public List<Cookie> Cookies { get; } = cookies;
}
