/*
 * Builds and sends the SiTef payload for a sale. GenerateTAGString writes a header of tagged
 * fields from the DTO, and GenerateTAGSRepetidos appends one block per payment line.
 * RutinaPagoCliSiTef then appends an "ANF" tag carrying the serialized ObriliaJSON and passes the
 * whole string to EnviaInformacoesSiTef in the native CliSiTef library. Every field uses the same
 * layout: a three-digit tag, a five-digit length from LengthString, then the value. The library is
 * configured through ConfiguraIntSiTefInterativoEx, which the ObriliaParams constructor calls
 * before any send.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using MileLio.Commons.Interfaces;
using MileLio.Commons.Utils;
using Newtonsoft.Json;
using InterfazUtils = MileLio.InterfacesShopping.Utils.InterfazUtils;
using static MileLio.Commons.Utils.StringUtils; // Para FormatString

namespace InterfazObrilia
{
    internal class CliSiTefFunctions
    {
        /// <summary>
        /// Both imports use the default ANSI string marshaling and a fixed library path, and
        /// callers here treat any nonzero return as failure.
        /// </summary>
        [DllImport("C:\\milelio_files\\OBRILIA\\CliSiTef32I.dll", EntryPoint = "EnviaInformacoesSiTef")]
        public static extern int EnviaInformacoesSiTef(string data2send, string paramAdic);

        [DllImport("C:\\milelio_files\\OBRILIA\\CliSiTef32I.dll", EntryPoint = "ConfiguraIntSiTefInterativoEx")]
        public static extern int ConfiguraIntSiTefInterativoEx(string siTefIP, string merchantID, string terminalID, string reservado, string additionalParameters);

        private static string GenerateJSONString(IFactura factura, DTODataToSend dTO)
        {
            ObriliaJSON json = new ObriliaJSON(factura, dTO);
            return JsonConvert.SerializeObject(json);
        }

        // Largo del texto en 5 digitos
        public static string LengthString(string str)
        {
            // Counts UTF-16 characters, not bytes, so "123450" gives "00006". PadLeft never
            // truncates, so a length above 99999 yields six or more digits, and a null string
            // makes Count throw.
            return str.Count().ToString().PadLeft(5, '0');
        }

        // TAGS QUE SE REPITEN POR CADA MEDIO DE PAGO
        private static string GenerateTAGSRepetidos(DTODataToSend dTO)
        {
            string tags = "";
            foreach (DTODataToSendMP mp in dTO.LineasMP)
            {
                // ValorTotal is already a string such as "1234.50", which the format returns
                // unchanged; dropping the dot gives "123450", sent as 013, 00006, 123450.
                string valor = string.Format(new CultureInfo(Utils.Constants.CULTURE_INFO_ENUS), "{0:0.00}", mp.ValorTotal);
                string valorSinPunto = valor.Replace(".", string.Empty);

                // With several lines, each card line carries its own debit or credit sale type as
                // tag 007; a single card line gets it in the header instead. The literal 00001 is
                // the length, so the constant must be one character.
                if (mp.EsTarjeta && dTO.LineasMP.Count > 1)
                {
                    tags += "00700001" + (mp.EsDebito ? Utils.Constants.TIPO_VENTA_DEBITO : Utils.Constants.TIPO_VENTA_CREDITO);
                }

                // Every line sends its amount (013) and its one-character payment kind (014): 'T'
                // card, 'C' cheque, 'E' cash or other, 'O' voucher.
                tags += "013" + LengthString(valorSinPunto) + valorSinPunto + "01400001" + mp.charPago;

                // Cheque lines also have EsTarjeta set, so they send these card tags too, with
                // CodTarjeta empty (01500000) unless a mapping matched.
                if (mp.EsTarjeta)
                {
                    tags += "015" + LengthString(mp.CodTarjeta) + mp.CodTarjeta +
                            "019" + LengthString(mp.CuatroUltimosTarjeta) + mp.CuatroUltimosTarjeta +
                            "020" + LengthString(mp.Cuotas) + mp.Cuotas +
                            "02100001" + mp.DispositivoEntrada +
                            "02200001" + mp.Host +
                            "023" + LengthString(mp.SeisPrimerosTarjeta) + mp.SeisPrimerosTarjeta +
                            "024" + LengthString(mp.Autorizacion) + mp.Autorizacion;
                }

                // Tag 025 closes each line's block with its identifier, for example "TARJVI345".
                tags += "025" + LengthString(mp.CodigoIdentificador) + mp.CodigoIdentificador;
            }
            return tags;
        }

        private static string GenerateTAGString(DTODataToSend dTO)
        {
            // Tags 002 to 006 are always sent; a DTO with no payment lines yields only this header
            // and tag 009.
            string tags = "002" + LengthString(dTO.CodigoComercio) + dTO.CodigoComercio +
                          "004" + LengthString(dTO.NroFactura) + dTO.NroFactura +
                          "005" + LengthString(dTO.FechaTransaccion) + dTO.FechaTransaccion +
                          "006" + LengthString(dTO.TiempoTransaccion) + dTO.TiempoTransaccion;

            // This must agree with the check in GenerateTAGSRepetidos. Only a single card line
            // gets the sale type in the header.
            if (dTO.LineasMP.Exists(x => x.EsTarjeta) && dTO.LineasMP.Count == 1)
            {
                tags += "007" + LengthString(dTO.TipoVenta) + dTO.TipoVenta;
            }

            tags += "00900001" + dTO.OperacionFiscal;
            tags += GenerateTAGSRepetidos(dTO);
            return tags;
        }

        internal static string RutinaPagoCliSiTef(IFactura fact, DTODataToSend dTO)
        {
            try
            {
                string json = GenerateJSONString(fact, dTO);
                LogHelper.LogInterfaceMessage(FormatString("Documento {0}", fact.SerieYNroInterno));
                LogHelper.LogInterfaceMessage(json);

                string jsonLength = LengthString(json);
                string tags = GenerateTAGString(dTO);

                // The order is fixed: header and payment tags first, then ANF with the JSON length
                // and body, e.g. "ANF00042{...}" for a 42-character JSON.
                int response = EnviaInformacoesSiTef(tags + "ANF" + jsonLength + json, "0");

                // Any nonzero code becomes a business exception, which the catch below wraps again
                // together with the serialized exception.
                if (response != 0)
                    InterfazUtils.ThrowBusinessException(new Exception("Se retorno -41. error en el TAG ! INTERFAZ_OBRILIA"), FormatString("RESPONSE ERROR: {0}", response));

                LogHelper.LogInterfaceMessage(FormatString("RESPONSE: {0}", response));
                // On a zero response the result is "OBRILIA:0".
                return "OBRILIA:" + response.ToString();
            }
            catch (Exception e)
            {
                InterfazUtils.ThrowBusinessException(e, FormatString("ERROR: {0}", JsonConvert.SerializeObject(e)));
                return "";
            }
        }
    }
}
