namespace Autodesk.ProcessPower.Iso.Proxy {
  /// <summary>
  /// Defines the entry point for the PnPIso NetPipe interface.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
  [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Autodesk.ProcessPower.Iso.Proxy.IIsoEngine")]
  public interface IIsoEngine {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIsoEngine/SetConfig", ReplyAction="http://tempuri.org/IIsoEngine/SetConfigResponse")]
    Autodesk.ProcessPower.Iso.Proxy.OperationResult SetConfig(string configPath, Autodesk.ProcessPower.Iso.Config.IsoConfigOverrides overrides);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIsoEngine/ProcessInput", ReplyAction="http://tempuri.org/IIsoEngine/ProcessInputResponse")]
    Autodesk.ProcessPower.Iso.Proxy.GenerationResult ProcessInput(string inputPath, string outputPath);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIsoEngine/Shutdown", IsOneWay=true)]
    void Shutdown();
  }
}
