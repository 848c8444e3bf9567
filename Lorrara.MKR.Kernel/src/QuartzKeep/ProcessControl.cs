using System.Diagnostics;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Utils;

namespace Lorrara.MKR.Kernel.QuartzKeep
{
    /// <summary>
    /// The execucao rows: the process last started for an environment, so it is adopted after a restart.
    /// </summary>
    public class ProcessControl
    {
        public static void Add(Process p, Ambiente ambiente)
        {
            Tools.GetConnection().InsertOrReplace(new Execucao { AmbienteId = ambiente.Id, ProcessId = p.Id, StartTime = p.StartTime });
        }

        public static void Remove(Execucao execucao)
        {
            Tools.GetConnection().Delete(execucao);
        }
    }
}
