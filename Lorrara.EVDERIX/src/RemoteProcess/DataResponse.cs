/*
 * A serialisable data contract for a reply: an id, a resource id, a result string and a raw data
 * payload.
 */
namespace Lorrara.EVDERIX.RemoteProcess {
    using System;
    using System.Runtime.Serialization;

    [DataContract]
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
