/*
 * Serves as the device object that the actions get from the factory, and turns request
 * dictionaries into calls on EtechUtil's native wrappers. Its methods work in place on the
 * dictionary they are given. SetTag, FinalizaProcesso and GetPropriedades clear it and leave only
 * their own reply entries, which the caller then sends back as the success reply. The only
 * configuration it reports is the device name, which getConfig echoes.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    public class HttpWorker : IHRFDevice
    { 

        public Config Config = new Config();

        public void SetTag(IDictionary<string, string> parameters)
        {
            // Convert.ToInt32 throws FormatException on a non-numeric codigoProcesso such as
            // "12a", before any native call is made.
            if (!EtechUtil.GravarTag(Convert.ToInt32(parameters["codigoProcesso"]), parameters["placa"]))
                throw new InvalidOperationException("Não foi possível gravar a tag.");

            parameters.Clear();
            parameters.Add("result", "OK");

        }

        public void GetTag(IDictionary<string, string> parameters)
        {
            parameters.Add("placa", EtechUtil.LerTag());
        }

        public void GetPropriedades(IDictionary<string, string> parameters)
        {
            parameters.Clear();
            parameters.Add("codigoProcesso", null);
            parameters.Add("placa", null);
        }

        public override void setConfig(byte[] data)
        {
            
        }

        public override byte[] getConfig()
        {
            IDictionary<string, string> respostas =
                new Dictionary<string, string>();
            respostas["device_id"] = this.DeviceName;
            return XMLTools.createSuccessResponse(respostas, null);
        }

        internal void FinalizaProcesso(IDictionary<string, string> dictionary)
        {
            EtechUtil.FinalizarProcesso(Convert.ToInt32(dictionary["codigoProcesso"]));
            dictionary.Clear();
            dictionary.Add("result", "OK");
        }

        internal bool VerificaStatusServidor()
        {
            return EtechUtil.VerificaStatusServidor();
        } 
    }
}
