/*
 * Three status enums, each with an INDEFINIDO member beside its two states.
 */
namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	public enum StatusSensor
	{
		AUSENTE,
		PRESENTE,
		INDEFINIDO
	}

	public enum StatusSemaforo
	{
		FECHADO,
		ABERTO,
		INDEFINIDO
	}

	public enum StatusCancela
	{
		FECHADO,
		ABERTO,
		INDEFINIDO
	}
}
