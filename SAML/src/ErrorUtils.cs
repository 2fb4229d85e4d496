/*
 * Logs an exception's message as an internal error and the full exception at debug level.
 */
using System;
using System.Runtime.CompilerServices;

namespace SAML;

internal static class ErrorUtils
{
    internal static void LogInternalError(this Exception e)
    {
        Log.Error("Internal Error: {msg}", e.Message);
        Log.Debug("{ex}", e);
    }
}
