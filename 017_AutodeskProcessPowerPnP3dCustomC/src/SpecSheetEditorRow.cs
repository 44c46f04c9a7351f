using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// One row of the spec sheet (SpecHelper.FetchSpecRows builds them): a part family row, or a special row
    /// (file details, conversion error, header, category/class separator, notes) whose text is Text.
    /// </summary>
    public partial class SpecSheetEditorRow
    {
        public enum PartPriorityType
        {
            eNoConflict, eConflict, eConflictResolved
        }

        private Dictionary<string, AdditionalData> m_data = new Dictionary<string, AdditionalData>();

        /// <summary>File details row: the spec's name and its details.</summary>
        public SpecSheetEditorRow(string specName, string specDetails, bool isAcadApp)
        {
            SpecialRow = SpecialRowType.eFileDetails;
            Text = specName;
            Details = specDetails;
            IsAcadApp = isAcadApp;
        }

        /// <summary>A row that shows one text, e.g. the conversion error log file.</summary>
        public SpecSheetEditorRow(string text, SpecialRowType rowType)
        {
            SpecialRow = rowType;
            Text = text;
        }

        /// <summary>Header, separator and notes rows of a class in a category.</summary>
        public SpecSheetEditorRow(SpecialRowType rowType, string text, string className, string categoryName)
        {
            SpecialRow = rowType;
            Text = text;
            ClassName = className;
            CategoryName = categoryName;
        }

        /// <summary>A part family row: its sizes run from nominalSize to maxNominalSize.</summary>
        public SpecSheetEditorRow(string partFamilyId, string className, string categoryName, string nominalSize, string rangeDelimiter,
                                  string maxNominalSize, string longDesc, string shortDesc, PartPriorityType priority, bool isBranch, bool isAcadApp)
        {
            SpecialRow = SpecialRowType.eNormalRow;
            PartFamilyId = partFamilyId;
            ClassName = className;
            CategoryName = categoryName;
            NominalSize = nominalSize;
            RangeDelimiter = rangeDelimiter;
            MaxNominalSize = maxNominalSize;
            LongDesc = longDesc;
            ShortDesc = shortDesc;
            PartPriority = priority;
            IsBranch = isBranch;
            IsAcadApp = isAcadApp;
        }

        public SpecialRowType SpecialRow { get; set; }
        public string Text { get; set; } = string.Empty;
        public string Details { get; set; } = string.Empty;
        public string PartFamilyId { get; set; } = string.Empty;
        public string ClassName { get; set; } = string.Empty;
        public string CategoryName { get; set; } = string.Empty;
        public string NominalSize { get; set; } = string.Empty;
        public string RangeDelimiter { get; set; } = string.Empty;
        public string MaxNominalSize { get; set; } = string.Empty;
        public string LongDesc { get; set; } = string.Empty;
        public string ShortDesc { get; set; } = string.Empty;
        public PartPriorityType PartPriority { get; set; }
        public bool IsBranch { get; set; }
        public bool IsAcadApp { get; set; }

        /// <summary>
        /// The size range as the sheet shows it: one size alone, else "from{delimiter}to".
        /// </summary>
        public string Size
        {
            get
            {
                if (string.IsNullOrEmpty(MaxNominalSize) || MaxNominalSize == NominalSize)
                    return NominalSize;
                return NominalSize + RangeDelimiter + MaxNominalSize;
            }
        }

        public Dictionary<string, AdditionalData> SpecViewerAdditionalData { get { return m_data; } }

        /// <summary>
        /// The view's values of the columns, as text; a column the view lacks gives an empty value.
        /// </summary>
        public void AddAdditionalData(string[] additionalColumns, PnPRowView view, bool isCustomer = false)
        {
            foreach (string column in additionalColumns)
            {
                string value;
                try
                {
                    value = view.IsNull(column) ? string.Empty : view[column].ToString();
                }
                catch (Exception)
                {
                    value = string.Empty;
                }
                m_data[column] = new AdditionalData() { PropValue = value, IsCustomer = isCustomer };
            }
        }
    }
}
