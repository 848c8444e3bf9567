/*
 * Answers a weight-capture request with a success response holding "estado" and "peso". The device
 * named "LORRARA" is simulated; any other name is read from a live serial scale. In the
 * simulation, a static weight alternates on a timer between zero and a random value from 6000 to
 * 49999. A static flag, toggled at each return to zero, decides whether a zero phase reports a
 * random unstable weight. For real devices, the reply also carries the raw line and buffers the
 * SerialReader saw.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    [EVDERIXAction(name = "CAPTURAR_PESO")]
    public class ActionCapturaPeso : IHRFAction
    {
        /// <summary>
        /// Demo state is static, so every "LORRARA" request in the process shares one simulated
        /// cycle.
        /// </summary>
        private static int _pesoTeste;
        private static DateTime _dataTeste = DateTime.Now;
        private static bool _isEstavel;

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var nomeDevice = XMLTools.extractStringParam(data, "device_id");
            // Requests without a device name are rejected before any simulated state or serial
            // port is touched.
            if (nomeDevice == string.Empty)
                return XMLTools.createErrorResponse("Dispositivo não Informado");

            int peso;
            string estado;
            IDictionary<string, string> parts = new Dictionary<string, string>();

            if (nomeDevice.Equals("LORRARA"))
            {
                estado = "Estável";
                // A nonzero weight is held for more than 8 seconds and a zero for more than 4. For
                // example, 5 s after a reset to zero a new random weight is drawn, and 9 s later
                // the weight returns to zero.
                if ((DateTime.Now.Subtract(_dataTeste).TotalSeconds > 8 && _pesoTeste != 0) || (DateTime.Now.Subtract(_dataTeste).TotalSeconds > 4 && _pesoTeste == 0))
                {
                    if (_pesoTeste == 0)
                        _pesoTeste = new Random().Next(6000, 50000);
                    else
                    {
                        _pesoTeste = 0;
                        // The flag flips only on the return to zero, so successive zero phases
                        // alternate between a stable 0 and unstable random values.
                        _isEstavel = !_isEstavel;
                    }
                    _dataTeste = DateTime.Now;
                }

                peso = _pesoTeste;

                if (_pesoTeste == 0 && !_isEstavel)
                {
                    estado = "Instável";
                    peso = new Random().Next(0, 50000);
                }
            }
            else
            {
                // Exceptions from ReadLine, such as a port that cannot be opened or sends no data,
                // propagate out of execute.
                var reader = (SerialReader)new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false);
                string pesoLido;
                var linha = reader.ReadLine(out pesoLido);
                // ReadLine returns a number only when the frames agreed; otherwise its message
                // fails TryParse and the raw newest weight in pesoLido is parsed instead. If that
                // fails too, peso keeps the 0 that TryParse left.
                if (!Int32.TryParse(linha, out peso))
                {
                    estado = "Instável";
                    try
                    {
                        peso = Int32.Parse(pesoLido);
                    }
                    catch { }
                }
                else
                    estado = "Estável";

                parts["linha"] = linha;
                parts["lastRead"] = reader.LastRead;
                parts["lastBuffer"] = reader.LastBuffer;
                parts["lastFormattedBuffer"] = reader.LastFormattedBuffer;
            }
            parts["estado"] = estado;
            parts["peso"] = Convert.ToString(peso);

            return XMLTools.createSuccessResponse(parts);
        }
    }
}
