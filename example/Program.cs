/*
 * Drives one KSlKitin COM object from start to finish. It creates the object by ProgId through
 * late binding and uses that one instance through both IKSlKitin and Midas.IAppServer. It points
 * the object at the server given by args[0] and args[1], then logs in with args[2] and args[3].
 * After that it calls each business method and each AS_ data method once, prints what comes back,
 * and disposes the object.
 */
using System;
using System.Text;
using KSlKitinBD;

// The COM caller's part: creates the object by its ProgId, logs in and runs each job once.
// Arguments: host port user password.
class Program
{
    static string Texto(object o)
    {
        // Arrays print as "{ a, b }" (new object[] { "ana" } gives "{ ana }"), byte arrays are
        // decoded as UTF-8, and any other value goes through Convert.ToString.
        return o is object[] ? "{ " + string.Join(", ", (object[])o) + " }" : o is byte[] ? Encoding.UTF8.GetString((byte[])o) : Convert.ToString(o);
    }

    static void Main(string[] args)
    {
        var obj = Microsoft.VisualBasic.Interaction.CreateObject("KSlKitinBD.KSlKitin");
        // Both casts apply to the same instance, so the session opened by the login below also
        // serves the AS_ calls.
        var kit = (IKSlKitin)obj; var app = (Midas.IAppServer)obj;
        object dataOut; string error; int n; object owner = null;

        // This must run before ProgramLogin, because the login goes to this host and port.
        kit.Set_Appserver(args[0], args[1]);
        n = kit.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + n + " " + Texto(dataOut) + " " + error);

        kit.AsignaEmpresa(new object[] { "EMP01" });
        n = kit.Generic(new object[] { "consulta", 7 }, out dataOut);
        Console.WriteLine("Generic: " + n + " " + Texto(dataOut));
        Console.WriteLine("BuscarFechaServidor: " + kit.BuscarFechaServidor());
        kit.ActualizarSalidas("NM001");
        Console.WriteLine("ActualizarSalidas: NM001");
        // args[2] is used again here as the user code.
        kit.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "/opt/programas", "A", args[2], out dataOut);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(dataOut));
        Console.WriteLine("GenerarRMT: " + kit.GenerarRMT(new object[] { "a", "b", "c" }));
        // IF NOT EXISTS lets the example run again against a server that already has the table;
        // the results of this call and the INSERT are not checked.
        kit.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS empleado (codigo INTEGER, nombre TEXT)" }, out dataOut, out error);
        kit.EjecutarSQL(new object[] { "INSERT INTO empleado VALUES (1, 'Ana'), (2, 'Luis')" }, out dataOut, out error);
        n = kit.EjecutarSQL(new object[] { "SELECT codigo, nombre FROM empleado" }, out dataOut, out error);
        Console.WriteLine("EjecutarSQL: " + n + " " + Texto(dataOut) + " " + error);

        int errores, registros;
        object result = app.AS_ApplyUpdates("empleados", Encoding.UTF8.GetBytes("paquete de datos"), 0, out errores, ref owner);
        // A null reply from the server arrives as DBNull.Value, so it is printed as "Null".
        Console.WriteLine("AS_ApplyUpdates: " + (result is DBNull ? "Null" : Texto(result)) + ", errores " + errores);
        object param = DBNull.Value;
        result = app.AS_GetRecords("empleados", -1, out registros, 0, null, ref param, ref owner);
        Console.WriteLine("AS_GetRecords: " + Texto(result) + ", registros " + registros);
        Console.WriteLine("AS_DataRequest: " + Texto(app.AS_DataRequest("empleados", new object[] { "x", "y" })));
        param = "codigo=1";
        // The params sent here are what AS_GetParams reads back on the next line, so these two
        // calls must stay in this order.
        app.AS_Execute("empleados", "UPDATE", ref param, ref owner);
        Console.WriteLine("AS_GetParams: " + Texto(app.AS_GetParams("empleados", ref owner)));
        Console.WriteLine("AS_GetProviderNames: " + Texto(app.AS_GetProviderNames()));
        Console.WriteLine("AS_RowRequest: " + Texto(app.AS_RowRequest("empleados", "fila 1", 0, ref owner)));

        ((IDisposable)obj).Dispose();
        Console.WriteLine("Dispose: hecho");
    }
}
