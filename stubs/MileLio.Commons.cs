// Stand-in for the host program's assemblies (MileLio.Commons and MileLio.InterfacesShopping):
// only the members that InterfazObrilia uses. The host itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.Data.Common;
using MileLio.Commons.Exceptions;
using MileLio.Entities;

namespace MileLio.Commons.Interfaces
{
    /// <summary>
    /// Lo que el programa anfitrión llama después de cada documento.
    /// </summary>
    public interface IShopping
    {
        string ReportarVenta(IFactura factura, bool isRollbackFactura, string parameters,
            List<IMapeoCodigosSistema> listaMapeosMP, List<IMapeoCodigosSistema> listaMapeosRubros,
            DbConnection sqlConnection);

        string ReportarAnulacionFormulario(string serie, long numero,
            CondicionIVA condIVa, bool esDevolucion, DateTime fechaAnulacion, string parameters,
            List<IMapeoCodigosSistema> listaMapeosMP, List<IMapeoCodigosSistema> listaMapeosRubros,
            DbConnection sqlConnection);

        string ReportarCierreCaja(IArqueoCaja arqueo, string parameters, List<IMapeoCodigosSistema> listaMapeosMP,
            List<IMapeoCodigosSistema> listaMapeosRubros, DbConnection sqlConnection);
    }

    public interface IExtension
    {
        string CodeName { get; }
        bool ImprimirResultadoEnFactura { get; }
    }

    public interface IFactura
    {
        string Referencia { get; }
        string SerieYNroInterno { get; }
        string SerieInterna { get; }
        long NumeroInterno { get; }
        DateTime FechaDocumento { get; }
        bool TipoDocumentoEsDevolucion { get; }
        ModoTipoDocumento TipoDocumentoModo { get; }
        double ImpuestoEmpresaTasa { get; }
        decimal TotalImpuestos { get; }
        decimal TotalNeto { get; }
        decimal DescuentoTotalPorcentaje { get; }
        decimal TotalDescuentos { get; }
        decimal TotalFinalIVAIncl { get; }
        IEnumerable<IFacturaLinea> LineasReales { get; }
        IEnumerable<IFacturaMedioPago> IFacturaMediosPagoSinVales { get; }
    }

    public interface IFacturaLinea
    {
        string CodigoSKU { get; }
        string TextoLinea { get; }
        decimal Cantidad { get; }
        decimal PrecioLineaImpuestoInc { get; }
        decimal Descuento { get; }
        decimal TotalLinea { get; }
        decimal Impuesto { get; }
        decimal TotalImpuesto { get; }
    }

    public enum TipoMPago
    {
        Efectivo,
        TarjetaCredito,
        Cheque
    }

    public interface IFacturaMedioPago
    {
        TipoMPago TipoMPago { get; }
        decimal Monto { get; }
        string Descripcion { get; }
        string MonedaCodigo { get; }
        string TarjetaCreditoCodigo { get; }
        bool TarjetaCreditoEsDebito { get; }
        string NroTarjetaCredito { get; }
        int TarjetaCreditoCuotas { get; }
        string NroAutorizacion { get; }
    }

    public interface IMapeoCodigosSistema
    {
        string CodigoMileLio { get; }
        string CodigoExterno { get; }
    }

    public interface IArqueoCaja
    {
    }
}

namespace MileLio.Commons.Utils
{
    public static class StringUtils
    {
        public static bool IsNullOrWhiteSpace(string valor)
        {
            return string.IsNullOrWhiteSpace(valor);
        }

        public static string FormatString(string formato, params object[] valores)
        {
            return string.Format(formato, valores);
        }
    }

    public static class LogHelper
    {
        public static void LogInterfaceMessage(string mensaje)
        {
            Console.WriteLine(mensaje);
        }
    }
}

namespace MileLio.Commons.Exceptions
{
    public enum ExceptionType
    {
        Error
    }

    public class BusinessException : Exception
    {
        public BusinessException(string message, ExceptionType tipo, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

namespace MileLio.Commons.Properties
{
    public static class ParametrosValues
    {
        public const string EXEC_PROG_AFTER_FACTURA_Obrilia = "OBRILIA";
    }
}

namespace MileLio.InterfacesShopping.Utils
{
    public static class InterfazUtils
    {
        public static void ThrowBusinessException(string mensaje)
        {
            throw new BusinessException(mensaje, ExceptionType.Error);
        }

        public static void ThrowBusinessException(Exception e, string mensaje)
        {
            throw new BusinessException(mensaje, ExceptionType.Error, e);
        }
    }
}
