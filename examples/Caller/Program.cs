/*
 * Drives a KGnWayud client from the command line. It points the client at a host and port, logs
 * in, then optionally assigns a company and runs one statement, printing each call's code, data
 * and error. Set_Appserver has to come first, since calls made before it fail. The program exits 1
 * on a refused login or a COMException, and 0 otherwise.
 */
using KGnWayudBD;
using System;
using System.Runtime.InteropServices;
namespace Caller
{
    /// <summary>
    /// Plays the COM client: Caller host port user password [company] [statement]
    /// </summary>
    public static class Program
    {
        static string Show(object data)
        {
            // Arrays print comma-joined, so { "ana" } shows as ana; anything else goes through
            // Convert.ToString, which turns null into an empty string.
            return data is object[] ? string.Join(", ", (object[])data) : Convert.ToString(data);
        }

        public static int Main(string[] args)
        {
            KGnWayud server = new KGnWayud();
            try
            {
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int code = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + code + " " + Show(dataOut) + " " + error);
                // A transport failure comes back as code 0 with error text (see the tests), so
                // only a refusal stops the run here.
                if (code == 1)
                {
                    Console.WriteLine("Login refused");
                    return 1;
                }
                if (args.Length > 4)
                {
                    server.AsignaEmpresa(new object[] { args[4] });
                    Console.WriteLine("AsignaEmpresa: " + args[4]);
                }
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                if (args.Length > 5)
                {
                    code = server.EjecutarSQL(new object[] { args[5] }, out dataOut, out error);
                    Console.WriteLine("EjecutarSQL: " + code + " " + Show(dataOut) + " " + error);
                }
                server.Dispose();
                return 0;
            }
            catch (COMException e)
            {
                // The message carries the server's fault text, such as "ActualizarSalidas: codigo
                // de programa vacio".
                Console.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
