/*
 * Declares a WCF service operation, execute, which takes a DataRequest and returns a DataResponse.
 */
using System.ServiceModel;

namespace Lorrara.EVDERIX.RemoteProcess
{
    [ServiceContract]
    public interface IRemoteProcess
    {
        [OperationContract]
        DataResponse execute(DataRequest dataRequest);
    }
}
