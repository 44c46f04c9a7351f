/*
 * Plain data holder pairing a tag value with its table, column and row.
 */
using System;

namespace Autodesk.ProcessPower.SyncExtension;


public class TagInfo
{
	public TagInfo()
	{
	}

	public string TableName;

	public string ColumnName;

	public string TagValue;

	public int RowId;

	public Guid RowGuid;
}
