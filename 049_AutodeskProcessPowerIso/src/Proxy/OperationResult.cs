namespace Autodesk.ProcessPower.Iso.Proxy {
  /// <summary>
  /// Base result of all engine operations
  /// </summary>

  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
  [System.Runtime.Serialization.DataContractAttribute(Name = "OperationResult", Namespace = "http://schemas.datacontract.org/2004/07/Autodesk.ProcessPower.Iso.Co" +
    "mmon")]
  [System.Runtime.Serialization.KnownTypeAttribute(typeof(GenerationResult))]
  public class OperationResult : object, System.Runtime.Serialization.IExtensibleDataObject {

    private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

    private string LogFilePathField;

    private bool StatusField;

    public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
      get {
        return this.extensionDataField;
      }
      set {
        this.extensionDataField = value;
      }
    }

    [System.Runtime.Serialization.DataMemberAttribute()]
    public string LogFilePath {
      get {
        return this.LogFilePathField;
      }
      set {
        this.LogFilePathField = value;
      }
    }

    [System.Runtime.Serialization.DataMemberAttribute()]
    public bool Status {
      get {
        return this.StatusField;
      }
      set {
        this.StatusField = value;
      }
    }
  }
}
