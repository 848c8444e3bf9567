/*
 * Keeps every module's device configuration and the user records in one XML document, config.xml
 * under the current directory, loaded once into a static cache and rewritten after each change.
 * The tree is evderix, then resource elements keyed by resourceId with braces stripped. Each holds
 * device elements keyed by deviceId whose text is the UTF-8 config, and users sit under
 * usuarios/usuario keyed by upper-cased cdUsuario. Every public call goes through GetConfig, which
 * also saves, and Save first appends a timestamped copy of the current file to config_bkp.xml at
 * most about once a second.
 */
namespace Lorrara.EVDERIX.Lib
{
    using System;
    using System.Text;
    using System.Xml;
    using System.IO;

    public class ConfigTools
    {
        public const string FILE_NAME = "config.xml";
        public const string FILE_NAME_BKP = "config_bkp.xml";
        /// <summary>
        /// Shared cache; it is null until the first GetConfig call.
        /// </summary>
        private static XmlDocument _xmlConfiguracoes;
        /// <summary>
        /// MinValue means no backup has been taken yet in this process.
        /// </summary>
        private static DateTime _lastBackup = DateTime.MinValue;

        /// <summary>
        /// Loads the file once and caches it; later calls return the same document. An unreadable
        /// file is logged, deleted and replaced by an empty &lt;evderix&gt; root.
        /// </summary>
        private static XmlDocument GetConfig()
        {
            // This locks on the constant string, the same object Save locks on, so loading and
            // saving are serialised. lock is re-entrant for the same thread.
            lock (FILE_NAME)
            {
            if (_xmlConfiguracoes == null)
            {
                _xmlConfiguracoes = new XmlDocument();

                if (File.Exists(ConfigTools.FILE_NAME))
                {
                    try
                    {
                        _xmlConfiguracoes.Load(FILE_NAME);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Lorrara.EVDERIX.Lib.ConfigTools", "GetConfig", ex, System.Diagnostics.EventLogEntryType.Error);
                        try
                        {
                            File.Delete(FILE_NAME);
                        }
                        catch (Exception ex2)
                        {
                            Logger.Log("Lorrara.EVDERIX.Lib.ConfigTools", "GetConfig", ex2, System.Diagnostics.EventLogEntryType.Error);
                        }
                        // When the delete succeeds, the following Save writes a fresh file, and
                        // the broken content is not copied to the backup because the file no
                        // longer exists.
                        _xmlConfiguracoes.LoadXml("<evderix></evderix>");
                    }
                }
                else
                {
                    _xmlConfiguracoes.LoadXml("<evderix></evderix>");
                }
            }
            }
            // Every call saves, so even a plain lookup creates config.xml when it was absent.
            Save();
            return _xmlConfiguracoes;
        }

        private static void Save()
        {
            lock (FILE_NAME)
            {
                SaveBackup();
                _xmlConfiguracoes.Save(FILE_NAME);
            }
        }

        private static void SaveBackup()
        {
            // There is nothing to back up before the file exists, for example on the first Save
            // when config.xml was absent.
            if (!File.Exists(ConfigTools.FILE_NAME)) { return; }
            if (_lastBackup != DateTime.MinValue)
            {
                // Backups are throttled: a save at 0 s backs up, one at 0.5 s skips, one at 1.2 s
                // backs up again.
                if (DateTime.Now.Subtract(_lastBackup).TotalSeconds <= 1)
                {
                    return;
                }
            }

            try
            {
                // The backup file only grows. Each entry is a separator with the current time
                // followed by the whole file as it was before this save.
                File.AppendAllText(FILE_NAME_BKP, Environment.NewLine + "====================" + DateTime.Now + "==================" + Environment.NewLine + File.ReadAllText(ConfigTools.FILE_NAME));
                // The timestamp moves only after a successful append. A failed backup is ignored
                // and the save still goes ahead.
                _lastBackup = DateTime.Now;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds an XPath string literal. "ab" becomes 'ab', and a'b becomes "a'b". a'b"c holds
        /// both quote kinds and becomes concat('a',"'",'b"c'). Null becomes ''.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
            {
                value = String.Empty;
            }

            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public static void SaveConfig(string resourceId, string configId, byte[] config)
        {
            var resourceIdConvertido = resourceId;
            // Braces are stripped so {X} and X address the same resource.
            resourceIdConvertido = resourceIdConvertido.Replace("{", String.Empty).Replace("}", String.Empty);

            XmlDocument doc = GetConfig();
            // New resources are appended to the first child of the document, which is the evderix
            // root.
            XmlNode evderix = doc.FirstChild;

            XmlElement resourceNode = null;
            try
            {
                // A failing query is treated as not found, which leads to a new resource element.
                resourceNode = ((XmlElement)doc.SelectSingleNode("/evderix/resource[@resourceId=" + XPathLiteral(resourceIdConvertido) + "]"));
            }
            catch { }

            if (resourceNode == null)
            {
                resourceNode = doc.CreateElement("resource");
                resourceNode.SetAttribute("resourceId", resourceIdConvertido);

                evderix.AppendChild(resourceNode);
            }

            XmlElement deviceNode = null;
            try
            {
                deviceNode = ((XmlElement)doc.SelectSingleNode("/evderix/resource[@resourceId=" + XPathLiteral(resourceIdConvertido) + "]/device[@deviceId=" + XPathLiteral(configId) + "]"));
            }
            catch { }

            // A missing device is created under the resource. An existing one keeps its place and
            // has its text replaced.
            if (deviceNode == null)
            {
                deviceNode = doc.CreateElement("device");
                deviceNode.SetAttribute("deviceId", configId);

                resourceNode.AppendChild(deviceNode);
            }

            // Setting InnerText escapes markup. The bytes come back unchanged from LoadConfig only
            // when they are valid UTF-8.
            deviceNode.InnerText = Encoding.UTF8.GetString(config);

            Save();

        }

        public static byte[] LoadConfig(string resourceId, string deviceId)
        {
            var resourceIdConvertido = resourceId;
            resourceIdConvertido = resourceIdConvertido.Replace("{", String.Empty).Replace("}", String.Empty);

            XmlDocument doc = GetConfig();

            try
            {
                XmlNode deviceNode = ((XmlElement)doc.SelectSingleNode("/evderix/resource[@resourceId=" + XPathLiteral(resourceIdConvertido) + "]/device[@deviceId=" + XPathLiteral(deviceId) + "]"));
                // A missing device leaves deviceNode null, and the dereference lands in the catch.
                // Callers therefore cannot tell an absent config from an empty one.
                return Encoding.UTF8.GetBytes(deviceNode.InnerText);
            }
            catch
            {
                return new byte[] { };
            }
        }

        public static XmlNodeList LoadConfig(string resourceId)
        {
            var resourceIdConvertido = resourceId;
            resourceIdConvertido = resourceIdConvertido.Replace("{", String.Empty).Replace("}", String.Empty);

            XmlDocument doc = GetConfig();

            try
            {

                // An unknown resource gives an empty node list. null is returned only if the query
                // itself throws.
                return doc.SelectNodes("/evderix/resource[@resourceId=" + XPathLiteral(resourceIdConvertido) + "]/device");
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Removes one device from a resource. It returns true also when the device is not found,
        /// and false when the first lookup throws.
        /// </summary>
        public static bool SaveInativoConfig(string resourceId, string deviceId, string configId)
        {
            var resourceIdConvertido = resourceId;
            resourceIdConvertido = resourceIdConvertido.Replace("{", String.Empty).Replace("}", String.Empty);

            XmlDocument doc = GetConfig();
            XmlNode evderix = doc.FirstChild;

            XmlElement deviceNode = null;

            try
            {
                deviceNode = ((XmlElement)doc.SelectSingleNode("/evderix/resource[@resourceId=" + XPathLiteral(resourceIdConvertido) + "]/device[@deviceId=" + XPathLiteral(deviceId) + "]"));
            }
            catch { return false; }

            XmlNodeList contadorNo = doc.SelectNodes("/evderix/resource[@resourceId=" + XPathLiteral(resourceIdConvertido) + "]/device");

            if (deviceNode != null)
            {
                // Example: resource R holds devices A and B. Removing A leaves R with B; removing
                // B then deletes R itself.
                if (contadorNo.Count == 1)
                {
                    XmlNode pai = deviceNode.ParentNode;
                    pai.ParentNode.RemoveChild(pai);
                    Save();
                }
                else
                {
                    deviceNode.ParentNode.RemoveChild(deviceNode);
                    Save();
                }
            }

            return true;
        }

        public static byte[] LoadUsuario(string cdUsuario)
        {
            XmlDocument doc = GetConfig();

            try
            {
                // Codes are compared upper-cased, matching how SaveUsuario stores cdUsuario. A
                // null or unknown code ends in the catch and yields an empty array.
                XmlNode userNode = ((XmlElement)doc.SelectSingleNode("/evderix/usuarios/usuario[@cdUsuario=" + XPathLiteral(cdUsuario.ToUpper()) + "]"));
                return Encoding.UTF8.GetBytes(userNode.InnerText);
            }
            catch
            {
                return new byte[] { };
            }
        }

        public static XmlNodeList LoadUsuarios()
        {
            XmlDocument doc = GetConfig();

            try
            {
                return doc.SelectNodes("/evderix/usuarios/usuario");
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Inserts or replaces one user keyed by the upper-cased codigo param of data.
        /// </summary>
        public static void SaveUsuario(byte[] data)
        {
            XmlDocument doc = GetConfig();
            XmlNode evderix = doc.FirstChild;
            XmlNode usuariosNode = doc.SelectSingleNode("/evderix/usuarios");

            string cdUsuario = XMLTools.extractStringParam(data, "codigo").ToUpper();

            if (usuariosNode == null)
            {
                //<usuarios></usuarios>
                usuariosNode = doc.CreateElement("usuarios");
                // The usuarios container is created on first use, beside the resource elements
                // under the root.
                evderix.AppendChild(usuariosNode);
            }

            XmlElement userNode = null;
            try
            {
                userNode = ((XmlElement)doc.SelectSingleNode("/evderix/usuarios/usuario[@cdUsuario=" + XPathLiteral(cdUsuario) + "]"));
            }
            catch { }

            if (userNode == null)
            {
                //<usuario cdUsuario=''></usuario>
                userNode = doc.CreateElement("usuario");
                userNode.SetAttribute("cdUsuario", cdUsuario);

                usuariosNode.AppendChild(userNode);
            }

            // The whole data buffer, not just the code, becomes the stored text.
            userNode.InnerText = Encoding.UTF8.GetString(data);

            Save();
        }
    }
}
