// Stands in for the Bravaza web services: starts the stand-in server on the port given on the
// command line. Any further arguments are accepted as invitation (authorization) codes.
using System;
using System.Linq;

namespace BravazaServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new BravazaServer(int.Parse(args[0])))
            {
                foreach (var code in args.Skip(1))
                {
                    server.AuthorizationCodes.Add(code);
                }
                server.Start();
                Console.WriteLine("Bravaza stand-in server on {0}; press Enter to stop.", server.BaseAddress);
                Console.ReadLine();
            }
        }
    }
}
