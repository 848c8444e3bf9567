namespace TesteBalanca.RemoteDevice {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The service's reply contract (Lorrara.EVDERIX.RemoteProcess.DataResponse); data holds the reply XML.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Lorrara.EVDERIX.RemoteProcess")]
    public class DataResponse {

        [DataMember]
        public String id;

        [DataMember]
        public String resourceId;

        [DataMember]
        public String result;

        [DataMember]
        public byte[] data;
    }
}
