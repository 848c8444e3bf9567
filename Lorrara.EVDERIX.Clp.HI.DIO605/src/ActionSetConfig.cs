namespace Lorrara.EVDERIX.Clp.HI.DIO605
{
}
