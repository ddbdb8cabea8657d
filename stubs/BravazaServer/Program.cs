// Stands in for the Bravaza web services: starts the stand-in server on the port given on the
// command line. An argument update=<version>,<installer file> makes the update check announce that
// version and serve that file; any further arguments are accepted as invitation (authorization)
// codes.
using System;
using System.IO;
using System.Linq;

namespace BravazaServer
{
    public static class Program
    {
        private const string UpdateArgument = "update=";

        public static void Main(string[] args)
        {
            using (var server = new BravazaServer(int.Parse(args[0])))
            {
                foreach (var arg in args.Skip(1))
                {
                    if (arg.StartsWith(UpdateArgument))
                    {
                        var parts = arg.Substring(UpdateArgument.Length).Split(new[] { ',' }, 2);
                        server.NewestVersion = new Version(parts[0]);
                        server.Installer = new FileInfo(parts[1]);
                        continue;
                    }
                    server.AuthorizationCodes.Add(arg);
                }
                server.Start();
                Console.WriteLine("Bravaza stand-in server on {0}; press Enter to stop.", server.BaseAddress);
                Console.ReadLine();
            }
        }
    }
}
