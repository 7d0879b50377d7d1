// Plays the COM client: Example <host:port> <service> <user> <password> <sql>
using System;
using System.Text;
using KBiAumcaBD;

class Example
{
    static void Main(string[] args)
    {
        var client = new KBiAumca();
        // args[0] is the server's host:port and args[1] the service name, and a client throws
        // COMException on any call before this.
        client.Set_Appserver(args[0], args[1]);
        object login, data, ownerData = null, parameters = DBNull.Value;
        string error;
        // A nonzero result means the login was refused, and the reason arrives in error rather
        // than as an exception.
        if (client.ProgramLogin(new object[] { args[2], args[3] }, out login, out error) != 0)
        {
            Console.WriteLine("login refused: " + error);
            return;
        }
        Console.WriteLine("logged in: " + ((object[])login)[0]);
        Console.WriteLine("server date: " + client.BuscarFechaServidor());
        client.EjecutarSQL(new object[] { args[4] }, out data, out error);
        Console.WriteLine("SQL: " + ((object[])data)[2]);
        int errors, records;
        // This stores a record under provider Example so that the AS_GetRecords below has one to
        // read, since a provider with no records faults there.
        client.AS_ApplyUpdates("Example", Encoding.UTF8.GetBytes("record applied by the example"), 0, out errors, ref ownerData);
        Console.WriteLine("applied, errors: " + errors);
        // A Count of -1 takes every stored record of the provider.
        var packet = (byte[])client.AS_GetRecords("Example", -1, out records, 0, null, ref parameters, ref ownerData);
        Console.WriteLine(records + " record(s): " + Encoding.UTF8.GetString(packet));
        client.Dispose();
    }
}
