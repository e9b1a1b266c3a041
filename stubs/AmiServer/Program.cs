// Starts the stand-in for an Asterisk PBX's manager interface: AmiServer.exe [port] [username] [secret].
namespace AmiServer;

using System;

public static class Program
{
    public static void Main(string[] args)
    {
        var server = new ManagerServer(args.Length > 0 ? int.Parse(args[0]) : 5038, args.Length > 1 ? args[1] : "admin",
                                       args.Length > 2 ? args[2] : "secret", Console.Out);
        Console.WriteLine("Listening on 127.0.0.1:" + server.Port);
        server.Run();
    }
}
