/*
 * Drives a traffic camera through the NetSDK client (NETClient). It stores connection settings,
 * logs in, subscribes to intelligent-analysis picture events and to alarm messages, and turns what
 * the SDK passes to its callbacks into EventInfo and AlarmInfo objects. Callers are expected to
 * run setConfig, then inicializa to register the native callbacks, then login, then
 * iniciaMonitoramentoCamera and/or iniciaMonitoramentoSensor. CapturaImagem only sends a snapshot
 * request; its result, like every other picture event, reaches AnalyzerDataCallBack, which
 * publishes the newest event in eventInfoCaptura and raises isCapturaExecutada. AlarmCallBack
 * keeps the set of active alarms per type and channel in m_ManangeAlarmInfo. Teardown is the two
 * stop methods followed by logout.
 */
using System;
using System.Text;
using NetSDKCS;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPRBase
{
    /// <summary>
    /// One instance holds at most one login session and at most one picture subscription. Each
    /// handle field is IntPtr.Zero while its resource is not held, and each start method checks its
    /// handle or flag first, so calling a start method twice does nothing the second time. The
    /// protected fields eventInfoCaptura and isCapturaExecutada carry results out of the callback
    /// to code that polls them.
    /// </summary>
    public class LPRBaseWorker : Lorrara.EVDERIX.IHRFDevice
    {

        /// <summary>
        /// Each setting is read by name from the XML payload and written straight into Config;
        /// nothing is validated here. A porta value outside the UInt16 range is only rejected
        /// later, in login. Settings changed after login do not affect the open session until
        /// logout and login run again.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            Config.ip = XMLTools.extractStringParam(data, "ip");
            Config.porta = XMLTools.extractIntParam(data, "porta");
            Config.usuario = XMLTools.extractStringParam(data, "usuario");
            Config.senha = XMLTools.extractStringParam(data, "senha");
            Config.canal = XMLTools.extractIntParam(data, "canal");
        }

        /// <summary>
        /// Returns the current settings plus device_id, taken from DeviceName, in the same key
        /// names that setConfig reads. The two integers are written with ToString, so feeding the
        /// response back into setConfig yields the same values. senha is returned as stored.
        /// </summary>
        public override byte[] getConfig()
        {

            var parms = new Dictionary<string, string>{ 
                     {"device_id", this.DeviceName },
                     {"ip", Config.ip},
                     {"porta", Config.porta.ToString()},
                     {"usuario", Config.usuario},
                     {"senha", Config.senha},
                     {"canal", Config.canal.ToString()}
                };

            return XMLTools.createSuccessResponse(parms, null);
        }


        /// <summary>
        /// Shared by setConfig, getConfig, login, iniciaMonitoramentoCamera and CapturaImagem; ip,
        /// usuario and senha are trimmed only when login reads them, not when they are stored.
        /// </summary>
        public Config Config = new Config();

        // Increasing PlateInfo ID
        private long mc_ID = 1;

        /// <summary>
        /// Session handle returned by LoginWithHighLevelSecurity; IntPtr.Zero means not logged in.
        /// Every later SDK call (RealLoadPicture, ControlDevice, StartListen, StopListen, Logout)
        /// receives this value, and none of those methods check it for zero first.
        /// </summary>
        protected IntPtr m_LoginID;
        /// <summary>
        /// Subscription handle from RealLoadPicture, zero when no picture subscription is active;
        /// paraMonitoramentoCamera and logout reset it to zero.
        /// </summary>
        protected IntPtr m_EventID;
        /// <summary>
        /// Filled by the SDK through the ref argument during login; nothing else in this class
        /// reads it.
        /// </summary>
        protected NET_DEVICEINFO_Ex m_DeviceInfo;
        /// <summary>
        /// Makes inicializa run its body once per instance; it turns true only after all three
        /// registration calls have returned without throwing, so a failed attempt is retried on the
        /// next call.
        /// </summary>
        private bool isInicializado = false;

        /// <summary>
        /// The SDK keeps only native function pointers to these callbacks, so the delegates are
        /// held in fields; without a managed reference the garbage collector could reclaim a
        /// delegate while native code still calls it.
        /// </summary>
        public fDisConnectCallBack m_DisConnectCallBack;
        /// <summary>
        /// Held for the same reason as m_DisConnectCallBack; registered through SetAutoReconnect.
        /// </summary>
        public fHaveReConnectCallBack m_ReConnectCallBack;

        /// <summary>
        /// Summary of the latest picture event; replaced with a new object on each recognised
        /// event, set to null by an unrecognised one, and cleared by CapturaImagem before it sends
        /// a request.
        /// </summary>
        protected EventInfo eventInfoCaptura;
        /// <summary>
        /// Passed to RealLoadPicture; kept in a field for the same garbage-collection reason as
        /// m_DisConnectCallBack.
        /// </summary>
        public fAnalyzerDataCallBack m_AnalyzerDataCallBack;
        /// <summary>
        /// Set to true by every AnalyzerDataCallBack call, including calls for unrecognised event
        /// types; nothing in this class sets it back to false.
        /// </summary>
        protected bool isCapturaExecutada = false;

        /// <summary>
        /// True only between a successful StartListen and either a successful StopListen or logout.
        /// </summary>
        protected bool ms_IsListen = false;

        /// <summary>
        /// Alarms that are currently active. AlarmCallBack adds an entry only when Find returns no
        /// match, so the list holds at most one entry per (AlarmType, Channel) pair.
        /// </summary>
        private List<AlarmInfo> m_ManangeAlarmInfo = new List<AlarmInfo>();
        /// <summary>
        /// Managed copy of the most recent handled alarm buffer; it is overwritten by each handled
        /// alarm callback.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// A channel byte equal to ALARM_START means the channel is active. Any other byte value,
        /// not only ALARM_STOP, is treated as inactive; ALARM_STOP is only written into the Status
        /// of stop records.
        /// </summary>
        private const int ALARM_START = 1;
        private const int ALARM_STOP = 0;
        /// <summary>
        /// Number given to the next AlarmInfo. It is reset to 1 when listening starts and increases
        /// by one for each start or stop record, so one alarm that starts and stops uses two
        /// consecutive numbers.
        /// </summary>
        private long ms_ID = 1;
        /// <summary>
        /// Registered through SetDVRMessCallBack; kept in a field for the same garbage-collection
        /// reason as m_DisConnectCallBack.
        /// </summary>
        public fMessCallBackEx m_AlarmCallBack;

        /// <summary>
        /// Registers the disconnect, reconnect and alarm callbacks with the SDK and resets session
        /// state. It must run before login and before iniciaMonitoramentoCamera, because
        /// m_AnalyzerDataCallBack is only created here and RealLoadPicture would otherwise receive
        /// a null delegate.
        /// </summary>
        public void inicializa()
        {
            // A second call returns here, so the SDK is initialised once per instance and the
            // registered delegates are not replaced.
            if (isInicializado)
            {
                return;
            }

            // Each delegate is bound to this instance, so the callbacks run against this object's
            // fields.
            this.m_DisConnectCallBack = new fDisConnectCallBack(this.DisConnectCallBack);
            this.m_ReConnectCallBack = new fHaveReConnectCallBack(this.ReConnectCallBack);
            this.m_AnalyzerDataCallBack = new fAnalyzerDataCallBack(this.AnalyzerDataCallBack);
            m_AlarmCallBack = new fMessCallBackEx(AlarmCallBack);


            try
            {
                // Init takes the disconnect callback; its return value is not checked, so only an
                // exception stops the sequence.
                NETClient.Init(this.m_DisConnectCallBack, IntPtr.Zero, null);
                // The reconnect callback is registered here; its handler is empty, so a
                // reconnection changes no field.
                NETClient.SetAutoReconnect(this.m_ReConnectCallBack, IntPtr.Zero);
                // The alarm callback is registered at once, but AlarmCallBack receives messages
                // only after iniciaMonitoramentoSensor has started listening.
                NETClient.SetDVRMessCallBack(m_AlarmCallBack, IntPtr.Zero);
                // Both handles start at zero, so login and iniciaMonitoramentoCamera pass their
                // zero-handle checks on first use.
                this.m_LoginID = IntPtr.Zero;
                this.m_EventID = IntPtr.Zero;

                // Starts with no active alarms, so the first START byte for any channel produces a
                // record.
                this.m_ManangeAlarmInfo.Clear();

                // Reached only when no call above threw, so a failure leaves the instance
                // uninitialised and open to another attempt.
                isInicializado = true;
            }
            catch (Exception ex)
            {
                // The caller receives a plain Exception that carries only the message text; the
                // original exception type and stack trace are dropped.
                throw new Exception(string.Format(ex.Message));
            }
        }

        /// <summary>
        /// Opens one session using Config. The call is a no-op while a session handle is held, and
        /// on failure m_LoginID stays zero, so calling again retries.
        /// </summary>
        public void login()
        {

            // An existing session is reused; new Config values apply only after logout.
            if (IntPtr.Zero == this.m_LoginID)
            {
                UInt16 DevicePort = 0;
                try
                {
                    // Convert.ToUInt16 throws OverflowException for an int outside 0..65535. For
                    // example, porta 70000 or -1 ends up as the "Erro na porta" exception, while 0
                    // and 37777 convert without error.
                    DevicePort = Convert.ToUInt16(Config.porta);

                }
                catch
                {
                    throw new Exception(string.Format("Erro na porta"));
                }

                // A fresh device-info struct is passed by ref so the SDK fills it for this session
                // only.
                this.m_DeviceInfo = new NET_DEVICEINFO_Ex();
                // ip, usuario and senha are trimmed before use, so stray spaces in the stored
                // settings do not reach the device; a null value makes Trim throw before the SDK
                // is called. The connection type is TCP.
                this.m_LoginID = NETClient.LoginWithHighLevelSecurity(Config.ip.Trim(), DevicePort, Config.usuario.Trim(), Config.senha.Trim(), EM_LOGIN_SPAC_CAP_TYPE.TCP, IntPtr.Zero, ref this.m_DeviceInfo);
                if (IntPtr.Zero == m_LoginID)
                {
                    // A zero handle means the login failed; the SDK's last error text becomes the
                    // exception message.
                    throw new Exception(string.Format(NETClient.GetLastError()));
                }
            }
        }

        /// <summary>
        /// Closes the session if one is open. If Logout returns false, the method throws before any
        /// field is reset, so the handle is kept and the caller can try again.
        /// </summary>
        public void logout()
        {
            if (IntPtr.Zero != m_LoginID)
            {
                if (!NETClient.Logout(this.m_LoginID))
                {
                    throw new Exception(string.Format(NETClient.GetLastError()));
                }
                // These three fields are only zeroed here; logout does not call StopLoadPic or
                // StopListen. Because the handles become zero, the next start calls will subscribe
                // again.
                this.m_LoginID = IntPtr.Zero;
                this.m_EventID = IntPtr.Zero;
                this.ms_IsListen = false;
            }
        }

        /// <summary>
        /// Registered through Init. The body is empty, so a disconnection leaves m_LoginID,
        /// m_EventID and ms_IsListen unchanged.
        /// </summary>
        public void DisConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
        }

        /// <summary>
        /// Registered through SetAutoReconnect; the empty body means a reconnection does not re-run
        /// RealLoadPicture or StartListen.
        /// </summary>
        public void ReConnectCallBack(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
        }

        // Monitor Camera Records
        public void iniciaMonitoramentoCamera()
        {
            // Only one picture subscription is kept; while m_EventID is non-zero, further calls do
            // nothing. login must have run first, because m_LoginID is passed as-is without a
            // check.
            if (IntPtr.Zero == this.m_EventID)
            {
                // Subscribes on channel Config.canal to every intelligent-analysis event type with
                // pictures requested. Delivery goes to AnalyzerDataCallBack, and m_LoginID is also
                // passed as the user value that comes back in dwUser.
                this.m_EventID = NETClient.RealLoadPicture(this.m_LoginID, Config.canal, (uint)EM_EVENT_IVS_TYPE.ALL, true, this.m_AnalyzerDataCallBack, this.m_LoginID, IntPtr.Zero);
                if (IntPtr.Zero == this.m_EventID)
                {
                    // A zero handle means the subscription failed; m_EventID stays zero, so a
                    // later call retries.
                    throw new Exception(string.Format(NETClient.GetLastError()));
                }
            }

        }


        /// <summary>
        /// Ends the picture subscription if one exists. If StopLoadPic fails, the method throws
        /// with m_EventID still set, so a retry calls StopLoadPic again.
        /// </summary>
        public void paraMonitoramentoCamera()
        {
            if (IntPtr.Zero != m_EventID)
            {
                if (!NETClient.StopLoadPic(this.m_EventID))
                {
                    throw new Exception(string.Format(NETClient.GetLastError()));
                }
                // Reset only after a successful stop, so iniciaMonitoramentoCamera can subscribe
                // again.
                this.m_EventID = IntPtr.Zero;
            }
        }

        /// <summary>
        /// 实时智能分析图片结果回调函数/Intelligent analysis picture realtime upload callback
        /// </summary>
        /// <param name="lAnalyzerHandle">实时视频返回句柄/Handle of a video playing session</param>
        /// <param name="dwEventType">报警事件类型，参照EM_EVENT_TYPE/Alarm type, can refer to "EM_EVENT_IVS_TYPE"</param>
        /// <param name="pEventInfo">报警信息结果（不通的事件类型对应不同的结果结构体）/Alarm information</param>
        /// <param name="pBuffer">图片buffer(注意：在回调事件内存必须保留一份数据，否则可能会被SDK析构)/Picture cache stream</param>
        /// <param name="dwBufSize">Buffer圵/Size of cache</param>
        /// <param name="dwUser">用户数据/User defined parameter</param>
        /// <param name="nSequence">序列号：0:分析图片 2: 抓拍图片结束标志/Uploading picture behaviour</param>
        /// <param name="reserved">保留字段/Reserved field</param>
        /// <returns>0/1，0表示保留buffer 1:表示不保留/Returns 0/1</returns>
        private int AnalyzerDataCallBack(IntPtr lAnalyzerHandle, uint dwEventType, IntPtr pEventInfo, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser, int nSequence, IntPtr reserved)
        {
            // Acquiring license plate picture
            EventInfo result = null;

            // The SDK's event code is cast to the enum; a code with no case below leaves result
            // null, which UpdateEventInfoCaptura turns into a null eventInfoCaptura.
            EM_EVENT_IVS_TYPE type = (EM_EVENT_IVS_TYPE)dwEventType;

            // Each case reads the native struct for its event type and copies the same set of
            // fields into a new EventInfo. Only recognised events consume an ID: if the callback
            // receives red-light, an unlisted type, then overspeed, the two EventInfo objects get
            // IDs "1" and "2", and mc_ID ends at 3. The counter is never reset.
            switch (type)
            {

                //intelligent analysis
                case EM_EVENT_IVS_TYPE.TRAFFIC_RUNREDLIGHT:
                    {

                        // PtrToStructure copies the native struct into managed memory, so the
                        // struct type must be the one that matches the event code; reading
                        // pEventInfo with a different struct would misplace every field.
                        NET_DEV_EVENT_TRAFFIC_RUNREDLIGHT_INFO obj = (NET_DEV_EVENT_TRAFFIC_RUNREDLIGHT_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_RUNREDLIGHT_INFO));
                        result = new EventInfo();
                        // The ID uses mc_ID before the increment at the end of this case.
                        result.ID = mc_ID.ToString();
                        // The device's event time is kept as the string form of the UTC field,
                        // separate from the local dataCaptura set below.
                        result.Time = obj.UTC.ToString();
                        // The Type label is a fixed Portuguese description chosen per case; it is
                        // not copied into eventInfoCaptura.
                        result.Type = "Luz vermelha Ativada";
                        // GroupID, Index and Count come from the event's file-info struct and are
                        // stored as decimal strings.
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        // The plate and colour fields are assigned directly from the traffic-car
                        // struct.
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        // Encoding.Default decodes the whole szObjectSubType array, so any zero
                        // padding after the text stays in the string as '\0' characters. The code
                        // page behind Encoding.Default depends on the runtime (the system ANSI
                        // page on .NET Framework, UTF-8 on .NET Core).
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        // szDeviceAddress is a pointer read as an ANSI string; a zero pointer
                        // gives null.
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        // FileLenth and OffSet describe the picture as reported in the object's
                        // picture info; the bytes themselves are copied from pBuffer below.
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        // The picture is copied into a managed array only when there is a buffer
                        // and it is non-empty; otherwise Buffer stays at its default. The copy
                        // lets the bytes outlive this callback.
                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        // dataCaptura is the local clock at the moment the callback ran, not the
                        // device time.
                        result.dataCaptura = DateTime.Now;
                        // Advanced only after a recognised event has been built, so IDs stay
                        // consecutive across event types.
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFICJUNCTION:
                    {
                        // Same field mapping as the red-light case; only the struct type and the
                        // Type label differ.
                        NET_DEV_EVENT_TRAFFICJUNCTION_INFO obj = (NET_DEV_EVENT_TRAFFICJUNCTION_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFICJUNCTION_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Junção";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_OVERSPEED:
                    {
                        NET_DEV_EVENT_TRAFFIC_OVERSPEED_INFO obj = (NET_DEV_EVENT_TRAFFIC_OVERSPEED_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_OVERSPEED_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Velocidade Máxima";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_UNDERSPEED:
                    {
                        NET_DEV_EVENT_TRAFFIC_UNDERSPEED_INFO obj = (NET_DEV_EVENT_TRAFFIC_UNDERSPEED_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_UNDERSPEED_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Baixa Velocidade";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_MANUALSNAP:
                    {
                        // A manual-snapshot event has the same layout as the other cases here;
                        // CapturaImagem's request is answered through this callback like any other
                        // event.
                        NET_DEV_EVENT_TRAFFIC_MANUALSNAP_INFO obj = (NET_DEV_EVENT_TRAFFIC_MANUALSNAP_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_MANUALSNAP_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Tirar Foto";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_PARKINGSPACEPARKING:
                    {
                        NET_DEV_EVENT_TRAFFIC_PARKINGSPACEPARKING_INFO obj = (NET_DEV_EVENT_TRAFFIC_PARKINGSPACEPARKING_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_PARKINGSPACEPARKING_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Espaço para Estacionar";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_PARKINGSPACENOPARKING:
                    {
                        NET_DEV_EVENT_TRAFFIC_PARKINGSPACENOPARKING_INFO obj = (NET_DEV_EVENT_TRAFFIC_PARKINGSPACENOPARKING_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_PARKINGSPACENOPARKING_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Sem espaço pra estacionar";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_OVERLINE:
                    {
                        NET_DEV_EVENT_TRAFFIC_OVERLINE_INFO obj = (NET_DEV_EVENT_TRAFFIC_OVERLINE_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_OVERLINE_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Final da linha";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_RETROGRADE:
                    {
                        NET_DEV_EVENT_TRAFFIC_RETROGRADE_INFO obj = (NET_DEV_EVENT_TRAFFIC_RETROGRADE_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_RETROGRADE_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Retrocedendo";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_WRONGROUTE:
                    {
                        NET_DEV_EVENT_TRAFFIC_WRONGROUTE_INFO obj = (NET_DEV_EVENT_TRAFFIC_WRONGROUTE_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_WRONGROUTE_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Rota Errada";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_CROSSLANE:
                    {
                        // This event struct names its car data stuTrafficCar rather than
                        // stTrafficCar, so the plate fields come from that member; copying code
                        // from another case must follow the struct's own field name.
                        NET_DEV_EVENT_TRAFFIC_CROSSLANE_INFO obj = (NET_DEV_EVENT_TRAFFIC_CROSSLANE_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_CROSSLANE_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Mudança de Faixa Ilegal";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stuTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stuTrafficCar.szPlateColor;
                        result.PlateType = obj.stuTrafficCar.szPlateType;
                        result.VehicleColor = obj.stuTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stuTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stuTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_OVERYELLOWLINE:
                    {
                        NET_DEV_EVENT_TRAFFIC_OVERYELLOWLINE_INFO obj = (NET_DEV_EVENT_TRAFFIC_OVERYELLOWLINE_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_OVERYELLOWLINE_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Sobre a linha Amarela";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_YELLOWPLATEINLANE:
                    {
                        // As with cross-lane, this struct's car data is under stuTrafficCar.
                        NET_DEV_EVENT_TRAFFIC_YELLOWPLATEINLANE_INFO obj = (NET_DEV_EVENT_TRAFFIC_YELLOWPLATEINLANE_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_YELLOWPLATEINLANE_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Placa amarela na linha";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stuTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stuTrafficCar.szPlateColor;
                        result.PlateType = obj.stuTrafficCar.szPlateType;
                        result.VehicleColor = obj.stuTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stuTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stuTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_PEDESTRAINPRIORITY:
                    {
                        NET_DEV_EVENT_TRAFFIC_PEDESTRAINPRIORITY_INFO obj = (NET_DEV_EVENT_TRAFFIC_PEDESTRAINPRIORITY_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_PEDESTRAINPRIORITY_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Sem cortesia";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_VEHICLEINROUTE:
                    {
                        NET_DEV_EVENT_TRAFFIC_VEHICLEINROUTE_INFO obj = (NET_DEV_EVENT_TRAFFIC_VEHICLEINROUTE_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_VEHICLEINROUTE_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Veículo em rota";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_VEHICLEINBUSROUTE:
                    {
                        NET_DEV_EVENT_TRAFFIC_VEHICLEINBUSROUTE_INFO obj = (NET_DEV_EVENT_TRAFFIC_VEHICLEINBUSROUTE_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_VEHICLEINBUSROUTE_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Veiculo Rota Onibus";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_BACKING:
                    {
                        // The struct for this event is NET_DEV_EVENT_IVS_TRAFFIC_BACKING_INFO; its
                        // car data is under stTrafficCar, as in most cases.
                        NET_DEV_EVENT_IVS_TRAFFIC_BACKING_INFO obj = (NET_DEV_EVENT_IVS_TRAFFIC_BACKING_INFO)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_IVS_TRAFFIC_BACKING_INFO));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Voltando - Apoio";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stTrafficCar.szPlateColor;
                        result.PlateType = obj.stTrafficCar.szPlateType;
                        result.VehicleColor = obj.stTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

                case EM_EVENT_IVS_TYPE.TRAFFIC_WITHOUT_SAFEBELT:
                    {
                        // The struct type here has no _INFO suffix, and its car data is under
                        // stuTrafficCar.
                        NET_DEV_EVENT_TRAFFIC_WITHOUT_SAFEBELT obj = (NET_DEV_EVENT_TRAFFIC_WITHOUT_SAFEBELT)Marshal.PtrToStructure(pEventInfo, typeof(NET_DEV_EVENT_TRAFFIC_WITHOUT_SAFEBELT));
                        result = new EventInfo();
                        result.ID = mc_ID.ToString();
                        result.Time = obj.UTC.ToString();
                        result.Type = "Sem cinto de segurança";
                        result.GroupID = obj.stuFileInfo.nGroupId.ToString();
                        result.Index = obj.stuFileInfo.bIndex.ToString();
                        result.Count = obj.stuFileInfo.bCount.ToString();
                        result.PlateNumber = obj.stuTrafficCar.szPlateNumber;
                        result.PlateColor = obj.stuTrafficCar.szPlateColor;
                        result.PlateType = obj.stuTrafficCar.szPlateType;
                        result.VehicleColor = obj.stuTrafficCar.szVehicleColor;
                        result.VehicleType = Encoding.Default.GetString(obj.stuVehicle.szObjectSubType);
                        result.LaneNumber = obj.stuTrafficCar.nLane.ToString();
                        result.Address = Marshal.PtrToStringAnsi(obj.stuTrafficCar.szDeviceAddress);
                        result.FileLenth = obj.stuObject.stPicInfo.dwFileLenth;
                        result.OffSet = obj.stuObject.stPicInfo.dwOffSet;

                        if (IntPtr.Zero != pBuffer && dwBufSize > 0)
                        {
                            result.Buffer = new byte[dwBufSize];
                            Marshal.Copy(pBuffer, result.Buffer, 0, (int)dwBufSize);
                        }
                        result.dataCaptura = DateTime.Now;
                        mc_ID++;
                    }
                    break;

            }

            // Runs for every callback, so an unrecognised event type also raises
            // isCapturaExecutada and leaves eventInfoCaptura null. The callback always returns 0
            // to the SDK.
            UpdateEventInfoCaptura(result);
            return 0;
        }


        /// <summary>
        /// Publishes a reduced copy of the event for pollers. Only ID, PlateNumber, dataCaptura,
        /// Buffer, FileLenth, OffSet, GroupID and Index are carried over; Time, Type, Count,
        /// colours, types, LaneNumber and Address stay at their defaults on the published object.
        /// </summary>
        private void UpdateEventInfoCaptura(EventInfo info)
        {
            if (info != null)
            {
                // A new object is assigned instead of editing the old one, so a reader still
                // holding the previous reference sees consistent values.
                eventInfoCaptura = new EventInfo();
                eventInfoCaptura.ID = info.ID;
                eventInfoCaptura.PlateNumber = info.PlateNumber;
                eventInfoCaptura.dataCaptura = info.dataCaptura;
                // The byte array is shared by reference with the EventInfo built in the callback;
                // no second copy of the picture is made.
                eventInfoCaptura.Buffer = info.Buffer;
                eventInfoCaptura.FileLenth = info.FileLenth;
                eventInfoCaptura.OffSet = info.OffSet;
                eventInfoCaptura.GroupID = info.GroupID;
                eventInfoCaptura.Index = info.Index;
            }
            else
            {
                // An unrecognised event clears any earlier result, so a poller cannot read a stale
                // plate after it.
                eventInfoCaptura = null;
            }
            // Set whether or not an event was recognised; it marks that the callback ran, not that
            // a plate was read.
            isCapturaExecutada = true;
        }

        /// <summary>
        /// Asks the device for a manual snapshot on Config.canal. The method returns once the
        /// control call finishes; the picture arrives later through AnalyzerDataCallBack, which
        /// then fills eventInfoCaptura. It needs an open session, because m_LoginID is used
        /// unchecked.
        /// </summary>
        public void CapturaImagem()
        {
            // A capture that times out must not report the previous capture's event.
            eventInfoCaptura = null;
            // Only the channel is set to a meaningful value; the other fields are filled so that
            // the struct can be marshalled.
            NET_MANUAL_SNAP_PARAMETER stuSnap = new NET_MANUAL_SNAP_PARAMETER();
            // The reserved field receives a 60-byte zero array before the struct is copied to
            // unmanaged memory.
            stuSnap.byReserved = new byte[60];
            stuSnap.nChannel = Config.canal;
            stuSnap.bySequence = "";
            // The parameter is passed to the SDK as a raw pointer, so the struct is first placed
            // in unmanaged memory sized to its marshalled layout.
            IntPtr intPtrSnap = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_MANUAL_SNAP_PARAMETER)));
            Marshal.StructureToPtr(stuSnap, intPtrSnap, true);

            // MANUAL_SNAP is sent with 5000 as the wait value given to the SDK; the return value
            // only tells whether the control call succeeded.
            bool bRet = NETClient.ControlDevice(m_LoginID, EM_CtrlType.MANUAL_SNAP, intPtrSnap, 5000);
            // The unmanaged block is freed before the result is checked, so it is released on both
            // success and failure.
            Marshal.FreeHGlobal(intPtrSnap);

            if (!bRet)
            {
                // On failure the SDK's last error text becomes the exception message, and
                // eventInfoCaptura stays null after the reset at the start of this method.
                throw new Exception(string.Format(NETClient.GetLastError()));
            }
        }

        /// <summary>
        /// Starts alarm delivery to AlarmCallBack for the open session. Repeat calls do nothing
        /// while listening; if StartListen fails, ms_IsListen stays false so a later call retries.
        /// </summary>
        public void iniciaMonitoramentoSensor()
        {
            if (!ms_IsListen)
            {
                if (!NETClient.StartListen(this.m_LoginID))
                {
                    throw new Exception(NETClient.GetLastError());
                }
                else
                {
                    // Alarm record numbering restarts at 1 for each listening period;
                    // m_ManangeAlarmInfo is not cleared here, since paraMonitoramentoSensor and
                    // inicializa clear it.
                    this.ms_ID = 1;
                    this.ms_IsListen = true;
                }
            }
        }

        /// <summary>
        /// Stops alarm delivery and forgets the active alarms. If StopListen fails, the method
        /// throws before the list is cleared and with ms_IsListen still true, so a retry calls
        /// StopListen again.
        /// </summary>
        public void paraMonitoramentoSensor()
        {
            // stop listening
            if (ms_IsListen)
            {
                // Uses the same session handle as StartListen; after logout this block is skipped,
                // because logout has already set ms_IsListen to false.
                if (!NETClient.StopListen(this.m_LoginID))
                {
                    throw new Exception(NETClient.GetLastError());
                }
                else
                {
                    // Cleared only after a successful stop, so iniciaMonitoramentoSensor can start
                    // listening again.
                    ms_IsListen = false;
                }

                // Clear Alarm information
                m_ManangeAlarmInfo.Clear();
            }
        }

        /// <summary>
        /// 报警事件回调函数/Alarm event Callback
        /// </summary>
        /// <param name="lCommand">报警类型/Alarm type</param>
        /// <param name="lLoginID">已登录设备句柄/The login ID of the device</param>
        /// <param name="pBuf">报警信息缓存/Alarm information cache</param>
        /// <param name="dwBufLen">缓存大小/Size of cache</param>
        /// <param name="pchDVRIP">报警设备IP地址/Alarm device IP address</param>
        /// <param name="nDVRPort">报警设备端口/Alarm device port</param>
        /// <param name="bAlarmAckFlag">0:需要客户端应答报警, 1:服务器自动应答报警/Alarm response sign, 0: need user's response, 1: server automatically response</param>
        /// <param name="nEventID">临时事件ID，标识当前报警事件应答时使用的句柄/Temp event ID, indicates the handle uses when response</param>
        /// <param name="dwUser">用户数据/User defined parameter</param>
        /// <returns>true表示返回成功，false失败，由用户决定返回内容/"true" means return successfully, else return false. Depend on user.</returns>
        private bool AlarmCallBack(Int32 lCommand, IntPtr lLoginID, IntPtr pBuf, UInt32 dwBufLen, IntPtr pchDVRIP, Int32 nDVRPort, bool bAlarmAckFlag, Int32 nEventID, IntPtr dwUser)
        {
            // The SDK command code is cast to the alarm enum; codes not listed in the switch are
            // ignored.
            EM_ALARM_TYPE type = (EM_ALARM_TYPE)lCommand;

            // Every listed type is handled the same way: the buffer is read as one status byte per
            // channel. Other types fall through untouched, and the callback returns true
            // regardless.
            switch (type)
            {
                case EM_ALARM_TYPE.ALARM_ALARM_EX:
                case EM_ALARM_TYPE.ALARM_MOTION:
                case EM_ALARM_TYPE.ALARM_VIDEOLOST:
                case EM_ALARM_TYPE.ALARM_BLIND:
                case EM_ALARM_TYPE.ALARM_DISKFULL:
                case EM_ALARM_TYPE.ALARM_DISKERROR:
                case EM_ALARM_TYPE.TRAFFIC_FLOW_STAT:
                case EM_ALARM_TYPE.TRAFFICJUNCTION:
                case EM_ALARM_TYPE.TRAFFIC_OVERLINE:
                    {
                        // The native buffer is copied into the data field so the bytes can be read
                        // by index after the SDK's pointer is no longer used.
                        data = new byte[dwBufLen];
                        Marshal.Copy(pBuf, data, 0, (int)dwBufLen);

                        // Byte index i is taken as channel i. Example, with an empty list and type
                        // ALARM_MOTION: data {0,1,0,1} adds start records for channels 1 and 3
                        // with IDs 1 and 2. A later {0,0,0,1} finds channel 1 active and emits a
                        // stop record with ID 3, while channel 3, still 1, finds its entry and
                        // emits nothing.
                        for (int i = 0; i < dwBufLen; ++i)
                        {
                            // A START byte is acted on only when no entry for this type and
                            // channel exists yet; a repeated START for an already active channel
                            // produces no record and uses no ID.
                            if (ALARM_START == data[i])
                            {
                                // The record is built before the lookup, and ms_ID is advanced
                                // only if it is actually added.
                                AlarmInfo alarmInfo = new AlarmInfo();
                                alarmInfo.AlarmType = type;
                                alarmInfo.ID = ms_ID;
                                alarmInfo.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                alarmInfo.Channel = i;
                                alarmInfo.Status = ALARM_START;

                                // Lookup is by type and channel together, so the same channel can
                                // be active for several alarm types at once.
                                AlarmInfo tab = m_ManangeAlarmInfo.Find(delegate (AlarmInfo p)
                                {
                                    return (p.AlarmType == type) && (p.Channel == i);
                                });
                                if (null == tab)
                                {
                                    // UpdateAlarmInfo sets Message on the same object that has
                                    // just been stored, so the list entry carries the message text
                                    // too.
                                    m_ManangeAlarmInfo.Add(alarmInfo);
                                    ms_ID += 1;
                                    UpdateAlarmInfo(alarmInfo);
                                }
                            }
                            else
                            {
                                // Any non-START byte is treated as inactive; a stop record is
                                // produced only for a channel that was recorded as active, so idle
                                // channels produce nothing.
                                AlarmInfo tab = m_ManangeAlarmInfo.Find(delegate (AlarmInfo p)
                                {
                                    return (p.AlarmType == type) && (p.Channel == i);
                                });
                                if (null != tab)
                                {
                                    // The stop record is a new object; the stored start entry is
                                    // removed rather than updated, so the list keeps only alarms
                                    // that are still active.
                                    AlarmInfo alarmInfo = new AlarmInfo();
                                    alarmInfo.AlarmType = type;
                                    alarmInfo.ID = ms_ID;
                                    alarmInfo.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    alarmInfo.Channel = i;
                                    alarmInfo.Status = ALARM_STOP;
                                    m_ManangeAlarmInfo.Remove(tab);
                                    ms_ID += 1;
                                    // The stop record is not stored anywhere in this class after
                                    // its Message is set.
                                    UpdateAlarmInfo(alarmInfo);
                                }
                            }
                        }
                    }
                    break;
            }
            // The SDK always receives true, including for alarm types this method ignores.
            return true;
        }

        /// <summary>
        /// Fills Message from the alarm type and Status: ALARM_START selects the start text, and
        /// any other Status selects the stop text.
        /// </summary>
        private void UpdateAlarmInfo(AlarmInfo info)
        {
            // TRAFFIC_FLOW_STAT and TRAFFIC_OVERLINE are accepted by AlarmCallBack but have no
            // case here, so their records keep Message at its default value.
            switch (info.AlarmType)
            {
                case EM_ALARM_TYPE.ALARM_ALARM_EX:  // Alarm 8449
                    // The status comparison is repeated per type because each type has its own
                    // pair of texts.
                    if (ALARM_START == info.Status)
                    {
                        info.Message = "External alarm Start(外部报警开始)";
                    }
                    else
                    {
                        info.Message = "External alarm Stop(外部报警结束)";
                    }
                    break;
                case EM_ALARM_TYPE.ALARM_MOTION:    // Alarm 8450
                    if (ALARM_START == info.Status)
                    {
                        info.Message = "Motion detection alarm Start(动态检测报警开始)";
                    }
                    else
                    {
                        info.Message = "Motion detection alarm Stop(动态检测报警结束)";
                    }
                    break;
                case EM_ALARM_TYPE.ALARM_VIDEOLOST: // Alarm 8451
                    if (ALARM_START == info.Status)
                    {
                        info.Message = "Video loss alarm Start(视频丢失报警开始)";
                    }
                    else
                    {
                        info.Message = "Video loss alarm Stop(视频丢失报警结束)";
                    }
                    break;
                case EM_ALARM_TYPE.ALARM_BLIND:     // Alarm 8452
                    if (ALARM_START == info.Status)
                    {
                        info.Message = "Camera masking alarm Start(视频遮挡报警开始)";
                    }
                    else
                    {
                        info.Message = "Camera masking alarm Stop(视频遮挡报警结束)";
                    }
                    break;
                case EM_ALARM_TYPE.ALARM_DISKFULL:  // Alarm 8454
                    if (ALARM_START == info.Status)
                    {
                        info.Message = "HDD full alarm Start(硬盘满报警开始)";
                    }
                    else
                    {
                        info.Message = "HDD full alarm Stop(硬盘满报警结束)";
                    }
                    break;
                case EM_ALARM_TYPE.ALARM_DISKERROR: // Alarm 8455
                    if (ALARM_START == info.Status)
                    {
                        info.Message = "HDD error alarm Start(坏硬盘报警开始)";
                    }
                    else
                    {
                        info.Message = "HDD error alarm Stop";
                    }
                    break;
                // For this type the texts are in Portuguese, unlike the bilingual English and
                // Chinese texts of the general alarm types above.
                case EM_ALARM_TYPE.TRAFFICJUNCTION:
                    if (ALARM_START == info.Status)
                    {
                        info.Message = "Alarme IVS Ativado";
                    }
                    else
                    {
                        info.Message = "Alarme IVS Stopado";
                    }
                    break;
            }
        }
    }
}
