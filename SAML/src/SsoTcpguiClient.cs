/*
 * Opens a TcpguiClient session to the configured host and port as the SSO user, with isPm false
 * and use1c true.
 */
namespace SAML;

using Serilog;
using System.Net.Sockets;
using static SAML.SamlConfig;
using System.Text.Json;

internal sealed class SsoTcpguiClient : TcpguiClient
{
    public SsoTcpguiClient(SamlConfig config, SsoUser ssoUser) :
        base(config.TcpguiHost, config.TcpguiPort, ssoUser.Email, ssoUser.Password, config, isPm: false, use1c: true)
    {
    }
}
