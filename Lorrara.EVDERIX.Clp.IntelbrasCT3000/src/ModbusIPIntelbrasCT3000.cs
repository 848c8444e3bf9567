/*
 * Controls the access-control unit through the native SDK: it registers the barrier and reader
 * sub-devices, loads and reports settings, and runs sub-device commands by reflection. Each
 * command calls Inicializa, which sets up the SDK and its callbacks once, then Login, which opens
 * a session that is reused until Logout. Reading relies on device events: MessCallback turns
 * access-control alarms into EventInfo records kept in _tags, one per door and event type. A
 * reader clears its entry, starts listening and polls until a record with a card number appears.
 * Logout stops listening, closes the session and clears the initialized flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Lorrara.EVDERIX.Lib;
using NetSDKCS;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    public class ModbusIPIntelbrasCT3000 : IHRFDevice
    {
        /// <summary>
        /// Public so the reader devices can read their door and flow settings; setConfig replaces
        /// its values field by field.
        /// </summary>
        public Config config = new Config();
        /// <summary>
        /// Running event counter starting at 1. Each access-control event is stamped with its
        /// current value, and the counter is then incremented.
        /// </summary>
        private long mc_ID = 1;

        public const string ModbusInstanceName = "CLPCT3000";
        
        //NETDevOp Login
        private IntPtr m_LoginID = IntPtr.Zero;

        private NET_DEVICEINFO_Ex m_DeviceInfo;
        /// <summary>
        /// The delegates are kept in fields so they stay reachable for as long as the native SDK
        /// may call them.
        /// </summary>
        private fDisConnectCallBack m_DisConnectCallBack;
        private fHaveReConnectCallBack m_ReConnectCallBack;
        /// <summary>
        /// Holds the latest event for each pair of one-based door and event type. Both the message
        /// callback and the readers use it, so every access locks on the dictionary itself.
        /// </summary>
        private Dictionary<Tuple<int, EM_ACCESS_CTL_EVENT_TYPE>, EventInfo> _tags = new Dictionary<Tuple<int, EM_ACCESS_CTL_EVENT_TYPE>, EventInfo>();
        /// <summary>
        /// True only after StartListen has succeeded; EncerraLeitura clears it.
        /// </summary>
        private bool ms_IsListen;
        private fMessCallBackEx m_AlarmCallBack;


        #region IHRFDevice OVERRIDE METHODS

        public override void init()
        {
            base.init();

            // Instancia todos os devices que existem embarcados nessa lib.
            
            IEnumerable<Type> typeAssembly = Assembly.GetAssembly(typeof(ModbusIPIntelbrasCT3000)).GetTypes().Where(x => x.GetInterface(typeof(ICT3000).FullName) != null);
            // Scans this assembly for every type that implements ICT3000. Abstract bases such as
            // CancelaImpl and RFIDImpl are skipped because they cannot be instantiated.
            foreach (var item in typeAssembly)
            {
                if(item.IsAbstract)
                    continue;

                // Each type needs a public parameterless constructor. Each instance gets this
                // controller and is stored under its class name, for example "RFID3", which is the
                // device_id that execute looks up.
                ICT3000 obj = Activator.CreateInstance(item) as ICT3000;
                if (obj is IHRFDevice device)
                {
                    obj.SetModbus(this);

                    device.DeviceName = obj.GetDeviceName();

                    // Colocar na lista de devices
                    Devices[obj.GetDeviceName()] = device;
                }
            }
        }

        public override byte[] getConfig()
        {
            Dictionary<string, string> lParams = new Dictionary<string, string>();
            // device_id carries this controller's own name, not the name of a sub-device.
            lParams["device_id"] = DeviceName;
            lParams["ip"] = config.Ip;
            lParams["porta"] = Convert.ToString(config.Porta);
            lParams["usuario"] = config.Usuario;
            lParams["senha"] = config.Senha;
            lParams["cancelaRFID1"] = config.CancelaRFID1.ToString();
            lParams["fluxoRFID1"] = config.FluxoRFID1;
            lParams["cancelaRFID2"] = config.CancelaRFID2.ToString();
            lParams["fluxoRFID2"] = config.FluxoRFID2;
            lParams["cancelaRFID3"] = config.CancelaRFID3.ToString();
            lParams["fluxoRFID3"] = config.FluxoRFID3;
            lParams["cancelaRFID4"] = config.CancelaRFID4.ToString();
            lParams["fluxoRFID4"] = config.FluxoRFID4;
            return XMLTools.createSuccessResponse(lParams);
        }

        public override void setConfig(byte[] data)
        {
            // An empty payload keeps the current values, which on a fresh instance are the Config
            // defaults.
            if (data.Length == 0)
            {
                //carregou sem configuracao, pode sair
                return;
            }

            // Ip and Porta have no fallback, so whatever the parsers return is stored. The cast
            // keeps only the low 16 bits of the port, so 70000 becomes 4464.
            this.config.Ip = XMLTools.extractStringParam(data, "ip");
            this.config.Porta = (ushort)XMLTools.extractIntParam(data, "porta");
            // A null from the string parser falls back to the matching Config default.
            this.config.Usuario = XMLTools.extractStringParam(data, "usuario") ?? "admin";
            this.config.Senha = XMLTools.extractStringParam(data, "senha") ?? "intelbras";
            this.config.FluxoRFID1 = XMLTools.extractStringParam(data, "fluxoRFID1") ?? "E";
            this.config.FluxoRFID2 = XMLTools.extractStringParam(data, "fluxoRFID2") ?? "S";
            this.config.FluxoRFID3 = XMLTools.extractStringParam(data, "fluxoRFID3") ?? "E";
            this.config.FluxoRFID4 = XMLTools.extractStringParam(data, "fluxoRFID4") ?? "S";

            // A zero from the integer parser falls back to the default door, so door 0 cannot be
            // configured; for example, a zero cancelaRFID3 becomes 2.
            int returnInt = XMLTools.extractIntParam(data, "cancelaRFID1");
            this.config.CancelaRFID1 = returnInt != 0 ? returnInt : 1;

            returnInt = XMLTools.extractIntParam(data, "cancelaRFID2");
            this.config.CancelaRFID2 = returnInt != 0 ? returnInt : 1;

            returnInt = XMLTools.extractIntParam(data, "cancelaRFID3");
            this.config.CancelaRFID3 = returnInt != 0 ? returnInt : 2;

            returnInt = XMLTools.extractIntParam(data, "cancelaRFID4");
            this.config.CancelaRFID4 = returnInt != 0 ? returnInt : 2;
        }


        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Invokes the action by reflection. Only public methods marked as EVDERIX commands may run,
        /// which blocks calls to arbitrary members.
        /// </summary>
        public Dictionary<string, string> execute(string deviceId, string action, Dictionary<string, string> prms)
        {
            // Methods without parameters are called with an empty argument array. A non-empty prms
            // is passed as one single argument, which only fits a method that takes one
            // dictionary.
            object[] objPrms = new object[]{};

            if (prms.Count > 0)
            {
                objPrms = new object[]{prms};
            }

            IHRFDevice dev = this.Devices[deviceId];
            // GetMethod matches a public method by exact, case-sensitive name, so action must be
            // spelled as declared, for example "abrirCancela".
            MethodInfo method = dev.GetType().GetMethod(action);
            if (method == null || !IsEVDERIXCommand(method))
            {
                throw new MissingMethodException(dev.GetType().Name, action);
            }
            return (Dictionary<string, string>)method.Invoke(dev, objPrms);
        }

        private static bool IsEVDERIXCommand(MethodInfo method)
        {
            // Compares attribute type names, including inherited attributes, so any attribute
            // class named EVDERIXCommand or EVDERIXCommandAttribute qualifies.
            return method.GetCustomAttributes(true).Any(a => a.GetType().Name == "EVDERIXCommand" || a.GetType().Name == "EVDERIXCommandAttribute");
        }

        #endregion


        #region CT 3000 METHODS

        /// <summary>
        /// Set once the SDK is initialized. Logout clears it, so the next command runs the whole
        /// setup again.
        /// </summary>
        private bool _isInicializado = false;

        public void Inicializa()
        {
            if (_isInicializado)
                return;

            m_DisConnectCallBack = DisConnectCallBack;
            m_ReConnectCallBack = ReConnectCallBack;
            m_AlarmCallBack = MessCallback;

            try
            {
                // On failure the flag stays false, so the next call retries the full setup.
                bool bRet = NETClient.Init(m_DisConnectCallBack, IntPtr.Zero, null);
                if (!bRet)
                {
                    throw new Exception(NETClient.GetLastError());
                }

                //Setup the device reconnect callback. Even the device is disconnected, SDK will connect the device automatically.
                NETClient.SetAutoReconnect(m_ReConnectCallBack, IntPtr.Zero);

                //Set the recall function of device information
                NETClient.SetDVRMessCallBack(m_AlarmCallBack, IntPtr.Zero);

                // A fresh initialization starts with no session handle, so the next Login opens a
                // new session.
                m_LoginID = IntPtr.Zero;

                _isInicializado = true;
            }
            catch (Exception e)
            {
                // The error is logged and rethrown; the calling command's catch then logs the
                // controller out.
                Logger.Log(e.Message, EventLogEntryType.Information);
                throw;
            }
        }

        public void Login()
        {
            //User logs in device
            if (m_LoginID == IntPtr.Zero)
            {
                // A login happens only when no session handle is held; otherwise the existing
                // session is reused. The SDK fills the device info structure through the ref
                // argument.
                m_DeviceInfo = new NET_DEVICEINFO_Ex();
                m_LoginID = NETClient.Login(this.config.Ip, this.config.Porta, this.config.Usuario, this.config.Senha, EM_LOGIN_SPAC_CAP_TYPE.TCP, IntPtr.Zero, ref m_DeviceInfo);
                // A zero handle means the login failed; m_LoginID stays zero, so the next call
                // tries again.
                if (IntPtr.Zero == m_LoginID)
                {
                    throw new Exception(NETClient.GetLastError());
                }
            }
        }

        public void Logout()
        {
            try
            {
                if (IntPtr.Zero != m_LoginID)
                {
                    // Listening is bound to the session handle, so it is stopped before the handle
                    // is released.
                    EncerraLeitura();
                    var result = NETClient.Logout(m_LoginID);
                    // The handle is cleared even when the SDK logout reports failure, so the next
                    // Login opens a new session.
                    m_LoginID = IntPtr.Zero;
                    if (!result)
                    {
                        throw new Exception(NETClient.GetLastError());
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the body are only logged, so a caller's original exception is
                // the one that propagates.
                Logger.Log(this.GetType().ToString(), "Logout", e, EventLogEntryType.Error);
            }
            finally
            {
                // This always runs, so the next command goes through Inicializa again.
                _isInicializado = false;
            }

        }

        public void AcionaCancela(int door, EM_CtrlType ctrlType)
        {
            // Only ACCESS_OPEN builds the open structure; any other control type is sent with the
            // close structure.
            object ctrlParams = null;
            IntPtr lpParams = IntPtr.Zero;

            if (ctrlType == EM_CtrlType.ACCESS_OPEN)
            {
                NET_CTRL_ACCESS_OPEN info = new NET_CTRL_ACCESS_OPEN();
                info.dwSize = Convert.ToUInt16(Marshal.SizeOf(typeof(NET_CTRL_ACCESS_OPEN)));
                // SDK channels are zero-based while doors here are one-based, so door 1 is sent as
                // channel 0.
                info.nChannelID = door - 1;
                info.szUserID = "admin";
                // Unmanaged buffer that holds the marshalled structure for the native call. The
                // finally block frees it whether or not the call succeeds.
                lpParams = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_CTRL_ACCESS_OPEN)));
                ctrlParams = info;
            }
            else
            {
                NET_CTRL_ACCESS_CLOSE info = new NET_CTRL_ACCESS_CLOSE();
                info.dwSize = Convert.ToUInt16(Marshal.SizeOf(typeof(NET_CTRL_ACCESS_CLOSE)));
                info.nChannelID = door - 1;
                lpParams = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_CTRL_ACCESS_CLOSE)));
                ctrlParams = info;
            }

            try
            {
                Marshal.StructureToPtr(ctrlParams, lpParams, true);
                // Waits up to 5000 ms. A false result is raised as an exception carrying the SDK's
                // last error text.
                bool bRet = NETClient.ControlDevice(m_LoginID, ctrlType, lpParams, 5000);
                if (!bRet)
                {
                    throw new Exception(NETClient.GetLastError());
                }
            }
            finally
            {
                Marshal.FreeHGlobal(lpParams);
            }
        }

        public CancelaImpl.StatusCancela StatusCancela(int door)
        {
            NET_DOOR_STATUS_INFO info;
            // The SDK fills the structure through a boxed object, so it is unboxed after the call.
            // The query asks for channel door minus one.
            object			objNetInfo = new NET_DOOR_STATUS_INFO {dwSize = Convert.ToUInt16(Marshal.SizeOf(typeof(NET_DOOR_STATUS_INFO))), nChannel = door - 1};

            bool bRet = NETClient.QueryDevState(m_LoginID, EM_DEVICE_STATE.DOOR, ref objNetInfo, typeof(NET_DOOR_STATUS_INFO), 5000);
            if (!bRet)
            {
                throw new Exception(NETClient.GetLastError());
            }

            info = (NET_DOOR_STATUS_INFO)objNetInfo;
            info.nChannel = door - 1;

            // Any state other than OPEN or CLOSE is reported as INDEFINIDO. In that case both
            // abrirCancela and fecharCancela send their command.
            if (info.emStateType != EM_NET_DOOR_STATUS_TYPE.OPEN && info.emStateType != EM_NET_DOOR_STATUS_TYPE.CLOSE)
                return CancelaImpl.StatusCancela.INDEFINIDO;

            return info.emStateType != EM_NET_DOOR_STATUS_TYPE.OPEN ? CancelaImpl.StatusCancela.FECHADO : CancelaImpl.StatusCancela.ABERTO;
        }

        public void InicializaLeitura()
        {
            // Listening starts once per session. The flag is set only after StartListen succeeds,
            // so a failed start is retried on the next read.
            if (ms_IsListen == false)
            {
                bool bRet = NETClient.StartListen(m_LoginID);
                if (!bRet)
                {
                    throw new Exception(NETClient.GetLastError());
                }
                else
                {
                    ms_IsListen = true;
                }
            }
        }

        public void EncerraLeitura()
        {
            if (ms_IsListen == true)
            {
                // The flag is cleared before StopListen, so a failed stop is not retried and the
                // next read calls StartListen again.
                ms_IsListen = false;
                bool bRet = NETClient.StopListen(m_LoginID);
                if (!bRet)
                {
                    throw new Exception(NETClient.GetLastError());
                }
            }
        }

        public EventInfo RecuperaLeituraTag(int door, EM_ACCESS_CTL_EVENT_TYPE eventType)
        {
            EventInfo retorno = null;

            // Polls the stored events once a second, up to 55 times, so a read waits about 55
            // seconds at most before returning null. Records without a card number are ignored.
            for (int i = 0; i < 55; i++)
            {
                EventInfo tag = GetLastTag(door, eventType);
                if (tag != null && !string.IsNullOrEmpty(tag.card_no))
                {
                    retorno = tag;
                    break;
                }
                Thread.Sleep(1000);
            }

            return retorno;
        }

        public EventInfo GetLastTag(int door, EM_ACCESS_CTL_EVENT_TYPE eventType)
        {
            EventInfo retorno = null;
            lock (_tags)
            {
                foreach (var item in _tags)
                {
                    // Tuple equality compares both items, so only the entry for exactly this door
                    // and event type matches; the result is null when there is none.
                    if (!item.Key.Equals(Tuple.Create(door, eventType)))
                        continue;

                    retorno = item.Value;
                    break;
                }
            }

            return retorno;
        }

        public void RemoveLastTag(int door, EM_ACCESS_CTL_EVENT_TYPE eventType)
        {
            Tuple<int, EM_ACCESS_CTL_EVENT_TYPE> tupleRemove = null;
            lock (_tags)
            {
                foreach (var item in _tags)
                {
                    if (!item.Key.Equals(Tuple.Create(door, eventType)))
                        continue;

                    // The key is kept and removed after the loop, because removing from a
                    // dictionary while enumerating it would throw.
                    tupleRemove = item.Key;
                    break;
                }

                if (tupleRemove != null)
                    _tags.Remove(tupleRemove);
            }
        }

        /// <summary>
        ///  Disconnect callback(Callback is made when the equipment is disconnected with PC)
        /// Callback prototype: Disconnect callback with device
        /// Instructions     :
        /// lLoginID         -Login ID returned when the device is logged in
        /// pchDVRIP         -IP address of the device
        /// nDVRPort         -Port number of the device
        /// dwUser           -User parameter of the callback object
        /// </summary>
        public void DisConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, Int32 nDVRPort, IntPtr dwUser)
        {
            // Left empty: disconnects are not tracked here, and m_LoginID keeps its value.
            return;
        }

        /// <summary>
        /// Reconnect callback(Callback when the equipment is successfully connected with PC)
        /// </summary>
        public void ReConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, Int32 nDVRPort, IntPtr dwUser)
        {
            return;
        }

        /// <summary>
        /// Message callback
        /// </summary>
        private bool MessCallback(Int32 lCommand, IntPtr lLoginID, IntPtr pBuf, UInt32 dwBufLen, IntPtr pchDVRIP, Int32 nDVRPort, bool bAlarmAckFlag, Int32 nEventID, IntPtr dwUser)
        {
            // Only access-control events produce a record. Every other message type leaves info
            // null, which UpdateEventInfoCaptura ignores.
            EM_ALARM_TYPE emType = (EM_ALARM_TYPE)lCommand;

            EventInfo info = null;
            switch (emType)
            {
                case EM_ALARM_TYPE.ALARM_ACCESS_CTL_EVENT:
                    NET_ALARM_ACCESS_CTL_EVENT_INFO alarmInfoCon = (NET_ALARM_ACCESS_CTL_EVENT_INFO)Marshal.PtrToStructure(pBuf, typeof(NET_ALARM_ACCESS_CTL_EVENT_INFO));
                    info = new EventInfo();
                    info.ID = mc_ID.ToString();
                    info.door = alarmInfoCon.nDoor;
                    info.access_type = alarmInfoCon.emEventType;
                    info.status = alarmInfoCon.bStatus;
                    info.card_type = alarmInfoCon.emCardType;
                    info.door_open_method = alarmInfoCon.emOpenMethod;
                    info.card_no = alarmInfoCon.szCardNo;
                    info.password = alarmInfoCon.szPwd;
                    info.user_id = alarmInfoCon.szUserID;
                    info.error_code = alarmInfoCon.nErrorCode;
                    mc_ID++;
                    break;
            }

            UpdateEventInfoCaptura(info);

            return false;
        }

        private void UpdateEventInfoCaptura(EventInfo info)
        {
            if (info != null)
            {
                EventInfo cInfo = new EventInfo();
                cInfo.ID = info.ID;
                // Converts the SDK's zero-based door to the one-based number used by the
                // configuration. An event on nDoor 0 is stored under door 1, which RFID1 and RFID2
                // watch by default.
                cInfo.door = info.door + 1;
                cInfo.access_type = info.access_type;
                cInfo.status = info.status;
                cInfo.card_type = info.card_type;
                cInfo.door_open_method = info.door_open_method;
                cInfo.card_no = info.card_no;
                cInfo.password = info.password;
                cInfo.user_id = info.user_id;
                cInfo.error_code = info.error_code;
                // RemoveLastTag takes the same lock again on the same thread, which Monitor
                // allows, so removal and insertion happen as one step. Removing first keeps Add
                // from throwing on a duplicate key and leaves only the newest event for each door
                // and event type.
                lock (_tags)
                {
                    RemoveLastTag(cInfo.door,cInfo.access_type);
                    _tags.Add(Tuple.Create(cInfo.door,cInfo.access_type),cInfo);
                }
            }
        }
        #endregion
    }
}
