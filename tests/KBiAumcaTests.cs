/*
 * Starts a WCF host for the application-server class on a free loopback port before each test and
 * closes it after. Each test builds KBiAumca clients through Connect, which logs in unless it is
 * given null. Restart closes and reopens the host on the same address, which drops every server
 * session while the clients keep their old channels. The assertions fix how KBiAumca maps values:
 * DBNull goes out as an empty string, and service faults and timeouts reach the caller as
 * COMException messages. They also show that a refused login is a return value, and that some
 * calls rebuild the channel and replay the last login while others only fail.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiAumcaBD;
using Xunit;

// Drives KBiAumca as the COM client does, against the application-server stand-in hosted here.
// Under Mono the first call on a channel whose server went away fails as a TimeoutException.
public class KBiAumcaTests : IDisposable
{
    const string Service = "KBiAumcaWCF";
    /// <summary>
    /// This is the text KBiAumca puts after the exception's type name when a call on a lost session
    /// times out, and messages are compared against it exactly.
    /// </summary>
    const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    /// <summary>
    /// The port stays fixed for the test's life, so Restart reopens the host at the address the
    /// clients already hold.
    /// </summary>
    readonly int port;
    ServiceHost host;

    public KBiAumcaTests()
    {
        // Binding to port 0 makes the system pick a free port, and the listener is stopped at once
        // so the host can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Start();
    }

    public void Dispose() { host.Close(); }

    void Start() { host = AppServer.AppServer.Open("net.tcp://localhost:" + port + "/" + Service); }

    /// <summary>
    /// Closing the host ends each server session and its login, but the record store is static and
    /// so survives.
    /// </summary>
    void Restart() { host.Close(); Start(); }

    KBiAumca Connect(string user = "ana")
    {
        var client = new KBiAumca();
        client.Set_Appserver("localhost:" + port, Service);
        object data;
        string error;
        // The login result is ignored here, and a null user leaves a connected client with no
        // login, so any call that needs one faults.
        if (user != null) client.ProgramLogin(new object[] { user, "secret" }, out data, out error);
        return client;
    }

    [Fact]
    public void ConnectsAndLogsIn()
    {
        var client = Connect(null);
        object data;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out data, out error));
        Assert.Equal(new object[] { "ana" }, data);
        // A login argument that is not an object array is rejected with a COMException.
        Assert.Throws<COMException>(() => client.ProgramLogin("ana", out data, out error));
    }

    [Fact]
    public void ReadsTheServerDate()
    {
        // The host runs in this process, so its date must fall within a minute of the local clock.
        Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void GenericSendsDBNullAsAnEmptyString()
    {
        object data;
        // DBNull goes out as a one-element array holding an empty string, and the server's Generic
        // echoes that array and returns its length, 1.
        Assert.Equal(1, Connect().Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "" }, data);
    }

    [Fact]
    public void RunsSqlAndTransactionsForTheAssignedCompany()
    {
        var client = Connect();
        object data;
        string error;
        // The company is set in this client's session, and both calls below echo user, company and
        // statement, which shows they share that session.
        client.AsignaEmpresa(new object[] { "E01" });
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        Assert.Equal(new object[] { "ana", "E01", "SELECT 1" }, data);
        Assert.Equal(0, client.ManejoTransac(new object[] { "COMMIT" }, out data, out error));
        Assert.Equal(new object[] { "ana", "E01", "COMMIT" }, data);
    }

    [Fact]
    public void HandlesProgramCalls()
    {
        var client = Connect();
        object paths;
        client.ActualizarSalidas("P01");
        client.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "bin", "A", "ana", out paths);
        // Each program gets the parameter string and a slash in front, so "bin" and "P01" give
        // "bin/P01".
        Assert.Equal(new object[] { "bin/P01", "bin/P02" }, paths);
        Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void AppliesAndReadsProviderRecords()
    {
        var client = Connect();
        object owner = null, parameters = DBNull.Value, scalar = 5;
        int errors, records;
        // The server returns null, and the caller receives it as DBNull.Value.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Applied", new byte[] { 1, 2 }, 0, out errors, ref owner));
        Assert.Equal(0, errors);
        // A null command text gets through although the server faults on one, and the DBNull
        // parameters come back as an empty string, as the scalar 5 does below.
        Assert.Equal(new byte[] { 1, 2 }, client.AS_GetRecords("Applied", -1, out records, 0, null, ref parameters, ref owner));
        Assert.Equal(1, records);
        Assert.Equal("", parameters);
        client.AS_GetRecords("Applied", -1, out records, 0, "", ref scalar, ref owner);
        Assert.Equal("", scalar);
    }

    [Fact]
    public void AnswersProviderRequests()
    {
        var client = Connect();
        object owner = null, parameters = null;
        int errors;
        client.AS_ApplyUpdates("Requested", new byte[] { 7 }, 0, out errors, ref owner);
        // The store is shared by every test, so other providers may appear in the ;-joined list;
        // only membership is checked.
        Assert.Contains("Requested", ((string)client.AS_GetProviderNames()).Split(';'));
        Assert.Equal("Requested:1", client.AS_GetParams("Requested", ref owner));
        // DBNull becomes an array holding one empty string, so this gives "Requested" + ":" + 1 +
        // ":" + "".
        Assert.Equal("Requested:1:", client.AS_DataRequest("Requested", DBNull.Value));
        // RequestType 0 selects the first stored record, and Row is returned only when the index
        // runs past the end.
        Assert.Equal(new byte[] { 7 }, client.AS_RowRequest("Requested", null, 0, ref owner));
        client.AS_Execute("Requested", "DELETE", ref parameters, ref owner);
        Assert.Equal("Requested:DELETE", parameters);
    }

    [Fact]
    public void RetriedCallsReconnectAndReplayTheLogin()
    {
        var client = Connect("luz");
        object data, owner = null, parameters = DBNull.Value;
        string error;
        int errors, records;
        // Here the type's full name runs straight into the text, while the EjecutarSQL failure
        // below has two spaces between them.
        var timeout = typeof(TimeoutException).FullName + Inactivity;
        Restart();
        // A timed-out update may have reached the server: it is not sent again, the next call
        // goes over the rebuilt channel.
        Assert.Equal(timeout, Assert.Throws<COMException>(() => client.AS_ApplyUpdates("Replayed", new byte[] { 3 }, 0, out errors, ref owner)).Message);
        // Zero records and no fault show that the update was not stored and that the rebuilt
        // session carries the replayed login.
        Assert.Equal("Replayed:0", client.AS_GetParams("Replayed", ref owner));
        Restart();
        Assert.Equal(typeof(TimeoutException).FullName + "  " + Inactivity, Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "UPDATE T" }, out data, out error)).Message);
        // The failed UPDATE is not sent again, and this call runs in a new session logged in as
        // luz.
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        Assert.Equal("luz", ((object[])data)[0]);
        client.AS_ApplyUpdates("Replayed", new byte[] { 3 }, 0, out errors, ref owner);
        Restart();
        // No exception is thrown after this restart, so this call retries over a new channel, and
        // the record stored before the restart is still in the static store.
        Assert.Equal(new byte[] { 3 }, client.AS_GetRecords("Replayed", -1, out records, 0, null, ref parameters, ref owner));
    }

    [Fact]
    public void RefusedLoginIsAResultAndItsReplayAnException()
    {
        var client = Connect(null);
        object data;
        string error;
        // A refusal comes back as result 1 with the reason in error, not as an exception.
        Assert.Equal(1, client.ProgramLogin(new object[] { "", "secret" }, out data, out error));
        Assert.Equal("login refused: no user", error);
        Restart();
        var e = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        // After the restart the reconnect replays the refused login, and that refusal is raised
        // with the server's reason as its message.
        Assert.Equal("login refused: no user", e.Message);
    }

    [Fact]
    public void ServiceFaultsBecomeCOMExceptions()
    {
        object data, owner = null, parameters = DBNull.Value;
        string error;
        int records;
        var e = Assert.Throws<COMException>(() => Connect(null).EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        // The fault's reason becomes the COMException's message word for word.
        Assert.Equal("EjecutarSQL: no login in this session", e.Message);
        e = Assert.Throws<COMException>(() => Connect().AS_GetRecords("Empty", -1, out records, 0, null, ref parameters, ref owner));
        Assert.Equal("AS_GetRecords: provider Empty holds no records", e.Message);
    }

    [Fact]
    public void CallsThatDoNotRetryFailAfterALostSession()
    {
        // Each call gets its own client, because a failed call makes the next call on the same
        // client go over a rebuilt channel.
        KBiAumca generic = Connect(), execute = Connect(), login = Connect(), names = Connect(),
            parameters = Connect(), request = Connect(), row = Connect();
        object data, owner = null, executed = null;
        string error;
        Restart();
        var timeout = typeof(TimeoutException).FullName + Inactivity;
        Assert.Equal(timeout, Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out data)).Message);
        Assert.Throws<COMException>(() => execute.AS_Execute("P", "DELETE", ref executed, ref owner));
        // On a lost session ProgramLogin does not throw: it returns 0 with data 0 and a non-empty
        // error.
        Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "secret" }, out data, out error));
        Assert.Equal(0, data);
        Assert.NotEmpty(error);
        Assert.Equal(timeout, Assert.Throws<COMException>(() => names.AS_GetProviderNames()).Message);
        Assert.Equal(timeout, Assert.Throws<COMException>(() => parameters.AS_GetParams("P", ref owner)).Message);
        Assert.Equal(timeout, Assert.Throws<COMException>(() => request.AS_DataRequest("P", DBNull.Value)).Message);
        Assert.Equal(timeout, Assert.Throws<COMException>(() => row.AS_RowRequest("P", null, 0, ref owner)).Message);
    }

    [Fact]
    public void CallsWithoutAnOpenChannelAreCOMExceptions()
    {
        // A client never given an address, and one after Dispose, has no channel, and a call on it
        // throws COMException.
        Assert.Throws<COMException>(() => new KBiAumca().BuscarFechaServidor());
        var client = Connect();
        client.Dispose();
        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }
}
