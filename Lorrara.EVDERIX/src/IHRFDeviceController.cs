/*
 * Declares a registry that stores and looks up IHRFDevice instances by string name, lists them
 * all, and exposes the module's IModuleID.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX
{
    public interface IHRFDeviceController
    {
        void put(string name, IHRFDevice instance);
        IHRFDevice get(string name);
        IDictionary<string, IHRFDevice> getDevices();
        IModuleID getModuleID();
    }
}
