using System.Text;
using Lorrara.MKR.Kernel.Model;

namespace Lorrara.MKR.Kernel.Update
{
    /// <summary>
    /// An update of one environment: Configure, then IsUpdate, Prepare (download) and Update (install).
    /// </summary>
    public abstract class AbstractUpdate
    {
        public Ambiente ambiente;

        public abstract StringBuilder Logging { get; set; }

        public abstract bool IsUpdate();

        public abstract void Configure();

        public abstract bool Prepare();

        public abstract bool Update();

        /// <summary>From the MUC repository when the environment names a MUC connection, else from the HTTP repository.</summary>
        public static AbstractUpdate Get(Ambiente ambiente, Conexao conexao)
        {
            AbstractUpdate update = string.IsNullOrEmpty(ambiente.Muc) ? (AbstractUpdate)new UpdateMKR() : new UpdateMUC(conexao);
            update.ambiente = ambiente;
            return update;
        }
    }
}
