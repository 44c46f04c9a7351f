using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;

[DebuggerStepThrough]
[GeneratedCode("System.ServiceModel", "3.0.0.0")]
public class IsoServiceClient : DuplexClientBase<IIsoService>, IIsoService
{
    public IsoServiceClient(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress)
        : base(callbackInstance, binding, remoteAddress)
    {
    }

    public IsoServiceClient(InstanceContext callbackInstance, string endpointConfigurationName, EndpointAddress remoteAddress)
        : base(callbackInstance, endpointConfigurationName, remoteAddress)
    {
    }

    public IsoServiceClient(InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress)
        : base(callbackInstance, endpointConfigurationName, remoteAddress)
    {
    }

    public IsoServiceClient(InstanceContext callbackInstance, string endpointConfigurationName)
        : base(callbackInstance, endpointConfigurationName)
    {
    }

    public IsoServiceClient(InstanceContext callbackInstance)
        : base(callbackInstance)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool EnqueueJob(Autodesk.ProcessPower.Iso.Common.Job job)
    {
        bool result = Channel.EnqueueJob(job);
        GC.KeepAlive(this);
        return result;
    }

    public void CancelCurrentJob()
    {
        Channel.CancelCurrentJob();
        GC.KeepAlive(this);
    }

    public void Shutdown()
    {
        Channel.Shutdown();
        GC.KeepAlive(this);
    }

    public virtual event EventHandler Closed
    {
        add
        {
        }
        remove
        {
        }
    }

    public virtual event EventHandler Closing
    {
        add
        {
        }
        remove
        {
        }
    }

    public virtual event EventHandler Faulted
    {
        add
        {
        }
        remove
        {
        }
    }

    public virtual event EventHandler Opened
    {
        add
        {
        }
        remove
        {
        }
    }

    public virtual event EventHandler Opening
    {
        add
        {
        }
        remove
        {
        }
    }
}
