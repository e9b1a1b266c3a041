// Stands in for an Asterisk PBX's manager interface (Asterisk is not in Debian, and it commands phones): it speaks
// the real protocol on 127.0.0.1, checks the login, answers each action by its ActionID and prints each packet it
// gets. It places no calls.
namespace AmiServer;

using Ami;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class ManagerServer
{
    private readonly TcpListener listener;
    private readonly string username;
    private readonly string secret;
    private readonly TextWriter log;

    /// <summary>
    /// Port 0 takes a free port. Each packet is printed to log, under a lock on it.
    /// </summary>
    public ManagerServer(int port, string username, string secret, TextWriter log)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        this.username = username;
        this.secret = secret;
        this.log = log;
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>
    /// Serves each connection on a thread of its own, for ever.
    /// </summary>
    public void Run()
    {
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                var encoding = new UTF8Encoding(false);
                var reader = new StreamReader(client.GetStream(), encoding);
                var writer = new StreamWriter(client.GetStream(), encoding);
                writer.Write("Asterisk Call Manager/5.0.1\r\n");
                writer.Flush();
                var loggedIn = false;
                for (var packet = AmiPacket.Read(reader); packet != null; packet = AmiPacket.Read(reader))
                {
                    if (packet.Count == 0) continue;
                    packet.TryGetValue("Action", out var action);
                    packet.TryGetValue("ActionID", out var actionId);
                    lock (log) log.WriteLine(action + ": " + string.Join(", ", packet.Where(field => field.Key != "Action").Select(field => field.Key + "=" + field.Value)));
                    switch (action?.ToLowerInvariant())
                    {
                        case "login":
                            loggedIn = packet.TryGetValue("Username", out var name) && name == username
                                       && packet.TryGetValue("Secret", out var given) && given == secret;
                            AmiPacket.Write(writer, "Response", loggedIn ? "Success" : "Error", "ActionID", actionId,
                                            "Message", loggedIn ? "Authentication accepted" : "Authentication failed");
                            break;
                        case "originate":
                            AmiPacket.Write(writer, "Response", loggedIn ? "Success" : "Error", "ActionID", actionId,
                                            "Message", loggedIn ? "Originate successfully queued" : "Permission denied");
                            break;
                        case "logoff":
                            AmiPacket.Write(writer, "Response", "Goodbye", "ActionID", actionId, "Message", "Logged off");
                            return;
                        default:
                            AmiPacket.Write(writer, "Response", "Error", "ActionID", actionId, "Message", "Invalid/unknown command");
                            break;
                    }
                }
            }
            catch (IOException)
            {
                // The client dropped the connection.
            }
        }
    }
}
