/*
 * Describes the JSON that RutinaPagoCliSiTef and ReportarAnulacionFormulario serialize with
 * Newtonsoft.Json into the ANF tag. Each class has one constructor for a sale, filled from the
 * invoice and its DTO. The other constructor is for a cancellation, filled with the series, number
 * and date plus zero or empty placeholders. Property names become JSON keys, so renaming a
 * property changes what is sent. Amounts are strings with two decimals, formatted in the culture
 * from CULTURE_INFO_ENUS, which keeps the separator independent of the machine culture.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Globalization;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;
using MileLio.Entities;

//   INTERFAZ OBRILIA
//   JSON generation schema

namespace InterfazObrilia
{
    /// <summary>
    /// Root object; both constructors put exactly one invoice in each message.
    /// </summary>
    class ObriliaJSON
    {

        public ObriliaJSON(IFactura factura, DTODataToSend dTO)
        {
            this.SEVersion = new SEVersionJSON();
            this.Merchant = new MerchantJSON(dTO);
            // For a sale, MerchantId carries the CUIT held in CodigoComercio, while the
            // cancellation constructor receives the MerchantId parameter.
            this.MerchantId = dTO.CodigoComercio;
            this.Terminal = dTO.Terminal;
            // Returns use the return ticket type; cancellations get a third type in the other
            // constructor.
            if (!factura.TipoDocumentoEsDevolucion) this.SaleTicketType = Utils.Constants.COD_SALE_TICKET_TYPE;
            else this.SaleTicketType = Utils.Constants.COD_RETURN_TICKET_TYPE;

            this.Invoice = new List<InvoiceJSON>() { new InvoiceJSON(factura, dTO)  };
        }

        public ObriliaJSON(string serie, string numero, string sitefcode, string merchantid, string documentmerchant, 
                        string terminal, bool esDevolucion, DateTime fechaAnulacion)
        {
            this.SEVersion = new SEVersionJSON();
            this.Merchant = new MerchantJSON(sitefcode, documentmerchant);
            this.MerchantId = merchantid;
            this.Terminal = terminal;
            // Every cancellation uses the cancelled type, whether or not the document was a
            // return; the return flag only changes DocumentType in InvoiceNumberJSON.
            this.SaleTicketType = Utils.Constants.COD_CANCELLED_TICKET_TYPE;

            this.Invoice = new List<InvoiceJSON>() { new InvoiceJSON(serie, numero, esDevolucion, fechaAnulacion) };
        }

        public SEVersionJSON SEVersion { get; set; }
        public MerchantJSON Merchant { get; set; }
        public string MerchantId { get; set; }
        public string Terminal { get; set; }
        public string SaleTicketType { get; set; }
        public List<InvoiceJSON> Invoice { get; set; }
    }


    public class SEVersionJSON
    {
        public SEVersionJSON()
        {
            // Fixed schema version, sent with every message.
            this.Number = "2";
        }

        public string Number { get; set; }
    }

    public class MerchantJSON
    {
        public MerchantJSON(DTODataToSend dto)
        {
            this.SiTefCode = dto.SiTefCode;
            this.DocumentMerchant = dto.CodigoComercio;
            // Both constructors mark the merchant document as a CUIT.
            this.DocumentMerchantType = Utils.Constants.DOCUMENT_MERCHANT_TYPE_CUIT;
        }

        public MerchantJSON(string sitefcode, string documentmerchant)
        {
            this.SiTefCode = sitefcode;
            this.DocumentMerchant = documentmerchant;
            this.DocumentMerchantType = Utils.Constants.DOCUMENT_MERCHANT_TYPE_CUIT;
        }

        public string SiTefCode { get; set; }
        public string DocumentMerchant { get; set; }
        public string DocumentMerchantType { get; set; }
    }

    public class InvoiceJSON
    {
        public InvoiceJSON(IFactura fact, DTODataToSend dto)
        {
            this.InvoiceNumber = new InvoiceNumberJSON(fact);
            this.Date = dto.FechaTransaccion;
            this.Time = dto.TiempoTransaccion;
            this.PriceList = Utils.Constants.PRICE_LIST_TYPE_PUBLICO;
            this.Customer = new CustomerJSON();

            // Productos de la transaccion
            this.Products = new List<ProductsJSON>();

            // Tax below 0.01 sends a zero rate and a zero amount; otherwise the company rate and
            // the invoice tax total go into the single IVA entry, e.g. rate 21 gives "21.00".
            IVAJSON iva = new IVAJSON()
            {
                Percentage = string.Format(new CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", fact.TotalImpuestos < 0.01m ? 0d : fact.ImpuestoEmpresaTasa),
                AmountDecimal = fact.TotalImpuestos < 0.01m ? 0m : fact.TotalImpuestos
            };
              
            // lineas de la facutra
            foreach(IFacturaLinea linea in fact.LineasReales)
            {
                // One product entry for each real line of the invoice, in invoice order.
                ProductsJSON producto = new ProductsJSON(linea);
                this.Products.Add(producto);
            }

            this.IVA = new List<IVAJSON>();
            this.IVA.Add(iva);

            // medios de pago de la compra
            this.PaymentValues = new List<PaymentValuesJSON>();
            foreach (DTODataToSendMP dTOMP in dto.LineasMP)
            {
                // Payment entries follow LineasMP, so lines dropped for a non-positive amount are
                // missing here too; each entry carries the invoice date and time.
                PaymentValuesJSON dTOMPJSON = new PaymentValuesJSON(dto.FechaTransaccion, dto.TiempoTransaccion, dTOMP);
                this.PaymentValues.Add(dTOMPJSON);
            }

            // A net total below 0.01 is sent as "0.01", never as zero; 150.5 gives "150.50".
            this.SubTotal = string.Format(new CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", fact.TotalNeto < 0.01m ? 0.01m : fact.TotalNeto);
            this.DiscountPercentage = string.Format(new CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", fact.DescuentoTotalPorcentaje);
            // DiscountAmount is taken from TotalDescuentos only when a percentage discount exists;
            // otherwise it is "0" even if TotalDescuentos is not zero.
            if (fact.DescuentoTotalPorcentaje > 0)
            {
                this.DiscountAmount = string.Format(new CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", fact.TotalDescuentos);
            }
            else
            {
                this.DiscountAmount = "0";
            }
            this.OtherTaxes = "0"; // OPCIONAL

            // AmountTotal is the tax-inclusive total, e.g. 181.5 gives "181.50".
            this.AmountTotal = string.Format(new CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", fact.TotalFinalIVAIncl);
        }

        public InvoiceJSON(string serie, string numero, bool esDevolucion, DateTime fecha)
        {
            this.InvoiceNumber = new InvoiceNumberJSON(serie, numero, esDevolucion);
            this.Date = fecha.ToString(Utils.Constants.DATE_FORMAT);
            this.Time = fecha.ToString(Utils.Constants.TIME_FORMAT);
            // Cancellations send empty or zero values plus one default-built product, payment and
            // IVA entry, so no list is empty.
            this.PriceList = "";
            this.Customer = new CustomerJSON();
            this.Products = new List<ProductsJSON>() { new ProductsJSON() };
            this.PaymentValues = new List<PaymentValuesJSON>() { new PaymentValuesJSON() };
            this.SubTotal = "0";
            this.DiscountPercentage = "0";
            this.DiscountAmount = "0";
            this.IVA = new List<IVAJSON>() { new IVAJSON() };
            this.OtherTaxes = "0";
            this.AmountTotal = "0";
        }
        
        public InvoiceNumberJSON InvoiceNumber { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string PriceList { get; set; }
        public CustomerJSON Customer { get; set; }
        public List<ProductsJSON> Products { get; set; }
        public List<PaymentValuesJSON> PaymentValues { get; set; }
        public string SubTotal { get; set; }
        public string DiscountPercentage { get; set; }
        public string DiscountAmount { get; set; }
        public List<IVAJSON> IVA { get; set; }
        public string OtherTaxes { get; set; }
        public string AmountTotal { get; set; }
    }

    public class InvoiceNumberJSON
    {
        public InvoiceNumberJSON(IFactura fact)
        {
            // Requires fact to be a FacturaSelectionData; any other IFactura implementation makes
            // this cast throw InvalidCastException.
            this.Type = ((FacturaSelectionData)fact).TipoDocumentoArgentinaLetra;
            // Same padding as NroFactura: "12" and 345 give "00012" and "00000345".
            this.FiscalPointSaleNumber = fact.SerieInterna.PadLeft(5, '0');
            this.Number = fact.NumeroInterno.ToString().PadLeft(8, '0');

            this.InvoiceDeliveryMethod = GetDocumentType(fact.TipoDocumentoModo);
            this.DocumentType = fact.TipoDocumentoEsDevolucion ? Utils.Constants.TIPO_DOCUMENTO_NC_EFACTURA : Utils.Constants.TIPO_DOCUMENTO_EFACTURA;
        }

        public InvoiceNumberJSON(string serie, string numero, bool esDevolucion)
        {
            // Cancellations always report invoice type B and the fiscal delivery method.
            this.Type = Utils.Constants.INVOICE_TYPE_B;
            this.FiscalPointSaleNumber = serie.PadLeft(5, '0');
            this.Number = numero.PadLeft(8, '0');
            this.InvoiceDeliveryMethod = Utils.Constants.INVOICE_DELIVERY_METHOD_FISCAL;
            this.DocumentType = Utils.Constants.TIPO_DOCUMENTO_EFACTURA;
            if (esDevolucion) this.DocumentType = Utils.Constants.TIPO_DOCUMENTO_NC_EFACTURA;
        }

        private string GetDocumentType(ModoTipoDocumento modo)
        {
            // Relies on enum order: every mode from Electronica to ElectronicaExportacion,
            // inclusive, counts as electronic, Manual is manual, and anything else falls to the
            // fiscal printer.
            if (modo >= ModoTipoDocumento.Electronica && modo <= ModoTipoDocumento.ElectronicaExportacion) return Utils.Constants.DOCUMENT_TYPE_ELECTRONIC_INVOICE;
            else if (modo == ModoTipoDocumento.Manual) return Utils.Constants.DOCUMENT_TYPE_MANUAL_INVOICE;
            else return Utils.Constants.DOCUMENT_TYPE_FISCAL_PRINTER;
        }

        public string Type { get; set; }
        public string FiscalPointSaleNumber { get; set; }
        public string Number { get; set; }
        public string InvoiceDeliveryMethod { get; set; }
        public string DocumentType { get; set; }
    }

    public class CustomerJSON
    {
        public CustomerJSON()
        {
            // Sent as empty strings rather than null, so the customer object always carries its
            // four keys with empty values.
            this.Name = "";
            this.FiscalSituation = "";
            this.DocumentType = "";
            this.Number = "";
        }

        public string Name { get; set; }
        public string FiscalSituation { get; set; }
        public string DocumentType { get; set; }
        public string Number { get; set; }
    }
}
