/*
 * Owns one MCAConnector and its Config and serves as the parent device for the IPcLink7 device
 * classes in this assembly. init registers those devices, each holding a reference back to this
 * instance, so all of them share the connector, its connection and the MCA address. execute finds
 * a device by name and reflects into a command method. Commands call Conectar first, which reuses
 * a live connection or tears it down and rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Lorrara.EVDERIX.Lib;
using TBR.PCLINK7;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    public class ModbusPcLink7 : IHRFDevice
    {
        /// <summary>
        /// The config id StartupClient uses to request the default instance.
        /// </summary>
        public static readonly string InstanceName = "CLPToledoPcLink7";

        public readonly MCAConnector McaConnector;
        public readonly Config Config = new Config();

        public ModbusPcLink7()
        {
            McaConnector = new MCAConnector();
        }

        public ModbusPcLink7(MCAConnector mcaConnector)
        {
            McaConnector = mcaConnector;
        }

        public override void init()
        {
            base.init();

            // Scans only this assembly for types that implement IPcLink7. Abstract bases such as
            // CancelaImpl are skipped below, and each concrete type is created through its
            // parameterless constructor.
            var types = from type in Assembly.GetAssembly(typeof(ModbusPcLink7)).GetTypes()
                        where type.GetInterface(typeof(IPcLink7).FullName) != null
                        select type;
            foreach (var concreteType in types)
            {
                if (concreteType.IsAbstract) continue;
                var deviceObj = Activator.CreateInstance(concreteType) as IPcLink7;
                var obj = deviceObj as IHRFDevice;
                if (obj != null)
                {
                    deviceObj.SetModbus(this);
                    var device = obj;
                    device.DeviceName = deviceObj.GetDeviceName();
                    // Keys are class names such as CancelaA or SemaforoInternoB, and these are the
                    // device_id values callers must send; a repeated name replaces the earlier
                    // entry.
                    Devices[deviceObj.GetDeviceName()] = device;
                }
            }

        }

        public override void setConfig(byte[] data)
        {
            // An empty request leaves the current Config untouched.
            if (data.Length == 0)
                return;
            Config.Ip = XMLTools.extractStringParam(data, "ip");
            // The integer is cast to ushort, so an out-of-range value wraps around: 70000 becomes
            // 4464.
            Config.Porta = (ushort)XMLTools.extractIntParam(data, "porta");
            // A missing or empty ipLmp falls back to localhost, and a missing portaMca falls back
            // to 20000; a nonnumeric or out-of-range portaMca throws from Convert.ToUInt16.
            Config.IpLmp = !string.IsNullOrEmpty(XMLTools.extractStringParam(data, "ipLmp")) ? XMLTools.extractStringParam(data, "ipLmp") : "localhost";
            Config.PortaMca = !string.IsNullOrEmpty(XMLTools.extractStringParam(data, "portaMca")) ? Convert.ToUInt16(XMLTools.extractStringParam(data, "portaMca")) : (ushort)20000;
        }

        public override byte[] getConfig()
        {
            var prms = new Dictionary<string, string>();
            prms["device_id"] = DeviceName;
            prms["ip"] = Config.Ip;
            prms["porta"] = Convert.ToString(Config.Porta);
            prms["ipLmp"] = Config.IpLmp;
            prms["portaMca"] = Convert.ToString(Config.PortaMca);

            return XMLTools.createSuccessResponse(prms);
        }

        internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            var prms2 = new object[0];
            // A non-empty params map is passed as the single argument, and an empty one as an
            // empty argument array.
            if (prms.Count > 0)
                prms2 = new object[] { prms };
            var device = Devices[deviceId];
            // GetMethod looks up a public method by its exact, case-sensitive name; an unknown
            // device_id has already thrown from the dictionary lookup above.
            var method = device.GetType().GetMethod(action);
            if (!IsCommand(method))
                throw new Exception(string.Format("Comando não encontrado: {0}", action));
            return (IDictionary<string, string>)method.Invoke(device, prms2);
        }

        private static bool IsCommand(MethodInfo method)
        {
            // Only methods marked with the command attribute can be invoked, matched by the
            // attribute's type name, so public helpers such as GetStatus cannot be called by
            // action name.
            return method != null && method.GetCustomAttributes(true).Any(a => a.GetType().Name == "EVDERIXCommandAttribute" || a.GetType().Name == "EVDERIXCommand");
        }

        public void Conectar()
        {
            // A live connection is reused only if a read returns data that does not flag a
            // possible disconnection; otherwise the connection is torn down, with teardown errors
            // only logged, and then rebuilt.
            if (McaConnector.Inicializado)
            {
                var status = Leitura();
                if (status != null && !status.PossivelDesconexao)
                    return;
                else
                {
                    try
                    {
                        Desconectar();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("ModbusPcLink7", "Desconectar", ex, EventLogEntryType.Error);
                    }
                }
            }

            // Success is 1, as for the other connector calls; the 2 s pauses after this call and
            // after AdicionaMCA add about 4 s to every fresh connection.
            var initStatus = McaConnector.Inicializa((int)Config.PortaMca, Config.IpLmp, 4000, "0000");
            if (initStatus != 1)
                throw new Exception(string.Format("Erro de inicializaçãao, retorno PCLink7: {0}", GetStatusStr(initStatus)));

            Thread.Sleep(2000);

            if (!McaConnector.AdicionaMCA(Config.Ip))
                throw new Exception("PCLink7 retornou erro ao adicionar MCA");

            Thread.Sleep(2000);
        }

        public void Desconectar()
        {
            // Removes the MCA before shutting down the connector, pausing 500 ms and then 2 s; any
            // status other than 1 at either step stops the teardown with an exception.
            var status = McaConnector.RemoveMCA(Config.Ip);
            if (status != 1)
                throw new Exception(string.Format("Erro ao remover MCA, retorno PCLink7: {0}", GetStatusStr(status)));

            Thread.Sleep(500);

            status = McaConnector.Encerra();
            if (status != 1)
                throw new Exception(string.Format("Erro de desconexão, retorno PCLink7: {0}", GetStatusStr(status)));

            Thread.Sleep(2000);
        }

        public string GetStatusStr(int status)
        {
            switch (status)
            {
                case 0: return "FALHA";
                case 1: return "SUCESSO";
                case 3: return "MCA_NAO_ADICIONADO";
                case 2: return "DLL_NAO_AUTENTICADA";
            }
            // Codes outside 0 to 3 yield an empty string, so the error messages that use them end
            // without a code name.
            return String.Empty;
        }

        public DadosMCA Leitura()
        {
            return McaConnector.RealizaLeitura(Config.Ip);
        }
    }

    public class Config
    {
        public string Ip { get; set; } = "localhost";

        public ushort Porta { get; set; } = 502;

        public string IpLmp { get; set; } = "localhost";

        public ushort PortaMca { get; set; } = 20000;
    }

    public class ModuleId : IModuleID
    {
        public string getId()
        {
            return "{56EBC626-43F4-412A-A003-66A0A88FB341}";
        }

        public string getNome()
        {
            return "Biblioteca para interface Toledo TBR.PCLINK7";
        }

        public string getDeviceType()
        {
            return "CLP";
        }
    }
}
