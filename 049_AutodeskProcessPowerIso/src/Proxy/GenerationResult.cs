namespace Autodesk.ProcessPower.Iso.Proxy {
  /// <summary>
  /// Result of a PnPIso engine ProcessInput call
  /// </summary>

  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
  [System.Runtime.Serialization.DataContractAttribute(Name = "GenerationResult", Namespace = "http://schemas.datacontract.org/2004/07/Autodesk.ProcessPower.Iso.Co" +
    "mmon")]
  public class GenerationResult : OperationResult {

    private string[] OutputFilePathsField;

    [System.Runtime.Serialization.DataMemberAttribute()]
    public string[] OutputFilePaths {
      get {
        return this.OutputFilePathsField;
      }
      set {
        this.OutputFilePathsField = value;
      }
    }
  }
}
