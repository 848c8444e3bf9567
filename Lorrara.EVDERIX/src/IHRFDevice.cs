/*
 * Base type for devices. It holds a name and a map of child devices, and has lifecycle and config
 * hooks that do nothing unless overridden. fillActions describes the concrete type as XML by
 * reflection: it reads the class's EVDERIXDeviceType attribute and the command, request-param and
 * response-param attributes on its public methods. A subclass therefore exposes an action just by
 * marking a method, and the factory drives setConfig then init when it creates an instance.
 */
namespace Lorrara.EVDERIX
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml;
    using System.Linq;

    public class IHRFDevice
    {
        public string DeviceName { get; set; }

        public IDictionary<string, IHRFDevice> Devices { get { return this.devices; } }
        /// <summary>
        /// Devices returns this same dictionary, not a copy, so callers add and remove children in
        /// place.
        /// </summary>
        private IDictionary<string, IHRFDevice> devices = new Dictionary<string, IHRFDevice>();

        public virtual void init()
        { }

        public virtual void done()
        { }

        public virtual byte[] getConfig()
        {
            // The default is an empty array, not null.
            return new byte[] { };
        }

        /// <summary>
        /// The factory passes the UTF-8 bytes stored by ConfigTools, or an empty array when nothing
        /// is stored for the device.
        /// </summary>
        public virtual void setConfig(byte[] data)
        { }


        /// <summary>
        /// Writes the device type and an actions tree into elemDevice. Example: a method Foo with
        /// EVDERIXCommand and [EVDERIXCmdRequestParams("a","b")] yields &lt;actions&gt;&lt;action
        /// id="Foo"&gt;&lt;REQUEST&gt;&lt;params&gt;&lt;param name="a"/&gt;&lt;param
        /// name="b"/&gt;&lt;/params&gt;&lt;/REQUEST&gt;&lt;/action&gt;&lt;/actions&gt;.
        /// </summary>
        public virtual void fillActions(ref XmlDocument doc, ref XmlElement elemDevice)
        {
            // This is created on the first method seen. GetMethods also returns the public methods
            // inherited from object, so every device gets an actions element, which is empty when
            // no method is marked.
            XmlElement elemActions = null;

            //Get Device Type
            var lstAtributesDevice = this.GetType().GetCustomAttributes(false).Where(x => x.GetType().Name == "EVDERIXDeviceTypeAttribute").ToArray();

            if (lstAtributesDevice.Count() > 0)
            {
                elemDevice.SetAttribute("DeviceType", ((EVDERIXDeviceTypeAttribute)lstAtributesDevice[0]).DeviceType);
            }

            //Get Actions

            foreach (MethodInfo methodInfo in this.GetType().GetMethods())
            {
                if (elemActions == null)
                {
                    elemActions = doc.CreateElement("actions");
                    elemDevice.AppendChild(elemActions);
                }

                // Only attributes declared on the method itself count, so an override without its
                // own EVDERIXCommand is not listed; overloads each add an action with the same id.
                if (Attribute.IsDefined(methodInfo, typeof(EVDERIXCommandAttribute), false))
                {
                    XmlElement elemAction = doc.CreateElement("action");
                    elemAction.SetAttribute("id", methodInfo.Name);
                    elemActions.AppendChild(elemAction);
                }
            }

            XmlElement elemResponse;
            // A second pass runs so that every action node already exists before any params are
            // attached.
            foreach (MethodInfo methodInfo in this.GetType().GetMethods())
            {
                // Params attach only to actions created above, so a method without EVDERIXCommand gets
                // no REQUEST or RESPONSE.
                if (Attribute.IsDefined(methodInfo, typeof(EVDERIXCmdRequestParamsAttribute), false))
                {
                    foreach (XmlNode node in elemActions.ChildNodes)
                    {
                        // The first attribute of an action node is the id written above. Every
                        // action node whose id equals the method name is matched.
                        if (node.Attributes[0].InnerXml == methodInfo.Name)
                        {
                            var elemRequest = doc.CreateElement("REQUEST");
                            node.AppendChild(elemRequest);

                            
                            elemResponse = doc.CreateElement("params");
                            // node["REQUEST"] returns the first REQUEST child. That is the one
                            // just created as long as the node had none before.
                            node["REQUEST"].AppendChild(elemResponse);

                            object[] attributes = methodInfo.GetCustomAttributes(typeof(EVDERIXCmdRequestParamsAttribute), false);

                            // Params is read through reflection on the attribute instance, giving
                            // back the constructor's object[]. For example, ("a", 1) produces
                            // param names "a" and "1" via ToString.
                            var aux = attributes[0].GetType()
                                                                        .GetProperty("Params")
                                                                        .GetGetMethod()
                                                                        .Invoke(attributes[0], null) as
                                                                        object[];

                            for (int i = 0; i < aux.Length; i++)
                            {
                                elemResponse = doc.CreateElement("param");
                                elemResponse.SetAttribute("name", aux[i].ToString());

                                node["REQUEST"]["params"].AppendChild(elemResponse);
                            }
                        }
                    }
                }

                // This repeats the request steps with a RESPONSE element. A method marked with
                // both gets REQUEST first, then RESPONSE.
                if (Attribute.IsDefined(methodInfo, typeof(EVDERIXCmdResponseParamsAttribute), false))
                {
                    foreach (XmlNode node in elemActions.ChildNodes)
                    {
                        if (node.Attributes[0].InnerXml == methodInfo.Name)
                        {
                            elemResponse = doc.CreateElement("RESPONSE");
                            node.AppendChild(elemResponse);


                            elemResponse = doc.CreateElement("params");
                            node["RESPONSE"].AppendChild(elemResponse);

                            object[] attributes = methodInfo.GetCustomAttributes(typeof(EVDERIXCmdResponseParamsAttribute), false);

                            var aux = attributes[0].GetType()
                                                                        .GetProperty("Params")
                                                                        .GetGetMethod()
                                                                        .Invoke(attributes[0], null) as
                                                                        object[];

                            for (int i = 0; i < aux.Length; i++)
                            {
                                elemResponse = doc.CreateElement("param");
                                elemResponse.SetAttribute("name", aux[i].ToString());

                                node["RESPONSE"]["params"].AppendChild(elemResponse);
                            }
                        }
                    }
                }
            }
        }
    }
}
