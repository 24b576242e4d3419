using MileLio.Commons.Interfaces;

namespace InterfazObrilia
{
    /// <summary>
    /// VAT entry for one invoice line; the decimal amount is kept so callers can add to it before
    /// it is formatted.
    /// </summary>
    public class IVAJSON
    {
        /// <summary>
        /// Porcentaje del impuesto IVA para la linea de artículo en cuestión
        /// </summary>
        public string Percentage { get; set; }

        /// <summary>
        /// Monto total del pago en IVA de la línea en cuestión
        /// </summary>
        public string Amount
        {
            // Formatted on each read, so changes to AmountDecimal show up in the serialized text,
            // e.g. 21.005m gives "21.01" or "21.00" depending on midpoint rounding.
            get
            {
                return string.Format(new System.Globalization.CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", this.AmountDecimal);
            }
        }

        /// <summary>
        /// Constructor del detalle de impuestos de la línea de factura
        /// </summary>
        /// <param name="line">Datos de la línea de factura de donde calcular detalle de impuestos</param>
        public IVAJSON(IFacturaLinea line)
        {
            this.Percentage = string.Format(new System.Globalization.CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", line.Impuesto);
            this.AmountDecimal = line.TotalImpuesto;
        }

        /// <summary>
        /// Constructor base (seteo de impuestos de la línea de factura)
        /// </summary>
        public IVAJSON()
        {
            this.Percentage = "0";
            this.AmountDecimal = 0;
        }

        /// <summary>
        /// Also public, so the serializer writes it as a numeric field next to Amount unless it is
        /// excluded elsewhere.
        /// </summary>
        public decimal AmountDecimal { get; set; }
    }
}
