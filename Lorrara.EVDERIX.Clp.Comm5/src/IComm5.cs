/*
 * Declares the contract for Comm5 devices, which are handed a ModbusIPComm5 connection and report
 * a name, plus enums for gate, sensor and position kinds.
 */
namespace Lorrara.EVDERIX.Clp.Comm5
{
    public interface IComm5
    {
        void SetModbus(ModbusIPComm5 modbusIp);

        string GetDeviceName();
    }

    public enum StatusCancela
    {
        FECHADO = 0,
        ABERTO
    }

    public enum StatusSensor
    {
        AUSENTE = 0,
        PRESENTE
    }

    public enum TipoPosicao
    {
        CANCELA_SAIDA = 0,
        CANCELA_ABERTA,
        CANCELA_FECHADA,
        SENSOR_ESMAGAMENTO,
        SENSOR,
        SEMAFORO_VERDE,
        SEMAFORO_VERMELHO
    }
}
