using System;
using System.IO;
using System.ServiceModel;
using System.Xml.Serialization;
using CommonsUpdate.WSMucService;

namespace CommonsUpdate
{
    /// <summary>The MUC server, group and environment chosen for a program; kept in its folder.</summary>
    public class ConfigAmbienteMUC
    {
        public string URL { get; set; }
        public decimal Grupo { get; set; }
        public string Ambiente { get; set; }
    }

    /// <summary>
    /// Calls to the MUC web service, and the MUC settings of the program in currentDirectory (muc.xml).
    /// </summary>
    public class ServiceHelper
    {
        public static string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;

        private static string ConfigFile { get { return Path.Combine(currentDirectory, "muc.xml"); } }

        public static ConfigAmbienteMUC GetConfigAmbienteMUC()
        {
            if (!File.Exists(ConfigFile))
                return new ConfigAmbienteMUC();
            using (var s = File.OpenRead(ConfigFile))
                return (ConfigAmbienteMUC)new XmlSerializer(typeof(ConfigAmbienteMUC)).Deserialize(s);
        }

        public static void SaveConfigAmbienteMUC(ConfigAmbienteMUC config)
        {
            using (var s = File.Create(ConfigFile))
                new XmlSerializer(typeof(ConfigAmbienteMUC)).Serialize(s, config);
        }

        public static produtoFacede[] GetProdutos(string usuario, int grupo, string url)
        {
            return Call(url, c => c.getProdutos(usuario, grupo));
        }

        public static string GetUserName()
        {
            return Environment.UserName;
        }

        /// <summary>Runs one call on a new channel to the service at url, and closes it.</summary>
        public static T Call<T>(string url, Func<IMucService, T> call)
        {
            var factory = new ChannelFactory<IMucService>(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, url);
            try
            {
                return call(factory.CreateChannel());
            }
            finally
            {
                factory.Abort();
            }
        }
    }
}
