/*
 * Provides the grid models for editing part properties: a validation rule for typed numbers, a row
 * model that wraps a repository Part, a comparer that sorts rows, a record of one edited value,
 * and an undo snapshot of all rows. The comparer reads each row's values through
 * GetPropValueFromPPP and GetPPPType, so both depend on the same lookup order (port, then child
 * property, then part). UndoRecord builds new rows around parts from the repository's NewPart and
 * new child property collections. PropertyTableRow raises PropertyChanged only for Part,
 * DefaultOperator and DefaultOperators.
 */
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{

    /// <summary>
    /// Accepts empty input. It rejects input that uses the other decimal separator, input that
    /// fails to parse, and values that land on either invalid-number marker from Helper.
    /// </summary>
    public class DataGridDoubleValidationRule : System.Windows.Controls.ValidationRule
    {

        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A null cell value counts as valid, so a cleared cell passes without a message.
            if (value == null)
            {
                return System.Windows.Controls.ValidationResult.ValidResult;
            }

            string inputValue = value.ToString();

            // Whitespace-only text is treated like an empty cell and passes.
            if (string.IsNullOrWhiteSpace(inputValue))
            {
                return System.Windows.Controls.ValidationResult.ValidResult;
            }

            try
            {
                // The separator comes from GlobalizationService's display culture, not from the
                // cultureInfo argument passed to Validate.
                var numberFormat = Autodesk.ProcessPower.PnP3dCustomControlLibrary.GlobalizationService.NumberDisplayCultrulInfo.NumberFormat;
                // 检测小数点异常
                string invalidSeparator = (numberFormat.NumberDecimalSeparator == ".") ? "," : ".";
                // Only "." and "," are checked. With "," as the decimal separator, "1.5" is
                // rejected. With "." as the separator, "1,000" is also rejected, because the comma
                // is refused even as a group separator.
                if (inputValue.Contains(invalidSeparator))
                {
                    return new System.Windows.Controls.ValidationResult(false,
                        Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_ILLEGAL_CHARACTERS_MSG);
                }

                // 解析并校验数值
                double d = Autodesk.ProcessPower.PnP3dCustomControlLibrary.GlobalizationService.Parse(inputValue, numberFormat);

                // A parsed value within 0.01 of Helper.InvalidNumber or Helper.InvalidMetricNumber
                // is refused. The tolerance catches values that are close to a marker but not
                // exactly equal to it.
                if (System.Math.Abs(d - Helper.InvalidNumber) < 0.01 || System.Math.Abs(d - Helper.InvalidMetricNumber) < 0.01)
                {
                    return new System.Windows.Controls.ValidationResult(false,
                        Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_INVALID_NUM_MSG);
                }

                // Reached only after the separator check, the parse and both marker checks have
                // passed.
                return System.Windows.Controls.ValidationResult.ValidResult;
            }
            catch (System.Exception)
            {
                // 任何解析异常均视为非数字输入
                return new System.Windows.Controls.ValidationResult(false,
                    Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_ILLEGAL_CHARACTERS_MSG);
            }
        }
    }

    /// <summary>
    /// One grid row. Guid, Size, RefPartGuid, PartRef and PartChildProperties are plain
    /// auto-properties, so reassigning them raises no PropertyChanged and bound cells will not
    /// refresh.
    /// </summary>
    public class PropertyTableRow : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string Guid
        {
            get;
            set;
        }

        public string Size
        {
            get;
            set;
        }

        public string RefPartGuid
        {
            get;
            set;
        }


        /// <summary>
        /// Kept apart from Part. UndoRecord gives its rows a part from NewPart but passes this same
        /// PartRef object along.
        /// </summary>
        public Autodesk.ProcessPower.PartsRepository.Part PartRef
        {
            get;
            set;
        }

        private Autodesk.ProcessPower.PartsRepository.Part m_part;
        public Autodesk.ProcessPower.PartsRepository.Part Part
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

        private object m_defaultOperator;
        public object DefaultOperator
        {
            get
            {
                return m_defaultOperator;
            }
            set
            {
                m_defaultOperator = value;
                OnPropertyChange("DefaultOperator");
            }
        }

        private System.Collections.Generic.List<string> m_defaultOperators;
        public System.Collections.Generic.List<string> DefaultOperators
        {
            get
            {
                return m_defaultOperators;
            }
            set
            {
                m_defaultOperators = value;
                OnPropertyChange("DefaultOperators");
            }
        }

        /// <summary>
        /// Keyed by property name. GetPropValueFromPPP reads from it for ChildPartPortProperty
        /// entries that have no port name.
        /// </summary>
        public OrderedKeyValueCollection<string, Autodesk.ProcessPower.PartsRepository.PartPortProperty> PartChildProperties
        {
            get;
            set;
        }

        /// <summary>
        /// Raised by the three notifying setters with their own property name as the string.
        /// </summary>
        public void OnPropertyChange(string propertyname)
        {
          this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname));
        }

		/// <summary>
		/// Lookup order: null gives null; a non-empty PortName reads from that port of Part; a
		/// ChildPartPortProperty reads PartChildProperties; anything else uses the Part indexer. A
		/// port name wins even for a child property. The port and part branches require Part to be
		/// set.
		/// </summary>
		public object GetPropValueFromPPP(Autodesk.ProcessPower.PartsRepository.PartPortProperty ppp)
		{
            if (ppp is null)
                return null;
            if (!string.IsNullOrEmpty(ppp.PortName))
                return this.Part.Ports[ppp.PortName][ppp.Name];
            if (ppp is ChildPartPortProperty)
                return this.PartChildProperties[ppp.Name].PropertyValue;
            return this.Part[ppp.Name];
		}

        /// <summary>
        /// Follows the same port-then-part order as GetPropValueFromPPP but has no child-property
        /// branch. It returns the runtime Type of the value, or null when the value is null. The
        /// comparer uses the result's ToString to pick a branch.
        /// </summary>
        public object GetPPPType(Autodesk.ProcessPower.PartsRepository.PartPortProperty ppp)
        { 
            if(ppp is null)
                return null;
            if (!string.IsNullOrEmpty(ppp.PortName))
                return this.Part.Ports[ppp.PortName][ppp.Name]?.GetType();
            return this.Part[ppp.Name]?.GetType();
        }

    }

    /// <summary>
    /// Sorts PropertyTableRow items by the Size column or by the PartPortProperty held in
    /// SortByPPP. Each branch swaps its arguments for descending order.
    /// </summary>
    public class PropertyRowCustomComparer : Autodesk.ProcessPower.PnP3dCustomControlLibrary.ListViewCustomComparer
    {
        public override int Compare(object x, object y)
        {
            PropertyTableRow xRow = x as PropertyTableRow;
            PropertyTableRow yRow = y as PropertyTableRow;
            // With no sort key at all, every pair compares equal.
            if (this.SortBy == null && this.m_sortByPPP == null)
                return 0;
            // Family properties are never ordered; every pair of rows compares as 0.
            if (this.m_sortByPPP is not null && this.m_sortByPPP.IsFamilyProperty)
                return 0;
            object xValue;
            object yValue;
            // Size is compared as a size expression through SizeExpressionCompare, not as plain
            // text.
            if (this.SortBy == Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.Size)
            {
                xValue = xRow.Size;
                yValue = yRow.Size;
                if (this.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                {
                    return Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.SizeExpressionCompare(xValue.ToString(),
                                                    yValue.ToString());
                }
                else
                {
                    return Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.SizeExpressionCompare(yValue.ToString(),
                        xValue.ToString());
                }
            }
            else if (this.m_sortByPPP.Name == Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.NominalDiameter)
            {
                // Nominal diameter values go through their ToString into the same size-expression
                // comparison used for Size.
                xValue = xRow.GetPropValueFromPPP(this.m_sortByPPP);
                yValue = yRow.GetPropValueFromPPP(this.m_sortByPPP);
                
                if (this.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                {
                    return Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.SizeExpressionCompare(xValue.ToString(),
                                                    yValue.ToString());
                }
                else
                {
                    return Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.SizeExpressionCompare(yValue.ToString(),
                        xValue.ToString());
                }
            }
            else if (this.m_sortByPPP.Name == Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.PressureClass)
            {
                // Pressure class uses SortCompare, given x's runtime type and typeof(double).
                xValue = xRow.GetPropValueFromPPP(this.m_sortByPPP);
                yValue = yRow.GetPropValueFromPPP(this.m_sortByPPP);
                
                if (this.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                {
                    return Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.SortCompare(xValue,
                                                    yValue,
                                                    xValue.GetType(),
                                                    typeof(double));
                }
                else
                {
                    return Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.SortCompare(yValue,
                                                    xValue, 
                                                    xValue.GetType(), 
                                                    typeof(double));
                }
            }
            else
            {
                // Uses the type from the x row and falls back to the y row when x's value is null.
                // When both values are null, type is null and the default string branch is used.
                string type = (xRow.GetPPPType(this.m_sortByPPP) ?? yRow.GetPPPType(this.m_sortByPPP))?.ToString();
                switch (type)
                {
                    case "System.Int32":
                        // In Nullable.Compare a null sorts before any number. Ascending, null, 3,
                        // 7; descending, 7, 3, null.
                        int? xIntValue = (int?)xRow.GetPropValueFromPPP(this.m_sortByPPP);
                        int? yIntValue = (int?)yRow.GetPropValueFromPPP(this.m_sortByPPP);
                        if (this.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                        {
                            return System.Nullable.Compare(xIntValue, yIntValue);
                        }
                        else
                        {
                            return System.Nullable.Compare(yIntValue, xIntValue);
                        }
                    case "System.Double":
                        object xValueObj = xRow.GetPropValueFromPPP(this.m_sortByPPP);
                        object yValueObj = yRow.GetPropValueFromPPP(this.m_sortByPPP);
                        // A null or empty value becomes NegativeInfinity. Ascending, blanks sort
                        // first (-∞, 1.5, 2.0); descending, they sort last.
                        if (xValueObj is null || string.IsNullOrEmpty(xValueObj.ToString()))
						{
                            xValueObj = double.NegativeInfinity;
                        }
                            
                        if (yValueObj is null || string.IsNullOrEmpty(yValueObj.ToString()))
						{
                            yValueObj = double.NegativeInfinity;
                        }
                            
                        double xValueToDouble = (double)xValueObj;
                        double yValueToDouble = (double)yValueObj;
                        if (this.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                        {
                            return xValueToDouble.CompareTo(yValueToDouble);
                        }
                        else
                        {
                            return yValueToDouble.CompareTo(xValueToDouble);
                        }
                    default:
                        // Ordinal comparison goes by character codes, so "B" sorts before "a". In
                        // string.Compare a null string sorts before any non-null one.
                        string xValueStr = xRow.GetPropValueFromPPP(this.m_sortByPPP)?.ToString();
                        string yValueStr = yRow.GetPropValueFromPPP(this.m_sortByPPP)?.ToString();
                        if (this.SortDirection == System.ComponentModel.ListSortDirection.Ascending)
                        {
                            return string.Compare(xValueStr, yValueStr, System.StringComparison.Ordinal);
                        }
                        else
                        {
                            return string.Compare(yValueStr, xValueStr, System.StringComparison.Ordinal);
                        }
                          
                }
            }

        }

        /// <summary>
        /// The property the rows are sorted by; null until SortByPPP is set.
        /// </summary>
        private Autodesk.ProcessPower.PartsRepository.PartPortProperty m_sortByPPP = null;
        /// <summary>
        /// The setter also overwrites SortBy with the property's Name. A property whose name equals
        /// HelperUtils.Size therefore takes the Size branch in Compare.
        /// </summary>
        public Autodesk.ProcessPower.PartsRepository.PartPortProperty SortByPPP
        {
            set
            {
                this.m_sortByPPP = value;
                this.SortBy = this.m_sortByPPP.Name;
            }
            get
            {
                return this.m_sortByPPP;
            }
        }
    }
    
   /// <summary>
   /// One changed value: the row is found by RowGuid, the property by PPP, and Value holds the new
   /// content.
   /// </summary>
   public class PropertyModification
    {
        public string RowGuid
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }

        public Autodesk.ProcessPower.PartsRepository.PartPortProperty PPP
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A snapshot of the grid rows plus the time it was taken.
    /// </summary>
    public class UndoRecord
    {
        public System.Collections.ObjectModel.ObservableCollection<PropertyTableRow> DataSnapshot
        {
            get;
            set;
        }
        public System.DateTime Timestamp
        {
            get;
            set;
        }

  		/// <summary>
  		/// Rows whose Part or its Repository is null, or for which NewPart returns null, are
  		/// skipped. The snapshot can therefore hold fewer rows than data, though it keeps their
  		/// relative order.
  		/// </summary>
  		public UndoRecord(System.Collections.ObjectModel.ObservableCollection<PropertyTableRow> data)
		{
            this.DataSnapshot = new System.Collections.ObjectModel.ObservableCollection<PropertyTableRow>();
            foreach (PropertyTableRow row in data)
			{
                // NewPart is given the row's own part, that part's family ID and false. The
                // snapshot row holds the returned part, not the live row's part.
                Autodesk.ProcessPower.PartsRepository.Part partCopy = row.Part?.Repository?.NewPart(row.Part, row.Part.PartFamilyID, false);
				if (partCopy != null)
				{
                    // DefaultOperators gets a new list, while DefaultOperator and PartRef are the
                    // same objects as in the live row.
                    PropertyTableRow sameRow = new PropertyTableRow()
                    {
                        Guid = row.Guid,
                        Part = partCopy,
                        PartRef = row.PartRef,
                        RefPartGuid = row.RefPartGuid,
                        Size = row.Size,
                        PartChildProperties = this.CopyPartChildProperties(row.PartChildProperties),
                        DefaultOperators = row.DefaultOperators != null ? new System.Collections.Generic.List<string>(row.DefaultOperators) : null,
                        DefaultOperator = row.DefaultOperator
                    };
                    this.DataSnapshot.Add(sameRow);
				}
			}

            // Set after all rows are copied, so it marks when the snapshot was finished.
            this.Timestamp = System.DateTime.Now;
		}

        /// <summary>
        /// Returns null for a null source. Otherwise it adds each entry under its original key, in
        /// the order source.Keys yields them.
        /// </summary>
        private OrderedKeyValueCollection<string, Autodesk.ProcessPower.PartsRepository.PartPortProperty> CopyPartChildProperties(OrderedKeyValueCollection<string, Autodesk.ProcessPower.PartsRepository.PartPortProperty> source)
        {
            if (source is null)
            {
                return null;
            }

            OrderedKeyValueCollection<string, Autodesk.ProcessPower.PartsRepository.PartPortProperty> copy =
                new OrderedKeyValueCollection<string, Autodesk.ProcessPower.PartsRepository.PartPortProperty>();

            foreach (string key in source.Keys)
            {
                Autodesk.ProcessPower.PartsRepository.PartPortProperty item = source[key];
                Autodesk.ProcessPower.PartsRepository.PartPortProperty itemCopy;

                // A child property is rebuilt as a ChildPartPortProperty and keeps its Parent.
                // Every other entry becomes a base PartPortProperty. Both get the same name, type,
                // flags, display name and PropertyValue.
                if (item is ChildPartPortProperty childPPP)
                {
                    itemCopy = new ChildPartPortProperty(
                        childPPP.Name,
                        childPPP.Type,
                        childPPP.IsAdded,
                        childPPP.IsHidden,
                        childPPP.IsReadOnly,
                        childPPP.DisplayName)
                    {
                        PropertyValue = item.PropertyValue,
                        Parent = childPPP.Parent
                    };
                }
                else
                {
                    itemCopy = new Autodesk.ProcessPower.PartsRepository.PartPortProperty(
                        item.Name,
                        item.Type,
                        item.IsAdded,
                        item.IsHidden,
                        item.IsReadOnly,
                        item.DisplayName)
                    {
                        PropertyValue = item.PropertyValue
                    };
                }

                // The key is copied as-is, so lookups by property name in GetPropValueFromPPP work
                // the same on the snapshot.
                copy.Add(key, itemCopy);
            }

            return copy;
        }
    }

}
