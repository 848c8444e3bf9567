/*
 * Base for devices on the remote bus. It holds the shared ModbusIPIntelbrasRemote, wraps a
 * subclass's GetStatus text in a "result" dictionary, and turns the subclass's device name plus a
 * position kind into a number read from the Modbus configuration. SetModbus has to run before the
 * other members, because they all dereference ModbusIp.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public abstract class IntelbrasRemote : IHRFDevice, IEvderixStatus, IIntelbrasRemote
    {
        #region variáveis
        /// <summary>
        /// Pause in milliseconds after switching an output and between RFID polls.
        /// </summary>
        public const int TEMPO_SLEEP = 1000;
        /// <summary>
        /// Upper limit for one RFID read: 60000 ms, which is 60 seconds of polling.
        /// </summary>
        public const int TOTAL_MILISEGUNDOS_TIMEOUT = 60000;
        #endregion

        /// <summary>
        /// Owner of the bus connection and the configuration; null until SetModbus is called.
        /// </summary>
        protected ModbusIPIntelbrasRemote ModbusIp;
        
        public abstract string GetStatus();

        public abstract string GetDeviceName();

        public virtual void SetModbus(ModbusIPIntelbrasRemote modbusIp)
        {
            this.ModbusIp = modbusIp;
        }

        /// <summary>
        /// Returns a one-entry dictionary whose "result" holds GetStatus's text; for an RFID reader
        /// that text is null.
        /// </summary>
        public IDictionary<string, string> GetStatusResult()
        {
            try
            {
                ModbusIp.BusConnect();
                Dictionary<String, String> collect = new Dictionary<String, String>();
                try
                {
                    collect.Add("result", GetStatus());
                }
                catch (Exception ex)
                {
                    // Any status failure comes back as a plain Exception whose message names the
                    // device, and the original exception type is lost.
                    throw new Exception("CLP não respondeu ao comando de status (" + this.DeviceName + "): " + ex.Message);
                }

                return collect;
            }
            finally
            {
                // Runs after success or failure alike, so this method's BusConnect is always
                // matched by a BusDisconnect.
                ModbusIp.BusDisconnect();
            }

       }

        /// <summary>
        /// Matches the exact device name and the position kind to one configuration setting. It
        /// returns -1 when nothing matches, when a text setting is empty, or when an MIP id is not
        /// above zero. Example: "Cancela2" with CANCELA_SAIDA and saidaCancela2 "5" returns 5,
        /// while an empty saidaCancela2 returns -1.
        /// </summary>
        public int GetParametros(TipoPosicao tipoPosicao)
        {
            try
            {
                if (tipoPosicao == TipoPosicao.CANCELA_SAIDA)
                {
                    // Text settings go through Convert.ToInt32. A value such as "abc" raises
                    // FormatException, while a number beyond the int range raises
                    // OverflowException, which the catch below does not handle.
                    if (GetDeviceName().Equals("Cancela1") && !string.IsNullOrEmpty(ModbusIp.Config.saidaCancela1))
                        return Convert.ToInt32(ModbusIp.Config.saidaCancela1);
                    if (GetDeviceName().Equals("Cancela2") && !string.IsNullOrEmpty(ModbusIp.Config.saidaCancela2))
                        return Convert.ToInt32(ModbusIp.Config.saidaCancela2);
                    if (GetDeviceName().Equals("Cancela3") && !string.IsNullOrEmpty(ModbusIp.Config.saidaCancela3))
                        return Convert.ToInt32(ModbusIp.Config.saidaCancela3);
                }
                else if (tipoPosicao == TipoPosicao.CANCELA_ABERTA)
                {
                    if (GetDeviceName().Equals("Cancela1") && !string.IsNullOrEmpty(ModbusIp.Config.sensorAbertaCancela1))
                        return Convert.ToInt32(ModbusIp.Config.sensorAbertaCancela1);
                    if (GetDeviceName().Equals("Cancela2") && !string.IsNullOrEmpty(ModbusIp.Config.sensorAbertaCancela2))
                        return Convert.ToInt32(ModbusIp.Config.sensorAbertaCancela2);
                    if (GetDeviceName().Equals("Cancela3") && !string.IsNullOrEmpty(ModbusIp.Config.sensorAbertaCancela3))
                        return Convert.ToInt32(ModbusIp.Config.sensorAbertaCancela3);
                }
                else if (tipoPosicao == TipoPosicao.CANCELA_FECHADA)
                {
                    if (GetDeviceName().Equals("Cancela1") && !string.IsNullOrEmpty(ModbusIp.Config.sensorFechadaCancela1))
                        return Convert.ToInt32(ModbusIp.Config.sensorFechadaCancela1);
                    if (GetDeviceName().Equals("Cancela2") && !string.IsNullOrEmpty(ModbusIp.Config.sensorFechadaCancela2))
                        return Convert.ToInt32(ModbusIp.Config.sensorFechadaCancela2);
                    if (GetDeviceName().Equals("Cancela3") && !string.IsNullOrEmpty(ModbusIp.Config.sensorFechadaCancela3))
                        return Convert.ToInt32(ModbusIp.Config.sensorFechadaCancela3);
                }
                else if (tipoPosicao == TipoPosicao.SENSOR)
                {
                    if (GetDeviceName().Equals("Sensor1") && !string.IsNullOrEmpty(ModbusIp.Config.sensor1))
                        return Convert.ToInt32(ModbusIp.Config.sensor1);
                    if (GetDeviceName().Equals("Sensor2") && !string.IsNullOrEmpty(ModbusIp.Config.sensor2))
                        return Convert.ToInt32(ModbusIp.Config.sensor2);
                    if (GetDeviceName().Equals("Sensor3") && !string.IsNullOrEmpty(ModbusIp.Config.sensor3))
                        return Convert.ToInt32(ModbusIp.Config.sensor3);
                }
                else if (tipoPosicao == TipoPosicao.DISPOSITIVO_MIP)
                {
                    // MIP ids are already integers, so zero or a negative value counts as not
                    // configured.
                    if (GetDeviceName().Equals("Rfid1") && ModbusIp.Config.idMip1000Rfid1 > 0)
                        return ModbusIp.Config.idMip1000Rfid1;
                    if (GetDeviceName().Equals("Rfid2") && ModbusIp.Config.idMip1000Rfid2 > 0)
                        return ModbusIp.Config.idMip1000Rfid2;
                    if (GetDeviceName().Equals("Rfid3") && ModbusIp.Config.idMip1000Rfid3 > 0)
                        return ModbusIp.Config.idMip1000Rfid3;
                    if (GetDeviceName().Equals("Rfid4") && ModbusIp.Config.idMip1000Rfid4 > 0)
                        return ModbusIp.Config.idMip1000Rfid4;
                    if (GetDeviceName().Equals("Rfid5") && ModbusIp.Config.idMip1000Rfid5 > 0)
                        return ModbusIp.Config.idMip1000Rfid5;
                }
            }
            catch (FormatException ex)
            {
                // Format errors are logged at Information level and then rethrown as a plain
                // Exception with the same message.
                Logger.Log("Formato incorreto informado nos parâmetros de cancela: " + ex.Message, System.Diagnostics.EventLogEntryType.Information);
                throw new Exception("Formato incorreto informado nos parâmetros de cancela: " + ex.Message);
            }
            // Callers such as AlterarCancela and GetStatusCancela treat -1 as "no configured
            // value".
            return -1;
        }
    }
}
