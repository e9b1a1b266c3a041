// Stands in for the AsterNET manager client, which is not served here: it speaks Asterisk's manager interface (AMI)
// over TCP for real, with only the members that the add-in calls.
namespace AsterNET.Manager
{
    using Ami;
    using AsterNET.Manager.Action;
    using AsterNET.Manager.Response;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class ManagerConnection
    {
        private readonly string host;
        private readonly int port;
        private readonly string username;
        private readonly string password;
        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;
        private int lastActionId;

        public ManagerConnection(string host, int port, string username, string password)
        {
            this.host = host;
            this.port = port;
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Connects, reads the server's banner line and logs in. A refused or unreachable server throws its
        /// socket error; any answer but Success throws with the server's message.
        /// </summary>
        public void Login()
        {
            client = new TcpClient(host, port);
            var encoding = new UTF8Encoding(false);
            reader = new StreamReader(client.GetStream(), encoding);
            writer = new StreamWriter(client.GetStream(), encoding);
            reader.ReadLine();
            var reply = Send(Timeout.Infinite, "Action", "Login", "Username", username, "Secret", password);
            if (reply["Response"] != "Success") throw new Exception(reply["Message"]);
        }

        /// <summary>
        /// Waits at most timeout milliseconds for the reply, and throws when it does not come or is an Error.
        /// </summary>
        public ManagerResponse SendAction(OriginateAction action, int timeout)
        {
            var reply = Send(timeout, "Action", "Originate", "Channel", action.Channel, "CallerID", action.CallerId,
                             "Context", action.Context, "Exten", action.Exten, "Priority", action.Priority,
                             "Timeout", action.Timeout.ToString());
            if (reply["Response"] == "Error") throw new Exception(reply["Message"]);
            return new ManagerResponse();
        }

        /// <summary>
        /// Sends Logoff and closes when connected, and does nothing otherwise.
        /// </summary>
        public void Logoff()
        {
            if (client == null) return;
            Send(Timeout.Infinite, "Action", "Logoff");
            Close();
        }

        private Dictionary<string, string> Send(int timeout, params string[] fields)
        {
            var actionId = (++lastActionId).ToString();
            AmiPacket.Write(writer, fields.Concat(new[] { "ActionID", actionId }).ToArray());
            var reply = Task.Run(() => ReadReply(actionId));
            // The wait handle, unlike Task.Wait, never runs the read on this thread past the timeout.
            if (((IAsyncResult)reply).AsyncWaitHandle.WaitOne(timeout)) return reply.GetAwaiter().GetResult();
            Close();
            throw new TimeoutException("Timeout waiting for the response to " + fields[1]);
        }

        /// <summary>
        /// Skips events and the replies to other actions.
        /// </summary>
        private Dictionary<string, string> ReadReply(string actionId)
        {
            while (true)
            {
                var packet = AmiPacket.Read(reader) ?? throw new IOException("The server closed the connection.");
                if (!packet.ContainsKey("Event") && packet.TryGetValue("ActionID", out var id) && id == actionId) return packet;
            }
        }

        private void Close()
        {
            client.Close();
            client = null;
        }
    }
}

namespace AsterNET.Manager.Action
{
    public class OriginateAction
    {
        public string Channel { get; set; }
        public string CallerId { get; set; }
        public string Context { get; set; }
        public string Exten { get; set; }
        public string Priority { get; set; }
        public int Timeout { get; set; }
    }
}

namespace AsterNET.Manager.Response
{
    public class ManagerResponse
    {
    }
}
