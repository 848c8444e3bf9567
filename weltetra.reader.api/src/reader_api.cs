/*
 * Declares the shared vocabulary of the reader API: the reader models, packet, read and connection
 * types, the inventory algorithms, the monitor stages, the event and close kinds, and the bit
 * flags for tag details and reader state. Several members are aliases that share another member's
 * value, so they compare equal and can't both appear as switch cases.
 */
using System;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using System.Net.Sockets;

namespace weltetra.reader.api
{
	/// <summary>
	/// Models run 0 to 3 and Max is 4, one past NL_RF2000; UHF900_4 is 2, the same as NL_RF1000.
	/// </summary>
	public enum ModelType
	{
		NL_NONE=0,
        NL_RF100,
        NL_RF1000,
        NL_RF2000,
        Max,
        UHF900_4 = NL_RF1000
	}

	public enum PacketType
	{
		Default=0,
        Variable,
        Monitor,
        Fixed,
        /// <summary>
        /// ASCII and Default are both 0, so parsing either name gives the same value.
        /// </summary>
        ASCII = Default
	}

	public enum ReadType
	{
		Multi=0,
        One,
        Select,
        SINGLE = One
	}

	public enum Algorithm
	{
		FIXEDQ=0,
        DYNAMICQ,
        DYNAMICQ_ADJUST,
        DYNAMICQ_THRESH,
        /// <summary>
        /// MAX is 4, one past DYNAMICQ_THRESH.
        /// </summary>
        MAX
	}

	public enum MonitorState
	{
		None=0,
        Monitor,
        Start,
        Report,
        Complete
	}

	public enum ConnectType
	{
		Tcp=0,
        Udp,
        Serial,
        EthernetTCP = Tcp
	}

	public delegate void ReaderEventHandler(object sender, ReaderEventArgs e);

	public enum ReaderEventKind
	{
		None=0,
        Connected,
        Disconnected,
        timeout,
        TagId,
        GetTagMemory,
        SetTagMemory,
        LockTag,
        KillTag,
        Version,
        Buzzer,
        ContinueMode,
        QValue,
        Power,
        Session,
        TagInformations,
        InventoryTime,
        AntennaState,
        IpAddress,
        WritePort,
        SelectMask,
        SelectAction,
        AlgorithmParameter,
        Command,
        OperationMode,
        FtpBlock,
        FtpEof,
        FtpFileError,
        FtpSocketError,
        Timer,
        TagCounts,
        TagReport,
        TagReportCompleted,
        FrequencyBand,
        ChannelNumber,
        FHSS,
        SetPower,
        SetAntennaState,
        MonitoringResume,
        MonitoringStop,
        InvokeRequired,
        ResetDone,
        SetParameterSucceeded,
        /// <summary>
        /// Each alias below equals its target, for example Closed and Disconnected are both 2.
        /// </summary>
        MonitorStarted = MonitoringResume,
        MonitorStopped = MonitoringStop,
        Closed = Disconnected,
        InventoryAndTagIdResultReceived = TagId,
        PacketReceived = Command
	}

	public enum CloseType
	{
		None=0,
        Close,
        FormClose,
        ReConnect,
        Timeout,
        FtpFileError,
        FtpSocketError,
        /// <summary>
        /// NetworkClosed is 1, the same as Close.
        /// </summary>
        NetworkClosed = Close
	}

	/// <summary>
	/// Values are distinct bits and can be OR-ed, for example ReadTime | RSSI is 10; without
	/// [Flags], ToString on that prints "10".
	/// </summary>
	public enum TagInformations
	{
		None=0,
        IpAddress=1,
        ReadTime=2,
        Flag=4,
        RSSI=8
	}

	public enum TagType
	{
		ISO18000_6B=0,
        ISO18000_6C_GEN2,
        // This API reads only UHF tags: the one tag type its reader inventories over this protocol.
        ISO_15693 = ISO18000_6C_GEN2
	}

	/// <summary>
	/// All is 15, the OR of Handling, Connecting, Monitoring and Inventorying (1 | 2 | 4 | 8).
	/// </summary>
	public enum ReaderState
	{
		None=0,
        Handling=1,
        Connecting=2,
        Monitoring=4,
        Inventorying=8,
        All=15
	}
}
