// Hace la parte del programa anfitrión: carga InterfazObrilia y la llama por IShopping e IExtension.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.EntityClient;
using System.IO;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Entities;
using Newtonsoft.Json;

namespace Ejemplo
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var interfaz = new InterfazObrilia.InterfazObrilia();
            // CodeName is read through IExtension and printed before any command runs, even when
            // the arguments then prove invalid.
            Console.WriteLine(((IExtension)interfaz).CodeName);
            IShopping shopping = interfaz;
            try
            {
                string resultado;
                // Each command needs an exact argument count. Anything else, including no
                // arguments at all, falls to the usage text and exit code 2.
                if (args.Length == 5 && args[0] == "venta")
                {
                    var factura = JsonConvert.DeserializeObject<FacturaSelectionData>(File.ReadAllText(args[1]));
                    // The JSON is read into the concrete MapeoCodigosSistema and then cast,
                    // because ReportarVenta takes a List<IMapeoCodigosSistema> and a
                    // List<MapeoCodigosSistema> cannot be passed in its place.
                    var mapeos = JsonConvert.DeserializeObject<List<MapeoCodigosSistema>>(File.ReadAllText(args[2]))
                                            .Cast<IMapeoCodigosSistema>().ToList();
                    // The connection comes from the Mono.Data.Sqlite provider factory and is
                    // handed over unopened inside an EntityConnection, with args[4] as the
                    // database file path.
                    DbConnection sqlite = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection();
                    sqlite.ConnectionString = "Data Source=" + args[4];
                    using (var conexion = new EntityConnection(sqlite))
                    {
                        // The rubros mapping list is always empty here.
                        resultado = shopping.ReportarVenta(factura, false, args[3], mapeos, new List<IMapeoCodigosSistema>(), conexion);
                    }
                }
                else if (args.Length == 5 && args[0] == "anulacion")
                {
                    // A malformed number or boolean throws FormatException from long.Parse or
                    // bool.Parse, and the BusinessException handler below does not catch it. No
                    // mappings or connection are passed for an annulment.
                    resultado = shopping.ReportarAnulacionFormulario(args[1], long.Parse(args[2]), default(CondicionIVA),
                        bool.Parse(args[3]), DateTime.Now, args[4], null, null, null);
                }
                else if (args.Length == 2 && args[0] == "cierre")
                {
                    // The till closing gets only the parameter string, with no arqueo, mappings or
                    // connection.
                    resultado = shopping.ReportarCierreCaja(null, args[1], null, null, null);
                }
                else
                {
                    Console.Error.WriteLine("Uso: venta <factura.json> <mapeos.json> \"<parametros>\" <base.db>\n" +
                                            "     anulacion <serie> <numero> <true|false> \"<parametros>\"\n" +
                                            "     cierre \"<parametros>\"");
                    return 2;
                }
                // A null result, as the till closing gives in the tests, is printed as the word
                // null.
                Console.WriteLine(resultado ?? "null");
                return 0;
            }
            catch (BusinessException e)
            {
                // The whole inner-exception chain is printed one message per line, so a wrapped
                // response error shows under the reference message. Exit code 1 marks a business
                // error.
                for (Exception ex = e; ex != null; ex = ex.InnerException)
                    Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
