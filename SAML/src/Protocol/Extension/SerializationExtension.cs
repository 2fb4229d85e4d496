/*
 * Serializes proxy-wrapped SAML XML, signs and verifies it, and converts it to and from
 * redirect-binding query strings. Sign and GetSignatureElement compute enveloped XML signatures,
 * and Verify accepts one only if its single reference covers the whole document or the root ID.
 * UrlEncode and SimpleSign strip any embedded signature, serialize the owner document, and sign
 * the query text with an RSA or ECDSA key. UrlDecode rebuilds the signed query text, verifies it
 * against a certificate, and returns a reader over the message. Apart from ToXmlString and Pretty,
 * output covers the carrier's whole owner document.
 */
using Kotlin;
using Microsoft.AspNetCore.Http;
using Seriously;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;
using SAML.Protocol.Proxy;
using Serilog;

namespace SAML.Protocol.Extension;

public static class SerializationExtension
{
    internal static string ToXmlString<T>(this T obj) where T: Seriously.Proxy.Proxy 
        => obj.Carrier_.OuterXml;

    /// <summary>
    /// Used by Pretty: indented output with no XML declaration.
    /// </summary>
    private static readonly XmlWriterSettings settings = new()
    { 
        Indent = true, OmitXmlDeclaration = true 
    };

    internal static string Pretty<T>(this T obj) where T: Seriously.Proxy.Proxy
    {
        var stringWriter = new StringWriter();
        using var xmlTextWriter = XmlWriter.Create(stringWriter, settings);

        obj.Carrier_.WriteTo(xmlTextWriter);
        // Flushed before the StringWriter is read, since the XmlWriter buffers its output; the
        // using disposes it only after the string is taken.
        xmlTextWriter.Flush();

        return stringWriter.ToString();
    }

    internal static void Serialize<T>(this T obj, XmlWriter writer) where T: Seriously.Proxy.Proxy
        => obj.Carrier_.OwnerDocument.WriteTo(writer);

    /// <summary>
    /// Signs the whole owner document with an enveloped signature and stores the element through
    /// the Signature property; if a signature already exists nothing happens, so a changed document
    /// keeps its old signature until that is removed.
    /// </summary>
    internal static void Sign<T>(this T obj, AsymmetricAlgorithm key) where T: Signable
    {
        XmlDocument doc = obj.Carrier_.OwnerDocument;

        if (obj.Signature == null)
        {
            var xmlDSig = new SignedXml(doc)
            {
                SigningKey = key
            };
            // An empty reference URI covers the whole document; the enveloped transform keeps the
            // signature element out of its own digest, and C14N canonicalizes before hashing.
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigC14NTransform());
            xmlDSig.AddReference(reference);
            xmlDSig.ComputeSignature();

            // Generate XmlElement and append to enveloped document
            XmlElement xmlDigitalSignature = xmlDSig.GetXml();
            Log.Debug(xmlDigitalSignature.OuterXml);
            obj.Signature = xmlDigitalSignature;
            Log.Debug(doc.OuterXml);
         }
    }

    /// <summary>
    /// Computes the same signature as Sign but returns the element without attaching it; returns
    /// null instead when the object is already signed.
    /// </summary>
    internal static XmlElement? GetSignatureElement<T>(this T obj, AsymmetricAlgorithm key) where T: Signable
    {
        XmlDocument doc = obj.Carrier_.OwnerDocument;

        if (obj.Signature == null)
        {
            var xmlDSig = new SignedXml(doc)
            {
                SigningKey = key
            };
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigC14NTransform());
            xmlDSig.AddReference(reference);
            xmlDSig.ComputeSignature();

            XmlElement xmlDigitalSignature = xmlDSig.GetXml();
            Log.Debug(xmlDigitalSignature.OuterXml);
            return xmlDigitalSignature;
        }

        return null;
    }

    /// <summary>
    /// Returns null when unsigned, false when no certificate is given or the references break the
    /// rule below, and otherwise the result of checking the signature against the certificate's
    /// key.
    /// </summary>
    internal static bool? Verify<T>(this T obj, X509Certificate2? cert = null) where T: Signable
    {
        var signedXml = new SignedXml(obj.Carrier_.OwnerDocument);
        XmlElement? signature = obj.Signature;
        if (signature == null)
        {
            return null;
        }
        
        if (cert == null)
        {
            return false;
        }

        signedXml.LoadXml(signature);
        // Only a single reference is accepted, so the one signature must be the one that vouches
        // for the root.
        if (signedXml.SignedInfo == null || signedXml.SignedInfo.References.Count != 1)
        {
            return false;
        }

        // Example: with ID="abc" on the root, a reference URI of "" or "#abc" passes; "#xyz"
        // fails, and so does every "#…" form when the root has no ID.
        string? rootId = obj.Carrier_.Attributes?["ID"]?.Value;
        foreach (Reference reference in signedXml.SignedInfo.References)
        {
            string? uri = reference.Uri;
            bool coversRoot = uri == ""
                || (!string.IsNullOrEmpty(rootId) && uri == "#" + rootId);
            if (!coversRoot)
            {
                return false;
            }
        }

        // Passing true checks only the signature against the certificate's public key; the
        // certificate chain and validity are not checked here.
        return signedXml.CheckSignature(cert, true);
    }
    
    /// <summary>
    /// Base64 of the whole owner document written as UTF-8 text, with no compression.
    /// </summary>
    internal static string Base64Encode<T>(this T obj) where T: Signable
    {
        using var ms = new MemoryStream();
        using (var sw = new StreamWriter(ms))
        using (var xtw = XmlWriter.Create(sw))
        {
            obj.Carrier_.OwnerDocument.WriteTo(xtw);
            // Closing the XmlWriter flushes its buffered text into the stream before ms.ToArray
            // reads it.
            xtw.Close();
            return Convert.ToBase64String(ms.ToArray());
        }
    }
    
    /// <summary>
    /// Builds a redirect-binding query: deflated unless deflate is false, base64 and URL-encoded
    /// message, then SigAlg and Signature when a key is given.
    /// </summary>
    internal static string UrlEncode<T>(this T obj, SamlHttpMessageKind? kind, 
        AsymmetricAlgorithm? signingKey = null, bool deflate = true) where T: Signable
    {
        ArgumentNullException.ThrowIfNull(obj);

        var sb = new StringBuilder();
        // Without a kind, the result starts with the bare encoded message and no parameter name.
        if (kind != null) { sb.Append(kind switch
        {
            SamlHttpMessageKind.SamlResponse => "SAMLResponse",
            SamlHttpMessageKind.SamlRequest => "SAMLRequest",
            _ => throw new ArgumentOutOfRangeException(nameof(kind))
        }).Append('='); }

        var ms = new MemoryStream();
        // Bytes are read from ms only after these usings end: disposing the DeflateStream writes
        // its final compressed block, and ToArray still works on a disposed MemoryStream; with
        // deflate false the writers wrap ms directly.
        using (Stream deflateStream = deflate
                ? new DeflateStream(ms, CompressionMode.Compress)
                : ms)
        using (var sw = new StreamWriter(deflateStream))
        using (var xw = XmlWriter.Create(sw))
        {
            // With a key, the embedded XML signature is removed from obj itself, because the
            // query's Signature parameter takes its place; it must be a direct child of the
            // carrier, or RemoveChild throws.
            if (signingKey != null)
            {
                do
                {
                    XmlElement? signatureElement = obj.Signature;
                    if (signatureElement == null) break;
                        
                    signatureElement.Also(it =>
                    {
                        obj.Carrier_.RemoveChild(it);
                    });
                } while (false);
            }
            
            obj.Carrier_.OwnerDocument.WriteTo(xw);
            xw.Close(); 
        }

        // The base64 text is URL-encoded so that '+', '/' and '=' survive in a query.
        sb.Append(HttpUtility.UrlEncode(Convert.ToBase64String(ms.ToArray())));
        if (signingKey == null) { return sb.ToString(); }

        // The signed bytes are the ASCII form of everything appended so far, e.g.
        // "SAMLRequest=<encoded>&SigAlg=http%3A%2F%2F…rsa-sha256", with the algorithm URI escaped
        // and no RelayState.
        sb.Append("&SigAlg=");

        byte[] signature;
        string sigAlg;

        if (signingKey is RSA rsa)
        {
            sigAlg = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            sb.Append(Uri.EscapeDataString(sigAlg));
            var buf = Encoding.ASCII.GetBytes(sb.ToString());
            // PKCS#1 v1.5 padding with SHA-256, matching the rsa-sha256 URI.
            signature = rsa.SignData(buf, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
        else if (signingKey is ECDsa ecdsa)
        {
            sigAlg = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
            sb.Append(Uri.EscapeDataString(sigAlg));
            var buf = Encoding.ASCII.GetBytes(sb.ToString());
            signature = ecdsa.SignData(buf, HashAlgorithmName.SHA256);
        }
        else
        {
            Log.Error($"{signingKey} is not supported", signingKey);
            // Other key types, such as DSA, are logged and rejected; by then obj has already lost
            // its embedded signature.
            throw new NotImplementedException($"{signingKey} is not supported");
        }
        
        sb.Append("&Signature=");
        // The signature is base64-encoded and then escaped so it is safe in the query.
        sb.Append(Uri.EscapeDataString(Convert.ToBase64String(signature)));
        return sb.ToString();
    }

    /// <summary>
    /// Returns the plain base64 message, with no deflate or URL encoding, plus the algorithm URI
    /// and base64 signature as separate values, or nulls for both when there is no key.
    /// </summary>
    internal static (string, string?, string?) SimpleSign<T>(this T obj, SamlHttpMessageKind? kind,
        AsymmetricAlgorithm? signingKey) where T: Signable
    {
        ArgumentNullException.ThrowIfNull(obj);

        var sb = new StringBuilder();
        if (kind != null) { sb.Append(kind switch
        {
            SamlHttpMessageKind.SamlResponse => "SAMLResponse",
            SamlHttpMessageKind.SamlRequest => "SAMLRequest",
            _ => throw new ArgumentOutOfRangeException(nameof(kind))
        }).Append('='); }
                                               
        using var ms = new MemoryStream();
        using (var sw = new StreamWriter(ms))
        using (var xw = XmlWriter.Create(sw))
        {
            if (signingKey != null)
            {
                do
                {
                    XmlElement? signatureElement = obj.Signature;
                    if (signatureElement == null) break;
                        
                    signatureElement.Also(it =>
                    {
                        obj.Carrier_.RemoveChild(it);
                    });
                } while (false);
            }
            
            obj.Carrier_.OwnerDocument.WriteTo(xw);
            xw.Close(); 
        }

        byte[] buf = ms.ToArray();
        // The text to sign holds the raw serialized XML decoded as ASCII, so non-ASCII bytes
        // become '?', rather than the base64 form; the algorithm URI is appended unescaped.
        sb.Append(Encoding.ASCII.GetString(buf));

        string encoded = Convert.ToBase64String(buf);
        // Without a key nothing is removed, so an embedded XML signature stays inside the returned
        // payload.
        if (signingKey == null) 
        { 
            return (encoded, null, null);
        }

        sb.Append("&SigAlg=");

        byte[] signature;
        string sigAlg;

        if (signingKey is RSA rsa)
        {
            sigAlg = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            sb.Append(sigAlg);
            var buf2 = Encoding.ASCII.GetBytes(sb.ToString());
            signature = rsa.SignData(buf2, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
        else if (signingKey is ECDsa ecdsa)
        {
            sigAlg = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
            sb.Append(sigAlg);
            var buf2 = Encoding.ASCII.GetBytes(sb.ToString());
            signature = ecdsa.SignData(buf2, HashAlgorithmName.SHA256);
        }
        else
        {
            Log.Error($"{signingKey} is not supported", signingKey);
            throw new NotImplementedException($"{signingKey} is not supported");
        }

        return (encoded, sigAlg, Convert.ToBase64String(signature));
    }

    /// <summary>
    /// Parses a redirect-binding query, checks its detached signature against cert, and returns a
    /// reader over the message; every failure throws, so verified ends either null or true.
    /// </summary>
    internal static XmlReader UrlDecode(this QueryString query, X509Certificate2 cert, 
        out SamlHttpMessageKind? kind, out bool? verified)
    {
        kind = null;
        verified = null;
        string? samlRequestOrResponse = null, relayState = null;
        string? sigAlg = null;
        byte[]? signature = null;
        
        string qsStr = (query.HasValue ? query.Value : null)
            ?? throw new InvalidDocumentException("Query string is empty.");
        // QueryString.Value includes the leading '?', which this drops.
        qsStr = qsStr.Substring(1);

        // A request is the default; if both SAMLRequest and SAMLResponse appear, the later one
        // sets both the message and the kind.
        kind = SamlHttpMessageKind.SamlRequest;
        
        foreach (var kv in qsStr.Split('&'))
        {
            // A pair with an empty key or value, or with a second '=', does not split into two
            // parts and is skipped; values stay URL-encoded as received.
            string[]? pair = kv.Split('=', StringSplitOptions.RemoveEmptyEntries);
            if (pair == null || pair.Length != 2)
            {
                continue;
            }

            string k = pair[0], v = pair[1];
            switch (k)
            {
                case "SAMLResponse":
                    samlRequestOrResponse = v;
                    kind = SamlHttpMessageKind.SamlResponse;
                    break;
                case "SAMLRequest":
                    samlRequestOrResponse = v;
                    kind = SamlHttpMessageKind.SamlRequest;
                    break;
                case "RelayState":
                    relayState = v;
                    break;
                case "SigAlg":
                    sigAlg = v;
                    break;
                case "Signature":
                    // Only the signature is decoded here; the other values must stay encoded so
                    // the signed text can be rebuilt.
                    signature = Convert.FromBase64String(HttpUtility.UrlDecode(v));
                    break;
                default:
                    break;
            }
        }

        if (signature == null || sigAlg == null)
        {
            throw new InvalidDocumentException("Logout message doesn't have a signature.");
        }

        if (samlRequestOrResponse == null)
        {
            throw new InvalidDocumentException("Logout message doesn't include SAMLRequest or SAMLResponse.");
        }

        // Rebuilds the signed text in the fixed order message, RelayState, SigAlg from the
        // still-encoded values, e.g. "SAMLRequest=abc&RelayState=xyz&SigAlg=http%3A%2F%2F…"; other
        // parameters are ignored.
        var builder = new StringBuilder();
        builder.Append(kind switch
        {
            SamlHttpMessageKind.SamlRequest => "SAMLRequest",
            SamlHttpMessageKind.SamlResponse => "SAMLResponse",
            _ => throw new UnreachableException()
        }).Append('=').Append(samlRequestOrResponse);

        if (relayState != null)
        { 
            builder.Append("&RelayState=").Append(relayState);
        }
        builder.Append("&SigAlg=").Append(sigAlg);

        byte[] value = System.Text.Encoding.ASCII.GetBytes(builder.ToString());
        
        string signatureAlgorithm = HttpUtility.UrlDecode(sigAlg);
        PublicKey pubKey = cert.PublicKey;
        
        // The hash comes from the last "sha" in the URI: "…#rsa-sha256" gives "sha256" and so
        // SHA256, while a suffix like "sha256x" or a URI without "sha" is rejected.
        int idx = signatureAlgorithm.LastIndexOf("sha", StringComparison.Ordinal);
        if (idx < 0) throw new UnsupportedSignatureAlgorithmException(
            $"{signatureAlgorithm} (Hash)"
        );

        HashAlgorithmName hash = signatureAlgorithm[idx..] switch
        {
            "sha1" => HashAlgorithmName.SHA1,
            "sha256" => HashAlgorithmName.SHA256,
            "sha384" => HashAlgorithmName.SHA384,
            "sha512" => HashAlgorithmName.SHA512,
            _ => throw new UnsupportedSignatureAlgorithmException(
                $"{signatureAlgorithm} (Hash)")
        };
        
        // The key type comes from the certificate, tried as RSA with PKCS#1, then ECDSA, then DSA;
        // SigAlg supplies only the hash.
        RSA? rsaPubKey = pubKey.GetRSAPublicKey();
        if (rsaPubKey != null)
        {
            if (!rsaPubKey.VerifyData(value, signature, hash, RSASignaturePadding.Pkcs1))
            {
                throw new InvalidDocumentException("Query string doesn't match with its signature.");
            }
        } 
        else
        {
            ECDsa? ecdsaPubKey = pubKey.GetECDsaPublicKey();
            if (ecdsaPubKey != null)
            {
                if (!ecdsaPubKey.VerifyData(value, signature, hash))
                {
                    throw new InvalidDocumentException("Query string doesn't match with its signature.");
                }
            }
            else
            {
                DSA? dsaPubKey = pubKey.GetDSAPublicKey();
                if (dsaPubKey != null)
                {
                    if (!dsaPubKey.VerifyData(value, signature, hash))
                    {
                        throw new InvalidDocumentException("Query string doesn't match with its signature.");
                    }
                }
                else
                {
                    throw new UnsupportedSignatureAlgorithmException(
                        $"{signatureAlgorithm} (PubKey)"
                    );
                }
            }
        }

        // Reached only after a successful check; the message is still URL-encoded when handed to
        // IntoUrlDecodedXmlReaderUnchecked.
        verified = true;
        return samlRequestOrResponse.IntoUrlDecodedXmlReaderUnchecked(
            out _, true
        );
    }

}
