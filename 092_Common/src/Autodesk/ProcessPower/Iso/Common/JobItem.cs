using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Autodesk.ProcessPower.Iso.Common
{
	[GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
	[DataContract(Name = "JobItem", Namespace = "http://schemas.datacontract.org/2004/07/Autodesk.ProcessPower.Iso.Common")]
	[DebuggerStepThrough]
	public class JobItem : IExtensibleDataObject
	{
		private ExtensionDataObject extensionDataField;

		private bool ErrorsEncounteredField;

		private bool IsCanceledField;

		private string[] GeneratedFilesField;

		private string InputFilePathField;

		private string OutputFolderPathField;

		private string LanguageCodeField;

		private string IdField;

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
		public bool ErrorsEncountered
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return ErrorsEncounteredField;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				ErrorsEncounteredField = value;
			}
		}

		[DataMember]
		public bool IsCanceled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return IsCanceledField;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				IsCanceledField = value;
			}
		}

		[DataMember]
		public string[] GeneratedFiles
		{
			get
			{
				return GeneratedFilesField;
			}
			set
			{
				GeneratedFilesField = value;
			}
		}

		[DataMember]
		public string InputFilePath
		{
			get
			{
				return InputFilePathField;
			}
			set
			{
				InputFilePathField = value;
			}
		}

		[DataMember]
		public string OutputFolderPath
		{
			get
			{
				return OutputFolderPathField;
			}
			set
			{
				OutputFolderPathField = value;
			}
		}

		[DataMember]
		public string LanguageCode
		{
			get
			{
				return LanguageCodeField;
			}
			set
			{
				LanguageCodeField = value;
			}
		}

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
	}
}
