// Stand-in for the list server's TCPGUI port: a small TCP server on loopback that answers what the
// service's TcpguiClient sends (1C framing, X-LOGIN, X-LOGCK, the WM: commands the setup job uses).
// It keeps logins, tokens, SYSCFG values and templates in memory only.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace Tcpgui;

public sealed class TcpguiServer : IDisposable
{
    const string Ok = "***OK***";
    readonly TcpListener listener;
    readonly ConcurrentDictionary<TcpClient, byte> clients = new();

    /// <summary>Passwords by login, the postmaster's from the start options.</summary>
    public ConcurrentDictionary<string, string> Passwords { get; } = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>Valid tokens: the login each stands for and when it ends.</summary>
    public ConcurrentDictionary<string, (string User, DateTimeOffset Until)> Tokens { get; } = new();
    public ConcurrentDictionary<string, string> Syscfg { get; } = new();
    /// <summary>SITE templates by name (such as WWW:JS-SSO), one entry a line.</summary>
    public ConcurrentDictionary<string, List<string>> SiteTemplates { get; } = new();
    public Dictionary<string, List<string>> DefaultTemplates { get; } = new()
    {
        ["WWW:CONFIG-SSO"] = ["SSO configuration", "+SE SSO_ENABLED_NOPW 0"],
        ["WWW:LOGIN-SSO"] = ["Login Page - SSO"],
    };
    public TimeSpan TokenLifetime { get; set; }
    /// <summary>The status word of the next reply, sent once; 0, success, after that.</summary>
    public int NextStatus;
    public int Restarts { get; private set; }
    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public TcpguiServer(int port, string user, string password, TimeSpan tokenLifetime)
    {
        Passwords[user] = password;
        TokenLifetime = tokenLifetime;
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = AcceptLoop();
    }

    async Task AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception e) when (e is SocketException or ObjectDisposedException) { return; }
            clients[client] = 0;
            _ = Task.Run(() => Serve(client));
        }
    }

    async Task Serve(TcpClient client)
    {
        try
        {
            using var stream = client.GetStream();
            var prelude = new byte[4];
            await stream.ReadExactlyAsync(prelude);
            if (Encoding.ASCII.GetString(prelude) != "1C\r\n") return;
            await stream.WriteAsync("250 1C mode on\r\n"u8.ToArray());
            var header = new byte[4];
            while (true)
            {
                await stream.ReadExactlyAsync(header);
                var frame = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
                await stream.ReadExactlyAsync(frame);
                var reply = Answer(Encoding.UTF8.GetString(frame, 2, frame.Length - 2), out var restart);
                if (restart) Restart(client);
                var body = Encoding.UTF8.GetBytes(reply.Replace("\n", "\r\n"));
                var head = new byte[8];
                BinaryPrimitives.WriteInt32BigEndian(head, Interlocked.Exchange(ref NextStatus, 0));
                BinaryPrimitives.WriteInt32BigEndian(head.AsSpan(4), body.Length);
                await stream.WriteAsync(head.Concat(body).ToArray());
                if (restart) return;
            }
        }
        catch (Exception e) when (e is IOException or EndOfStreamException or ObjectDisposedException or SocketException) { }
        finally
        {
            clients.TryRemove(client, out _);
            client.Dispose();
        }
    }

    /// <summary>As a restart would: every token ends and every connection drops, the asking one once answered.</summary>
    public void Restart(TcpClient? asking = null)
    {
        Restarts++;
        Tokens.Clear();
        foreach (var client in clients.Keys.Where(c => c != asking)) client.Dispose();
    }

    string Answer(string command, out bool restart)
    {
        restart = false;
        var words = command.Split(' ');
        if (command == "thanks") return "You're welcome!";
        if (words is ["SSL", "X-LOGIN", var user, "HEXPW", var pw]) return Login(user, user, pw);
        if (words is ["SSL", "X-LOGIN", var who, "AS", var email, "HEXPW", var pw2])
            return Syscfg.GetValueOrDefault("LOGIN_AS_ALLOWED_USERS")?.Equals(who, StringComparison.OrdinalIgnoreCase) is true
                ? Login(who, email, pw2) : $"***NOAUTH*** {who} may not log in as another user.";
        if (words.Length < 2 || words[0] != "X-LOGCK") return "***UNKNOWN*** " + words[0];
        if (!Tokens.TryGetValue(words[1], out var login) || login.Until < DateTimeOffset.Now) return "***EXP***";
        if (words.Length == 2) return $"{Ok} {login.User}";
        var wm = command.IndexOf("WM: ", StringComparison.Ordinal);
        if (wm < 0) return "***UNKNOWN*** " + command;
        return $"{Ok} 0\n" + Run(command[(wm + 4)..], out restart) + "\n";
    }

    string Login(string user, string asUser, string hexPassword)
    {
        if (!Passwords.TryGetValue(user, out var password)) return "***NOPW***";
        if (password != Encoding.UTF8.GetString(Convert.FromHexString(hexPassword.Replace("PW=", "")))) return "***BADPW***";
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
        Tokens[token] = (asUser, DateTimeOffset.Now + TokenLifetime);
        return $"{Ok} {token} {asUser}";
    }

    string Run(string command, out bool restart)
    {
        restart = false;
        if (command.StartsWith("CHARSET UTF-8 ", StringComparison.Ordinal)) command = command["CHARSET UTF-8 ".Length..];
        var words = command.Split(' ', 4);
        switch (words)
        {
            case ["QUIET", "PWC", "REP", var rest]:
                var login = rest.Split(' ', 2);
                Passwords[login[0]] = login[1];
                return "Password registered successfully.";
            case ["SYSCFG", "***GUI***", "SET", var setting]:
                var kv = setting.Split(' ', 2);
                Syscfg[kv[0]] = kv.Length > 1 ? kv[1] : "";
                return $"{kv[0]} has been set.";
            case ["X-GETTPL", "SITE", var name]:
                if (SiteTemplates.TryGetValue(name, out var site)) return string.Join("\n", [Ok, "SITE", .. site]);
                if (DefaultTemplates.TryGetValue(name, out var lines)) return string.Join("\n", [Ok, "DEFAULT", .. lines]);
                return "***NF***";
            case ["X-PUTTPL", "SITE", var name]:
                SiteTemplates.TryRemove(name, out _);
                return "Template reverted to DEFAULT.";
            case ["X-PUTTPL", "SITE", var name, var body]:
                SiteTemplates[name] = Decode(body);
                return "Template stored.";
            case ["STOP", "REBOOT"]:
                restart = true;
                return "Restarting.";
            default:
                return "Unknown command: " + command;
        }
    }

    /// <summary>The list server's template encoding: "&lt;length&gt;_&lt;line&gt;" repeated.</summary>
    static List<string> Decode(string body)
    {
        var lines = new List<string>();
        for (var i = 0; i < body.Length;)
        {
            var sep = body.IndexOf('_', i);
            var length = int.Parse(body[i..sep]);
            lines.Add(body.Substring(sep + 1, length));
            i = sep + 1 + length;
        }
        return lines;
    }

    public void Dispose()
    {
        listener.Stop();
        foreach (var client in clients.Keys) client.Dispose();
    }
}
