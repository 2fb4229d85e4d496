/*
 * Keeps one TCP connection to a TCPGUI server and sends it commands as space-joined parts,
 * returning the reply as text. In 1C mode a prelude sent on each new connection turns on framing
 * with 4-byte big-endian headers; plain mode ends a request with CRLF and ends a reply once no
 * more data is waiting. SendTcpgui holds a lock from write to read. On socket or I/O failure it
 * drops the connection, so UseClient reconnects and bumps generation. Init connects, checks a
 * heartbeat and logs in for the token that SendTcpguiWM puts before each command, renewing it once
 * when refused.
 */
using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Serilog.Events;

namespace SAML;

internal class TcpguiClient(string host, int port, string user, string password, SamlConfig conf, bool isPm = false, bool use1c = true) : IDisposable
{
    /// <summary>
    /// Constructor arguments kept as fields; host and port are used again each time UseClient
    /// reconnects.
    /// </summary>
    private string host = host;
    private int port = port;
    private string user = user;
    private string password = password;
    SamlConfig config = conf;
    private bool isPm = isPm;
    private bool use1c = use1c;

    /// <summary>
    /// CRLF that ends each command in plain mode.
    /// </summary>
    private static readonly byte[] enter = [(byte)'\r', (byte)'\n'];
    /// <summary>
    /// Sent once on every new connection in 1C mode to switch the framing on.
    /// </summary>
    private static readonly byte[] prelude = Encoding.ASCII.GetBytes("1C\r\n");
    /// <summary>
    /// SetupProtocol compares only the first three reply bytes with this.
    /// </summary>
    private static readonly byte[] success = Encoding.ASCII.GetBytes("250");

    // Share the same underlying TcpClient always.
    private TcpClient? _client = null;
    /// <summary>
    /// Login token set by RenewToken; it stays empty until the first renewal and is sent in each
    /// X-LOGCK prefix.
    /// </summary>
    private string token = "";
    /// <summary>
    /// Receive buffer shared by the handshake, the 4-byte headers and the body chunks; its
    /// 4096-byte length caps each body read.
    /// </summary>
    private byte[] dataToReceive = new byte[4096];
    // Decoded text of one read of dataToReceive; shared under the same lock.
    private char[] charsReceived = new char[Encoding.UTF8.GetMaxCharCount(4096)];
    /// <summary>
    /// Bumped on every connection attempt in UseClient, successful or not. SendTcpgui reports it,
    /// so a caller can compare two values to notice a reconnect in between.
    /// </summary>
    private int generation = default;
    public int Generation => generation;
    /// <summary>
    /// SendTcpgui holds this from sending a request until its reply is fully read.
    /// </summary>
    private readonly object _lock = new object();
    /// <summary>
    /// Copied from the config once: LOG_TCPGUI turns on command and reply logging, and
    /// LOG_TCPGUI_PERF turns on the timing logs.
    /// </summary>
    private DebugFlags debugFlags = conf.DEBUG_FLAGS;

    /// <summary>
    /// One connection attempt: connect, send a heartbeat, then log in for a fresh token.
    /// Bad-password and SSL-required errors are rethrown so Init can stop retrying; any other
    /// exception is stored in lastError and reported as false.
    /// </summary>
    private bool LateInit(out Exception? lastError) {
        lastError = null;
        TcpClient tcpClient = UseClient();
        bool success = true;
        try {
            // UseClient returns null when the connection or its handshake failed.
            if (tcpClient == null) return false;
            success = Heartbeat();
            // The token is renewed before the heartbeat result is checked below.
            RenewToken();
        } catch (InvalidLSVPWException) {
            throw;
        } catch (LSVRequiresSSLException) {
            throw;
        } catch (Exception ex) {
            lastError = ex;
            if ((debugFlags & DebugFlags.LOG_TCPGUI) != 0) {
                Log.Debug("Exception caught during TCPGUI init:\n\t{ex}", ex);
            }
            return false;
        }
        if (!success) {
            return false;
        }
        // Even after a good heartbeat, the answer depends on whether a client is still held at
        // this point.
        return Connected;
    }

    /// <summary>
    /// This function turns option 1C on.
    /// Packet starts with the prelude, LISTSERV replies with b"250...250".
    /// </summary>
    /// <param name="stream"></param>
    internal void SetupProtocol(NetworkStream stream) {
        // Timeouts are set before the handshake, so a silent server makes the prelude read fail
        // after TcpguiTimeout instead of blocking.
        stream.WriteTimeout = config.TcpguiTimeout;
        stream.ReadTimeout = config.TcpguiTimeout;
        // Plain mode needs no handshake.
        if (!use1c) return;

        stream.Write(prelude.AsSpan());
        int bytesRead;
        int totalRead = 0;
        // Collects the handshake reply until no more bytes are waiting, the buffer fills (a count
        // of 0 makes Read return 0), or the server closes.
        while ((bytesRead = stream.Read(dataToReceive, totalRead, dataToReceive.Length - totalRead)) > 0) {
            totalRead += bytesRead;
            if (!stream.DataAvailable) break;
        }
        // Only the first three bytes are compared: a reply beginning "250" passes, and anything
        // else throws with the reply shown as ASCII.
        if (!dataToReceive.AsSpan(0, 3).SequenceEqual(success)) {
            string ascii = Encoding.ASCII.GetString(dataToReceive.AsSpan(0, totalRead));
            throw new XException($"Protocol Error: {ascii}");
        }
    }

    /// <summary>
    /// Connect to LISTSERV via SAML, with auto reconnection.
    /// </summary>
    /// <param name="lastError"></param>
    /// <param name="maxRetries"></param>
    /// <returns></returns>
    internal bool Init(out Exception? lastError, int maxRetries = -1) {
        // A negative maxRetries retries every 5 seconds with no limit. Otherwise at most
        // maxRetries + 1 attempts are made; for example, 2 gives three attempts and 10 seconds of
        // sleep. Password and SSL errors end it at once with false.
        lastError = null;
        try {
            if (maxRetries < 0) {
                while (!LateInit(out lastError)) {
                    Log.Information("LISTSERV TCPGUI is unreachable! Retry in 5 seconds.");
                    if (lastError != null) Log.Warning("The last error was\n    {ex}", lastError.Message);
                    Thread.Sleep(5000);
                }
            } else {
                int retries = 0;
                bool connected;
                // LateInit runs before the count is checked, so connected holds the latest
                // attempt's result.
                while (!(connected = LateInit(out lastError)) && retries < maxRetries) {
                    Log.Information("LISTSERV TCPGUI is unreachable! Retry in 5 seconds.");
                    Thread.Sleep(5000);
                    retries += 1;
                }
                if (!connected)
                    return false;
            }
        } catch (InvalidLSVPWException e) {
            Log.Error("An error occurred with LISTSERV authentication!");
            e.LogError();
            return false;
        } catch (LSVRequiresSSLException e) {
            Log.Error("An error occurred with LISTSERV authentication!");
            e.LogError();
            return false;
        }
        return true;
    }

    /// <summary>
    /// <para>Connect to LISTSERV via TCPGUI.</para>
    /// <para>This function will attempt to reconnect if the connection is down or missing.</para>
    /// </summary>
    /// <param name="toSend"></param>
    /// <param name="maxRetries"></param>
    /// <returns>The response.</returns>
    internal string SendTcpgui(string toSend, out int generation, int maxRetries = 3)
        => SendTcpgui([Encoding.UTF8.GetBytes(toSend)], out generation, maxRetries);

    /// <summary>
    /// <para>Connect to LISTSERV via TCPGUI.</para>
    /// <para>This function will attempt to reconnect if the connection is down or missing.</para>
    /// </summary>
    /// <param name="vectored"></param>
    /// <param name="maxRetries"></param>
    /// <exception cref="XException"></exception>
    /// <returns>The response.</returns>
    internal string SendTcpgui(byte[][] vectored, out int generation, int maxRetries = 3) {
        // Stays -1 unless an attempt succeeds.
        generation = -1;

        // The stopwatch only feeds the LOG_TCPGUI_PERF logs, and it is stopped around each log so
        // logging time isn't counted.
        var sw = Stopwatch.StartNew();
        var responseBuilder = new StringBuilder();
        Exception? lastEx = null;
        bool success = false;

        // Make sure the reply aligns with the request.
        sw.Stop();
        if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
            Log.Debug("TCPGUI wait for lock: {ms} ms", sw.ElapsedMilliseconds);
        }
        sw.Start();
        // Reconnects made by UseClient and ResetClient inside this method also happen under this
        // lock.
        lock (_lock) {
            sw.Stop();
            if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
                Log.Debug("TCPGUI has lock: {ms} ms", sw.ElapsedMilliseconds);
            }
            sw.Start();
            // maxRetries counts extra attempts: the default 3 allows four and 0 allows one, with
            // no delay between them.
            for (int i = 0; i <= maxRetries; i++) {
                sw.Stop();
                if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
                    Log.Debug("TCPGUI ({attempt}) check connect: {ms} ms", i, sw.ElapsedMilliseconds);
                }
                sw.Start();
                // A null client means the connection couldn't be made, which uses up an attempt
                // without sending anything.
                if (UseClient() is {} client) {
                    try {
                        if (Log.IsEnabled(LogEventLevel.Debug) && (debugFlags & DebugFlags.LOG_TCPGUI) == DebugFlags.LOG_TCPGUI) {
                            // Redact the password anyway.
                            string line = string.Join(" ", vectored.Select(Encoding.UTF8.GetString));
                            // Everything from "PW=" to the end of the line is replaced, so "...
                            // HEXPW PW=4142" is logged as "... HEXPW PW=[REDACTED]".
                            if (!config.Inner.DEBUG_LOG_SHOW_PW) {
                                line = Regex.Replace(line, "PW=.+", "PW=[REDACTED]");
                            }
                            // Lines of 160 chars or more are cut to 156 and given " ...", so at
                            // most 160 chars are logged.
                            Log.Debug("{method}> {cmd}{suffix}",
                                use1c ? "LCMDX" : "PLAIN",
                                line.Length >= 160 ? line[..156] : line,
                                line.Length >= 160 ? " ..." : ""
                            );
                        }
                        sw.Stop();
                        if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
                            Log.Debug("TCPGUI get stream: {ms} ms", sw.ElapsedMilliseconds);
                        }
                        sw.Start();
                        NetworkStream stream = client.GetStream();
                        stream.WriteTimeout = config.TcpguiTimeout;
                        stream.ReadTimeout = config.TcpguiTimeout;
                        sw.Stop();
                        if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
                            Log.Debug("TCPGUI begin network: {ms} ms", sw.ElapsedMilliseconds);
                        }
                        sw.Start();
                        // The framing chosen at construction must match what SetupProtocol set up
                        // on this connection.
                        if (use1c) SendTcpgui1C(stream, vectored, responseBuilder, sw);
                        else SendTcpguiPlain(stream, vectored, responseBuilder);
                        success = true;
                        sw.Stop();
                        if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
                            Log.Debug("TCPGUI wrap-up: {ms} ms", sw.ElapsedMilliseconds);
                        }
                        sw.Start();
                    }
                    catch (Exception e) when (e is SocketException or IOException) {
                        lastEx = e;
                        Log.Information("Connection may be lost:\n\t{ex}", e.Message);
                    }
                    catch (Exception e) when (e is InvalidOperationException or ObjectDisposedException) {
                        // These are logged as internal errors and also lead to a reset and another
                        // attempt. Other exception types, such as XException from a bad status
                        // code, leave the method at once.
                        e.LogInternalError();
                    }
                    // Dropping the client makes the next UseClient open a new connection and bump
                    // generation.
                    if (!success) {
                        ResetClient();
                    } else {
                        // Reports the generation of the connection that carried the reply.
                        generation = this.generation;
                        break;
                    }
                }
            }
        }

        if (!success) {
            // lastEx is null when no attempt reached a socket or I/O error, for example when every
            // connect failed.
            throw new TcpguiTimeoutException(lastEx);
        }

        sw.Stop();
        if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
            Log.Debug("TCPGUI tx finished in {ms} ms", sw.ElapsedMilliseconds);
        }
        return responseBuilder.ToString();
    }

    internal void SendTcpgui1C(NetworkStream stream, byte[][] vectored, StringBuilder responseBuilder, Stopwatch sw) {
        // Each part costs its length plus one separating space, minus the space after the last
        // part: parts of 5 and 3 bytes give 9.
        int cmdLength = vectored.Select(x => 1 + x.Length).Sum() - 1;

        // <PREFIXBYTES><0x01 0x40><CMD><SPACE>...<SPACE><CMD>
        // <PREFIXBYTES = 2 + cmdLength>
        int payloadLengthInTransport = 2 + cmdLength;
        // For "thanks" (6 bytes) the header is 00 00 00 08, followed by 0x01 0x40 and then the
        // text.
        Span<byte> payloadLength = stackalloc byte[4]; //[0 0 0 PREFIXBYTES]
        BinaryPrimitives.WriteInt32BigEndian(payloadLength, payloadLengthInTransport);
        stream.Write(payloadLength);
        stream.WriteByte(0x01); stream.WriteByte(0x40);
        for (int i = 0; i < vectored.Length; i++) {
            byte[] command = vectored[i];
            stream.Write(command.AsSpan());
            // Parts are joined by single spaces (0x20), with none after the last.
            if (i != vectored.Length - 1) stream.WriteByte(0x20);
        }
        // Transmission done.

        sw.Stop();
        if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
            Log.Debug("TCPGUI wait for status code: {ms} ms", sw.ElapsedMilliseconds);
        }
        sw.Start();

        // The reply starts with a 4-byte big-endian status, and only 0 is accepted.
        int responseStatusCode = stream.ReadInt32(dataToReceive);
        if (responseStatusCode != 0) {
            // The rest of this reply is left unread, so the connection is dropped and the next
            // request starts on a new one.
            ResetClient();
            throw new XException($"TCPGUI Protocol Error with bad return code: {responseStatusCode}");
        }

        sw.Stop();
        if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
            Log.Debug("TCPGUI wait for length: {ms} ms", sw.ElapsedMilliseconds);
        }
        sw.Start();

        // Next comes a 4-byte big-endian count of body bytes.
        int expectedRead = stream.ReadInt32(dataToReceive);

        if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
            Log.Debug("TCPGUI {length} bytes to read: {ms} ms", expectedRead, sw.ElapsedMilliseconds);
        }
        sw.Start();
        // One decoder for the whole body keeps a UTF-8 character split across chunks whole.
        var decoder = Encoding.UTF8.GetDecoder();
        // A body of 10000 bytes arrives as chunks of 4096, 4096 and 1808.
        while (expectedRead > 0) {
            // Reads in chunks no larger than the 4096-byte buffer.
            int nextLen = Math.Min(dataToReceive.Length, expectedRead);
            // ReadExactly throws EndOfStreamException if the stream closes early, and SendTcpgui
            // treats that as a lost connection.
            stream.ReadExactly(dataToReceive, 0, nextLen);
            expectedRead -= nextLen;
            // charsReceived is sized for the most chars 4096 bytes can decode to, so each chunk
            // fits; flush is set on the last chunk so nothing stays buffered in the decoder.
            responseBuilder.Append(charsReceived, 0, decoder.GetChars(dataToReceive, 0, nextLen, charsReceived, 0, expectedRead == 0));
            sw.Stop();
            if ((debugFlags & DebugFlags.LOG_TCPGUI_PERF) == DebugFlags.LOG_TCPGUI_PERF) {
                Log.Debug("TCPGUI {bytes} bytes read: {ms} ms", nextLen, sw.ElapsedMilliseconds);
            }
            sw.Start();
        }
    }

    // Backwards compatible.
    internal void SendTcpguiPlain(NetworkStream stream, byte[][] vectored, StringBuilder responseBuilder) {
        // Uses the same space-joined parts as 1C mode, but with no header and a CRLF at the end.
        for (int i = 0; i < vectored.Length; i++) {
            byte[] command = vectored[i];
            stream.Write(command.AsSpan());
            if (i != vectored.Length - 1) stream.WriteByte(0x20);
        }
        stream.Write(enter.AsSpan());

        int bytesRead;
        var decoder = Encoding.UTF8.GetDecoder();
        // With no length to go by, the reply is taken to end when a read leaves no more bytes
        // waiting, or when the server closes.
        while ((bytesRead = stream.Read(dataToReceive, 0, dataToReceive.Length)) > 0) {
            responseBuilder.Append(charsReceived, 0, decoder.GetChars(dataToReceive, 0, bytesRead, charsReceived, 0, false));
            if (!stream.DataAvailable) {
                break;
            }
        }
    }

    /// <summary>
    /// One attempt with no retry, so any failure surfaces as TcpguiTimeoutException.
    /// </summary>
    internal string SendTcpguiOnce(string toSend) => SendTcpgui(toSend, out _, 0);

    /// <summary>
    /// Sends "thanks" and accepts only a reply starting with "You're welcome!". A failed send gives
    /// false; other exceptions propagate.
    /// </summary>
    internal bool Heartbeat() {
        try {
            string result = SendTcpguiOnce("thanks");
            return result.StartsWith("You're welcome!", StringComparison.Ordinal);
        } catch (TcpguiTimeoutException e) {
            Log.Information("Fail to detect LISTSERV: {msg}. Is LISTSERV running?", e.Inner?.Message);
            return false;
        }
    }

    internal string SendTcpguiWM(string cmd) => SendTcpguiWM([cmd]);

    /// <summary>
    /// Send out multiple commands in WM mode; in Postmaster mode they are sent as POSTMASTER() WM.
    /// </summary>
    /// <param name="commands"></param>
    /// <returns>The LISTSERV response.</returns>
    internal string SendTcpguiWM(string[] commands) {
        // Two passes: a reply that refuses the token triggers RenewToken and one more try, and a
        // second refusal throws. CheckAuthenticationWM throws for replies it doesn't recognise.
        for (int i = 0; i <= 1; i++) {
            string mode = isPm ? "POSTMASTER() WM:" : "WM:";
            // The token prefix becomes the first part, so the text sent is "X-LOGCK <token> WM:
            // <cmd> ..." (or "POSTMASTER() WM:").
            var cmds = commands.Prepend($"X-LOGCK {token} {mode}");
            string result = SendTcpgui(cmds.Select(Encoding.UTF8.GetBytes).ToArray(), out int _, 3);
            // If it returns OK, the request was accepted.
            if (CheckAuthenticationWM(result)) {
                var span = result.AsSpan();
                int n = 0;
                // Logs at most the first three complete lines of the reply.
                while (StringUtils.PartitionLine(ref span, out var line) && n < 3) {
                    if ((debugFlags & DebugFlags.LOG_TCPGUI) == DebugFlags.LOG_TCPGUI) {
                        Log.Debug("LSV> {response}", line.ToString());
                    }
                    n += 1;
                }
                return result;
            } else RenewToken();
        }
        // Retry once.
        throw new XException($"Cannot authenticate via LISTSERV with token: {token}");
    }

    /// <summary>
    /// A single attempt with the current token: no renewal, no reply check, and any failure is only
    /// logged as a warning.
    /// </summary>
    internal void SendTcpguiWMOneshot(string[] commands) {
        string mode = isPm ? "POSTMASTER() WM:" : "WM:";
        var cmds = commands.Prepend($"X-LOGCK {token} {mode}");
        try {
            SendTcpgui(cmds.Select(Encoding.UTF8.GetBytes).ToArray(), out _, 0);
        } catch (Exception e) {
            Log.Warning("Oneshot command: {ex}", e.Message);
        }
    }

    /// <summary>
    /// Three outcomes: "***EXP***" or "***LOGIN***" gives false (token refused), "***OK***" gives
    /// true, and anything else throws with the reply's first line.
    /// </summary>
    internal static bool CheckAuthenticationWM(string response) {
        if (response.StartsWith("***EXP***", StringComparison.Ordinal) ||
            response.StartsWith("***LOGIN***", StringComparison.Ordinal)) {
            // Maybe the token already expired.
            // You need to regenerate the token then.
            // I.e., Maybe this is POSTMASTER() WM: but the token is for LISTSERV@LISTSERV already.
            return false;
        } else if (response.StartsWith("***OK***", StringComparison.Ordinal)) {
            return true;
        } else {
            throw new UnknownLSVResponseException(response.FirstLine());
        }
    }

    /// <summary>
    /// The password is hex-encoded from Encoding.Default bytes, so "ab" becomes "6162". validUntil
    /// is 14 minutes from now by the local clock, not read from the reply; the returned value is
    /// the first word after "***OK***".
    /// </summary>
    internal string LoginAs(string asUser, out DateTimeOffset validUntil, out int generation) {
        var hexpw = Convert.ToHexString(Encoding.Default.GetBytes(password));
        string response = SendTcpgui($"SSL X-LOGIN {user} AS {asUser} HEXPW PW={hexpw}", out generation);
        validUntil = DateTimeOffset.Now.AddMinutes(14);
        Log.Information("X-LOGIN AS {asUser}", asUser);
        return ParseXLoginResponse(response);
    }

    /// <summary>
    /// The return value says whether a check was completed, and isValid says whether the token was
    /// accepted. A token containing whitespace is reported as checked and invalid without any
    /// request; a timeout or XException returns false.
    /// </summary>
    internal bool TryCheckLoginToken(string token, out bool isValid) {
        isValid = false;
        if (token != null && token.Any(char.IsWhiteSpace)) {
            return true;
        }
        try {
            string response = SendTcpgui($"X-LOGCK {token}", out _);
            isValid = CheckAuthenticationWM(response);
        } catch (TcpguiTimeoutException e) {
            Log.Error("LISTSERV connection timed out when validating login token.\n\t{msg}", e.Inner?.Message);
            return false;
        } catch (XException e) {
            Log.Error(e.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Logs in without AS and stores the first word of the "***OK***" reply, trimmed, as the token
    /// the WM methods use. Password and SSL errors from ParseXLoginResponse propagate.
    /// </summary>
    internal void RenewToken() {
        var hexpw = Convert.ToHexString(Encoding.Default.GetBytes(password));
        string response = SendTcpgui($"SSL X-LOGIN {user} HEXPW PW={hexpw}", out _);
        token = ParseXLoginResponse(response).Trim();
        Log.Information("X-RENEW: {user}", user);
        if ((debugFlags & DebugFlags.LOG_TCPGUI) == DebugFlags.LOG_TCPGUI) {
            Log.Debug("RENEWED - {user}", user);
        }
    }

    /// <summary>
    /// Opens a connection only when none is held and runs the 1C handshake on it; generation goes
    /// up on every attempt. Any failure, including a refused handshake, is logged, the client is
    /// dropped and null is returned.
    /// </summary>
    internal TcpClient? UseClient() {
        if (_client == null) {
            generation++;
            Log.Information("Re-establish connection with LISTSERV TCPGUI...");
            try {
                _client = new TcpClient(host, port);
                SetupProtocol(_client.GetStream());
            } catch (Exception e) {
                Log.Warning("Fail to reach LISTSERV TCPGUI at {host}:{port}\n\t{msg}", host, port, e.Message);
                ResetClient();
                _client = null;
            }
        }
        return _client;
    }

    /// <summary>
    /// Closes and forgets the client, so the next UseClient reconnects.
    /// </summary>
    internal void ResetClient() {
        _client?.Close();
        _client = null;
    }

    /// <summary>
    /// True whenever a client object is held; it doesn't probe the socket.
    /// </summary>
    internal bool Connected => _client != null;

    /// <summary>
    /// Searches the reply for "***OK***" followed by two words and returns the first, so "***OK***
    /// abc 123" gives "abc". BADPW and NOPW both map to the invalid-password exception, and an
    /// unmatched reply throws with its whole text.
    /// </summary>
    internal string ParseXLoginResponse(string response) {
        string okPattern = @"\*\*\*OK\*\*\*\s+(\S+)\s+(\S+)";
        Match match = Regex.Match(response, okPattern);
        if (match.Success) {
            return match.Groups[1].Value;
        } else if (response.StartsWith("***BADPW***", StringComparison.Ordinal)) {
            throw new InvalidLSVPWException(user);
        } else if (response.StartsWith("***NOPW***", StringComparison.Ordinal)) {
            throw new InvalidLSVPWException(user);
        } else if (response.StartsWith("***SSL***", StringComparison.Ordinal)) {
            throw new LSVRequiresSSLException();
        } else {
            throw new UnknownLSVResponseException(response);
        }
    }

    /// <summary>
    /// Skips the first reply line, then scans complete lines for "***OK***" (true) or "***NF***"
    /// (false). On return, span holds the text after that status line; a reply with neither marker
    /// throws with the whole reply.
    /// </summary>
    internal bool GetTemplate(string level, string name, out ReadOnlySpan<char> span) {
        string response = SendTcpguiWM($"X-GETTPL {level} {name}");
        span = response.AsSpan();
        if (span.PartitionLine(out var _)) {
            while (span.PartitionLine(out var l)) {
                if (l.StartsWith("***OK***".AsSpan())) {
                    return true;
                } else if (l.StartsWith("***NF***".AsSpan())) {
                    return false;
                }
            }
        }
        throw new XException($"Invalid template response.\n\t{response}");
    }

    /// <summary>
    /// The command and the template go as two parts joined by one space; utf8 prefixes the command
    /// with "CHARSET UTF-8".
    /// </summary>
    internal void PutTemplate(string level, string name, string template, bool utf8 = false) {
        string charset = utf8 ? "CHARSET UTF-8 X-PUTTPL" : "X-PUTTPL";
        string[] payload = [$"{charset} {level} {name}", template];
        SendTcpguiWM(payload);
    }

    /// <summary>
    /// Closes the current connection.
    /// </summary>
    public void Dispose() {
        ResetClient();
    }
}
