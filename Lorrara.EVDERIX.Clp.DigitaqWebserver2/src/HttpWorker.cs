/*
 * Talks to the CLP over HTTP and acts as the parent device for every Cancela and Semaforo device.
 * init finds the concrete DigitaqWebserver2 classes in this assembly, hands each one this instance
 * and files it in Devices by class name. execute later looks a device up by that name and calls
 * one of its EVDERIXCommand methods by reflection. Those devices call back into AcionaCancela,
 * AcionaSemaforo, StatusCancela and StatusSemaforo, which take relay numbers from the shared
 * config and send blocking GET requests through DoRequest.
 */
using Lorrara.EVDERIX.Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    public class HttpWorker : IHRFDevice
    {
        /// <summary>
        /// This is the config id StartupClient uses to request this worker from the factory.
        /// </summary>
        public const string ModbusInstanceName = "DigitaqWebserver2";
        private const string BASE_URL = "http://{0}";
        private const string URL_STATUS = "/st:{0}";
        /// <summary>
        /// The switch path is the relay number, then 1 or 0, then the pin; relay 3 switched on with
        /// pin 000 gives /31:000.
        /// </summary>
        private const string URL_ACIONA_RELE = "/{0}{1}:{2}";

        /// <summary>
        /// Every registered device shares this object through ModbusIP.config, and setConfig
        /// updates it in place.
        /// </summary>
        public Config config = new Config();

        public override void init()
        {
            base.init();
            // Types are matched by interface full name, so HttpWorker itself is excluded, and the
            // two abstract bases are skipped below. Each concrete class needs a parameterless
            // constructor for Activator.CreateInstance.
            var tipos = Assembly.GetAssembly(typeof(HttpWorker))
                .GetTypes()
                .Where(x => x.GetInterface(typeof(DigitaqWebserver2).FullName) != null);

            foreach (var tipo in tipos)
            {
                if (!tipo.IsAbstract)
                {
                    var instancia = Activator.CreateInstance(tipo) as DigitaqWebserver2;
                    if (instancia is IHRFDevice)
                    {
                        instancia.SetModbus(this);
                        var evderixDevice = instancia as IHRFDevice;                        
                        // The device name and the Devices key are both the class name, for example
                        // Semaforo3, which is the device_id an EXECUTE request must send.
                        evderixDevice.DeviceName = instancia.GetDeviceName();
                        Devices[instancia.GetDeviceName()] = evderixDevice;
                    }
                }
            }
        }

        public override Byte[] getConfig()
        {
            // Semaforo5 to 8 relays that are unset are reported with a null value.
            var configuration = new Dictionary<string, string>
            {
                {"device_id",DeviceName },
                {"ip",config.Ip },
                {"porta",Convert.ToString(config.Porta) },
                {"pin",config.Pin },
                {"releCancela1",$"{config.ReleCancela1}" },
                {"releCancela2",$"{config.ReleCancela2}" },
                {"releCancela3",$"{config.ReleCancela3}" },
                {"releCancela4",$"{config.ReleCancela4}" },
                {"releSemaforo1",$"{config.ReleSemaforo1}" },
                {"releSemaforo2",$"{config.ReleSemaforo2}" },
                {"releSemaforo3",$"{config.ReleSemaforo3}" },
                {"releSemaforo4",$"{config.ReleSemaforo4}" },
                {"releSemaforo5", config.ReleSemaforo5 == null ? null : $"{config.ReleSemaforo5}" },
                {"releSemaforo6",config.ReleSemaforo6 == null ? null : $"{config.ReleSemaforo6}"},
                {"releSemaforo7",config.ReleSemaforo7 == null ? null : $"{config.ReleSemaforo7}" },
                {"releSemaforo8",config.ReleSemaforo8 == null ? null : $"{config.ReleSemaforo8}" }
            };

            return XMLTools.createSuccessResponse(configuration); ;
        }

        public override void setConfig(Byte[] data)
        {
            // Empty data keeps the current settings. Otherwise every field is reassigned, so a pin
            // or relay for which extractStringParam yields null takes the default after ?? instead
            // of keeping its old value.
            if (data.Length == 0) return;
            config.Ip = data.extractStringParam("ip");
            config.Porta = (UInt16)data.extractIntParam("porta");
            config.Pin = data.extractStringParam("pin") ?? "000";
            // Convert.ToInt32 throws FormatException on a non-numeric value. Semaforo5 to 8 below
            // use TryParse instead and turn an invalid or absent value into null.
            config.ReleCancela1 = Convert.ToInt32(data.extractStringParam("releCancela1") ?? "1");
            config.ReleCancela2 = Convert.ToInt32(data.extractStringParam("releCancela2") ?? "2");
            config.ReleCancela3 = Convert.ToInt32(data.extractStringParam("releCancela3") ?? "3");
            config.ReleCancela4 = Convert.ToInt32(data.extractStringParam("releCancela4") ?? "4");
            config.ReleSemaforo1 = Convert.ToInt32(data.extractStringParam("releSemaforo1") ?? "5");
            config.ReleSemaforo2 = Convert.ToInt32(data.extractStringParam("releSemaforo2") ?? "6");
            config.ReleSemaforo3 = Convert.ToInt32(data.extractStringParam("releSemaforo3") ?? "7");
            config.ReleSemaforo4 = Convert.ToInt32(data.extractStringParam("releSemaforo4") ?? "8");
            config.ReleSemaforo5 = int.TryParse(data.extractStringParam("releSemaforo5"), out var value5) ? (int?) value5 : null;
            config.ReleSemaforo6 = int.TryParse(data.extractStringParam("releSemaforo6"), out var value6) ? (int?) value6 : null;
            config.ReleSemaforo7 = int.TryParse(data.extractStringParam("releSemaforo7"), out var value7) ? (int?) value7 : null;
            config.ReleSemaforo8 = int.TryParse(data.extractStringParam("releSemaforo8"), out var value8) ? (int?) value8 : null;
        }

        public Dictionary<string, string> execute(String deviceId, String action, Dictionary<string, string> prms)
        {
            // Commands get no arguments when prms is empty, otherwise the dictionary as their only
            // argument; ActionExecute always passes an empty one.
            var parms = new Object[] { };
            if (prms.Count > 0)
                parms = new Object[] { prms };


            var device = Devices[deviceId];
            // The lookup is by exact, case-sensitive public method name, for example abrirCancela
            // on device Cancela1.
            var method = device.GetType().GetMethod(action);
            // Only methods marked EVDERIXCommand can be run, so public helpers on a device cannot be
            // reached by name.
            if (method == null || !IsCommand(method))
                throw new MissingMethodException(device.GetType().FullName, action);
            return (Dictionary<string, string>)method.Invoke(device, parms);
        }

        /// <summary>
        /// Matches attributes by type name, accepting either EVDERIXCommand or
        /// EVDERIXCommandAttribute.
        /// </summary>
        private static bool IsCommand(MethodInfo method)
        {
            return method.GetCustomAttributes(true)
                .Any(a => a.GetType().Name == "EVDERIXCommand" || a.GetType().Name == "EVDERIXCommandAttribute");
        }

        public void AcionaCancela(int rele, bool aciona)
        {
            var url = string.Format(URL_ACIONA_RELE, rele, aciona ? 1 : 0, config.Pin);
            DoRequest(url);
        }

        public CancelaImpl.StatusCancela StatusCancela(int rele)
        {
            // Each query fetches all relays with /st:pin, for example /st:000, and then picks one
            // field.
            string url = string.Format(URL_STATUS, config.Pin);

            var statusRele = JsonConvert.DeserializeObject<StatusRele>(DoRequest(url));
            // A null, missing or empty status list gives INDEFINIDO without reading any field.
            if (statusRele == null || statusRele.status == null || !statusRele.status.Any())
            {
                return CancelaImpl.StatusCancela.INDEFINIDO;
            }

            var status = GetStatus(rele, statusRele);
            // Only 0 means FECHADO; any other value, such as 1, means ABERTO.
            return status == 0 ? CancelaImpl.StatusCancela.FECHADO : CancelaImpl.StatusCancela.ABERTO;
        }

        public void AcionaSemaforo(int? rele, bool aciona)
        {
            // An unset relay sends nothing, so abrirSemaforo still returns OK.
            if (!rele.HasValue) return;
            var url = string.Format(URL_ACIONA_RELE, rele, aciona ? 1 : 0, config.Pin);
            DoRequest(url);
        }

        public SemaforoImpl.StatusSemaforo StatusSemaforo(int? rele)
        {
            if (!rele.HasValue) return SemaforoImpl.StatusSemaforo.INDEFINIDO;
            string url = string.Format(URL_STATUS, config.Pin);

            var statusRele = JsonConvert.DeserializeObject<StatusRele>(DoRequest(url));
            if (statusRele == null || statusRele.status == null || !statusRele.status.Any())
            {
                return SemaforoImpl.StatusSemaforo.INDEFINIDO;
            }

            var status = GetStatus(rele.Value, statusRele);
            return status == 0 ? SemaforoImpl.StatusSemaforo.FECHADO : SemaforoImpl.StatusSemaforo.ABERTO;
        }

        private string GetBaseUrl()
        {
            return string.Format(BASE_URL, $"{config.Ip}{(config.Porta <= 0 ? string.Empty : ":" + config.Porta)}");
        }

        private HttpClient GetClient()
        {
            return new HttpClient { BaseAddress = new Uri(GetBaseUrl()) };
        }

        private HttpRequestMessage CreateHttpRequest(string url)
        {
            return new HttpRequestMessage(HttpMethod.Get, url)
            {
                Headers = {
                    { "Accept","*/*" },
                    { "User-Agent","HttpClientDigitaqEVDERIX" },
                    { "Accept-Encoding","gzip, deflate, br" },
                    { "Connection","keep-alive" }
                }
            };
        }

        private string DoRequest(string url)
        {
            using (var httpClient = GetClient())
            using (var msg = CreateHttpRequest(url))
            using (HttpResponseMessage response = httpClient.SendAsync(msg).GetAwaiter().GetResult())
            if (response.IsSuccessStatusCode)
            {
                // Each successful request waits one second before reading the body. An
                // abrirCancela that has to switch makes a status query plus a switch request, so
                // it takes at least two seconds.
                Thread.Sleep(1000);
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            else
            {
                // A non-success status throws with the response body as the message, and the
                // command methods rethrow it unchanged.
                throw new Exception(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }

        private int GetStatus(int rele, StatusRele statusRele)
        {
            // Only the first entry of the status list is read.
            return Convert.ToInt32(GetPropValue(statusRele.status[0], rele));
        }

        private object GetPropValue(Status status, int rele)
        {
            // The relay number selects the property by name, for example 4 reads r4, so the number
            // must be from 1 to 8.
            return status.GetType().GetProperty($"r{rele}").GetValue(status, null);
        }
    }

}
