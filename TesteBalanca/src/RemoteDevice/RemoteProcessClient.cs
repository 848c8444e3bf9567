namespace TesteBalanca.RemoteDevice {
    
    
    /// <summary>
    /// Interface alvo para permitir requisições ao processador remoto
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RemoteProcessClient : System.ServiceModel.ClientBase<IRemoteProcess>, IRemoteProcess {
        
        public RemoteProcessClient() {
        }
        
        public RemoteProcessClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RemoteProcessClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RemoteProcessClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RemoteProcessClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public TesteBalanca.RemoteDevice.DataResponse execute(TesteBalanca.RemoteDevice.DataRequest dataRequest) {
            return base.Channel.execute(dataRequest);
        }
    }
}
