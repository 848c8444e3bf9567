using System;
using System.Configuration;
using System.ServiceModel.Configuration;
using System.Windows.Forms;

namespace TesteBalanca
{
    static class Program
    {
        /// <summary>
        /// Opens the settings form of the Jornal Indoor module, at the address of the app.config's client
        /// endpoint.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            var form = new SetConfigPainelIndoo("{E37169B9-E08E-4849-95AC-FAB7EA44D4F5}");
            form.endereco = client.Endpoints[0].Address.ToString();
            Application.Run(form);
        }
    }
}
