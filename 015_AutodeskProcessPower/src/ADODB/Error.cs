/*
 * Declares the COM-imported ADODB Error interface, exposing only its read-only Description string.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace ADODB
{
	/// <summary>将ADODB.Error的COM类型库导入到此托管程序集中。</summary>
	[ComImport]
	[Guid("00000500-0000-0010-8000-00AA006D2EA4")]
	[DefaultMember("Description")]
	[TypeIdentifier]
    public interface Error
	{
	  /// <summary>
	  /// DispId 0 makes Description the default member under COM dispatch, matching DefaultMember
	  /// above.
	  /// </summary>
	  [DispId(0)]
		string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }

  }
}
