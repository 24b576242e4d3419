/*
 * Entry point of the Obrilia interface. ReportarVenta sends a sale with header tags, payment
 * blocks and JSON, ReportarAnulacionFormulario sends a cancellation as a JSON-only ANF tag, and
 * ReportarCierreCaja does nothing. Both report methods first parse the parameter string into
 * ObriliaParams, whose constructor validates it and configures the native CliSiTef library, and
 * only then send through CliSiTefFunctions. LoadInterfazObrilia copies merchant values into static
 * fields, which the cancellation path reads to build its JSON.
 */
using MileLio.Commons.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Properties;
using MileLio.Commons.Utils;
using MileLio.Entities;
using Newtonsoft.Json;
using InterfazUtils = MileLio.InterfacesShopping.Utils.InterfazUtils;


namespace InterfazObrilia
{
    public class InterfazObrilia : IShopping, IExtension
    {
        public string CodeName => ParametrosValues.EXEC_PROG_AFTER_FACTURA_Obrilia;
        public bool ImprimirResultadoEnFactura => true;

        /// <summary>
        /// These static fields are shared by all instances and calls. LoadInterfazObrilia sets
        /// them again before each report.
        /// </summary>
        private static string SiTefCode { get; set; }
        private static string DocumentMerchant { get; set; }
        private static string MerchantID { get; set; }
        private static string Terminal { get; set; }

        public string ReportarAnulacionFormulario(string serie, long numero,
            CondicionIVA condIVa, bool esDevolucion, DateTime fechaAnulacion, string parameters,
            List<IMapeoCodigosSistema> listaMapeosMP, List<IMapeoCodigosSistema> listaMapeosRubros,
            DbConnection sqlConnection)
        {
            // Parsing also configures the library, so it must run before the send below.
            ObriliaParams parametros = new ObriliaParams(parameters);
            // Without a DTO, the statics come straight from the parameters: SiTefCode from
            // MerchantId and DocumentMerchant from CUIT.
            LoadInterfazObrilia(null, parametros);

            // The cancellation JSON needs only the series, number, merchant data, return flag and
            // date; the invoice itself is not loaded.
            ObriliaJSON json = new ObriliaJSON(serie, numero.ToString(), SiTefCode, MerchantID, DocumentMerchant, Terminal, esDevolucion, fechaAnulacion);
            string jsonString = JsonConvert.SerializeObject(json);

            string jsonLength = CliSiTefFunctions.LengthString(jsonString);
            // Unlike a sale, no header or payment tags precede the ANF tag.
            string tag = "ANF" + jsonLength + jsonString;

            int response = CliSiTefFunctions.EnviaInformacoesSiTef(tag, "0");

            if (response != 0) InterfazUtils.ThrowBusinessException("Mapeo de Rubros no puede ser vacío");

            // Returns the library code as text, "0" after a successful send, without the
            // "OBRILIA:" prefix used for sales.
            return response.ToString();
        }

        public string ReportarCierreCaja(IArqueoCaja arqueo, string parameters, List<IMapeoCodigosSistema> listaMapeosMP, List<IMapeoCodigosSistema> listaMapeosRubros, DbConnection sqlConnection)
        {
            // Cash closing is not reported; the result is always null.
            return null;
        }

        public string ReportarVenta(IFactura factura, bool isRollbackFactura, string parameters,
            List<IMapeoCodigosSistema> listaMapeosMP, List<IMapeoCodigosSistema> listaMapeosRubros,
            DbConnection sqlConnection)
        {
            // An empty string still leads to the missing-parameters exception in ObriliaParams.
            if (parameters == null) parameters = "";
            // Parsing comes before the mapping check, so bad parameters are reported first.
            ObriliaParams parametros = new ObriliaParams(parameters);
            
            //BK-600 PARA CUANDO SE AGREGO EL PROVEEDOR DE TARJETADB2 NO FUNCIONA LA INTERFAZ OBRILIA ... LISTA DA NULL CUANDO TIENE LAS TARJETAS EN OTRO LADO
            if (listaMapeosMP == null || listaMapeosMP.Count == 0) InterfazUtils.ThrowBusinessException("Mapeo de Rubros no puede ser vacío");

            // The DTO is built before LoadInterfazObrilia because the static merchant fields are
            // taken from it.
            DTODataToSend dataToSend = new DTODataToSend(factura, parametros, listaMapeosMP, sqlConnection);
            LoadInterfazObrilia(dataToSend, parametros);
            string response = "";
            try
            {
                // Any exception from the send, including one raised for a nonzero response, is
                // wrapped again with the invoice reference.
                response = CliSiTefFunctions.RutinaPagoCliSiTef(factura, dataToSend);
            }
            catch (Exception e)
            {
                InterfazUtils.ThrowBusinessException(e, string.Format("Ocurrió un error al reportar a factura Ref: {0}.", factura.Referencia));
            }
            return response;
        }

        private void LoadInterfazObrilia(DTODataToSend dataToSend, ObriliaParams paramsInstance)
        {
            // Both branches give the same values, since the DTO copies SiTefCode from MerchantId
            // and CodigoComercio from CUIT.
            SiTefCode = dataToSend == null ? paramsInstance.MerchantId : dataToSend.SiTefCode;
            MerchantID = paramsInstance.MerchantId;
            Terminal = paramsInstance.TerminalID;
            DocumentMerchant = dataToSend == null ? paramsInstance.CUIT : dataToSend.CodigoComercio;
        }

        public class ObriliaParams
        {
            /// <summary>
            /// Expects entries separated by "|;|", each written as Key=value; for example,
            /// "CUIT=1|;|MerchantId=2" gives two entries, and empty entries are dropped.
            /// </summary>
            public ObriliaParams(string parameters)
            {
                TituloMail = "Interfaz OBRILIA";
                string error = string.Empty;
                
                string[] parametros = (parameters ?? "").Split(new string[]{"|;|"}, StringSplitOptions.RemoveEmptyEntries);
                // A null, empty or blank string stops here with the full list of required
                // parameters.
                if (StringUtils.IsNullOrWhiteSpace(parameters))
                {
                    error = "No se definieron los parámetros requeridos por la interfaz" + Environment.NewLine +
                        " - CUIT : Clave Única de Identificación Tributaria del comercio." + Environment.NewLine +
                        " - CUITISV : Clave Única de Identificación Tributaria del ISV." + Environment.NewLine +
                        " - MerchantId : Código del Comercio (MerchantId)." + Environment.NewLine +
                        " - SitefIP : Dirección IP del SiTef. Fornecido por Software Express." + Environment.NewLine +
                        " - StoreID: Código fornecido por Software Express." + Environment.NewLine +
                        " - Utilizar el terminal ID.";
                    throw new BusinessException(error, ExceptionType.Error);
                }
                
                foreach (string p in parametros)
                {
                    // The first three keys match anywhere in an entry and the last three only at
                    // its start. Replace removes every occurrence of the key, and a later entry
                    // for the same key overwrites an earlier one. "CUITISV=" does not contain
                    // "CUIT=", so the two keys do not collide.
                    if (p.Contains("CUIT=")) CUIT = p.Replace("CUIT=", "");
                    else if (p.Contains("CUITISV=")) CUITISV = p.Replace("CUITISV=", "");
                    else if (p.Contains("MerchantId=")) MerchantId = p.Replace("MerchantId=", "");
                    else if (p.StartsWith("SitefIP=")) SitefIP = p.Replace("SitefIP=", "");
                    else if (p.StartsWith("StoreID=")) StoreID = p.Replace("StoreID=", "");
                    else if (p.StartsWith("TerminalID=")) TerminalID = p.Replace("TerminalID=", "");
                }
                
                // Each failing check overwrites error, so the message names only the last missing
                // parameter in this order; TerminalID is not checked and may reach the library as
                // null.
                if (StringUtils.IsNullOrWhiteSpace(CUIT)) error = "El parámetro CUIT definido para la interfaz no puede ser vacío.";
                if (StringUtils.IsNullOrWhiteSpace(CUITISV)) error = "El parámetro CUITISV definido para la interfaz no puede ser vacío.";
                if (StringUtils.IsNullOrWhiteSpace(MerchantId)) error = "El parámetro MerchantId definido para la interfaz no puede ser vacío.";
                if (StringUtils.IsNullOrWhiteSpace(SitefIP)) error = "El parámetro SitefIP definido para la interfaz no puede ser vacío.";
                if (StringUtils.IsNullOrWhiteSpace(StoreID)) error = "El parámetro StoreID definido para la interfaz no puede ser vacío.";

                if (!StringUtils.IsNullOrWhiteSpace(error))
                {
                    throw new BusinessException(error, ExceptionType.Error);
                }

                // Runs on every construction, so each report reconfigures the library before
                // sending. CUIT, CUITISV, SSL and the CA certificate path go in the bracketed,
                // semicolon-separated extra parameters.
                int result = CliSiTefFunctions.ConfiguraIntSiTefInterativoEx(SitefIP, MerchantId, TerminalID, "0",
                                "[CUIT=" + CUIT + ";" +
                                 "CUITISV=" + CUITISV + ";" +
                                 "TipoComunicacaoExterna=SSL;" +
                                 "CaminhoCertificadoCA=C:\\milelio_files\\OBRILIA\\ca_cert_prod.pem]");
                // Any nonzero code aborts construction, so neither report method reaches its send.
                if (result != 0)
                {
                    throw new BusinessException(
                        string.Format("Ocurrió un error al inicializar CliSiTef CÓDIGO: {0}", result), ExceptionType.Error);
                }
            }

            public string TituloMail { get; set; }
            public string CUIT { get; set; }
            public string CUITISV { get; set; }
            public string MerchantId { get; set; }
            public string SitefIP { get; set; }
            public string StoreID { get; set; }
            public string TerminalID { get; set; }
        }


    }
}
