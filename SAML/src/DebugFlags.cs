/*
 * Bit flags that switch debug logging on per area, where ALL combines the four flags and JSON
 * holds them as names, not numbers.
 */
using System;
using System.Text.Json.Serialization;

namespace SAML;

[Flags]
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DebugFlags
{
    None = 0,
    LOG_ALL_CONFIGS = 1,
    LOG_TCPGUI = 2,
    LOG_SAML_PROTOCOL = 4,
    LOG_TCPGUI_PERF = 8,
    ALL = LOG_ALL_CONFIGS | LOG_TCPGUI | LOG_SAML_PROTOCOL | LOG_TCPGUI_PERF
}
