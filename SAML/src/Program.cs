using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http.Timeouts;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.RateLimiting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace SAML;

public class Program
{

    /// <summary>
    /// Application entry point.  Optional command-line arguments:
    /// <para>1. Local file path for SAML configuration file, default "./samlsettings.json".</para>
    /// <para>2. Local file path for merge data.</para>
    /// </summary>
    /// <param name="args">Command-line arguments.</param>
    private static void Main(string[] args)
    {

        var version = Assembly.GetEntryAssembly().GetName().Version;
        var attrs = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split("+");
        // Takes the first 8 characters after the last '+' of the informational version, or of the
        // whole string if it has no '+'; a shorter part is taken whole.
        var commit = attrs.Last()[..Math.Min(8, attrs.Last().Length)];

        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;

        string fileSamlConfig = null, fileMerge = null;
        if (args.Length >= 1) fileSamlConfig = args[0];
        if (args.Length >= 2) fileMerge = args[1];

        var builder =  CreateBuilder(args, fileSamlConfig, fileMerge);

        // Every load failure has already been logged. The process exits with -1 rather than
        // starting without a configuration.
        if (builder == null) Environment.Exit(-1);

        var app = builder.Build();

        var samlConfig = app.Services.GetService<SamlConfig>();

        // Placed before all other middleware so later code sees the forwarded client address and
        // scheme. The matching options are set only under the same flag.
        if (samlConfig.Inner.ReadXForward)
                app.UseForwardedHeaders();

        // Init singleton object, only to ensure initialization at start-up time.
        //
        _ = app.Services.GetService<InitMerge>();

        // Safe mode is inferred from the DI container: the client is registered only when SsoUser
        // was set while building. In that case only /build, /setup and the metadata route are
        // served.
        var safeMode = app.Services.GetService<SsoTcpguiClient>() == null;

        // Resolving these singletons now makes constructor failures appear at start-up instead of
        // on the first request.
        _ = app.Services.GetService<SpMetadata>();
        _ = app.Services.GetService<SamlSP>();
        _ = app.Services.GetService<SessionManager>();
        _ = app.Services.GetService<LogoutService>();

        if (!safeMode)
                {
                // These two are always registered, but they are only resolved when the TCP-GUI
                // client exists.
                _ = app.Services.GetService<SamlLogon>();
                _ = app.Services.GetService<SessionBroker>();
                }

        Log.Information("SAML services have been loaded.");

        // GET control endpoints
        //
        app.MapGet("/build", () => $"SAML build: {version} - {commit}");
        if (samlConfig.EnableSetupPage)
                app.MapGet("/setup", SamlConfig.OnSetup);

        // Return SP metadata for IdP
        //
        app.MapGet(samlConfig.MetadataRoute, SpMetadata.OnMetadata);

        // In safe mode this returns before the cache-control middleware and the logon, logout, ACS
        // and broker routes are added, so none of them exist.
        if (safeMode) { app.Run(); return; }


        // Add cache-control headers to each response.
        //
        app.Use(static async (context, next) =>
        {
            // Headers are added before calling next, while the response has not started and
            // headers can still be changed.
            context.AddCacheControlHeaders();
            await next.Invoke(context);
        });


        // Config build initial-logon entry points for each IdP profile.
        // When any authenticated-user requests access, an SP-initial logon
        // request will be sent to corresponding IPs and the
        // logon message will be handled by SamlLogon.OnReceiveLogonResponse.
        //
        for (var i = 0;i<samlConfig.IdpProfiles.Count;i++)
        {
            var idp = samlConfig.IdpProfiles[i];

            // For session logon:
            var logonInitiator = new LogonInitiator(i, idp, samlConfig);
            logonInitiator.BuildLogonInitiator(app);

            // For single logout.
            var logout = new LogoutService.LogoutMessageService(i, idp);
            logout.BuildLogoutService(app);
        }

        // Receive IdP logon response (from HTTP client or browser) and generate TCP-GUI logon password
        // response if successful.
        // Send the response to IdP to confirm.

        app.MapPost(samlConfig.AcsRoute, SamlLogon.OnReceiveLogonResponse);

        // Receive HTTP GET requests for logout and broker functions.  Note that Log-out also
        // needs to be protected by a token created in browser sessions.
        //
        app.MapGet($"{samlConfig.BrokerRoute}/logout", LogoutService.OnStartSpLogout);
        app.MapGet($"{samlConfig.BrokerRoute}/logck", SessionBroker.OnLogCheck);  // Auto-logout IdP by TCP-GUI call.
        app.MapGet($"{samlConfig.BrokerRoute}/api", SessionBroker.OnBrokerApi);

        try
        {
            // Block until Ctrl+C, SIGTERM, TaskmgrMan termination requested.
            //
            app.Run();
        }
        catch (Exception ex)
        {
            // Only the message is logged at Error level. The full exception with its stack trace
            // is written only when Debug is enabled, as with a non-zero DEBUG_FLAGS.
            Log.Error("{ex}", ex.Message);
            if (Log.IsEnabled(LogEventLevel.Debug))
                Log.Debug("{ex}", ex);
        }


        WebApplicationBuilder CreateBuilder(string[] args, string fileSamlConfig, string fileMerge)
        {
            // For running stage.
            //
            LoggingLevelSwitch levelSwitch, aspNetLevelSwitch;
            // Logging must exist before the load steps below, because their failures are reported
            // only through the log.
            ConfigureLogging(out levelSwitch, out aspNetLevelSwitch);

            Log.Information("");
            Log.Information("LISTSERV SAML {version} ({commit}) component starts!", version, commit);
            Log.Information("Copyright © 2025 Example Software, Inc., All Rights Reserved.");
            Log.Information("");

            // For initialization-stage.
            //

            var configFile = new SamlConfigFile(fileSamlConfig ?? "./samlsettings.json");
            var mergeObj = new InitMerge(fileMerge);

            // The callback gets the raw settings. A non-zero DEBUG_FLAGS lowers both switches to
            // Debug, so the Microsoft categories also log at Debug.
            var samlConfig = SamlConfig.LoadChecked( configFile, rawSamlConfig =>
                {
                    if (rawSamlConfig.DEBUG_FLAGS != 0)
                    {
                        levelSwitch.MinimumLevel = LogEventLevel.Debug;
                        aspNetLevelSwitch.MinimumLevel = LogEventLevel.Debug;
                    }
                });

            if (samlConfig == null)
            {
                Log.Error("Fail to load SAML configuration. Abort!");
                return null;
            }

            // Load SAML IdP profiles (may through away SpCert, TrustCerts if no trust is available
            // i.e. the source field is <empty> or empty string)
            //
            if (samlConfig.LoadIdpProfile() == false)
            {
                Log.Error("Fail to load IdP profiles. Abort!");
                return null;
            }

            var initObj = new Init(samlConfig, mergeObj);

            if (initObj.Start() == false)
            {
                Log.Error("Initialization cannot be completed. Abort!");
                return null;
            }

            SsoTcpguiClient tcpClientSample = null;

            if (samlConfig.SsoUser == null)
            {
                Log.Information("SSO user is either invalid or not yet configurated. Limited features are available.");
                Log.Information("SAML initialization (via file saml.merge.json) is needed.");
            }
            else
            {
                tcpClientSample = new SsoTcpguiClient(samlConfig, samlConfig.SsoUser);    // create temporarily
                // A refused login leaves the client unregistered, so the service runs in safe mode.
                if (!tcpClientSample.Init(out var error)) tcpClientSample = null;
            }

            //------------------------------------------------------------------
            // Start up
            //-------------------------------------------------------------------

            var builder = WebApplication.CreateBuilder(args);

            builder.Services.AddSerilog();

            // Activate systemd timeout check through unix pipeline.
            //
            builder.Host.UseSystemd();

            builder.WebHost.ConfigureKestrel((ctx, options) =>
                {
                    // An explicit Listen binds only this address and port. URLs from other
                    // configuration are not used.
                    options.Listen(new IPEndPoint(samlConfig.LocalHost, samlConfig.LocalPort));
                });

            // Reverse-proxy via X-Forwarded headers.
            //
            if (samlConfig.Inner.ReadXForward)
                builder.Services.Configure<ForwardedHeadersOptions>(options =>
                        {
                            // Only X-Forwarded-For and X-Forwarded-Proto are applied. With default
                            // options, forwarded headers from proxies other than loopback are
                            // ignored.
                            options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedProto;
                        });


            // Singleton object for common shared object in request/response.
            //
            builder.Services.AddSingleton(samlConfig);
            builder.Services.AddSingleton<ICertificateService, StoredCertificateProvider>();
            builder.Services.AddSingleton<SpMetadata>();
            builder.Services.AddSingleton<SamlSP>();
            builder.Services.AddSingleton<SamlLogon>();
            builder.Services.AddSingleton<SessionBroker>();

            // This registration alone decides safe mode in Main.
            if (tcpClientSample != null && samlConfig.SsoUser != null)
                builder.Services.AddSingleton(tcpClientSample);

            builder.Services.AddSingleton<SessionManager>();
            builder.Services.AddSingleton<LogoutService>();

            return builder;
        }
    }


    internal static void ConfigureLogging(out LoggingLevelSwitch levelSwitch, out LoggingLevelSwitch aspNetLevelSwitch)
    {
        levelSwitch = new(LogEventLevel.Information);
        levelSwitch.MinimumLevel = LogEventLevel.Information;

        aspNetLevelSwitch = new(LogEventLevel.Information);
        // The value passed to the constructor is overwritten: Microsoft categories start at
        // Warning while the app starts at Information.
        aspNetLevelSwitch.MinimumLevel = LogEventLevel.Warning;

        // The log file rolls daily, with the date added after the dash. It is capped at 1024³ =
        // 1,073,741,824 bytes per file, with no roll on size. It is flushed every 5 s, and 31
        // files are kept.
        Log.Logger
                = new LoggerConfiguration()
                        .MinimumLevel.ControlledBy(levelSwitch)
                        .MinimumLevel.Override("Microsoft", aspNetLevelSwitch)
                        .MinimumLevel.Override("Microsoft.AspNetCore", aspNetLevelSwitch)
                        .WriteTo
                        .Console(LogEventLevel.Verbose, "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}", CultureInfo.InvariantCulture)
                        .WriteTo
                        .File("./logs/listserv-saml-.log", LogEventLevel.Verbose, "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", CultureInfo.InvariantCulture, 1024L * 1024 * 1024, null, false, false, TimeSpan.FromSeconds(5), RollingInterval.Day, false, 31)
                        .CreateLogger();
    }
}
