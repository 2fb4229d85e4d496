/*
 * Supplies the service provider's signing certificate and its private key. The interface's static
 * method makes a fresh RSA key and a self-signed SHA-256 certificate valid for ten years, and both
 * providers start from it. The in-memory provider keeps one such pair for its whole lifetime. The
 * stored provider loads data/key.pfx at construction and replaces it when it is missing,
 * unreadable or within 45 days of expiry, then rechecks once a day on a timer. After a timed
 * replacement it swaps certificate and key together and then invokes OnCertificateRenewed, so
 * listeners read the new pair.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Kotlin;

using Serilog;

namespace SAML;

public interface ICertificateService {
    public Action? OnCertificateRenewed { get; set; }
    public AsymmetricAlgorithm SigningKey { get; }
    public X509Certificate2 CertificateSign { get; }
    public static (X509Certificate2 cert, AsymmetricAlgorithm key) GenerateSigningCertificate() {
        var key = RSA.Create();
        // The subject is fixed and the RSA key uses PKCS#1 v1.5 padding; the key returned beside
        // the certificate is the same object the certificate was built from.
        var req = new CertificateRequest("CN=CERT_SP_SIGN", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var cert = req.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(10));
        return (cert, key);
    }
}

class InMemoryCertificateProvider : ICertificateService {

    public X509Certificate2 CertificateSign { get; set; }
    public Action? OnCertificateRenewed { get; set; }
    public AsymmetricAlgorithm SigningKey { get; set; }

    public InMemoryCertificateProvider() {
        (CertificateSign, SigningKey) = ICertificateService.GenerateSigningCertificate();
    }
}

/**
 * This implementation saves the certificate in the
 * <b>data</b> folder relative to the SAML working folder,
 * and will automatically renew the certificate on expiration.
 */
sealed class StoredCertificateProvider : ICertificateService, IDisposable {
    private const string certPath = "data"; // Fixed
    private static readonly string pfxPath = Path.Join(certPath, "key.pfx");

    private readonly System.Timers.Timer renewalTimer;

    public Action? OnCertificateRenewed { get; set; }
    public X509Certificate2 CertificateSign { get; private set; }
    public AsymmetricAlgorithm SigningKey { get; private set; }
    /// <summary>
    /// Generates a new pair and writes it to data/key.pfx, creating the folder first and
    /// overwriting any earlier file; the PFX export carries the private key, so a later load can
    /// still sign.
    /// </summary>
    static (X509Certificate2, AsymmetricAlgorithm) GenerateSigningCertificate() {
        var (certificate, key) = ICertificateService.GenerateSigningCertificate();
        if (!Directory.Exists(certPath)) {
            Directory.CreateDirectory(certPath);
        }
        File.WriteAllBytes(pfxPath, certificate.Export(X509ContentType.Pfx));
        return (certificate, key);
    }

    /// <summary>
    /// Returns the pair to use and whether it differs from the one passed in. With no certificate
    /// given it reads the PFX from disk, or generates one when the file is absent. Example: a
    /// certificate expiring in 30 days fails the 45-day margin, so it is replaced and the flag
    /// comes back true.
    /// </summary>
    static (bool refreshProvider, (X509Certificate2, AsymmetricAlgorithm)) RenewCertificate(
        X509Certificate2? existingCert = null
    ) {
        try {
            var cert = existingCert;
            if (cert == null) {
                if (!File.Exists(pfxPath)) {
                    // no certification found - generate a new one
                    return (true, GenerateSigningCertificate());
                }
                cert = X509CertificateLoader.LoadPkcs12FromFile(pfxPath, null, X509KeyStorageFlags.DefaultKeySet);
            }
            var key = cert.GetRSAPrivateKey() ?? (AsymmetricAlgorithm?)cert.GetECDsaPrivateKey();
            if (key == null) {
                Log.Error("Certificate doesn't include a supported private key.\nSupported formats: RSA, ECDsa");
                // A certificate with neither an RSA nor an ECDsa private key ends the whole
                // process with exit code -1 instead of falling back to a new certificate.
                Environment.Exit(-1);
            }
            bool refreshProvider = false;
            var expireDate = DateTime.Parse(cert.GetExpirationDateString()!);
            Log.Debug("Cert expiration date: {expireDate}", expireDate.ToString());
            if (DateTime.UtcNow.AddDays(45) > expireDate) {
                // The provider's current certificate stays usable for signers still holding it
                // and for the renewal log; only one loaded here is released.
                if (cert != existingCert) cert.Dispose();
                Log.Information("Certificate will expire soon. Renewing...");
                (cert, key) = GenerateSigningCertificate();
                refreshProvider = true;
            }
            return (refreshProvider, (cert!, key!));
        } catch (Exception ex) {
            // Any failure while loading or checking, such as a corrupt PFX, is answered by
            // generating and saving a fresh pair and reporting it as a refresh.
            var (cert, key) = GenerateSigningCertificate();
            Log.Warning("A new certificate has been generated because the certificate in {pfxPath} was invalid.\nReason: {Reason}",
                pfxPath, ex.Message
            );
            Log.Debug(ex.ToString());
            return (true, (cert, key));
        }
    }

    /// <summary>
    /// Only the pair is kept at startup; the refresh flag matters just for timed renewals, where
    /// listeners have to be told.
    /// </summary>
    public StoredCertificateProvider() {
        (CertificateSign, SigningKey) = RenewCertificate().Item2;

        // Fires every 24 hours from construction, so the first recheck after startup runs one day
        // later.
        renewalTimer = new System.Timers.Timer(TimeSpan.FromDays(1)) {
            AutoReset = true,
            Enabled = true,
        };
        renewalTimer.Elapsed += PeriodicRenewal!;
    }

    private void PeriodicRenewal(object? _sender, System.Timers.ElapsedEventArgs e) {
        // Captured before the swap so the log can show the old thumbprint, and passed in so the
        // check runs on the certificate in use rather than on the file.
        X509Certificate2 currentCert = CertificateSign;
        var (refreshProvider, (cert, key)) = RenewCertificate(currentCert);
        if (refreshProvider) {
            (CertificateSign, SigningKey) = (cert, key);
            Log.Information("Certificate renewed.\n{certOld} -> {certNew}",
                currentCert.GetCertHashString(), CertificateSign.GetCertHashString()
            );
            OnCertificateRenewed?.Also(it => it());
        }
    }

    public void Dispose() {
        renewalTimer?.Dispose();
        // Disposes whichever certificate is current at the time of the call.
        CertificateSign.Dispose();
    }
}
