/*
 * Loads plugin assemblies, finds their identity, action and startup types by reflection, and
 * routes requests that name an action as a string. ModuleFactory.Scan builds one Module per file
 * and calls ScanAssembly. ScanAssembly takes Id, Name and DeviceType from the first IModuleID
 * type, wraps each IHRFAction type in an Action, and runs init on each IHRFStartup type with the
 * module. Execute answers a few reserved action names itself. For any other name it finds the
 * module by Id and the action by Name, then calls Action.execute. Responses are XML byte arrays
 * built by XMLTools.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX
{
    /// <summary>
    /// Holds one loaded assembly, the actions found in it, and a registry of devices keyed by name
    /// that startup or action code fills through put.
    /// </summary>
    public class Module : IHRFDeviceController
    {
        public string DeviceType { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }

        public Assembly Assembly { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Filled only by ScanAssembly, which clears it first so a second scan of the same module
        /// does not duplicate entries.
        /// </summary>
        private readonly IList<Action> _actions = new List<Action>();
        public IList<Action> Actions
        {
            get { return _actions; }
        }

        public IModuleID ModuleId { get; set; }

        #region IMInterface Members

        /// <summary>
        /// Makes two passes over the assembly's types: the first sets the identity, the second
        /// registers actions and runs startups. It returns true only when an IModuleID type was
        /// found. A ReflectionTypeLoadException from GetTypes is logged and yields false, and any
        /// other exception reaches the caller.
        /// </summary>
        internal bool ScanAssembly()
        {
            var saida = false;
            try
            {
                _actions.Clear();
                var types = Assembly.GetTypes();
                foreach (var type in types)
                {
                    // Interfaces are matched by name through a string.
                    if (type.GetInterface("IModuleID") != null)
                    {
                        // Because of the break, only the first matching type is instantiated, and
                        // Activator.CreateInstance needs it to have a public parameterless
                        // constructor.
                        ModuleId = (IModuleID)Activator.CreateInstance(type);

                        Id = ModuleId.getId();
                        Name = ModuleId.getNome();
                        DeviceType = ModuleId.getDeviceType();

                        Console.WriteLine("\t" + Id + " " + Name);

                        saida = true;
                        break;
                    }
                }

                // This pass runs even when no IModuleID type was found, so actions and startups
                // are still registered for a module that has no Id.
                foreach (var type in types)
                {
                    if (type.GetInterface("IHRFAction") != null)
                    {
                        var action = new Action();
                        action.ParentModule = this;
                        action.TypeDevice = type;
                        // The name comes from the first EVDERIXActionAttribute, and Name stays
                        // null when the type has none.
                        foreach (var au in type.GetCustomAttributes(true))
                        {
                            if (au is EVDERIXActionAttribute)
                            {
                                var action_au = au as EVDERIXActionAttribute;
                                action.Name = action_au.name;
                                break;
                            }
                        }

                        _actions.Add(action);
                    }

                    // The check does not depend on the action check, so one type can be both an
                    // action and a startup. The startup instance is not kept after init. Any put
                    // calls made in init land in _devices before the first request.
                    if (type.GetInterface("IHRFStartup") != null)
                    {
                        IHRFStartup EVDERIXStartup = (IHRFStartup)Activator.CreateInstance(type);
                        EVDERIXStartup.init(this);
                    }
                }
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Display errors
                if (ex.LoaderExceptions != null)
                {
                    // Each loader failure is logged on its own.
                    foreach (var e in ex.LoaderExceptions)
                    {
                        Logger.Log("Lorrara.EVDERIX.Module", "ScanAssembly", e,
                            EventLogEntryType.Error);
                    }
                }
                else
                {
                    Logger.Log("Lorrara.EVDERIX.Module", "ScanAssembly", ex,
                        EventLogEntryType.Error);
                }
            }
            return saida;
        }
        /// <summary>
        /// The indexer in put overwrites an existing name. get throws KeyNotFoundException for an
        /// unknown name. getDevices hands out the live dictionary.
        /// </summary>
        readonly IDictionary<string, IHRFDevice> _devices = new Dictionary<string, IHRFDevice>();
        public void put(string name, IHRFDevice instance)
        {
            _devices[name] = instance;
        }

        public IHRFDevice get(string name)
        {
            return _devices[name];
        }

        public IDictionary<string, IHRFDevice> getDevices()
        {
            return _devices;
        }

        public IModuleID getModuleID()
        {
            return ModuleId;
        }

        #endregion
    }


    /// <summary>
    /// Process-wide hub. The constructor is private, GetInstance creates the instance on first use,
    /// and Instance can also be set directly.
    /// </summary>
    public class ModuleFactory
    {
        public delegate void UserCreated();
        /// <summary>
        /// Raised by SetUser when the active user count goes from zero to some users, or from some
        /// users to zero.
        /// </summary>
        public event UserCreated FirstUserChanged;

        public IList<Module> ListModules = new List<Module>();

        private ModuleFactory()
        {

        }

        /// <summary>
        /// Each file is added to ListModules before ScanAssembly runs, so an assembly without
        /// IModuleID stays listed. GetResources then skips it because its Id is empty. Bad images
        /// and load failures skip that file and the loop continues. Any other exception prints its
        /// message and is rethrown, which ends the scan, and modules added before it stay listed.
        /// </summary>
        public void Scan(string[] files)
        {
            ListModules.Clear();
            foreach (var file in files)
            {
                // Captured per file so every branch can restore the console colour after printing.
                ConsoleColor previous = Console.ForegroundColor;
                try
                {
                    Console.WriteLine("");
                    Console.ForegroundColor = ConsoleColor.DarkYellow;
                    Console.WriteLine(" scan " + file + ": ");
                    Console.ForegroundColor = previous;

                    var module = new Module()
                    {
                        Assembly = Assembly.LoadFrom(file),
                        FileName = file
                    };
                    ListModules.Add(module);

                    if (module.ScanAssembly())
                    {
                        Console.ForegroundColor = ConsoleColor.Green;
                        Console.WriteLine("\tok");
                        Console.ForegroundColor = previous;
                    }
                    else
                    {
                        Console.ForegroundColor = ConsoleColor.DarkMagenta;
                        Console.WriteLine("\tnot found IModuleID");
                        Console.ForegroundColor = previous;
                    }
                }
                catch (BadImageFormatException bEx)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("\terror BadImageFormatException" + bEx.Message);
                    Console.ForegroundColor = previous;
                }
                catch (FileLoadException FEx)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("\terror FileLoadException " + FEx.Message);
                    Console.ForegroundColor = previous;
                }
                catch (Exception Ex)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("\terror " + Ex.Message);
                    Console.ForegroundColor = previous;
                    throw;
                }
            }

        }

        public static ModuleFactory GetInstance()
        {

            var saida = Instance;
            if (saida == null)
            {
                saida = new ModuleFactory();
                Instance = saida;
            }
            return saida;
        }

        public static ModuleFactory Instance { get; set; }

        /// <summary>
        /// The reserved names are checked before any module lookup, whatever id says, so a module
        /// action with one of these names is never reached. SET_INATIVO still uses id as the module
        /// id. For other names the first module with a matching Id and its first action with a
        /// matching Name are used.
        /// </summary>
        public byte[] Execute(string id, string action, byte[] data)
        {
            if (action == "GET_RESOURCES")
                return GetResources();
            if (action == "GET_USERS")
                return GetUsers();
            if (action == "SET_USER")
                return SetUser(data);
            if (action == "SET_INATIVO")
                return SetInativo(data, id);

            //module
            var module = ListModules.FirstOrDefault(x => x.Id == id);
            if (module == null)
                return XMLTools.createErrorResponse(String.Format("module not found: {0}", id));

            //actions
            var act = module.Actions.FirstOrDefault(x => x.Name == action);
            if (act == null)
                return XMLTools.createErrorResponse(String.Format("action ({1}) not found: {0}", id, action));

            // A module that makes a WinForms control installs its context on this thread; Mono keeps it after the request.
            var context = System.Threading.SynchronizationContext.Current;
            var data_exec = act.execute(data);
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);

            // Runs after the action, whatever it returned. Example: id "M" with device_id "d1" and
            // config_id "c1" in the data calls AtivarDispositivo("d1", "M", "c1") even if the
            // action answered with an error.
            if (action == "SET_CONFIG")
            {
                //salvar informacoes de device para licença
                var config_id = XMLTools.extractStringParam(data, "config_id");
                LicenceControl.Helper.LicenceHelper.AtivarDispositivo(
                                                    XMLTools.extractStringParam(data, "device_id"), id,
                                                    config_id);
            }

            return data_exec;

        }

        /// <summary>
        /// Writes a devices element under ele and one device element per entry, with the key as its
        /// name attribute. It recurses into each device's child devices before fillActions adds
        /// that device's actions to the same element, so the XML nesting follows the device tree.
        /// </summary>
        private void getDevices(IDictionary<string, IHRFDevice> devices, ref XmlDocument doc, ref XmlElement ele)
        {

            XmlElement eleDevces = doc.CreateElement("devices");
            ele.AppendChild(eleDevces);
            foreach (var itemDevice in devices)
            {
                XmlElement itemDeviceElement = doc.CreateElement("device");
                itemDeviceElement.SetAttribute("name", itemDevice.Key);
                eleDevces.AppendChild(itemDeviceElement);
                getDevices(itemDevice.Value.Devices, ref doc, ref itemDeviceElement);
                itemDevice.Value.fillActions(ref doc, ref itemDeviceElement);
            }
        }

        /// <summary>
        /// Builds a resources element with one resource (id, name, device_type) per module that has
        /// both Id and Name. Each resource holds an actions list of action names followed by its
        /// device tree.
        /// </summary>
        private byte[] GetResources()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(String.Format("<resources></resources>"));

            foreach (Module item in ListModules)
            {
                if (!String.IsNullOrEmpty(item.Id) && !String.IsNullOrEmpty(item.Name))
                {
                    //create module
                    XmlElement ele = doc.CreateElement("resource");
                    doc["resources"].AppendChild(ele);
                    ele.SetAttribute("id", item.Id);
                    ele.SetAttribute("name", item.Name);
                    ele.SetAttribute("device_type", item.DeviceType);

                    //create info actions
                    XmlElement actionParent = doc.CreateElement("actions");
                    ele.AppendChild(actionParent);
                    foreach (Action itemAction in item.Actions)
                    {
                        XmlElement eleAction = doc.CreateElement("action");
                        eleAction.InnerXml = itemAction.Name;
                        actionParent.AppendChild(eleAction);
                    }

                    //create info devices
                    getDevices(item.getDevices(), ref doc, ref ele);
                }
            }

            return XMLTools.createSuccessResponse(doc.InnerXml);
        }

        /// <summary>
        /// Lists every active user whose Codigo is set, writing the stored SenhaCripto value as the
        /// senha attribute.
        /// </summary>
        private byte[] GetUsers()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(String.Format("<usuarios></usuarios>"));

            foreach (UsuarioWebService item in UsuarioController.UsuariosAtivos)
            {
                if (!String.IsNullOrEmpty(item.Codigo))
                {
                    //create module
                    XmlElement ele = doc.CreateElement("usuario");
                    doc["usuarios"].AppendChild(ele);
                    ele.SetAttribute("codigo", item.Codigo);
                    ele.SetAttribute("senha", item.SenhaCripto);
                }
            }

            return XMLTools.createSuccessResponse(doc.InnerXml);
        }

        /// <summary>
        /// The count is read before saving so the reload can show a change. Example: 0 before and 1
        /// after raises FirstUserChanged, 2 before and 0 after raises it, and 2 before and 3 after
        /// does not.
        /// </summary>
        private byte[] SetUser(byte[] data)
        {
            var countBefore = UsuarioController.UsuariosAtivos.Count;
            var code = XMLTools.extractStringParam(data, "codigo");
            var pass = XMLTools.extractStringParam(data, "senha");

            if (String.IsNullOrEmpty(code) || String.IsNullOrEmpty(pass))
            {
                return XMLTools.createErrorResponse("Dados de usuário inválidos");
            }
            else
            {
                // The plain senha in the request XML is swapped for its hash before the data is
                // saved, so SaveUsuario receives the hashed form.
                data = EncryptPassword(data, pass);

                ConfigTools.SaveUsuario(data);
                UsuarioController.LoadUsuarios();

                if ((countBefore == 0 && UsuarioController.UsuariosAtivos.Count > countBefore) ||
                    (countBefore > 0 && UsuarioController.UsuariosAtivos.Count == 0))
                {
                    FirstUserChanged();
                }

                return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } });
            }
        }

        /// <summary>
        /// The licence device is removed whether or not SaveInativoConfig succeeded. Only the
        /// response depends on that result.
        /// </summary>
        private byte[] SetInativo(byte[] data, string modId)
        {
            var deviceId = XMLTools.extractStringParam(data, "device_id");
            var configId = XMLTools.extractStringParam(data, "config_id");
            var inativou = ConfigTools.SaveInativoConfig(modId, deviceId, configId);
            LicenceControl.Helper.LicenceHelper.RemoverDispositivo(deviceId, modId, configId);

            var resposta = new Dictionary<string, string>() { { "status", "OK" } };
            if(inativou)
                return XMLTools.createSuccessResponse(resposta);
            else
                return XMLTools.createErrorResponse("Dispositivo não pôde ser excluído");
        }

        /// <summary>
        /// Returns a copy of the request XML whose senha parameter holds the value from
        /// CalculateMD5Hash.
        /// </summary>
        private byte[] EncryptPassword(byte[] data, string password)
        {
            var hash = UsuarioWebService.CalculateMD5Hash(password);

            return XMLTools.UpdateStringParam(data, "senha", hash);
        }

    }

    /// <summary>
    /// Links an action name to its type. The instance is created on the first execute and then
    /// reused, so state held in it lasts across requests.
    /// </summary>
    public class Action
    {
        public Module ParentModule { get; set; }
        public string Name { get; set; }

        public IHRFAction Device { get; set; }
        public Type TypeDevice { get; set; }

        /// <summary>
        /// Turns every failure into an error response after logging it, so exceptions from an
        /// action never reach Execute.
        /// </summary>
        internal byte[] execute(byte[] data)
        {
            try
            {
                //check if device not exists
                if (Device == null)
                {
                    Device = (IHRFAction)Activator.CreateInstance(TypeDevice);
                }
                return Device.execute(this.ParentModule, data);
            }
            catch (TargetInvocationException ex)
            {
                // Activator.CreateInstance wraps an exception thrown by the constructor in
                // TargetInvocationException, so the inner message is the one returned.
                Logger.Log(TypeDevice.FullName, Name, ex, EventLogEntryType.Error);

                return XMLTools.createErrorResponse(ex.InnerException.Message);
            }
            catch (Exception ex)
            {
                Logger.Log(TypeDevice.FullName, Name, ex, EventLogEntryType.Error);

                return XMLTools.createErrorResponse(ex.Message);

            }
        }

    }
}
