/*
 * Runs InterfazObrilia through IShopping, reading back what it sent. xUnit builds a fresh instance
 * for each test, and its constructor points CLISITEF_LOG at a new temp file and creates a temp
 * SQLite database holding one Factura_Medio_Pago row. The sale tests call ReportarVenta and then
 * use Enviado to split the last logged line into a tag string and the JSON after "ANF". The other
 * tests check return values or BusinessException messages for annulments, till closing, bad
 * parameters and a rejected send. One test builds DTODataToSendMP and PaymentValuesJSON directly,
 * and Dispose deletes both temp files.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.EntityClient;
using System.IO;
using System.Linq;
using MileLio.Commons.Exceptions;
using MileLio.Commons.Interfaces;
using MileLio.Entities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace InterfazObrilia.Tests
{
    /// <summary>
    /// Llama a la interfaz como el anfitrión: por IShopping, con la base SQLite detrás de
    /// EntityConnection, y lee lo enviado a CliSiTef del archivo de CLISITEF_LOG.
    /// </summary>
    public class InterfazObriliaTests : IDisposable
    {
        /// <summary>
        /// Key=value pairs joined by "|;|". The Theory below reuses this layout with StoreID or
        /// TerminalID dropped to make the call throw.
        /// </summary>
        private const string Parametros = "CUIT=20123456789|;|CUITISV=30712345678|;|MerchantId=00000000000001|;|SitefIP=127.0.0.1|;|StoreID=00000001|;|TerminalID=SE000001";

        private readonly IShopping interfaz = new InterfazObrilia();
        private readonly string log = Path.GetTempFileName();
        private readonly string baseDatos = Path.GetTempFileName();
        private readonly EntityConnection conexion;
        /// <summary>
        /// Host code to external code. VISA maps to VI, which the sale test expects both as a tag
        /// value and inside "TARJVI42".
        /// </summary>
        private readonly List<IMapeoCodigosSistema> mapeos = new List<IMapeoCodigosSistema>
        {
            new MapeoCodigosSistema { CodigoMileLio = "VISA", CodigoExterno = "VI" },
            new MapeoCodigosSistema { CodigoMileLio = "CHEQUE", CodigoExterno = "C" }
        };

        public InterfazObriliaTests()
        {
            // The variable is process-wide and is set again by every instance, so each test's
            // sends land in its own fresh temp file.
            Environment.SetEnvironmentVariable("CLISITEF_LOG", log);
            DbConnection sqlite = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection();
            sqlite.ConnectionString = "Data Source=" + baseDatos;
            conexion = new EntityConnection(sqlite);
            // The connection is opened only for the setup commands and closed again at the end, so
            // the calls under test receive it closed.
            conexion.Open();
            // The schema script must sit next to the test assembly. The inserted row pairs card
            // number 4321 with 450799, the value the sale test expects after tag 023 for the Visa
            // payment, whose NroTarjetaCredito is also 4321.
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Factura_Medio_Pago.sql"));
            foreach (string sql in new[] { schema, "INSERT INTO Factura_Medio_Pago VALUES ('Visa', '4321', '450799')" })
            {
                using (DbCommand command = conexion.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
            conexion.Close();
        }

        public void Dispose()
        {
            // The connection is disposed before the files are deleted, which releases the SQLite
            // database file first.
            conexion.Dispose();
            File.Delete(log);
            File.Delete(baseDatos);
        }

        private static FacturaMedioPago Efectivo(decimal monto) =>
            new FacturaMedioPago { TipoMPago = TipoMPago.Efectivo, Monto = monto, Descripcion = "Efectivo" };

        /// <summary>
        /// Card number 4321 matches the row inserted by the constructor. Debit or credit is the
        /// only thing the tests vary here.
        /// </summary>
        private static FacturaMedioPago Visa(decimal monto, bool debito) =>
            new FacturaMedioPago { TipoMPago = TipoMPago.TarjetaCredito, Monto = monto, Descripcion = "Visa", TarjetaCreditoCodigo = "VISA",
                                   TarjetaCreditoEsDebito = debito, NroTarjetaCredito = "4321", TarjetaCreditoCuotas = 1, NroAutorizacion = "987654" };

        /// <summary>
        /// The totals agree with each other: a net of 100 plus 21 tax gives 121, and the one line
        /// is 2 × 60.5 = 121. Serie "3" and number 42 reappear in the tags and payment IDs, and the
        /// date and time are expected as the eight- and six-digit values after tags 005 and 006.
        /// </summary>
        private static FacturaSelectionData Factura(bool devolucion, params FacturaMedioPago[] mediosPago) => new FacturaSelectionData
        {
            Referencia = "REF-42", SerieInterna = "3", NumeroInterno = 42, FechaDocumento = new DateTime(2026, 12, 13, 9, 30, 5),
            TipoDocumentoEsDevolucion = devolucion, TipoDocumentoArgentinaLetra = "B", TipoDocumentoModo = ModoTipoDocumento.Electronica,
            ImpuestoEmpresaTasa = 21, TotalImpuestos = 21, TotalNeto = 100, TotalFinalIVAIncl = 121,
            LineasReales = { new FacturaLinea { CodigoSKU = "SKU-1", TextoLinea = "Pintura", Cantidad = 2, PrecioLineaImpuestoInc = 60.5m,
                                                TotalLinea = 121, Impuesto = 21, TotalImpuesto = 21 } },
            IFacturaMediosPagoSinVales = mediosPago.ToList()
        };

        /// <summary>
        /// The payment-method mappings are the class list, and the rubros list is empty.
        /// </summary>
        private string ReportarVenta(FacturaSelectionData factura) =>
            interfaz.ReportarVenta(factura, false, Parametros, mapeos, new List<IMapeoCodigosSistema>(), conexion);

        /// <summary>Lo último enviado: los tags y el JSON del bloque ANF, cuyo largo se comprueba.</summary>
        private (string tags, JObject json) Enviado()
        {
            // The last log line is the latest send. "ANF" is followed by a five-digit length and
            // then the JSON, so a 17-character JSON would read "ANF00017{…}". The assert checks
            // that the prefix equals the JSON's real length, and everything before "ANF" is
            // returned as tags.
            string enviado = File.ReadAllLines(log).Last();
            int anf = enviado.IndexOf("ANF", StringComparison.Ordinal);
            string json = enviado.Substring(anf + 8);
            Assert.Equal(json.Length, int.Parse(enviado.Substring(anf + 3, 5)));
            return (enviado.Substring(0, anf), JObject.Parse(json));
        }

        [Fact]
        public void VentaConEfectivoYTarjetaEnviaTagsYJson()
        {
            // A sale returns the code name, a colon and 0.
            Assert.Equal("OBRILIA:0", ReportarVenta(Factura(false, Efectivo(21), Visa(100, false))));

            var (tags, json) = Enviado();
            // Tags are a three-digit number, a five-digit length and the value. "002" "00011"
            // carries the 11-digit CUIT, and "004" "00014" carries "00003-00000042": serie 3
            // padded to five digits, a dash, and number 42 padded to eight.
            Assert.StartsWith("00200011201234567890040001400003-00000042005000082026121300600006093005", tags);
            // Amounts are sent in cents with no separator, so 21 becomes "2100" (length 4) and 100
            // becomes "10000" (length 5). Cash gets the ID EFEC42 from the document number, and
            // Visa carries its mapped code VI.
            Assert.Contains("00900001N01300004210001400001E02500006EFEC42" +
                            "00700001C013000051000001400001T01500002VI", tags);
            // 450799 comes from the database row for card 4321, not from the invoice.
            Assert.Contains("02300006450799", tags);
            Assert.Contains("02500008TARJVI42", tags);
            var factura = json["Invoice"][0];
            Assert.Equal("SALE", (string)json["SaleTicketType"]);
            Assert.Equal("SKU-1", (string)factura["Products"][0]["ProductSKU"]);
            Assert.Equal("0.00", (string)factura["Products"][0]["DiscountAmount"]);
            Assert.Equal("21.00", (string)factura["IVA"][0]["Amount"]);
            // Payments keep the order in which they were given.
            Assert.Equal(new[] { "Efectivo", "Tarjeta de Credito" }, factura["PaymentValues"].Select(p => (string)p["Type"]));
        }

        [Fact]
        public void DevolucionConUnaTarjetaDeDebitoLlevaTipoVentaEnCabecera()
        {
            Assert.Equal("OBRILIA:0", ReportarVenta(Factura(true, Visa(121, true))));

            var (tags, json) = Enviado();
            // For a return paid by one debit card, tag 007 holds D and tag 009 holds A, and 121 is
            // sent as "12100".
            Assert.Contains("00600006093005" + "00700001D" + "00900001A" + "01300005121000140000", tags);
            // Splitting on "00700001" and skipping the first piece counts how often that tag
            // appears, and a single card payment gives exactly one.
            Assert.Single(tags.Split(new[] { "00700001" }, StringSplitOptions.None).Skip(1));
            Assert.Equal("RETURN", (string)json["SaleTicketType"]);
            // A return in Electronica mode is expected as NC_EFACTURA.
            Assert.Equal("NC_EFACTURA", (string)json["Invoice"][0]["InvoiceNumber"]["DocumentType"]);
            Assert.Equal("Tarjeta de Debito", (string)json["Invoice"][0]["PaymentValues"][0]["Type"]);
        }

        [Fact]
        public void ChequeConMapeoSeInformaComoCheque()
        {
            ReportarVenta(Factura(false, new FacturaMedioPago { TipoMPago = TipoMPago.Cheque, Monto = 121, Descripcion = "Cheque" }));

            var (tags, json) = Enviado();
            Assert.Contains("01400001C", tags);
            var pago = json["Invoice"][0]["PaymentValues"][0];
            Assert.Equal("Cheque", (string)pago["Type"]);
            // The payment ID is CHEQ followed by the document number 42.
            Assert.Equal("CHEQ42", (string)pago["PaymentID"]);
        }

        [Fact]
        public void AnulacionEnviaSoloElBloqueAnf()
        {
            // An annulment returns "0", not the "OBRILIA:0" of a sale, and works here without
            // mappings or a connection.
            Assert.Equal("0", interfaz.ReportarAnulacionFormulario("3", 77, default(CondicionIVA), false, DateTime.Now, Parametros, null, null, null));

            var (tags, json) = Enviado();
            // Nothing precedes "ANF", so only the JSON block is sent.
            Assert.Equal("", tags);
            Assert.Equal("CANCELLED", (string)json["SaleTicketType"]);
            var numero = json["Invoice"][0]["InvoiceNumber"];
            // Serie "3" is padded to five digits and 77 to eight.
            Assert.Equal("00003", (string)numero["FiscalPointSaleNumber"]);
            Assert.Equal("00000077", (string)numero["Number"]);
        }

        [Fact]
        public void CierreDeCajaNoDevuelveNada()
        {
            Assert.Null(interfaz.ReportarCierreCaja(null, Parametros, mapeos, null, conexion));
        }

        /// <summary>
        /// Inheriting FacturaMedioPago supplies Monto, and the IFacturaLinea members derive from
        /// it, so one object acts as both a payment and a line.
        /// </summary>
        private class LineaVale : FacturaMedioPago, IFacturaLinea
        {
            public string CodigoSKU => "VALE";
            public string TextoLinea => "Vale";
            public decimal Cantidad => 1;
            public decimal PrecioLineaImpuestoInc => Monto;
            public decimal Descuento => 0;
            public decimal TotalLinea => Monto;
            public decimal Impuesto => 0;
            public decimal TotalImpuesto => 0;
        }

        [Fact]
        public void ValeSeArmaConSuConstructorPublico()
        {
            // The cast to IFacturaLinea fixes which parameter type the call binds to, since the
            // object is also a payment. The 42 plays the role of the document number.
            var vale = new DTODataToSendMP((IFacturaLinea)new LineaVale { Monto = 50 }, mapeos, 42, conexion);

            Assert.Equal('O', vale.charPago);
            Assert.Equal("VALE42", vale.CodigoIdentificador);
            // Monto 50 is rendered with two decimals.
            Assert.Equal("50.00", vale.ValorTotal);
            Assert.Equal("Vale", new PaymentValuesJSON("20261213", "093005", vale).Type);
        }

        [Theory]
        [InlineData("", "No se definieron los parámetros requeridos por la interfaz")]
        [InlineData("CUIT=1|;|CUITISV=2|;|MerchantId=3|;|SitefIP=127.0.0.1|;|TerminalID=4",
                    "El parámetro StoreID definido para la interfaz no puede ser vacío.")]
        [InlineData("CUIT=1|;|CUITISV=2|;|MerchantId=3|;|SitefIP=127.0.0.1|;|StoreID=4",
                    "Ocurrió un error al inicializar CliSiTef CÓDIGO: 3")]
        public void ParametrosInvalidosSeRechazanConSuMensaje(string parametros, string mensaje)
        {
            // The annulment call is used because it needs no mappings or connection, so only
            // parameter checks can make it fail. StartsWith allows further text after the expected
            // message.
            var e = Assert.Throws<BusinessException>(() => interfaz.ReportarAnulacionFormulario("3", 77, default(CondicionIVA), false, DateTime.Now, parametros, null, null, null));
            Assert.StartsWith(mensaje, e.Message);
        }

        [Fact]
        public void SinMapeosDeMediosDePagoSeRechaza()
        {
            // The empty list goes in the payment-method mapping slot, and the rubros slot gets
            // null.
            var e = Assert.Throws<BusinessException>(() => interfaz.ReportarVenta(Factura(false, Efectivo(121)), false, Parametros,
                new List<IMapeoCodigosSistema>(), null, conexion));
            Assert.Equal("Mapeo de Rubros no puede ser vacío", e.Message);
        }

        [Fact]
        public void EnvioRechazadoPorCliSiTefSeInformaConLaReferencia()
        {
            var factura = Factura(false, Efectivo(121));
            // A line text of 100000 characters makes CliSiTef reject the send.
            factura.LineasReales[0].TextoLinea = new string('x', 100000);

            var e = Assert.Throws<BusinessException>(() => ReportarVenta(factura));
            Assert.Equal("Ocurrió un error al reportar a factura Ref: REF-42.", e.Message);
            // The outer message names the invoice's Referencia, and the CliSiTef response code
            // travels in the inner exception.
            Assert.Contains("RESPONSE ERROR: -41", e.InnerException.Message);
            // The log stays empty, so Enviado could not be used here, because Last() throws on a
            // file with no lines.
            Assert.Empty(File.ReadAllText(log));
        }
    }
}
