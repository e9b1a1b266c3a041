// Part of the stand-ins for the AsterNET client and the Asterisk server (neither can be had here): reads and
// writes the manager interface's packets, "Key: Value" lines ended by a blank line. Both stub projects compile it.
namespace Ami;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal static class AmiPacket
{
    /// <summary>
    /// Reads the next packet, or gives null once the other side has closed the connection.
    /// </summary>
    internal static Dictionary<string, string> Read(TextReader reader)
    {
        var packet = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        for (var line = reader.ReadLine(); line != ""; line = reader.ReadLine())
        {
            if (line == null) return null;
            var colon = line.IndexOf(':');
            if (colon > 0) packet[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
        }
        return packet;
    }

    /// <summary>
    /// Writes one packet from key, value pairs. A null value leaves its key out.
    /// </summary>
    internal static void Write(TextWriter writer, params string[] fields)
    {
        var text = new StringBuilder();
        for (var i = 0; i < fields.Length; i += 2)
            if (fields[i + 1] != null) text.Append(fields[i]).Append(": ").Append(fields[i + 1]).Append("\r\n");
        writer.Write(text.Append("\r\n"));
        writer.Flush();
    }
}
