/*
 * A serialisable data contract for a request: an id, a target resource id, an action name and a
 * raw data payload.
 */
namespace Lorrara.EVDERIX.RemoteProcess {
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class DataRequest {

        [DataMember]
        public String id;

        [DataMember]
        public String resourceId;

        [DataMember]
        public String action; //Nome do metodo

        [DataMember]
        public byte[] data;
    }
}
