using MileLio.Commons.Interfaces;

namespace InterfazObrilia
{
    /// <summary>
    /// Text-only product entry for the JSON report; every amount is held as a string, so the
    /// serializer writes whatever formatting the constructor applied.
    /// </summary>
    public class ProductsJSON
    {
        /// <summary>
        /// Código SKU del producto que se esta vendiendo
        /// </summary>
        public string ProductSKU { get; set; }

        /// <summary>
        /// Descripción del producto
        /// </summary>
        public string ProductDescription { get; set; }

        /// <summary>
        /// Cantidad del producto vendido
        /// </summary>
        public string Quantity { get; set; }

        /// <summary>
        /// Precio individual de venta del producto
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// Porcentaje de descuento aplicado en la venta del producto
        /// </summary>
        public string DiscountPercentage { get; set; }

        /// <summary>
        /// Monto de precio descontado en la venta del producto
        /// </summary>
        public string DiscountAmount { get; set; }

        /// <summary>
        /// Monto abonado de productos vendidos de cierto SKU
        /// </summary>
        public string Amount { get; set; }

        /// <summary>
        /// Generador de Producto para archivo JSON del producto segun la linea de la factura
        /// </summary>
        /// <param name="line">Linea de la factura</param>
        public ProductsJSON(IFacturaLinea line)
        {
            this.ProductSKU = line.CodigoSKU;
            this.ProductDescription = line.TextoLinea;
            // Quantity uses the current culture and no fixed decimals, unlike the amounts below.
            this.Quantity = line.Cantidad.ToString();
            // The en-US culture forces a dot decimal separator whatever the machine culture is,
            // e.g. 1234.5 becomes "1234.50" with no grouping.
            this.Price = string.Format(new System.Globalization.CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", line.PrecioLineaImpuestoInc);
            this.DiscountPercentage = string.Format(new System.Globalization.CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", line.Descuento);
            // Discount amount is the tax-included unit price times the quantity minus the line
            // total, e.g. 2 x 121.00 - 217.80 = 24.20; it comes out negative if the total is higher.
            decimal importeDescuento = line.PrecioLineaImpuestoInc * line.Cantidad - line.TotalLinea;
            this.DiscountAmount = string.Format(new System.Globalization.CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", importeDescuento);
            this.Amount = string.Format(new System.Globalization.CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", line.TotalLinea);
        }

        /// <summary>
        /// Generador seteo sobre Producto para archivo JSON del producto segun la linea de la factura
        /// </summary>
        public ProductsJSON()
        {
            // Empty and zero defaults let a deserialized or blank entry serialize without nulls.
            this.ProductSKU = "";
            this.ProductDescription = "";
            this.Quantity = "0";
            this.Price = "0";
            this.DiscountPercentage = "0";
            this.DiscountAmount = "0";
            this.Amount = "0";
        }
    }
}
