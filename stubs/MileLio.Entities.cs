// Stand-in for the host program's entities (MileLio.Entities): the invoice that the host hands
// to InterfazObrilia, as plain classes that the host's part (the example, the tests) fills.
using System;
using System.Collections.Generic;
using MileLio.Commons.Interfaces;

namespace MileLio.Entities
{
    public enum CondicionIVA
    {
    }

    public enum ModoTipoDocumento
    {
        Manual,
        ControladorFiscal,
        Electronica,
        ElectronicaExportacion
    }

    public class FacturaSelectionData : IFactura
    {
        public string Referencia { get; set; }
        public string SerieYNroInterno => SerieInterna + "-" + NumeroInterno;
        public string SerieInterna { get; set; }
        public long NumeroInterno { get; set; }
        public DateTime FechaDocumento { get; set; }
        public bool TipoDocumentoEsDevolucion { get; set; }
        public string TipoDocumentoArgentinaLetra { get; set; }
        public ModoTipoDocumento TipoDocumentoModo { get; set; }
        public double ImpuestoEmpresaTasa { get; set; }
        public decimal TotalImpuestos { get; set; }
        public decimal TotalNeto { get; set; }
        public decimal DescuentoTotalPorcentaje { get; set; }
        public decimal TotalDescuentos { get; set; }
        public decimal TotalFinalIVAIncl { get; set; }
        public List<FacturaLinea> LineasReales { get; set; } = new List<FacturaLinea>();
        public List<FacturaMedioPago> IFacturaMediosPagoSinVales { get; set; } = new List<FacturaMedioPago>();

        IEnumerable<IFacturaLinea> IFactura.LineasReales => LineasReales;
        IEnumerable<IFacturaMedioPago> IFactura.IFacturaMediosPagoSinVales => IFacturaMediosPagoSinVales;
    }

    public class FacturaLinea : IFacturaLinea
    {
        public string CodigoSKU { get; set; }
        public string TextoLinea { get; set; }
        public decimal Cantidad { get; set; }
        public decimal PrecioLineaImpuestoInc { get; set; }
        public decimal Descuento { get; set; }
        public decimal TotalLinea { get; set; }
        public decimal Impuesto { get; set; }
        public decimal TotalImpuesto { get; set; }
    }

    public class FacturaMedioPago : IFacturaMedioPago
    {
        public TipoMPago TipoMPago { get; set; }
        public decimal Monto { get; set; }
        public string Descripcion { get; set; }
        public string MonedaCodigo { get; set; }
        public string TarjetaCreditoCodigo { get; set; }
        public bool TarjetaCreditoEsDebito { get; set; }
        public string NroTarjetaCredito { get; set; }
        public int TarjetaCreditoCuotas { get; set; }
        public string NroAutorizacion { get; set; }
    }

    public class MapeoCodigosSistema : IMapeoCodigosSistema
    {
        public string CodigoMileLio { get; set; }
        public string CodigoExterno { get; set; }
    }
}
