// The start: plays the COM client's part, as there is no COM here.
// Usage: Example.exe host port user
using System;
using KNmCactiBD;

namespace Example
{
    class Example
    {
        /// <summary>
        /// Formats a value recursively, so nested object[] print as braces, e.g. {1, {"a", 2}}
        /// gives "{1, {a, 2}}"; any non-array goes through Convert.ToString.
        /// </summary>
        static string Show(object value) {
            object[] array = value as object[];
            return array == null ? Convert.ToString(value) : "{" + string.Join(", ", Array.ConvertAll(array, Show)) + "}";
        }

        static void Main(string[] args) {
            // Created as the COM runtime would create it for the ProgId KNmCactiBD.KNmCacti.
            KNmCacti cacti = new KNmCacti();
            // Both interface variables refer to the same instance, so the client calls and the AS_
            // calls share whatever state it keeps.
            IKNmCacti client = cacti;
            Midas.IAppServer appServer = cacti;
            object dataOut;
            string error;

            // Per the usage line, args[0] is the host and args[1] the port; fewer than three
            // arguments throws IndexOutOfRangeException.
            client.Set_Appserver(args[0], args[1]);
            int code = client.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + Show(dataOut) + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());

            int recsOut;
            object parameters = new object[] { "0001", "0002" };
            object ownerData = null;
            // Params and OwnerData are passed by ref, so the call may replace them.
            object records = appServer.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT * FROM empleados", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " records " + Show(records));

            code = client.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM empleados" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + code + " " + Show(dataOut) + " " + error);
            cacti.Dispose();
        }
    }
}
