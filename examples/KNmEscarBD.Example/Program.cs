/*
 * Connects a KNmEscar to the host and port in the first two arguments, logs in with the next two
 * as user and password, and prints the server clock only when the login returns 0.
 */
using System;
using KNmEscarBD;

namespace KNmEscarBD.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmEscar servidor = new KNmEscar();
            servidor.Set_Appserver(args[0], args[1]);
            Object datos;
            String error;
            Int32 resultado = servidor.ProgramLogin(new Object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            }
            servidor.Dispose();
        }
    }
}
