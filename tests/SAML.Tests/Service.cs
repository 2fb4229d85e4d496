/*
 * Runs the built SAML.dll through dotnet as a child process, in a new temp folder, on a loopback
 * port picked at construction. Start kills any earlier process, collects stdout and stderr into
 * Output, and polls /build until it answers. Dispose stops the process and removes the folder. The
 * HttpClient neither follows redirects nor keeps cookies, so tests read Location and Set-Cookie
 * themselves. The assembly attribute disables test parallelization, so only one test runs at a
 * time.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SAML.Tests;

/// <summary>
/// The built SAML.dll run as a user runs it: in its own working folder, on a free loopback port.
/// </summary>
public sealed class Service : IDisposable
{
    public static readonly string Root = FindRoot();
    /// <summary>
    /// Gets the build configuration from the folder above the target folder, so the service DLL of
    /// the same configuration is run; for example, .../bin/Debug/net10.0/ gives Debug.
    /// </summary>
    static readonly string Config = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/')).Parent!.Name;

    public readonly string Dir = Directory.CreateTempSubdirectory("saml-").FullName;
    public readonly int Port = FreePort();
    public string Url => $"http://127.0.0.1:{Port}";
    public Process? Process { get; private set; }
    public readonly StringWriter Output = new();
    public readonly HttpClient Http = new(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

    /// <summary>Settings with ServiceUrl and LocalBinding on this service's port; extra is spliced in as JSON members.</summary>
    public void WriteSettings(string extra = "", string profiles = "")
        => File.WriteAllText(Path.Combine(Dir, "samlsettings.json"), $$"""
            {
              "ServiceUrl": "{{Url}}",
              "WaUrl": "http://lists.example/scripts/wa.exe",
              "LocalBinding": "127.0.0.1:{{Port}}",
              "EnableSetupPage": true,
              {{extra}}
              "IdpProfiles": [ {{profiles}} ]
            }
            """);

    public static int FreePort()
    {
        // Port 0 makes the OS choose a free port, which is read back before the listener is
        // released.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "SAML.slnx"))) dir = dir.Parent!;
        return dir.FullName;
    }

    /// <summary>Starts the service; returns once /build answers, or false when the process ended first.</summary>
    public bool Start(params string[] args)
    {
        Stop();
        var info = new ProcessStartInfo("dotnet") { WorkingDirectory = Dir, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(Root, "SAML", "bin", Config, "net10.0", "SAML.dll"));
        foreach (var arg in args) info.ArgumentList.Add(arg);
        Process = System.Diagnostics.Process.Start(info)!;
        // Both streams write to one writer, and the lock keeps the two event threads from writing
        // at once.
        Process.OutputDataReceived += (_, e) => { lock (Output) Output.WriteLine(e.Data); };
        Process.ErrorDataReceived += (_, e) => { lock (Output) Output.WriteLine(e.Data); };
        Process.BeginOutputReadLine();
        Process.BeginErrorReadLine();
        // Polls up to 300 times, 100 ms apart, which is about 30 seconds plus request time.
        for (var i = 0; i < 300; i++)
        {
            if (Process.HasExited) return false;
            try { if (Http.GetAsync(Url + "/build").Result.IsSuccessStatusCode) return true; }
            catch (AggregateException) { }
            Thread.Sleep(100);
        }
        throw new TimeoutException("The service did not start:\n" + Output);
    }

    public void Stop()
    {
        // Kills the whole process tree and waits for it, so the port and the folder are free
        // again.
        if (Process is { HasExited: false }) { Process.Kill(true); Process.WaitForExit(); }
    }

    public string Get(string path) => Http.GetStringAsync(Url + path).Result;

    public void Dispose()
    {
        Stop();
        Http.Dispose();
        // Deleting the folder can fail while files are still held open, and that failure is
        // ignored.
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
