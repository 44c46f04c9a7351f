/*
 * View-model rows for a branch symbol table. BranchSymbolRow holds a part type, a selected spec
 * part, a reducer flag, a legend symbol and name and a note, and most setters raise
 * PropertyChanged so bound controls refresh. SpecPartItem is the entry shown for a spec part:
 * either built from a spec part reference, or a special entry carrying only display text and a use
 * way. Its equality and hash rest only on PartFamilyId. The constructor captures the original
 * legend symbol once, so the row can be compared with its starting value after edits.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Autodesk.ProcessPower.PartsRepository.Specification;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    using System.ComponentModel;

    public class BranchSymbolRow : INotifyPropertyChanged
    {
        #region private content
        private string strPartType = string.Empty;
        private SpecPartItem itemSpecPart;
        private bool m_isAddReducerChecked;
        /// <summary>
        /// Set only in the constructor; OriBranchLegendSymbol exposes it, and it does not follow
        /// later BranchLegendSymbol edits.
        /// </summary>
        private string m_oriStrBranchLegendSymbol = string.Empty;
        private string strBranchLegendSymbol = string.Empty;
        private string strBranchLegendName = string.Empty;
        private string strNote = string.Empty;
        private bool m_isSpecialSymbolRow = false;
        private List<string> m_PartTypes;
        private List<SpecPartItem> m_SpecParts;

        #endregion

        #region constructors and methods
        public BranchSymbolRow(string strPartType, SpecPartItem itemSpecPart, bool isAddReducerChecked, string strBranchLegendSymbol,
                                string strBranchLegendName, string strNote)
        {
            // The constructor goes through the property setters, so PropertyChanged is raised for
            // each one, though no handler can be attached yet.
            this.PartType = strPartType;
            this.SpecPart = itemSpecPart;
            this.IsAddReducerChecked = isAddReducerChecked;
            this.BranchLegendSymbol = strBranchLegendSymbol;
            this.m_oriStrBranchLegendSymbol = strBranchLegendSymbol;
            this.BranchLegendName = strBranchLegendName;
            this.Note = strNote;
        }
        /// <summary>
        /// The copy shares the same SpecPartItem instance, does not carry IsSpecialSymbolRow,
        /// PartTypes or SpecParts, and takes the current legend symbol as its original symbol.
        /// </summary>
        public virtual object Clone()
        {
            return new BranchSymbolRow(this.PartType, SpecPart, this.IsAddReducerChecked, this.BranchLegendSymbol,
                                        this.BranchLegendName, this.Note);
        }
        #endregion

        #region Properties
        public string PartType
        {
            get
            {
                return strPartType;
            }
            set
            {
                strPartType = value;
                OnPropertyChange("PartType");
            }
        }

        public SpecPartItem SpecPart
        {
            get
            {
                return itemSpecPart;
            }
            set
            {
                itemSpecPart = value;
                OnPropertyChange("SpecPart");
            }
        }

        public bool IsAddReducerChecked
        {
            get
            {
                return m_isAddReducerChecked;
            }
            set
            {
                m_isAddReducerChecked = value;
                OnPropertyChange("IsAddReducerChecked");
            }
        }

        public string OriBranchLegendSymbol
        {
            get
            {
                return m_oriStrBranchLegendSymbol;
            }
        }

        public string BranchLegendSymbol
        {
            get {return strBranchLegendSymbol;}
            set
            {
                strBranchLegendSymbol = value;
                OnPropertyChange("BranchLegendSymbol");
            }
        }

        public string BranchLegendName
        {
            get
            {
                return strBranchLegendName;
            }
            set
            {
                strBranchLegendName = value;
                OnPropertyChange("BranchLegendName");
            }
        }

        /// <summary>
        /// Note raises no PropertyChanged, unlike the other editable properties.
        /// </summary>
        public string Note { get { return strNote; } set { strNote = value; } }

        public bool IsSpecialSymbolRow
        {
            get
            {
                return m_isSpecialSymbolRow;
            }
            set
            {
                // Marking a row special clears the reducer flag through its field, so no
                // notification fires for it, while the name and symbol are cleared through their
                // setters and do notify. Setting false restores none of them, and
                // IsSpecialSymbolRow itself raises no notification.
                if (value)
                {
                    m_isAddReducerChecked = false;
                    BranchLegendName = string.Empty;
                    BranchLegendSymbol = string.Empty;
                }

                m_isSpecialSymbolRow = value;
            }
        }

        public List<string> PartTypes
        {
            get
            {
                return m_PartTypes;
            }
            set
            {
                m_PartTypes = value;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public List<SpecPartItem> SpecParts
        {
            get
            {
                return m_SpecParts;
            }
            set
            {
                m_SpecParts = value;
                OnPropertyChange("SpecParts");
            }
        }

        #endregion

        #region Helper
        /// <summary>
        /// Public so callers can raise a notification for any property name; nothing is raised when
        /// no handler is attached.
        /// </summary>
        public void OnPropertyChange(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyname);
                PropertyChanged(this, args);
            }
        }
        #endregion
    }


   

    // Class of SpecPartItem
    public class SpecPartItem
    {
        #region constructors and methods
        /// <summary>
        /// Items built here or from a reference start as eAvailableInSpec.
        /// </summary>
        public SpecPartItem(string strPartType, string strPartFamId, string strPartFamName, string strSpecPartData)
        {

            this.PartType = strPartType;
            this.PartFamilyId = strPartFamId;
            this.PartFamilyName = strPartFamName;
            this.m_SpecPartData = strSpecPartData;
            this.PartUseWay = SpecPartUseWay.eAvailableInSpec;
        }

        /// <summary>
        /// Copies type, family name and id from the reference and leaves SpecPartData empty, so
        /// ToString gives an empty string for such items.
        /// </summary>
        public SpecPartItem(SpecPartReference reference)
        {
            this.PartType = reference.PartType;
            this.PartFamilyName = reference.PartFamilyName;
            this.PartFamilyId = reference.PartFamilyId;
            m_SpecPartData = string.Empty;

            this.PartUseWay = SpecPartUseWay.eAvailableInSpec;
        }

        /// <summary>
        /// Use this constructor only for the special entries
        /// </summary>
        /// <param name="partData"></param>
        /// <param name="useway"></param>
        public SpecPartItem(string partData, SpecPartUseWay useway)
        {
            // PartType, PartFamilyId and PartFamilyName keep their empty defaults, so under Equals
            // every special entry equals every other special entry and any item whose PartFamilyId
            // is empty.
            m_SpecPartData = partData;
            this.PartUseWay = useway;
        }

        public override string ToString()
        {
            // A null data string is returned as empty.
            if (string.IsNullOrEmpty(m_SpecPartData))
                return string.Empty;

            return m_SpecPartData;
        }

        /// <summary>
        /// according to PartFamilyId to judge
        /// </summary>
        /// <param name="obj"></param>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            SpecPartItem partItemObj = obj as SpecPartItem;
            if (partItemObj == null)
                return false;

            // Family id strings compare by value with ==; type, name, data and use way play no
            // part.
            return partItemObj.PartFamilyId == this.PartFamilyId;
        }
        public override int GetHashCode()
        {
            return PartFamilyId.GetHashCode();
        }

        #endregion

        public SpecPartUseWay PartUseWay;
        public string PartType = string.Empty;

        public string PartFamilyId = string.Empty;
        public string PartFamilyName = string.Empty;


        public string m_SpecPartData = string.Empty;
        public string SpecPartData
        {
            get { return m_SpecPartData; }
            set { m_SpecPartData = value; }
        }

        /// <summary>
        /// Returns a new special entry on each call, with the resource text as its display data and
        /// ePreferredUse as its use way.
        /// </summary>
        public static SpecPartItem GetPreferredItem()
        {
            return new SpecPartItem(Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties.Resources.IDS_SPEC_PART_PREFERRED, SpecPartUseWay.ePreferredUse);
        }
    }
}
