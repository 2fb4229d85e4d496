// Starts the TCPGUI stand-in: Tcpgui [--port 2306] --user <postmaster> --password <password> [--token-minutes 14]
using Tcpgui;

var options = new Dictionary<string, string>();
for (var i = 0; i + 1 < args.Length; i += 2) options[args[i].TrimStart('-')] = args[i + 1];
using var server = new TcpguiServer(
    int.Parse(options.GetValueOrDefault("port", "2306")),
    options["user"], options["password"],
    TimeSpan.FromMinutes(double.Parse(options.GetValueOrDefault("token-minutes", "14"), System.Globalization.CultureInfo.InvariantCulture)));
Console.WriteLine($"TCPGUI stand-in listening on 127.0.0.1:{server.Port}");
await Task.Delay(Timeout.Infinite);
