// Stand-in for the app's resource server: command-line host of ResourceServer.
using System;
using System.IO;

namespace ResourceServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else { Console.Error.WriteLine("usage: ResourceServer [--data DIR] [--port N]"); return 2; }
            }
            if (args.Length % 2 != 0) { Console.Error.WriteLine("usage: ResourceServer [--data DIR] [--port N]"); return 2; }
            using var server = new ResourceServer(data, port);
            Console.WriteLine("ResourceServer listening on " + server.BaseUrl);
            Console.Out.Flush();
            while (Console.In.ReadLine() != null) { } // serve until stdin closes
            return 0;
        }
    }
}
