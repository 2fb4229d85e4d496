/*
 * Joins and extends URL strings as plain text without escaping; only adding query parameters
 * parses the base.
 */
using System;

namespace SAML;

/// <summary>
/// <para>I don't want to figure out <see cref="System.Uri"/> and escaping.</para>
/// <para>These extensions operate on raw strings.</para>
/// </summary>
internal static class UriStringExtension
{
    internal static string JoinPath(this string baseUri, string relativeUri){
        int b = baseUri.Length - 1;
        while (b >= 0 && baseUri[b] == '/') b--;
        b += 1;
        if (b == 0) 
            return relativeUri;
        
        int r = 0;
        while (r != relativeUri.Length && relativeUri[r] == '/') r++;
        if (r == relativeUri.Length) 
            return baseUri[..b];
        
        if (relativeUri[r] == '?') {
            return baseUri[..b] + relativeUri[r..];
        } else { // Want '//' to appear.
            return baseUri[..b] + "/" + relativeUri[r..];
        }
    }

    internal static string AddEncodedQueryParams(this string baseUri, string encodedQueryParams) {
        var u = new Uri(baseUri);
        if (!u.Query.StartsWith('?')) {
            return baseUri + "?" + encodedQueryParams;
        } else {
            return baseUri + "&" + encodedQueryParams;
        }
    }
}
