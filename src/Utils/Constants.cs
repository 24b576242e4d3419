/*
 * Holds the fixed strings that the invoice JSON classes write out. PaymentValuesJSON picks its
 * payment type label and its currency symbol from here, and the product and tax classes format
 * their amounts with the en-US culture. The remaining codes name ticket, document, invoice and
 * operation types.
 */
namespace InterfazObrilia.Utils
{
    public static class Constants
    {
        public const string COD_SALE_TICKET_TYPE = "SALE";
        public const string COD_RETURN_TICKET_TYPE = "RETURN";
        public const string COD_CANCELLED_TICKET_TYPE = "CANCELLED";
        public const string DOCUMENT_MERCHANT_TYPE_CUIT = "CUIT";
        public const string PRICE_LIST_TYPE_PUBLICO = "Publico";
        /// <summary>
        /// These are custom .NET date and time patterns: yyyyMMdd gives eight digits, and HHmmss
        /// gives a six-digit 24-hour time.
        /// </summary>
        public const string DATE_FORMAT = "yyyyMMdd";
        public const string TIME_FORMAT = "HHmmss";
        /// <summary>
        /// Culture whose dot decimal separator the amounts are formatted with.
        /// </summary>
        public const string CULTURE_INFO_ENUS = "en-US";
        public const string TIPO_VENTA_CREDITO = "C";
        public const string TIPO_VENTA_DEBITO = "D";
        public const string TIPO_OPERACION_NORMAL = "N";
        public const string TIPO_OPERACION_ANULACION = "A";
        public const string TIPO_DOCUMENTO_EFACTURA = "EFACTURA";
        public const string TIPO_DOCUMENTO_NC_EFACTURA = "NC_EFACTURA";
        public const string INVOICE_DELIVERY_METHOD_FISCAL = "FISCAL_PRINTER";
        public const string DOCUMENT_TYPE_ELECTRONIC_INVOICE = "ELECTRONIC_INVOICE";
        public const string DOCUMENT_TYPE_MANUAL_INVOICE = "MANUAL_INVOICE";
        public const string DOCUMENT_TYPE_FISCAL_PRINTER = "FISCAL_PRINTER";
        public const string INVOICE_TYPE_B = "B";
        public const string INVOICE_TYPE_A = "A";
        /// <summary>
        /// PaymentValuesJSON first chooses credit card or cash, then applies the debit, voucher and
        /// check labels in that order, so payment code "C" always ends as Cheque.
        /// </summary>
        public const string TIPO_MEDIO_PAGO_TC = "Tarjeta de Credito";
        public const string TIPO_MEDIO_PAGO_EF = "Efectivo";
        public const string TIPO_MEDIO_PAGO_TD = "Tarjeta de Debito";
        public const string TIPO_MEDIO_PAGO_VALE = "Vale";
        public const string TIPO_MEDIO_PAGO_CH = "Cheque";
        /// <summary>
        /// Pesos is used unless the payment is flagged as dollars, and it is also what the
        /// parameterless constructor sets.
        /// </summary>
        public const string COD_MONEDA_PESOS = "$";
        public const string COD_MONEDA_DOLARES = "USD$";
    }
}
