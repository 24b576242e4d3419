using System;

namespace InterfazObrilia
{
    /// <summary>
    /// Payment entry for the report; Type is chosen by later checks overriding earlier ones.
    /// </summary>
    public class PaymentValuesJSON
    {
        /// <summary>
        /// Código de medio de pago
        /// </summary>
        public string PaymentCode { get; set; }

        /// <summary>
        /// Descripción del medio de pago
        /// </summary>
        public string PaymentDescription { get; set; }

        /// <summary>
        /// Tipo de tarjeta del medio de pago
        /// </summary>
        public string CardBrand { get; set; }

        /// <summary>
        /// Fecha en que se efectuó el pago
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Hora en que se efectuó el pago
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// Tipo de resultado del aprobador de medios de pago
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Tipo de moneda del medio de pago
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Monto del medio de pago
        /// </summary>
        public string Amount { get; set; }

        /// <summary>
        /// NSU de la operación
        /// </summary>
        public string NSUSiTef { get; set; }

        /// <summary>
        /// Codigo de identificador de la operación según si es pagado con vale o cheque
        /// </summary>
        public string PaymentID { get; set; }

        /// <summary>
        /// Generador de Medio de Pago para archivo JSON de la factura
        /// </summary>
        /// <param name="fechatrans">Fecha de la transacción</param>
        /// <param name="tiempotrans">Hora de la transacción</param>
        /// <param name="dtoMP">Datos del medio de pago</param>
        public PaymentValuesJSON(String fechatrans, String tiempotrans, DTODataToSendMP dtoMP)
        {
            this.PaymentCode = dtoMP.TipoPago;
            this.PaymentDescription = dtoMP.Descripcion;
            // A null card code becomes an empty string, so CardBrand is never null.
            this.CardBrand = (dtoMP.CodTarjeta != null) ? dtoMP.CodTarjeta : "";
            this.Date = fechatrans;
            this.Time = tiempotrans;
            // A null card code counts as not equal to "" here, so it yields credit card rather
            // than cash.
            this.Type = (dtoMP.CodTarjeta != "")? Utils.Constants.TIPO_MEDIO_PAGO_TC: Utils.Constants.TIPO_MEDIO_PAGO_EF;
            // Override precedence: debit card, then voucher, then cheque code "C"; the last match
            // wins, so a cheque payment is always reported as cheque.
            if (dtoMP.EsTarjeta && dtoMP.EsDebito)
                this.Type = Utils.Constants.TIPO_MEDIO_PAGO_TD;
            if (dtoMP.esVale)
                this.Type = Utils.Constants.TIPO_MEDIO_PAGO_VALE;
            if (dtoMP.TipoPago == "C")
                this.Type = Utils.Constants.TIPO_MEDIO_PAGO_CH;
            // Symbol is only ever the dollar or peso code, driven by the dollar flag alone.
            if (dtoMP.enDolares)
                this.Symbol = Utils.Constants.COD_MONEDA_DOLARES;
            else
                this.Symbol = Utils.Constants.COD_MONEDA_PESOS;
            // Amount is copied as given, without the two-decimal en-US formatting used for
            // products.
            this.Amount = dtoMP.ValorTotal;
            // NSUSiTef is always sent empty from this constructor.
            this.NSUSiTef = "";
            this.PaymentID = dtoMP.CodigoIdentificador;
        }

        /// <summary>
        /// Generador seteo sobre Medio de Pago para archivo JSON de la factura
        /// </summary>
        public PaymentValuesJSON()
        {
            this.PaymentCode = "";
            this.PaymentDescription = "";
            this.CardBrand = "";
            // Date and Time default to "0" rather than formatted values; Symbol defaults to pesos.
            this.Date = "0";
            this.Time = "0";
            this.Type = "";
            this.Symbol = Utils.Constants.COD_MONEDA_PESOS;
            this.Amount = "0";
            this.NSUSiTef = "";
            this.PaymentID = "0";
        }
    }
}
