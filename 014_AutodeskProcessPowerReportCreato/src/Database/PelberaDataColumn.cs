using System;
using System.Data;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
	/// <summary>
	/// A subclass of DataColumn to provide Pelbera useful members
	/// </summary>
	public class PelberaDataColumn : DataColumn
	{
		private PicklistItemCollection m_Picklist;

		/// <summary>
		/// The picklist is unset after construction, so the column is not a picklist column until
		/// one is assigned.
		/// </summary>
		public PelberaDataColumn(string columnName, Type dataType, string expr, MappingType type) : base(columnName,dataType,expr,type)
		{
		}

		public PelberaDataColumn(string columnName, Type dataType, string expr)
			: base(columnName, dataType, expr)
		{
		}

		public PelberaDataColumn(string columnName, Type dataType)
			: base(columnName, dataType)
		{
		}

		public PelberaDataColumn(string columnName) : base(columnName)
		{
		}

		public PelberaDataColumn()
		{		
		}

		/// <summary>
		/// Gets a value indicating whether this instance is picklist column.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is picklist column; otherwise, <c>false</c>.
		/// </value>
		public bool IsPicklistColumn
		{
			get
			{
				// An empty picklist counts as no picklist.
				return m_Picklist != null && m_Picklist.Count > 0;
			}
		}
		/// <summary>
		/// Gets or sets the picklist.
		/// </summary>
		/// <value>The picklist.</value>
		public PicklistItemCollection Picklist
		{
			get
			{
				return m_Picklist;
			}
			set
			{
				m_Picklist = value;
			}
		}
			
	}
}
