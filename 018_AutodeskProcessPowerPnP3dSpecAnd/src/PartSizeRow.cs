/*
 * Holds one row of a part size list as a bindable item that raises PropertyChanged from most of
 * its setters so bound controls refresh, together with a comparer that orders such rows by size. A
 * row carries a check flag, size text, a Part, block info, a nominal diameter and geometry
 * parameters. Two read-only properties prefer the replacement block info over the original when
 * one is set. The comparer sorts only when its sort key equals HelperUtils.Size, and returns 0 in
 * every other case, including errors.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    class PartSizeRow : INotifyPropertyChanged
    {
        #region Properties
        bool m_isSizeChecked;
        public bool IsSizeChecked
        {
            get
            {
                return m_isSizeChecked;
            }

            set
            {
                m_isSizeChecked = value;

                OnPropertyChange("IsSizeChecked");
            }
        }

        string m_size;
        public string Size
        {
            get
            {
                return m_size;
            }

            set
            {
                m_size = value;

                OnPropertyChange("Size");
            }
        }

        Part m_part;
        public Part Part
        {
            get
            {
                return m_part;
            }

            set
            {
                m_part = value;

                OnPropertyChange("Part");
            }
        }

        BlockInfo m_blockInfo;
        public BlockInfo BlockInfo
        {
            get
            {
                return m_blockInfo;
            }

            set
            {
                m_blockInfo = value;
                OnPropertyChange("BlockInfo");
            }
        }

        /// <summary>
        /// Has no change notification of its own: setting BlockInfo raises only "BlockInfo", so a
        /// binding to this property or to BlockName refreshes only if it listens for that name.
        /// </summary>
        public BlockInfo BindBlockInfo
        {
            get
            {
                // Return the new block info if it is available, otherwise return the original block info
                if (this.BlockInfo != null && this.BlockInfo.NewBlockInfo != null)
                {
                    return this.BlockInfo.NewBlockInfo;
                }
                return this.BlockInfo;
            }
        }

        public string BlockName
        {
            get
            {
                // Return the name of the new block if it is available, otherwise the name of the original block
                if (this.BlockInfo != null)
                {
                    if (this.BlockInfo.NewBlockInfo != null)
                    {
                        return this.BlockInfo.NewBlockInfo.DisplayName;
                    }
                    return this.BlockInfo.DisplayName;
                }
                // Empty text rather than null when no block info is set, so a bound text field
                // shows blank.
                return string.Empty;
            }
        }

        string m_refPartGuid = string.Empty;
        /// <summary>
        /// Unlike the other settable properties, this setter raises no PropertyChanged, so a bound
        /// view does not see the change; the value starts as an empty string, not null.
        /// </summary>
        public string RefPartGUID
        {
            get
            {
                return m_refPartGuid;
            }

            set
            {
                m_refPartGuid = value;
            }
        }

        NominalDiameter m_nd;
        public NominalDiameter ND
        {
            get
            {
                return m_nd;
            }

            set
            {
                m_nd = value;

                OnPropertyChange("ND");
            }
        }

        PartParameterPropertiesKeyValueCollection m_geometries;
        public PartParameterPropertiesKeyValueCollection PartGeometries
        {
            get
            {
                return m_geometries;
            }

            set
            {
                m_geometries = value;

                OnPropertyChange("PartGeometries");
            }
        }

       

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChange(string propertyname)
        {
            // The event is null when no handler is attached, hence the check; the name passed must
            // match the property name for a binding to update.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }
        #endregion
    }

    public class PartSizeRowCustomComparer : ListViewCustomComparer
    {
        public override int Compare(object x, object y)
        {

            // A null item or one that is not a PartSizeRow gives null here; the member access
            // below then throws, and the catch turns that into 0.
            PartSizeRow item1 = x as PartSizeRow;
            PartSizeRow item2 = y as PartSizeRow;

            // With no sort column set, every pair compares equal.
            if (SortBy == null)
            {
                return 0;
            }

            try
            {
                if (SortBy == HelperUtils.Size)
                {
                    // A row with a Part is ranked by the Part's own size value, and a row without
                    // one falls back to its Size text.
                    object val1 = item1.Part != null ? item1.Part[HelperUtils.Size] : item1.Size;
                    object val2 = item2.Part != null ? item2.Part[HelperUtils.Size] : item2.Size;


                    int retVal = 0;
                    // Descending order swaps the arguments instead of negating the result.
                    if (SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                    {
                        retVal = HelperUtils.SizeExpressionCompare(val1.ToString(), val2.ToString());
                    }
                    else
                    {
                        retVal = HelperUtils.SizeExpressionCompare(val2.ToString(), val1.ToString());
                    }
                    return retVal;
                }
            }
            catch { }

            // Reached for any column other than size, or after an exception, so those rows count
            // as equal.
            return 0;
        }

    }
}
