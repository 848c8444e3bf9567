namespace TesteBalanca.RemoteDevice {
    using System;
    
    
    /// <summary>
    /// Interface alvo para permitir requisições ao processador remoto
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RemoteDevice.IRemoteProcess")]
    public interface IRemoteProcess {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemoteProcess/execute", ReplyAction="http://tempuri.org/IRemoteProcess/executeResponse")]
        TesteBalanca.RemoteDevice.DataResponse execute(TesteBalanca.RemoteDevice.DataRequest dataRequest);
    }
}
