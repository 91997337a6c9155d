// Does the COM host's part: creates KNmZenbeliaBD.KNmZenbelia by its ProgId, connects, logs in,
// asks the server date and the records of a provider, and releases the channel. There is no COM
// here, so the class is found by its ProgId in the library.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmZenbeliaBD;

namespace Client
{
    public static class Program
    {
        private static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", items.Select(Show)) + "}";
        }

        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Client.exe HOST PORT USER");
                return 2;
            }
            Type type = typeof(IServiceComFacade).Assembly.GetTypes().First(t => Marshal.GenerateProgIdForType(t) == "KNmZenbeliaBD.KNmZenbelia");
            object app = Activator.CreateInstance(type);
            IServiceComFacade facade = (IServiceComFacade)app;
            Midas.IAppServer server = (Midas.IAppServer)app;

            facade.Set_Appserver(args[0], args[1]);
            object loginOut;
            string error;
            if (facade.ProgramLogin(new object[] { args[2] }, out loginOut, out error) == 1)
            {
                Console.WriteLine(error);
                ((IDisposable)app).Dispose();
                return 1;
            }
            Console.WriteLine("Server date: " + facade.BuscarFechaServidor());

            int recsOut;
            object param = args[2], ownerData = "";
            object records = server.AS_GetRecords("Usuarios", -1, out recsOut, 0, null, ref param, ref ownerData);
            Console.WriteLine("AS_GetRecords(Usuarios): " + Show(records));
            ((IDisposable)app).Dispose();
            return 0;
        }
    }
}
