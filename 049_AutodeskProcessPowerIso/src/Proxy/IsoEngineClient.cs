namespace Autodesk.ProcessPower.Iso.Proxy {
  

  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
  public class IsoEngineClient : System.ServiceModel.ClientBase<IIsoEngine>, IIsoEngine {
    
    public IsoEngineClient() {
    }
    
    public IsoEngineClient(string endpointConfigurationName) : 
        base(endpointConfigurationName) {
    }
    
    public IsoEngineClient(string endpointConfigurationName, string remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
    }
    
    public IsoEngineClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(endpointConfigurationName, remoteAddress) {
    }
    
    public IsoEngineClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
        base(binding, remoteAddress) {
    }

    public OperationResult SetConfig(string configPath, Autodesk.ProcessPower.Iso.Config.IsoConfigOverrides overrides) {
      return base.Channel.SetConfig(configPath, overrides);
    }

    public GenerationResult ProcessInput(string inputPath, string outputPath) {
      return base.Channel.ProcessInput(inputPath, outputPath);
    }

    public void Shutdown() {
      base.Channel.Shutdown();
    }
  }
}
