/*
 * Has no members; HttpWorker keeps one instance of it in its Config field.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    public class Config 
    {
    }
}
