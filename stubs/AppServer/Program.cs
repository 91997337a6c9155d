// Stand-in for the app server: hosts AppServerService at HOST:PORT until it is stopped.
using System;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: AppServer.exe HOST PORT");
                return 2;
            }
            AppServerService.Open(args[0], args[1]);
            Console.WriteLine("App server stand-in listening on net.tcp://" + args[0] + ":" + args[1] + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
