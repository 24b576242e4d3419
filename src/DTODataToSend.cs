/*
 * Turns an invoice and the parsed interface parameters into the flat values the SiTef tag string
 * and the JSON need. DTODataToSend holds the header fields and builds one DTODataToSendMP for each
 * payment line with a positive amount. Each line object works out its payment kind, card data,
 * identifiers and defaults in its constructor, reading the card BIN from the database through the
 * passed connection. CliSiTefFunctions and the JSON classes read these values and format them
 * further.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;

namespace InterfazObrilia
{
    public class DTODataToSend
    {
        public DTODataToSend(IFactura factura, InterfazObrilia.ObriliaParams parametros, List<IMapeoCodigosSistema> listaMapeosMP, DbConnection sql)
        {
            CodigoComercio = parametros.CUIT;
            // Example: SerieInterna "12" and NumeroInterno 345 give "00012-00000345"; longer
            // values are not cut.
            NroFactura = factura.SerieInterna.PadLeft(5, '0') + "-" + factura.NumeroInterno.ToString().PadLeft(8, '0');
            FechaTransaccion = factura.FechaDocumento.ToString(Utils.Constants.DATE_FORMAT);
            TiempoTransaccion = factura.FechaDocumento.ToString(Utils.Constants.TIME_FORMAT);
            // esVentaCredito looks at all payment lines, including those skipped below for a zero
            // or negative amount.
            TipoVenta = esVentaCredito(factura) ? Utils.Constants.TIPO_VENTA_CREDITO : Utils.Constants.TIPO_VENTA_DEBITO;
            OperacionFiscal = factura.TipoDocumentoEsDevolucion ? Utils.Constants.TIPO_OPERACION_ANULACION : Utils.Constants.TIPO_OPERACION_NORMAL;
            // SiTefCode and CodigoComercio come from MerchantId and CUIT, the same values
            // LoadInterfazObrilia reads from the parameters when it has no DTO.
            SiTefCode = parametros.MerchantId;
            Terminal = parametros.TerminalID;

            LineasMP = new List<DTODataToSendMP>();
            SqlConn = sql;
            foreach (var facturaMP in factura.IFacturaMediosPagoSinVales)
            {
                // Lines with a Monto of zero or less are dropped, so LineasMP may be empty; the
                // invoice number is passed as the id that ends each line's identifier.
                if (facturaMP.Monto > 0)
                {
                    LineasMP.Add(new DTODataToSendMP(facturaMP, listaMapeosMP,factura.NumeroInterno, sql));
                }
            }
        }

        private bool esVentaCredito(IFactura fact)
        {
            // True as soon as any line, of any payment type, has TarjetaCreditoEsDebito false. The
            // sale counts as debit only when every line is debit, which includes an invoice with
            // no lines.
            return fact.IFacturaMediosPagoSinVales.Where(x => !x.TarjetaCreditoEsDebito)
                                            .Any();
        }


        public string CodigoComercio { get; set; }
        public string NroFactura { get; set; }
        public string FechaTransaccion { get; set; }
        public string TiempoTransaccion { get; set; }
        public string TipoVenta { get; set; }
        public string OperacionFiscal { get; set; }
        public string SiTefCode { get; set; }
        public DbConnection SqlConn { get; set; }
        public string Terminal { get; set; }
        public List<DTODataToSendMP> LineasMP { get; set; }
    }

    public class DTODataToSendMP
    {
        //TABLAS DE MACHEO
        private const int dispositivoEntradaPOS = 1;
        private const int dispositivoEntradaComputadora = 2;
        private const int hostPostNet = 1;
        private const int hostPrisma = 2;

        // PARA LOS MEDIOS DE PAGO NORMALES
        public DTODataToSendMP(IFacturaMedioPago facturaMP, List<IMapeoCodigosSistema> listaMapeosMP, long id, DbConnection sqlConn)
        {
            // 'E' stays for cash and for any type other than card or cheque; those other types
            // also keep EsTarjeta false and start with a null CodigoIdentificador.
            this.charPago = 'E';

            if (facturaMP.TipoMPago == TipoMPago.TarjetaCredito)
            {
                this.EsTarjeta = true;
                this.charPago = 'T';
                this.CodigoIdentificador = "TARJ";
            }
            else if (facturaMP.TipoMPago == TipoMPago.Efectivo)
            {
                this.CodigoIdentificador = "EFEC";
            }
            else if(facturaMP.TipoMPago == TipoMPago.Cheque)
            {
                // Cheques are flagged as cards so they take the mapping and BIN path below and
                // send card tags.
                this.EsTarjeta = true;
                this.charPago = 'C';
            }
            this.EsDebito = facturaMP.TarjetaCreditoEsDebito;
            // Kept as a dot-decimal string, and formatted again in GenerateTAGSRepetidos.
            this.ValorTotal = string.Format(new CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", facturaMP.Monto);
            this.CuatroUltimosTarjeta = facturaMP.NroTarjetaCredito;

            // A missing card number becomes "1", so LengthString never receives null for tag 019.
            if (this.CuatroUltimosTarjeta == null)
            {
                this.CuatroUltimosTarjeta = "1";
            }
            this.Cuotas = facturaMP.TarjetaCreditoCuotas.ToString();
            this.DispositivoEntrada = dispositivoEntradaComputadora.ToString();
            this.Host = hostPostNet.ToString(); //  (OPCIONAL Y DEPRECADO)
            // Example: invoice 345 and authorization "A1" give "345A1"; cheques without a matching
            // mapping and non-card lines clear it later.
            this.Autorizacion = id.ToString() + facturaMP.NroAutorizacion;
            this.Propina = "0";
            this.Cashback = "0";
            this.Descripcion = facturaMP.Descripcion;
            this.CodTarjeta = "";
                        
            // TRAER LOS 6 PRIMEROS DIGITOS DE LA TARJETA --> SE USA BIN
            if (EsTarjeta)
            {
                // The mapping is looked up by card code before the cheque branch, so a cheque
                // whose code matches a mapping is handled like a card. When codes repeat, the
                // first match wins.
                IMapeoCodigosSistema codigoTarjeta = listaMapeosMP.Where(x => x.CodigoMileLio.Equals(facturaMP.TarjetaCreditoCodigo))
                    .FirstOrDefault();

                // GetBIN runs for both cards and cheques; a null or empty result falls back to
                // "111111".
                this.SeisPrimerosTarjeta = GetBIN(sqlConn, facturaMP);
                if (this.SeisPrimerosTarjeta == null || this.SeisPrimerosTarjeta == "")
                    this.SeisPrimerosTarjeta = "111111";

                if (codigoTarjeta != null)
                {
                    this.TipoPago = codigoTarjeta.CodigoExterno;
                    this.CodTarjeta = codigoTarjeta.CodigoExterno;
                    // Example: mapping "VI" and id 345 turn "TARJ" into "TARJVI345" once the id is
                    // appended below; for a cheque with a mapping, the null identifier becomes
                    // "VI345".
                    this.CodigoIdentificador += CodTarjeta;
                }
                else if (facturaMP.TipoMPago == TipoMPago.Cheque)
                {
                    // Requires listaMapeosMP to hold an entry with CodigoMileLio "CHEQUE"; its
                    // external code becomes the payment type.
                    this.TipoPago = listaMapeosMP.Where(x => x.CodigoMileLio.Equals("CHEQUE"))
                                                .FirstOrDefault().CodigoExterno;
                    CodigoIdentificador = "CHEQ";
                    this.Autorizacion = "";
                }
            }
            else
            {

                this.CodTarjeta = "";
                // Non-card lines keep a fixed type, a single instalment and no authorization, and
                // their card tags are not sent.
                this.TipoPago = "EF";
                this.Autorizacion = "";
                this.Cuotas = "1";
            }

            // Appending to a null identifier yields just the id, e.g. "345" for a payment type not
            // handled above.
            this.CodigoIdentificador += id.ToString();
            //chequeo si la divisa es distinta de argentina - e-commerce dolar
            if(facturaMP.MonedaCodigo == "USD")
            {
                this.enDolares = true;
            }
        }

        private string GetBIN(DbConnection db, IFacturaMedioPago factMP)
        {
            // ExecuteStoreQuery turns {0} and {1} into store parameters, so the values are not
            // spliced into the SQL text.
            string query = "SELECT Tarjeta_Credito_BIN FROM Factura_Medio_Pago WHERE Descripcion = {0} AND Tarjeta_Credito_Numero = {1}";
            // The connection must be an EntityConnection for ObjectContext to use it.
            var conn = db as System.Data.EntityClient.EntityConnection;
            using (var contextObj = new System.Data.Objects.ObjectContext(conn))
            {
                // A null description or card number is sent as an empty string; the first matching
                // BIN is returned, or null when no row matches.
                return contextObj.ExecuteStoreQuery<string>(query, factMP.Descripcion ?? "", factMP.NroTarjetaCredito ?? "").FirstOrDefault();
            }
        }


        // PARA LOS VALES REALES
        public DTODataToSendMP(IFacturaLinea lineaValeMP, List<IMapeoCodigosSistema> mapeoCodigosSistemas, long id, DbConnection sqlConn)
        {
            this.charPago = 'O';
            // Requires the line to also implement IFacturaMedioPago, since Monto is read through
            // this cast.
            IFacturaMedioPago facturaMP = lineaValeMP as IFacturaMedioPago;
            this.ValorTotal = string.Format(new CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", facturaMP.Monto);
            this.CuatroUltimosTarjeta = "";
            this.Cuotas = "1";
            this.DispositivoEntrada = dispositivoEntradaComputadora.ToString();
            this.Host = hostPostNet.ToString(); //  (OPCIONAL Y DEPRECADO)
            // Voucher lines keep EsTarjeta false, so these card-style values stay in the DTO and
            // are not written as card tags.
            this.SeisPrimerosTarjeta = "00000";
            this.Autorizacion = "";
            this.CodigoIdentificador = "VALE"+id.ToString();
            this.Propina = "0";
            this.Cashback = "0";
            this.Descripcion = "Vale";
            this.CodTarjeta = "";
            this.TipoPago = "O";
            this.esVale = true;
        }

        public bool enDolares { get; set; }
        public bool EsDebito { get; set; }
        public bool esVale { get; set; }
        public char charPago { get; set; }
        public bool EsTarjeta { get; set; }
        public string ValorTotal { get; set; }
        public string TipoPago { get; set; } // TIP
        public string CodTarjeta { get; set; }
        public string CuatroUltimosTarjeta { get; set; }
        public string Cuotas { get; set; }
        public string DispositivoEntrada { get; set; }
        public string Host { get; set; }
        public string SeisPrimerosTarjeta { get; set; }
        public string Autorizacion { get; set; }
        public string CodigoIdentificador { get; set; }
        public string Propina { get; set; }
        public string Cashback { get; set; }
        public string Descripcion { get; set; }


    }
}
