[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="IIsoService", CallbackContract=typeof(IIsoServiceCallback))]
public interface IIsoService {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIsoService/EnqueueJob", ReplyAction="http://tempuri.org/IIsoService/EnqueueJobResponse")]
    bool EnqueueJob(Autodesk.ProcessPower.Iso.Common.Job job);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IIsoService/CancelCurrentJob")]
    void CancelCurrentJob();
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IIsoService/Shutdown")]
    void Shutdown();
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public interface IIsoServiceCallback {
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IIsoService/OnJobComplete")]
    void OnJobComplete(Autodesk.ProcessPower.Iso.Common.Job job);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IIsoService/UpdateProcessingStatus")]
    void UpdateProcessingStatus(string name, string status);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IIsoService/UpdatePCFUploadStatus")]
    void UpdatePCFUploadStatus(int status, int successCount);
    
    [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IIsoService/UpdateIsoDownloadedStatus")]
    void UpdateIsoDownloadedStatus(string name);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIsoService/GetAccessToken")]
    string GetAccessToken();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIsoService/GetCurrentJobId")]
    string GetCurrentJobId();
}
