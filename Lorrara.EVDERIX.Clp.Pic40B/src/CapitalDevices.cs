/*
 * Defines the devices of a controller reached through a ModbusIpCapital link: four sensors that
 * differ only in their fixed position and name, and a traffic light, Semaforo4, that adds open,
 * close and status commands. Each device class overrides the position and name, and the light also
 * overrides its open and closed codes. Each light command returns a string dictionary. The open
 * and close commands also pass that dictionary to ModuleHelper.GetStatus, together with the link's
 * device list.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Pic40B
{
    #region Enums

    public enum StatusCancela { FECHADO = 0, ABERTO = 1 };

    public enum StatusSensor { AUSENTE = 0, PRESENTE = 1 };

    #endregion

    public interface ICapital
    {
        void SetModbus(ModbusIpCapital modbusIp);

        String GetDeviceName();
    }

    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor1 : CapitalSensor
    {
        /// <summary>
        /// Each sensor has its own position (2 to 5). The override below returns this value.
        /// </summary>
        public const int POS_INICIAL = 2;

        public override int GetPosition()
        {
            return POS_INICIAL;
        }

        public override String GetDeviceName()
        {
            return "Sensor_1";
        }
    }

    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor2 : CapitalSensor
    {
        public const int POS_INICIAL = 3;

        public override int GetPosition()
        {
            return POS_INICIAL;
        }

        public override String GetDeviceName()
        {
            return "Sensor_2";
        }
    }

    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor3 : CapitalSensor
    {
        public const int POS_INICIAL = 4;

        public override int GetPosition()
        {
            return POS_INICIAL;
        }

        public override String GetDeviceName()
        {
            return "Sensor_3";
        }
    }

    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor4 : CapitalSensor
    {
        public const int POS_INICIAL = 5;

        public override int GetPosition()
        {
            return POS_INICIAL;
        }

        public override String GetDeviceName()
        {
            return "Sensor_4";
        }
    }

    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo4 : CapitalStatus
    {
        /// <summary>
        /// Same position value as Sensor4.
        /// </summary>
        public const int POS_INICIAL = 5;
        /// <summary>
        /// These two codes are what GetCharAberto and GetCharFechado return. abrirSemaforo also
        /// writes STATUS_ABERTO to the link.
        /// </summary>
        public const string STATUS_ABERTO = "SM41a";
        public const string STATUS_FECHADO = "SM40a";

        [EVDERIXCommand]
        [EVDERIXCmdRequestParams]
        [EVDERIXCmdResponseParams("result")]
        public System.Collections.Generic.IDictionary<String, String> abrirSemaforo()
        {


            // Writes five codes in a fixed order, STATUS_ABERTO second, with a TEMPO_SLEEP pause
            // after each. The method blocks for five such pauses before it returns.
            ModbusIp.WriteLine("SM61a");
            System.Threading.Thread.Sleep(TEMPO_SLEEP);
            ModbusIp.WriteLine(STATUS_ABERTO);
            System.Threading.Thread.Sleep(TEMPO_SLEEP);
            ModbusIp.WriteLine("SM20a");
            System.Threading.Thread.Sleep(TEMPO_SLEEP);
            ModbusIp.WriteLine("SM30a");
            System.Threading.Thread.Sleep(TEMPO_SLEEP);
            ModbusIp.WriteLine("SM10a");
            System.Threading.Thread.Sleep(TEMPO_SLEEP);


            // "result" is set to "OK" once all five writes have run. Status entries are added to
            // the same dictionary afterward.
            System.Collections.Generic.IDictionary<String, String> result = new System.Collections.Generic.Dictionary<String, String>();
            result.Add("result", "OK");
            ModuleHelper.GetStatus(ModbusIp.Devices, result);
            return result;
        }

        [EVDERIXCommand]
        [EVDERIXCmdRequestParams]
        [EVDERIXCmdResponseParams("result")]
        public System.Collections.Generic.IDictionary<String, String> fecharSemaforo()
        {
            // Closing goes through the inherited Fechar. Its dictionary then gets the same status
            // entries that abrirSemaforo adds.
            System.Collections.Generic.IDictionary<String, String> result = this.Fechar();
            ModuleHelper.GetStatus(ModbusIp.Devices, result);
            return result;
        }

        [EVDERIXCommand]
        [EVDERIXCmdRequestParams]
        [EVDERIXCmdResponseParams("result")]
        public System.Collections.Generic.IDictionary<String, String> statusSemaforo()
        {
            // Sends no codes; it only returns the inherited status result.
            return base.GetStatusResult();
        }

        public override int GetPosition()
        {
            return POS_INICIAL;
        }

        /// <summary>
        /// Gives this light's own codes for the closed and open states.
        /// </summary>
        public override String GetCharFechado()
        {
            return STATUS_FECHADO;
        }

        public override String GetCharAberto()
        {
            return STATUS_ABERTO;
        }


        public override String GetDeviceName()
        {
            return "Semaforo_4";
        }
    }
}
