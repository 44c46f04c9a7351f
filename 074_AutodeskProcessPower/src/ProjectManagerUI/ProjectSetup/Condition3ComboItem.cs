using System.Collections.Generic;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Class for the condition3 combo item.
    /// </summary>
    /// <seealso cref="DataSourceItem" />
    /// <seealso cref="IAddDialogToken" />
    public class Condition3ComboItem : DataSourceItem, IAddDialogToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Condition3ComboItem"/> class.
        /// </summary>
        public Condition3ComboItem()
        {
            // This needs PropertyDisplayNames and Conditions to be non-empty. A new row starts on
            // the alphabetically first property and the first condition, then loads that
            // property's values.
            PropertyDisplayName = StaticResource.PropertyDisplayNames[0];
            Condition = StaticResource.Conditions[0];
            UpdateComboItemPickList();
        }

        /// <summary>
        /// Gets or sets the name of the property display.
        /// </summary>
        /// <value>The name of the property display.</value>
        public string PropertyDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            get
            {
                // A name that is not a known display name is returned as it stands, so a raw
                // property name also works here.
                if (StaticResource.PropertyDictionary.ContainsKey(PropertyDisplayName))
                {
                    return StaticResource.PropertyDictionary[PropertyDisplayName];
                }

                return PropertyDisplayName;
            }
        }

        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>The condition.</value>
        public string Condition { get; set; }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        /// <value>The property value.</value>
        public PropertyValueItem PropertyValue { get; set; }

        /// <summary>
        /// Gets or sets the property value items.
        /// </summary>
        /// <value>The property value items.</value>
        public List<PropertyValueItem> PropertyValueItems { get; set; }

        /// <summary>
        /// Gets the name of the pick list.
        /// </summary>
        /// <value>The name of the pick list.</value>
        public string PickListName
        {
            get
            {
                // This is null when the property has no pick list, which makes IsPickList false.
                if (StaticResource.PickListDictionary.ContainsKey(PropertyName))
                {
                    return StaticResource.PickListDictionary[PropertyName];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has pick list.
        /// </summary>
        /// <value><c>true</c> if this instance has pick list; otherwise, <c>false</c>.</value>
        public bool IsPickList
        {
            get
            {
                return !string.IsNullOrEmpty(PickListName);
            }
        }

        /// <summary>
        /// Updates the combo item pick list.
        /// </summary>
        public void UpdateComboItemPickList()
        {
            // A new list is built on each call rather than clearing the old one, so bindings see
            // the change only through the notification at the end.
            PropertyValueItems = new List<PropertyValueItem>();
            if (IsPickList)
            {
                var pickListCollection = PlantApplication.ProjectPart("Piping").Picklists;
                if (pickListCollection != null && pickListCollection.Count > 0 && pickListCollection.Contains(PickListName))
                {
                    var pickList = pickListCollection[PickListName];
                    if (pickList != null && pickList.Count > 0)
                    {
                        foreach (PnPPicklistItem item in pickList)
                        {
                            // Nominal diameter entries whose value is "0" are left out of the
                            // choices. The pick list name is compared case-insensitively.
                            if (string.Compare(PickListName, "NominalDiameters", System.StringComparison.OrdinalIgnoreCase) == 0 && item.Value == "0")
                            {
                                continue;
                            }

                            var sortItem = new PropertyValueItem()
                            {
                                PickListName = PickListName,
                                Value = item.Value,
                                DisplayValue = item.Description
                            };
                            PropertyValueItems.Add(sortItem);
                        }
                    }
                }
            }
            // This falls back to an empty item, never null, when there is no pick list or the pick
            // list is missing or empty.
            PropertyValue = PropertyValueItems.Count > 0 ? PropertyValueItems[0] : new PropertyValueItem();

            // These are raised after all three values are set, so the view reads a consistent
            // state.
            NotifyPropertyChanged("IsPickList");
            NotifyPropertyChanged("PropertyValue");
            NotifyPropertyChanged("PropertyValueItems");
        }
    }
}
