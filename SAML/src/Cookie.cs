/*
 * Keeps a login session in an encrypted cookie named SAMLTOKEN. Cookie holds a name, a value and
 * optional options, and AppendInto writes them to a response. SamlCookie adds the session fields
 * and keeps Value in step with them: each constructor or token update calls EncodeInPlace, which
 * joins the six fields, prefixes innerId, seals the result with AES-GCM and prefixes outerId.
 * Reading runs the other way: FromCookies takes SAMLTOKEN, IsValid checks the outer prefix,
 * decryption checks the tag, the inner prefix is checked, and then each field is parsed. The key
 * and both prefixes are made once per process, so a cookie issued before a restart no longer
 * decodes.
 */
using Microsoft.AspNetCore.Http;
using Serilog;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Numerics;
using System.Security;
using System.Security.Cryptography;

namespace SAML;

internal class Cookie(string name, string value, CookieOptions? options = null)
{
    public string Name { get; } = name;

    /// <summary>
    /// The setter is protected so SamlCookie can reseal Value after construction without creating a
    /// new cookie.
    /// </summary>
    public string Value { get; protected set; } = value;

    public CookieOptions? Options { get; } = options;

    internal void AppendInto(IResponseCookies cookies)
    {
        // Null options choose the Append overload without options, so the framework defaults
        // apply.
        if (Options == null)
        {
            cookies.Append(Name, Value);
        }
        else
        {
            cookies.Append(Name, Value, Options);
        }
    }
}

/// <summary>
/// Builds a cookie consisting of all information that we need.
/// </summary>
internal partial class SamlCookie : Cookie
{
    /// <summary>
    /// The first 8 characters of a GUID's default string are hex digits before its first dash, so
    /// this prefix has no '-'; that lets IsValid and the decoder treat the first '-' in a cookie as
    /// the separator.
    /// </summary>
    private static readonly string outerId = Guid.NewGuid().ToString()[..8];
    /// <summary>
    /// This second prefix sits inside the plaintext, and the decoder requires it after a successful
    /// decryption.
    /// </summary>
    private static readonly string innerId = Guid.NewGuid().ToString()[..8];

    // AES-GCM under a key made at start, with a fresh nonce per cookie: a changed cookie fails
    // its tag check.
    private static readonly byte[] key = RandomNumberGenerator.GetBytes(32);
    /// <summary>
    /// The sealed layout is a 12-byte nonce, then a 16-byte tag, then the ciphertext, adding 28
    /// bytes to the plaintext.
    /// </summary>
    private const int nonceSize = 12, tagSize = 16;

    private string token;
    private string email;
    private int idpIndex;
    /// <summary>
    /// Both times are carried as Unix seconds, so a decoded cookie loses any sub-second part.
    /// </summary>
    private DateTimeOffset validUntil;
    private DateTimeOffset xValidUntil;
    private int generation;

    /// <summary>
    /// A false result from the decoder gives null, but bad base64, short input and a failed tag
    /// check throw and pass through here. The raw string is kept as Value without resealing, so the
    /// received bytes and nonce stay unchanged.
    /// </summary>
    public static SamlCookie? FromCookieUnchecked(string rawCookie)
    {
        if (TryDecodeUnchecked(rawCookie,
            out var email,
            out var token,
            out var idp,
            out var validUntil,
            out var xvalidUntil,
            out var generation))
        {
            return new SamlCookie(token, email, idp, validUntil, xvalidUntil, generation, rawCookie, null);
        }
        return null;
    }

    public static SamlCookie? FromCookies(IRequestCookieCollection cookies)
    {
        string? samlToken = cookies["SAMLTOKEN"];
        // The literal RESET counts as having no session, the same as a missing or empty cookie.
        if (string.IsNullOrEmpty(samlToken) || samlToken == "RESET")
        {
            return null;
        }

        // The catch turns every exception the decoder lets through into an informational log line
        // and a null result.
        try
        {
            return FromCookieUnchecked(samlToken);
        }
        catch (Exception e)
        {
            Log.Information("Fail to decode cookie:\n\t{msg}", e.Message);
            return null;
        }
    }

    /// <summary>
    /// Sets the fields without encoding; value must already be a sealed cookie string.
    /// </summary>
    private SamlCookie(string token, string email, int idp, DateTimeOffset validUntil, DateTimeOffset xValidUntil,
        int generation, string value, CookieOptions? options)
        : base("SAMLTOKEN", value, options)
    {
        this.token = token;
        this.email = email;
        idpIndex = idp;
        this.validUntil = validUntil;
        this.xValidUntil = xValidUntil;
        this.generation = generation;
    }

    /// <summary>
    /// Passes an empty value and then seals it, so Value is filled before the constructor returns.
    /// </summary>
    public SamlCookie(string token, string email, int idp, DateTimeOffset validUntil, DateTimeOffset xValidUntil,
        int generation, CookieOptions? options = null)
        : this(token, email, idp, validUntil, xValidUntil, generation, "", options)
    {
        // Set cookie initially.
        EncodeInPlace();
    }

    /// <summary>
    /// Command LISTSERV to extend the session using the subsession API.
    /// </summary>
    /// <param name="client"></param>
    /// <returns>true if the session was extended.</returns>
    internal bool TryExtendSession(SsoTcpguiClient client, out string newToken, out DateTimeOffset xValidUntil)
    {
        // The outputs are set first, so a failed call leaves an empty token and a default time.
        newToken = "";
        xValidUntil = default;

        try
        {
            // Ask listserv to extend the subsession.
            newToken = client.LoginAs(email, out xValidUntil, out var generation);
            // Only token, xValidUntil and generation change; email, idpIndex and validUntil stay.
            // Value is resealed with a new nonce.
            UpdateToken(newToken, xValidUntil, generation);
        }
        catch (Exception e)
        {
            // Any exception gives false, but only XException and timeouts are logged; the others
            // are dropped silently.
            if (e is XException x) x.LogError();
            else if (e is TcpguiTimeoutException) Log.Error("LISTSERV connection timed out during renewal.\n\t{msg}", e.Message);
            return false;
        }
        return true;
    }

    private void UpdateToken(string token, DateTimeOffset xValidUntil, int generation)
    {
        this.token = token;
        this.xValidUntil = xValidUntil;
        this.generation = generation;

        // Set cookie.
        EncodeInPlace();
    }

    private void EncodeInPlace()
    {
        Value = Encode(email, token, idpIndex.ToString(), validUntil.ToUnixTimeSeconds(), xValidUntil.ToUnixTimeSeconds(), generation);
    }

    // Encode all the stuff.
    public static string Encode(string email, string token, string idp, long validUntil, long xValidUntil, int generation)
    {
        // The field order is email, token, idp, validUntil, xValidUntil, generation; the decoder
        // reads indexes 0 to 5 in this same order.
        var innerValue = LengthPrefixedEncoding.Encode($"{email}\n{token}\n{idp}\n{validUntil}\n{xValidUntil}\n{generation}");
        if (Log.IsEnabled(Serilog.Events.LogEventLevel.Debug))
        {
            Log.Debug("Encoded cookie for {email}.", email);
        }

        var cookie = innerId + "-" + innerValue;
        // nonce | tag | ciphertext
        var plain = System.Text.Encoding.UTF8.GetBytes(cookie);
        // For a 100-byte plaintext the buffer is 128 bytes, which is 172 base64 characters; with
        // the 9-character "outerId-" prefix the cookie is 181 characters.
        var encrypted = new byte[nonceSize + tagSize + plain.Length];
        // The nonce is new on every call, so encoding the same fields twice gives different
        // cookies; GCM needs a nonce that never repeats under one key.
        RandomNumberGenerator.Fill(encrypted.AsSpan(0, nonceSize));
        using (var gcm = new AesGcm(key, tagSize))
        {
            // The arguments are the nonce, the plaintext, the destination for the ciphertext after
            // the header, and the tag slot between nonce and ciphertext.
            gcm.Encrypt(encrypted.AsSpan(0, nonceSize), plain, encrypted.AsSpan(nonceSize + tagSize), encrypted.AsSpan(nonceSize, tagSize));
        }
        return outerId + "-" + Convert.ToBase64String(encrypted);
    }

    private static bool TryDecodeUnchecked(
        string cookieVal,
        out string email,
        out string token,
        out int idpIndex,
        out DateTimeOffset validUntil,
        out DateTimeOffset xValidUntil,
        out int generation)
    {
        // Sentinel values are set so that every false return leaves all outputs defined.
        idpIndex = -1;
        generation = -1;
        email = token = "";
        validUntil = default;
        xValidUntil = default;

        if (!IsValid(cookieVal))
        {
            return false;
        }

        // IsValid has shown that a '-' exists, and +1 skips it; base64 never contains '-', so
        // everything after it is the sealed data.
        var valStart = cookieVal.IndexOf('-', StringComparison.Ordinal) + 1;
        var cipherText = cookieVal[valStart..];

        string decryptedValue;
        // Decrypt; a short or changed cookie throws.
        var sealedBytes = Convert.FromBase64String(cipherText);
        // A 128-byte sealed array gives a 100-byte plaintext; input shorter than 28 bytes makes
        // the size negative, which throws.
        var plain = new byte[sealedBytes.Length - nonceSize - tagSize];
        using (var gcm = new AesGcm(key, tagSize))
        {
            // Decrypt throws on a tag mismatch, which covers changed bytes and cookies sealed
            // under another process's key. This call is outside the try below, so those exceptions
            // reach the caller.
            gcm.Decrypt(sealedBytes.AsSpan(0, nonceSize), sealedBytes.AsSpan(nonceSize + tagSize), sealedBytes.AsSpan(nonceSize, tagSize), plain);
            decryptedValue = System.Text.Encoding.UTF8.GetString(plain);
        }

        if (!decryptedValue.StartsWith(innerId + "-", StringComparison.Ordinal))
        {
            return false;
        }

        try
        {
            // Removes innerId and its dash, leaving the length-prefixed payload.
            decryptedValue = decryptedValue[(innerId.Length + 1)..];

            // An array with fewer than six fields makes the indexing throw, and the catch turns
            // that into false.
            var fields = LengthPrefixedEncoding.Decode(decryptedValue);
            Log.Debug("Decoded cookie: {email} {idp} {validUntil} {xvalidUntil} {gen}",
                fields[0], fields[2], fields[3], fields[4], fields[5]);

            email = fields[0];
            token = fields[1];

            if (!int.TryParse(fields[2], out idpIndex))
            {
                return false;
            }

            // FromUnixTimeSeconds throws for values out of its range; the catch below turns that
            // into false.
            if (long.TryParse(fields[3], out long timestamp))
            {
                validUntil = DateTimeOffset.FromUnixTimeSeconds(timestamp);
            }
            else
            {
                return false;
            }

            if (long.TryParse(fields[4], out long timestamp2))
            {
                xValidUntil = DateTimeOffset.FromUnixTimeSeconds(timestamp2);
            }
            else
            {
                return false;
            }

            if (!int.TryParse(fields[5], out generation))
            {
                return false;
            }
        }
        catch (Exception e)
        {
            Log.Error("{msg}", e.Message);
            Log.Debug("{ex}", e);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks only the text before the first '-' against outerId. A true result still needs
    /// decryption and parsing to succeed.
    /// </summary>
    public static bool IsValid(string cookieStr)
    {
        var tag = cookieStr.IndexOf('-', StringComparison.Ordinal);
        if (tag == -1) return false;
        var tagStr = cookieStr[..tag];
        if (tagStr != outerId) return false;
        return true;
    }

    /// <summary>
    /// The outputs run token first, then email, which is the reverse of the decoder's order;
    /// positional deconstruction follows this order.
    /// </summary>
    internal void Deconstruct(
        out string token,
        out string email,
        out int idpIndex,
        out DateTimeOffset validUntil,
        out DateTimeOffset xValidUntil,
        out int generation)
    {
        token = this.token;
        email = this.email;
        idpIndex = this.idpIndex;
        validUntil = this.validUntil;
        xValidUntil = this.xValidUntil;
        generation = this.generation;
    }
}
