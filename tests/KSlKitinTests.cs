using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KSlKitinBD;
using Xunit;

// One class, so the tests run one after another against one stand-in server, started in-process.
public class KSlKitinTests
{
    const string Puerto = "8091";
    /// <summary>
    /// Not readonly, because the restart test replaces the host with a new one on the same port.
    /// </summary>
    static ServiceHost Host = KSlKitinServer.KSlKitinServer.IniciarServidor(Puerto);

    static KSlKitin SinLogin()
    {
        var kit = new KSlKitin();
        kit.Set_Appserver("localhost", Puerto);
        return kit;
    }

    static KSlKitin Conectado()
    {
        var kit = SinLogin();
        object dataOut; string error;
        Assert.Equal(0, kit.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        return kit;
    }

    [Fact]
    public void ProgramLogin_AceptaUsuarioYDevuelveElTextoDelServidorAlRechazar()
    {
        var kit = SinLogin();
        object dataOut; string error;
        Assert.Equal(0, kit.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        Assert.Equal(1, kit.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        Assert.Contains("no válidos", error);
        // Passing a plain string where an array is expected fails, and the failure surfaces as a
        // COMException.
        Assert.Throws<COMException>(() => kit.ProgramLogin("ana", out dataOut, out error));
    }

    [Fact]
    public void AppServer_GuardaYDevuelveLosDatosDelProveedor()
    {
        var kit = Conectado();
        object owner = null; int errores, registros;
        var paquete = Encoding.UTF8.GetBytes("paquete");
        // The server returns null, and the client hands it back as DBNull.Value.
        Assert.Equal(DBNull.Value, kit.AS_ApplyUpdates("clientes", paquete, 0, out errores, ref owner));
        Assert.Equal(0, errores);

        object param = DBNull.Value;
        Assert.Equal(paquete, kit.AS_GetRecords("clientes", -1, out registros, 0, null, ref param, ref owner));
        Assert.Equal(1, registros);
        param = 5;
        // A different CommandText and Params still return the stored packet, with RecsOut of 1.
        Assert.Equal(paquete, kit.AS_GetRecords("clientes", -1, out registros, 0, "SELECT", ref param, ref owner));
        Assert.Contains("clientes", (string)kit.AS_GetProviderNames());

        param = "codigo=1";
        kit.AS_Execute("clientes", "UPDATE", ref param, ref owner);
        Assert.Equal("codigo=1", kit.AS_GetParams("clientes", ref owner));
        Assert.Equal("fila", kit.AS_RowRequest("clientes", "fila", 0, ref owner));
        // The expected 1 shows that DBNull.Value reaches the server as a one-element array.
        Assert.Equal(1, kit.AS_DataRequest("clientes", DBNull.Value));
        Assert.Equal(2, kit.AS_DataRequest("clientes", new object[] { "a", "b" }));

        // BuscaProveedor is called without creating, so an unknown name raises a fault whose text
        // reaches the COMException message.
        var e = Assert.Throws<COMException>(() => kit.AS_GetRecords("nadie", -1, out registros, 0, "", ref param, ref owner));
        Assert.Contains("Proveedor desconocido", e.Message);
    }

    [Fact]
    public void Negocio_CadaOperacionLlegaAlServidor()
    {
        var kit = Conectado();
        object dataOut;
        kit.AsignaEmpresa(new object[] { "EMP01" });
        // Generic returns the input count (2) and prefixes the output with the logged-in user and
        // the company set just before.
        Assert.Equal(2, kit.Generic(new object[] { "x", 7 }, out dataOut));
        Assert.Equal(new object[] { "ana", "EMP01", "x", 7 }, (object[])dataOut);
        // DBNull.Value arrives as one empty string, which gives a count of 1 and { "ana", "EMP01",
        // "" }.
        Assert.Equal(1, kit.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "ana", "EMP01", "" }, (object[])dataOut);

        Assert.InRange(kit.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        kit.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/opt", "A", "ana", out dataOut);
        // Path.Combine produces '/' separators here, so "/opt" and "NM001" give "/opt/NM001.exe".
        Assert.Equal(new object[] { "/opt/NM001.exe", "/opt/NM002.exe" }, (object[])dataOut);
        Assert.Equal(3, kit.GenerarRMT(new object[] { 1, 2, 3 }));

        // The server runs in this process and writes to Console, so redirecting Console.Out
        // captures its line; the finally restores the console even if the call throws.
        var consola = Console.Out; var salida = new StringWriter();
        Console.SetOut(salida);
        try { kit.ActualizarSalidas("NM001"); } finally { Console.SetOut(consola); }
        Assert.Contains("NM001 por el usuario ana", salida.ToString());
    }

    [Fact]
    public void EjecutarSQL_LeeLoQueGuardaYDevuelveElErrorDeSQLite()
    {
        var kit = Conectado();
        object dataOut; string error;
        Assert.Equal(0, kit.EjecutarSQL(new object[] { "CREATE TABLE area (codigo INTEGER, nombre TEXT)" }, out dataOut, out error));
        kit.EjecutarSQL(new object[] { "INSERT INTO area VALUES (1, 'Ventas'), (2, 'Compras')" }, out dataOut, out error);
        Assert.Equal(0, kit.EjecutarSQL(new object[] { "SELECT codigo, nombre FROM area ORDER BY codigo" }, out dataOut, out error));
        // SQLite returns INTEGER columns as long, so the expected values are 1L and 2L, flattened
        // row by row.
        Assert.Equal(new object[] { 1L, "Ventas", 2L, "Compras" }, (object[])dataOut);
        Assert.Equal(1, kit.EjecutarSQL(new object[] { "SELEC nada" }, out dataOut, out error));
        // On invalid SQL the call returns 1, and error holds SQLite's message.
        Assert.Contains("syntax error", error);
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
        var kit = Conectado();
        kit.Dispose();
        Assert.Throws<COMException>(() => kit.GenerarRMT(new object[] { 1 }));
    }

    [Fact]
    public void LlamadaSinLogin_LlegaComoCOMExceptionConElTextoDelServidor()
    {
        var kit = SinLogin();
        var e = Assert.Throws<COMException>(() => kit.GenerarRMT(new object[] { 1 }));
        Assert.Contains("no ha sido iniciada", e.Message);
    }

    [Fact]
    public void ServidorReiniciado_EjecutarSQLReconstruyeLaSesionYGenericInformaInactividad()
    {
        var sql = Conectado(); var generic = Conectado();
        // Reads the private field "com" by reflection so the test can later check that the
        // original channel was closed.
        var canalViejo = (IClientChannel)typeof(KSlKitin).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sql);
        // Closing the host drops every open session, while the static data survives into the new
        // host.
        Host.Close();
        Host = KSlKitinServer.KSlKitinServer.IniciarServidor(Puerto);

        object dataOut; string error;
        // Only "SELECT 40 + 2" is run, which yields 42L as a long.
        Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 40 + 2" }, out dataOut, out error));
        Assert.Equal(new object[] { 42L }, (object[])dataOut);
        Assert.Equal(CommunicationState.Closed, canalViejo.State);
        // The second client, whose session was lost in the restart, gets the inactivity message
        // from Generic instead of a rebuilt session.
        var e = Assert.Throws<COMException>(() => generic.Generic(new object[] { "x" }, out dataOut));
        Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
    }
}
