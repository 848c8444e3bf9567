/*
 * Creates devices of one type K for a controller and registers them, reusing any device already
 * registered under the same name. A new device gets its name, then the config bytes ConfigTools
 * holds for the controller's module id and that name, then setConfig and init in that order,
 * before it is put into the controller. The byte[] overload first pulls device_id out of the
 * request data. initDevices builds one device for each device node stored under the module.
 */
namespace Lorrara.EVDERIX
{
    using System;
    using System.Xml;
    using System.Text;
    using Lorrara.EVDERIX.Lib;

    public class EVDERIXDeviceFactory<K> where K : IHRFDevice, new()
    {
        public K getDevice(IHRFDeviceController controller, byte[] data, bool ignorarErrosComunicacao = false)
        {
            string instanceName = XMLTools.extractStringParam(data, "device_id");

            // An empty device_id is rejected here, before any device is looked up or created.
            if (instanceName == String.Empty)
            {
                throw new Exception("Dispositivo não Informado");
            }

            return getDevice(controller, instanceName, ignorarErrosComunicacao);
        }

        public K getExistingDevice(IHRFDeviceController controller, string instanceName)
        {
            if (controller.getDevices().ContainsKey(instanceName))
            {
                return (K)controller.get(instanceName);
            }

            // Unlike getDevice, this never creates a device: an unregistered name gives
            // default(K), which is null for a class K.
            return default(K);
        }
        
        public K getDevice(IHRFDeviceController controller, string instanceName, bool ignorarErrosComunicacao = false)
        {
            if (controller.getDevices().ContainsKey(instanceName))
            {
                return (K)controller.get(instanceName);
            }

            K device = new K();
            device.DeviceName = instanceName;
            // An unknown name yields an empty array, so setConfig still runs, with no data.
            byte[] config = ConfigTools.LoadConfig(controller.getModuleID().getId(), instanceName);

            try
            {
                device.setConfig(config);
                device.init();
            }
            catch (Exception ex)
            {
                // With ignorarErrosComunicacao true, a failure in setConfig or init is only logged
                // and the device is still registered below, even though init did not finish.
                if (ignorarErrosComunicacao)
                {
                    Logger.Log(String.Format("Não foi possível salvar dados do dispositivo {0}. Erro: {1}", instanceName, ex.Message));
                }
                else
                {
                    throw;
                }
            }

            controller.put(instanceName, device);

            return device;
        }


        public void initDevices(IHRFDeviceController controller)
        {
            var nodesConfigLoad = ConfigTools.LoadConfig(controller.getModuleID().getId());

            // The text of each stored device node is its config and its deviceId attribute becomes
            // the name. Errors here are always logged and never rethrown, and every device is
            // registered whether init succeeded or not.
            foreach (XmlElement config in nodesConfigLoad)
            {
                byte[] configBd = Encoding.UTF8.GetBytes(config.InnerText);
                K device = new K();
                device.DeviceName = config.GetAttribute("deviceId");

                try
                {
                    device.setConfig(configBd);
                    device.init();
                }
                catch (Exception ex)
                {
                    Logger.Log(String.Format("Não foi possível salvar dados do dispositivo {0}. Erro: {1}", device.DeviceName, ex.Message));
                }

                controller.put(device.DeviceName, device);
            }
        }
    }
}
