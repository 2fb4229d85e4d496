/*
 * Defines the program's exception types; the XException family carries ready-made messages about
 * the LISTSERV connection and web templates and writes them at error level through LogError.
 */
using Serilog;

namespace SAML;

/// <summary>
/// The wrapped exception is kept in a private field rather than passed to the base, so
/// InnerException stays null and DebugException is the only way to reach its stack trace.
/// </summary>
class SamlInitializationException(Exception? inner = null) : Exception(
    "SAML application failed to start due to an error at initialization!"
) {
    private readonly Exception? inner = inner;

    public void DebugException(Action<string>? debug) {
        // Both a null delegate and a missing inner exception are tolerated; the latter sends the
        // text Unknown Exception instead of a stack trace.
        debug?.Invoke(inner?.StackTrace ?? "Unknown Exception");
    }
}

class ProfileInitializationException : Exception {
    /// <summary>
    /// Write-only; it adds to Data, whose Add throws if ProfileId is set twice on the same
    /// instance.
    /// </summary>
    public string ProfileId { set => Data.Add("ProfileId", value); }
    public ProfileInitializationException() { }
}

class InvalidCookieException: Exception {
    public InvalidCookieException() { }
    public InvalidCookieException(string message) : base(message) { }
}

class XException : Exception {
    internal XException(string message) : base(message) { }
    internal void LogError() {
        Log.Error(Message);
    }
}

class UnknownLSVResponseException(string response) : XException(
    "Unexpected response from LISTSERV:\n\t" + response
) { }

class InvalidLSVPWException(string user) : XException(
    "The password for \"" + user + "\" is incorrect, or the user doesn't exist."
) { }

class LSVRequiresSSLException : XException {
    public LSVRequiresSSLException() : base(
        "LISTSERV requires ***SSL*** for logins, which is incompatible with the SAML feature. Please check relevant site configurations and disable SSL."
    ) { }
}

class MissingTemplateException(string templateName) : XException(
    "Cannot find " + templateName + " web template. Please make sure that you have LISTSERV 17.5 or above."
) { }

class InternalServerException : Exception {
    public InternalServerException() { }
    public InternalServerException(string message) : base(message) { }
}
    
/// <summary>
/// The message is the default one; the failing path and cause are kept in Path and Inner instead of
/// InnerException.
/// </summary>
class FileException(string path, Exception inner) : Exception() {
    public string Path { get; } = path;
    public Exception Inner { get; } = inner;
}

class InvalidDocumentException(string message) : Exception(message) { }

class UnsupportedSignatureAlgorithmException(string algorithm) : Exception(
    "Unsupported signature algorithm: " + algorithm
) { }

class TcpguiTimeoutException(Exception inner) : Exception() {
    public Exception Inner { get; } = inner;
}
