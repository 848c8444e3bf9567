using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    /// <summary>
    /// Action GET_INFO
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        /// <summary>
        /// Retorna o id e o nome do módulo
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> retorno = new Dictionary<string, string>();
            ModuleID module = new ModuleID();
            // The keys "id" and "nome" are what callers read from the response, so renaming either
            // one changes the reply format.
            retorno["id"] = module.getId();
            retorno["nome"] = module.getNome();
            return XMLTools.createSuccessResponse(retorno, null);
        }
    }
}
