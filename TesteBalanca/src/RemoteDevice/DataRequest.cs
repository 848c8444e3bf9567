namespace TesteBalanca.RemoteDevice {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The service's request contract (Lorrara.EVDERIX.RemoteProcess.DataRequest), under its data-contract
    /// namespace and member names so both sides agree on the wire.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Lorrara.EVDERIX.RemoteProcess")]
    public class DataRequest {

        [DataMember]
        public String id;

        [DataMember]
        public String resourceId;

        [DataMember]
        public String action;

        [DataMember]
        public byte[] data;
    }
}
