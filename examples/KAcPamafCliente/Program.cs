// Example: does the desktop client's part over COM. Usage: KAcPamafCliente.exe <host> <port> <user>
using System;
using KAcPamafBD;

namespace KAcPamafCliente
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (KAcPamaf kactus = new KAcPamaf())
            {
                // The first two arguments give the server host and port for the calls that follow.
                kactus.Set_Appserver(args[0], args[1]);
                object datos, owner = "", parametros = DBNull.Value;
                string error;
                // Logs in as the third argument; 0 means success, and datos comes back as an array
                // that is joined for printing.
                int resultado = kactus.ProgramLogin(new object[] { args[2], "clave" }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + resultado + " " + string.Join(" | ", (object[])datos) + " " + error);
                // Any other result exits with code 1.
                if (resultado != 0)
                    return 1;
                Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
                kactus.EjecutarSQL(new object[] { "SELECT * FROM gn_empre" }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + string.Join(" | ", (object[])datos) + " " + error);
                int registros;
                // Count -1 and Options 0 go as they are, with DBNull parameters passed by ref; the
                // server writes the record count into registros.
                object respuesta = kactus.AS_GetRecords("dspEmpleados", -1, out registros, 0, "SELECT * FROM bi_emple", ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + respuesta + " (" + registros + " registros)");
            }
            return 0;
        }
    }
}
