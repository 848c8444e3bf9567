/*
 * Base for the devices driven through one shared ModbusIPComm5 link, which SetModbus assigns.
 * GetStatusResult wraps a subclass's GetStatus text into a result map. GetPosicaoParametro maps a
 * position type plus the device's own name to the matching field of ModbusIp.Config. It returns -1
 * when nothing applies, and subclasses then fall back to their built-in positions.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    public abstract class Comm5 : IHRFDevice, IEvderixStatus, IComm5
    {
        /// <summary>
        /// Pause in milliseconds. Comm5Cancela uses it as the length of an output pulse and between
        /// crush-sensor polls, and Reset waits it between the two barriers.
        /// </summary>
        public const int TEMPO_SLEEP = 1000;

        /// <summary>
        /// Set by SetModbus, which ModbusIPComm5.init and Reset call. Every bus call in the
        /// subclasses goes through it, so it must be set before any command runs.
        /// </summary>
        protected ModbusIPComm5 ModbusIp;

        public abstract string GetStatus();

        public abstract string GetDeviceName();

        public virtual void SetModbus(ModbusIPComm5 modbusIp)
        {
            this.ModbusIp = modbusIp;
        }
        
        /// <summary>
        /// Opens the bus, then calls GetStatus. The GetStatus overrides in Comm5Cancela,
        /// Comm5Semaforo and Comm5Sensor call BusConnect again while this link is up. That inner
        /// call spends its 50 × 100 ms wait loop, about 5 s, before reusing the connection, and the
        /// override then closes the link in its own finally.
        /// </summary>
        public IDictionary<string, string> GetStatusResult()
        {
            try
            {
                ModbusIp.BusConnect();

                var parms = new Dictionary<string, string>();
                try
                {
                    parms.Add("result", GetStatus());
                }
                catch (Exception ex)
                {
                    // Any failure in GetStatus, such as a read timeout or an unexpected reply, is
                    // rethrown as a plain Exception naming the device. Only the original message
                    // is kept.
                    throw new Exception($"CLP não respondeu ao comando de status ({DeviceName}): {ex.Message}");
                }
                return parms;
            }
            finally
            {
                // Runs even when GetStatus throws. BusDisconnect copes with a link that GetStatus
                // has already closed and whose client it has set to null.
                ModbusIp.BusDisconnect();
            }
        }

        /// <summary>
        /// Método para obter a posição da entrada/saida da CLP pelos parâmetros de configuração
        /// </summary>
        public int GetPosicaoParametro(TipoPosicao tipoPosicao)
        {
            // Returns the number in ModbusIp.Config for this device and position type. It returns
            // -1 when the device name does not belong to that type or the field is empty. Example:
            // Cancela2 asking for CANCELA_SAIDA with SaidaCancela2 = "4" gets 4. With
            // SaidaCancela2 = "" it gets -1, and the caller then uses its fixed position.
            try
            {
                //Saida
                if (tipoPosicao == TipoPosicao.CANCELA_SAIDA)
                {
                    // Names are compared exactly and case-sensitively, so only the literal
                    // GetDeviceName values select a field. A barrier asking for a SENSOR position,
                    // for instance, falls through to -1.
                    if (GetDeviceName().Equals("Cancela1") && !String.IsNullOrEmpty(ModbusIp.Config.SaidaCancela1))
                    {
                        return Convert.ToInt32(ModbusIp.Config.SaidaCancela1);

                    }
                    if (GetDeviceName().Equals("Cancela2") && !String.IsNullOrEmpty(ModbusIp.Config.SaidaCancela2))
                    {
                        return Convert.ToInt32(ModbusIp.Config.SaidaCancela2);
                    }
                }

                //Entradas
                else if (tipoPosicao == TipoPosicao.CANCELA_ABERTA)
                {
                    if (GetDeviceName().Equals("Cancela1") && !String.IsNullOrEmpty(ModbusIp.Config.SensorAbertaCancela1))
                    {
                        return Convert.ToInt32(ModbusIp.Config.SensorAbertaCancela1);

                    }
                    if (GetDeviceName().Equals("Cancela2") && !String.IsNullOrEmpty(ModbusIp.Config.SensorAbertaCancela2))
                    {
                        return Convert.ToInt32(ModbusIp.Config.SensorAbertaCancela2);
                    }
                }

                //Fechada
                else if (tipoPosicao == TipoPosicao.CANCELA_FECHADA)
                {
                    if (GetDeviceName().Equals("Cancela1") && !String.IsNullOrEmpty(ModbusIp.Config.SensorFechadaCancela1))
                    {
                        return Convert.ToInt32(ModbusIp.Config.SensorFechadaCancela1);

                    }
                    if (GetDeviceName().Equals("Cancela2") && !String.IsNullOrEmpty(ModbusIp.Config.SensorFechadaCancela2))
                    {
                        return Convert.ToInt32(ModbusIp.Config.SensorFechadaCancela2);
                    }
                }

                //Sensor esmagamento
                else if (tipoPosicao == TipoPosicao.SENSOR_ESMAGAMENTO)
                {
                    if (GetDeviceName().Equals("Cancela1") && !String.IsNullOrEmpty(ModbusIp.Config.SensorEsmagCancela1))
                    {
                        return Convert.ToInt32(ModbusIp.Config.SensorEsmagCancela1);

                    }
                    if (GetDeviceName().Equals("Cancela2") && !String.IsNullOrEmpty(ModbusIp.Config.SensorEsmagCancela2))
                    {
                        return Convert.ToInt32(ModbusIp.Config.SensorEsmagCancela2);
                    }
                }

                //Sensor
                else if (tipoPosicao == TipoPosicao.SENSOR)
                {
                    if (GetDeviceName().Equals("Sensor1") && !String.IsNullOrEmpty(ModbusIp.Config.Sensor1))
                    {
                        return Convert.ToInt32(ModbusIp.Config.Sensor1);

                    }
                    if (GetDeviceName().Equals("Sensor2") && !String.IsNullOrEmpty(ModbusIp.Config.Sensor2))
                    {
                        return Convert.ToInt32(ModbusIp.Config.Sensor2);
                    }
                }

                //Semaforo Verde
                else if (tipoPosicao == TipoPosicao.SEMAFORO_VERDE)
                {
                    if (GetDeviceName().Equals("Semaforo1") && !String.IsNullOrEmpty(ModbusIp.Config.VerdeSemaforo1))
                    {
                        return Convert.ToInt32(ModbusIp.Config.VerdeSemaforo1);
                    }
                    if (GetDeviceName().Equals("Semaforo2") && !String.IsNullOrEmpty(ModbusIp.Config.VerdeSemaforo2))
                    {
                        return Convert.ToInt32(ModbusIp.Config.VerdeSemaforo2);
                    }
                }

                //Semaforo Vermelho
                else if (tipoPosicao == TipoPosicao.SEMAFORO_VERMELHO)
                {
                    if (GetDeviceName().Equals("Semaforo1") && !String.IsNullOrEmpty(ModbusIp.Config.VermSemaforo1))
                    {
                        return Convert.ToInt32(ModbusIp.Config.VermSemaforo1);
                    }
                    if (GetDeviceName().Equals("Semaforo2") && !String.IsNullOrEmpty(ModbusIp.Config.VermSemaforo2))
                    {
                        return Convert.ToInt32(ModbusIp.Config.VermSemaforo2);
                    }
                }
            }
            catch(FormatException ex)
            {
                Logger.Log($"Formato incorreto informado nos parâmetros da CLP: {ex.Message}", System.Diagnostics.EventLogEntryType.Information);
                // Text such as "abc" is logged and rethrown as a plain Exception. Values too large
                // for an int raise OverflowException from Convert.ToInt32, which this catch does
                // not take.
                throw new Exception($"Formato incorreto informado nos parâmetros da CLP: {ex.Message}");
            }
            return -1;
        }
    }
}
