using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.Serialization;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Common
{
	[GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
	[DataContract(Name = "Job", Namespace = "http://schemas.datacontract.org/2004/07/Autodesk.ProcessPower.Iso.Common")]
	[DebuggerStepThrough]
	public class Job : IExtensibleDataObject
	{
		private string IdField;

		private ExtensionDataObject extensionDataField;

		private string ConfigFilePathField;

		private JobItem[] ItemsField;

		private string LogFilePathField;

		private IsoConfigOverrides OverridesField;

		[DataMember]
		public string Id
		{
			get
			{
				return IdField;
			}
			set
			{
				IdField = value;
			}
		}

		public ExtensionDataObject ExtensionData
		{
			get
			{
				return extensionDataField;
			}
			set
			{
				extensionDataField = value;
			}
		}

		[DataMember]
		public string ConfigFilePath
		{
			get
			{
				return ConfigFilePathField;
			}
			set
			{
				ConfigFilePathField = value;
			}
		}

		[DataMember]
		public JobItem[] Items
		{
			get
			{
				return ItemsField;
			}
			set
			{
				ItemsField = value;
			}
		}

		[DataMember]
		public string LogFilePath
		{
			get
			{
				return LogFilePathField;
			}
			set
			{
				LogFilePathField = value;
			}
		}

		[DataMember]
		public IsoConfigOverrides Overrides
		{
			get
			{
				return OverridesField;
			}
			set
			{
				OverridesField = value;
			}
		}
	}
}
