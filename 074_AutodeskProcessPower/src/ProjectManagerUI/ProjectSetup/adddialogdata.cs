using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.PnP3dIsoUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// add dialog UI data
    /// </summary>
    public class AddDialogData : DataSourceItem
    {
        /// <summary>
        /// Format for component type condition
        /// </summary>
        private const string ComponentFormat = "Type = '{0}'";
        /// <summary>
        /// Format for component type condition, for LIKE component
        /// </summary>
        private const string ComponentLikeFormat = "Type LIKE '{0}'";
        /// <summary>
        /// Format for name to end type
        /// </summary>
        private const string EndTypeFormat = "End1 = '{0}'";
        /// <summary>
        /// Format for name to end type in 'NOT' status
        /// </summary>
        private const string EndTypeNotFormat = "(NOT End1 = '{0}')";
        /// <summary>
        /// Condition templates take the property name first and its value second; the NOT form
        /// keeps its own parentheses so that it stays a single term when joined with AND or OR.
        /// </summary>
        private const string ConditionFormat = "{0} = '{1}'";
        private const string ConditionNotFormat = "(NOT {0} = '{1}')";
        /// <summary>
        /// Both connectors carry surrounding spaces, so splitting on them in SanitizeCondition
        /// never cuts a value that merely contains the letters OR or AND.
        /// </summary>
        private const string ConnectionOR = " OR ";
        private const string ConnectionAnd = " AND ";
        /// <summary>
        /// Dictionary for like component
        /// Example:
        ///     {"Weld","*Weld"} 
        ///     => all components whoes name end with "Weld", like Butt Weld,Branch Weld 
        /// </summary>
        static private Dictionary<string, string> LikeComponentDic = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "Weld","*Weld" }
        };

        /// <summary>
        /// list of existing names
        /// </summary>
        private readonly IEnumerable<string> m_existingNames;

        /// <summary>
        /// Title of the input box for a new item
        /// </summary>
        public string DialogNewItemTitle
        {
            get
            {
                // Dimension and any other non-annotation dialog share the anchor title; only
                // Annotation gets its own.
                return (DialogType != DialogType.Annotation) ? Local_Resources.Isometric_Anchors_Add_Dialog_InputBox_Title : Local_Resources.Isometric_Annotation_Add_Dialog_InputBox_Title;
            }
        }

        public string AdvancedTogglePromptText
        {
            get
            {
                return (DialogType != DialogType.Annotation) ? Local_Resources.Isometric_Dimension_AddAnchor_AdvancedTab_Toggle_Prompt : Local_Resources.Isometric_Annotation_Add_AdvancedTab_Toggle_Prompt;
            }
        }

        #region public proerites
        /// <summary>
        /// add dialog data Name property
        /// </summary>
        private Dictionary<TabStyle, string> m_names = new Dictionary<TabStyle, string>
        {
            { TabStyle.Standard, string.Empty},
            {TabStyle.Advanced,string.Empty },
            {TabStyle.None,string.Empty }

        };

        /// <summary>
        /// Dialog type dimenssion or annotation
        /// </summary>
        public DialogType DialogType { get; set; }
        /// <summary>
        /// dialog data FilterName property per tabItem.
        /// </summary>
        private Dictionary<TabStyle, string> m_filterNames = new Dictionary<TabStyle, string>
        {
            { TabStyle.Standard, string.Empty},
            {TabStyle.Advanced,string.Empty },
            {TabStyle.None,string.Empty }
        };

        /// <summary>
        /// dialog data Fields property
        /// </summary>
        public List<string> Fields { get; set; } = new List<string>();

        /// <summary>
        /// dialog tree title for customer
        /// when select dimension, the title should be "Select which component will be involved in dimension"
        /// when select Exclusion, the tltle should be "Select which component will not be involved in dimension"
        /// </summary>
        public virtual string DialogTreeTitle
        {
            get;
            set;
        }

        /// <summary>
        /// dialog current tab type from VIEW
        /// </summary>
        public TabStyle DialogCurrentTab { get; set; }

        /// <summary>
        /// All exising names
        /// </summary>
        public IEnumerable<string> ExistingNames
        {
            get
            {
                return this.m_existingNames;
            }
        }
        #endregion

        #region private properties        
        /// <summary>
        /// Filled lazily by Components on first read; UpdateStandardAddItemName reads this field
        /// directly, so it sees an empty list until Components has been read at least once.
        /// </summary>
        private List<ComponentItem> _components = new List<ComponentItem>();

        /// <summary>
        /// End Type Item list property
        /// </summary>
        private ObservableCollection<IAddDialogToken> m_endTypeList = new ObservableCollection<IAddDialogToken>();

        /// <summary>
        /// Condition Item list property
        /// </summary>
        private ObservableCollection<IAddDialogToken> m_conditionList = new ObservableCollection<IAddDialogToken>();
        #endregion

        /// <summary>
        /// Constructor, init list of existing names
        /// </summary>
        /// <param name="exisitingNames"></param>
        public AddDialogData(IEnumerable<string> exisitingNames)
        {
            // A null name list becomes empty, so the unique-name checks below never have to test
            // for null.
            m_existingNames = exisitingNames ?? new List<string>();
            // Runs in the constructor, so the Advanced tab starts on the first existing filter
            // name in ordinal order, or null when there are none.
            this.InitializeExistingFitlers();
        }

        /// <summary>
        /// is isometric group scheme mode?
        /// </summary>
        public bool IsGroupScheme { get; set; }

        /// <summary>
        /// list of component items
        /// </summary>
        public List<ComponentItem> Components
        {
            get
            {
                // Built only once; later changes to IsGroupScheme or to the static dictionaries
                // are not picked up after the first read.
                if (_components.Count == 0)
                {
                    if (IsGroupScheme)
                    {
                        foreach (var c in StaticResource.GroupDictionary)
                        {
                            // PIPE and PIPE-FIXED are left out of group mode, compared without
                            // case; an empty key is kept, but as an entry that shows no checkbox.
                            if (!string.IsNullOrEmpty(c.Key) &&
                                (string.Compare(c.Key, "PIPE", StringComparison.OrdinalIgnoreCase) == 0
                                || string.Compare(c.Key, "PIPE-FIXED", StringComparison.OrdinalIgnoreCase) == 0))
                                continue;

                            var newComponentItem = new ComponentItem(c.Key, c.Value);
                            if (string.IsNullOrEmpty(c.Key))
                            {
                                newComponentItem.ShowCheckbox = false;
                            }
                            _components.Add(newComponentItem);
                        }
                    }
                    else
                    {
                        _components.AddRange(StaticResource.ComponentDictionary.Select(c => new ComponentItem(c.Key, c.Value)));
                    }
                }
                return _components;
            }
        }

        /// <summary>
        /// should we use name as filter name.
        /// </summary>
        public bool IsCustomerStandardFilterName { get; set; }
        #region
        /// <summary>
        /// name of dialog or filter name depend on current tab item
        /// </summary>
        public string Name
        {
            get
            {
                // Name and FilterName are stored per tab, so switching DialogCurrentTab switches
                // which value is read and written. Both hold an entry for the None tab as well.
                return m_names[DialogCurrentTab];
            }
            set
            {
                this.m_names[DialogCurrentTab] = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// name of dialog or filter name depend on current tab item
        /// </summary>
        public string FilterName
        {
            get
            {

                return this.m_filterNames[DialogCurrentTab];
            }
            set
            {
                this.m_filterNames[DialogCurrentTab] = value;
                this.NotifyPropertyChanged("FilterName");
            }
        }

        /// <summary>
        /// list of existing exclusions(filters)
        /// </summary>
        private List<string> m_existingFilters = new List<string>();
        /// <summary>
        /// list of existing exclusions(filters)
        /// </summary>
        public List<string> ExistingFilters
        {
            get
            {
                return m_existingFilters;
            }
            set
            {
                m_existingFilters = value;
                this.NotifyPropertyChanged("ExistingFilters");
            }
        }
        /// <summary>
        /// exising filter name selected on TabItem2(Advanced)
        /// </summary>
        public string AdvancedSelectedFilterName
        {
            get; 
            set;
        }
        /// <summary>
        /// property for AdvancedFilterValue
        /// </summary>
        private string m_advancedFilterValue;

        /// <summary>
        /// advanced filter value
        /// </summary>
        public string AdvancedFilterValue
        {
            get
            {
                return this.m_advancedFilterValue;
            }
            set
            {
                this.m_advancedFilterValue = value;
                this.NotifyPropertyChanged("AdvancedFilterValue");
            }
        }

        /// <summary>
        /// End Type Item list property
        /// </summary>
        public ObservableCollection<IAddDialogToken> EndTypeList
        {
            get
            {
                return m_endTypeList;
            }
            set
            {
                m_endTypeList = value;
                this.NotifyPropertyChanged("EndTypeList");
            }
        }

        /// <summary>
        /// Condition Item list property
        /// </summary>
        public ObservableCollection<IAddDialogToken> ConditionList
        {
            get
            {
                return m_conditionList;
            }
            set
            {
                m_conditionList = value;
                NotifyPropertyChanged("ConditionList");
            }
        }
        #endregion
        /// <summary>
        /// is advanced filter enabled in TabItem1(Standard)
        /// </summary>
        bool m_IsAdvanceFilterEnabled = false;

        /// <summary>
        /// Is advanced Filter enabled in Tab Item 1.
        /// </summary>
        public bool IsAdvanceFilterEnabled
        {
            get
            {
                return m_IsAdvanceFilterEnabled;
            }
            set
            {
                m_IsAdvanceFilterEnabled = value;
                NotifyPropertyChanged("IsAdvanceFilterEnabled");
                // Changing this flag recomputes the name and the Add button state straight away.
                Refresh(true);
            }
        }

        /// <summary>
        /// is _Name_ textbox enabled?
        /// </summary>
        bool m_IsNameEnabled = true;

        /// <summary>
        /// is _Name_ textbox enabled?
        /// </summary>
        public bool IsNameEnabled
        {
            get
            {
                return m_IsNameEnabled;
            }
            set
            {
                m_IsNameEnabled = value;
                NotifyPropertyChanged("IsNameEnabled");
            }
        }

        /// <summary>
        /// update filter names.
        /// </summary>
        private void InitializeExistingFitlers()
        {
            try
            {

                // Any failure while reading the settings is swallowed, leaving the filter list as
                // it was before.
                this.m_existingFilters = this.IsoFilters?.Select(isoFilter => isoFilter.Name).ToList();
                this.m_filterNames[TabStyle.Advanced] = this.m_existingFilters?.FirstOrDefault();

            }
            catch (Exception)
            {
                //do nothing....
            }
        }

        /// <summary>
        /// get existings filters.
        /// </summary>
        public List<IsoFilter> IsoFilters
        {
            get
            {
                // Returns null when the iso config or its filter list is missing, and callers use
                // null-conditional access for that reason.
                var tmpIsoFilters = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings?.Filters?.ToList();
                // Ordinal sort, so "B" comes before "a"; this order decides which filter the
                // Advanced tab preselects.
                tmpIsoFilters?.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));

                return tmpIsoFilters;
            }
        }

        public string AddItemPreName
        {
            get; set;
        }

        /// <summary>
        /// update name/filter name according to selected components
        /// </summary>
        private void UpdateStandardAddItemName()
        {
            var selectedComponents = _components.Where(c => c.IsChecked)?.ToList();
            // When the user typed the name, only the filter name is derived, made unique against
            // existing filters.
            if (IsCustomerStandardFilterName)
            {
                FilterName = NameCheck.GenerateUniqueName(Name, m_existingFilters);
            }
            else
            {

                string resultName = string.Empty;
                string filterName = string.Empty;
                if (selectedComponents != null && selectedComponents.Count > 0)
                {
                    // Example: Flange and Valve with end type "Butt Weld" give
                    // "Flange<and>Valve(ButtWeld)", with all spaces removed, where <and> is the
                    // localized joiner.
                    resultName = selectedComponents.Select(c => c.DisplayName).Aggregate((a, b) => a + Local_Resources.Isometric_Anchors_Name_And + b).Replace(" ", "");

                    string endTypeStr = GetEndtypesForName();
                    resultName = string.IsNullOrEmpty(endTypeStr) ? resultName : (resultName + "(" + endTypeStr + ")");
                    // The name is made unique against existing names first, then that result is
                    // made unique again against existing filters, so the two can differ.
                    resultName = NameCheck.GenerateUniqueName(resultName, m_existingNames);
                    filterName = NameCheck.GenerateUniqueName(resultName, m_existingFilters);
                }

                // With nothing checked the name is just the prefix, and the filter name is empty.
                Name = AddItemPreName + resultName;
                FilterName = filterName;
            }
        }

        /// <summary>
        /// Get endtypes for name.
        /// </summary>
        /// <returns></returns>
        private string GetEndtypesForName()
        {
            if (m_endTypeList == null || m_endTypeList.Count <= 0)
            {
                return null;
            }

            List<string> items = new List<string>();

            foreach (var tmpEndType in m_endTypeList)
            {
                if (tmpEndType is EndTypeItem endType)
                {
                    items.Add(endType.Name.Replace(" ", ""));
                }
            }
            
            string res = string.Empty;

            if (items.Count > 1)
            {
                // Example: "Butt Weld" and "Socket Weld" give "ButtWeldOrSocketWeld"; only
                // EndTypeItem tokens count.
                res = items?.Aggregate((a, b) => (a + "Or" + b));
            }
            else if (items.Count == 1)
            {
                res = items[0];
            }

            return res;
        }
        /// <summary>
        /// refresh dialog data
        /// </summary>
        /// <param name="refreshName">should we refresh name</param>
        public void Refresh(bool refreshName = true)
        {
            //Standard Tab
            if (DialogCurrentTab == TabStyle.Standard)
            {
                if (refreshName)
                {
                    UpdateStandardAddItemName();
                    NotifyPropertyChanged("Name");
                }

                IsNameEnabled = true;
            }
            else
            {
                //Advance Tab
                if (refreshName)
                {
                    NotifyPropertyChanged("Name");
                }

                // On the Advanced tab the name box is editable only while the advanced filter is
                // enabled.
                IsNameEnabled = IsAdvanceFilterEnabled;
            }

            this.UpdateIsEnableAdd();
        }

        /// <summary>
        /// Determine wether the apply button is enabled.
        /// </summary>
        private void UpdateIsEnableAdd()
        {
            // An empty name always disables Add, whatever else is selected.
            if (string.IsNullOrEmpty(this.Name))
            {
                this.IsEnableAdd = false;
                return;
            }

            // Reading Components here can fill the lazy component list as a side effect.
            bool isEnabledInStandardView = DialogCurrentTab == TabStyle.Standard && this.Components.Count(c => c.IsChecked) > 0;
            bool isEnableInAvanceView = DialogCurrentTab == TabStyle.Advanced && IsAdvanceFilterEnabled && !string.IsNullOrEmpty(Name);
            IsEnableAdd = isEnabledInStandardView || isEnableInAvanceView;
        }

        /// <summary>
        /// is enable apply button
        /// </summary>
        bool m_isEnableAdd;
        /// <summary>
        /// is enable apply button
        /// </summary>
        public bool IsEnableAdd
        {
            get
            {
                return m_isEnableAdd;
            }
            set
            {
                m_isEnableAdd = value;
                NotifyPropertyChanged("IsEnableAdd");
            }
        }

        /// <summary>
        /// Build AddDialogItem from current AddDialogData
        /// </summary>
        /// <returns></returns>
        public virtual AddDialogItem Build()
        {
            // Only the Advanced tab marks the item as Existing; the None tab reuses the advanced
            // filter text but still carries Fields.
            if (this.DialogCurrentTab == TabStyle.Standard)
            {
                return new AddDialogItem
                {
                    Name = Name,
                    FilterName = FilterName,
                    Filter = this.BuildStandardFitlerString(),
                    Fields = this.Fields
                };
            }
            else if (this.DialogCurrentTab == TabStyle.Advanced)
            {
                return new AddDialogItem
                {
                    Name = Name,
                    FilterName = FilterName,
                    Filter = this.AdvancedFilterValue,
                    Existing = true
                };
            }
            else
            {
                return new AddDialogItem
                {
                    Name = Name,
                    FilterName = FilterName,
                    Filter = this.AdvancedFilterValue,
                    Fields = this.Fields
                };
            }
        }

        /// <summary>
        /// build filter string in form of "type='Weld' OR type='flange'"
        /// base on current status of AddDialogBox
        /// </summary>
        /// <returns></returns>
        private string BuildStandardFitlerString()
        {
            string result = string.Empty;
            try
            {
                // add component filter
                var componentFilterStr = this.BuildComponents();
                // add end type filter
                var endTypeFilterStr = this.BuildEndTypes();
                // add condition filter
                var conditionFilterStr = this.BuildConditions();

                if (!string.IsNullOrEmpty(componentFilterStr))
                {
                    // Several components are wrapped in parentheses before the AND, so that "A OR
                    // B AND c" cannot bind as "A OR (B AND c)".
                    if (Components.Where(c => c.IsChecked).Count() > 1)
                    {
                        if (!string.IsNullOrEmpty(endTypeFilterStr) || !string.IsNullOrEmpty(conditionFilterStr))
                        {
                            componentFilterStr = "(" + componentFilterStr + ")";
                        }
                    }
                    result += componentFilterStr;
                }

                if (!string.IsNullOrEmpty(endTypeFilterStr))
                {
                    // The end-type count is taken before de-duplication, so two identical end
                    // types still get parentheses.
                    if (this.m_endTypeList.Count > 1)
                    {
                        if (!string.IsNullOrEmpty(componentFilterStr) || !string.IsNullOrEmpty(conditionFilterStr))
                        {
                            endTypeFilterStr = "(" + endTypeFilterStr + ")";
                        }
                    }

                    // The AND is added even when no component part precedes it, so the result can
                    // then start with " AND ".
                    result += ConnectionAnd + endTypeFilterStr;
                }

                if (!string.IsNullOrEmpty(conditionFilterStr))
                {
                    // Conditions are wrapped only when they contain a connector and some other
                    // part is present.
                    if (conditionFilterStr.Contains(ConnectionAnd) || conditionFilterStr.Contains(ConnectionOR))
                    {
                        if (!string.IsNullOrEmpty(componentFilterStr) || !string.IsNullOrEmpty(endTypeFilterStr))
                        {
                            conditionFilterStr = "(" + conditionFilterStr + ")";
                        }
                    }
                    result += ConnectionAnd + conditionFilterStr;
                }
            }
            catch
            {
                //error happeded
            }
            // Any exception yields the string built up to that point, possibly empty.
            return result;
        }

        /// <summary>
        /// build component filte in form of "type='Weld' OR type='flange'"
        /// </summary>
        /// <returns></returns>
        private string BuildComponents()
        {
            var items = this.Components.Where(c => c.IsChecked).Select(c => c.Name);

            // Like-matched names such as Weld become "Type LIKE '*Weld'", strict ones become "Type
            // = 'x'", and the strict terms are always placed first.
            IEnumerable<string> likeComponents = items?.Where(cname => LikeComponentDic.ContainsKey(cname));
            IEnumerable<string> strictComponents = items?.Except(likeComponents);
            IEnumerable<string> likeCondition = likeComponents?.Select(lc => LikeComponentDic[lc]);

            #region build component filter string
            string strictComponentFilter = this.BuildFromList(strictComponents, ComponentFormat, ConnectionOR);
            string likeComponentFilter = this.BuildFromList(likeCondition, ComponentLikeFormat, ConnectionOR);

            string componentFilter = null;
            if (!string.IsNullOrEmpty(strictComponentFilter))
            {
                componentFilter = strictComponentFilter;
            }
            if (!string.IsNullOrEmpty(likeComponentFilter))
            {
                if (string.IsNullOrEmpty(componentFilter))
                {
                    componentFilter = likeComponentFilter;
                }
                else
                {
                    componentFilter = componentFilter + ConnectionOR + likeComponentFilter;
                }
            }
            #endregion

            return componentFilter;
        }

        /// <summary>
        /// build endtype filte in form of "end1 = '40SCH'"
        /// </summary>
        /// <returns></returns>
        private string BuildEndTypes()
        {
            var items = this.m_endTypeList.OfType<EndTypeItem>().Where(c => c != null).Select(c => c.Name).Distinct();

            return this.BuildFromList(items, EndTypeFormat, ConnectionOR);
        }

        /// <summary>
        /// Build extra filter
        /// </summary>
        /// <returns></returns>
        private string BuildConditions()
        {
            var res = string.Empty;

            foreach (var item in m_conditionList)
            {
                if (item is Condition3ComboItem condition)
                {
                    // Conditions[0] selects the positive form; any other value produces the NOT
                    // form.
                    var format = string.Compare(condition.Condition, StaticResource.Conditions[0], StringComparison.OrdinalIgnoreCase) == 0 ? ConditionFormat : ConditionNotFormat;
                    // A null PropertyValue formats as an empty string, giving a comparison against
                    // ''.
                    res += string.Format(format, condition.PropertyName, condition.PropertyValue?.Value);
                }
                else if (item is ConditionOperatorItem @operator)
                {
                    var separator = ConnectionOR;
                    // Operators[0] means AND; any other operator means OR.
                    if (string.Compare(@operator.Operator, StaticResource.Operators[0], StringComparison.OrdinalIgnoreCase) == 0)
                        separator = ConnectionAnd;

                    res += separator;
                }
            }

            // Tokens are joined in list order with no grouping, so AND and OR are left to the
            // filter engine's precedence.
            res = SanitizeCondition(res);

            return res;
        }

        /// <summary>
        /// build filter string from list
        /// </summary>
        /// <param name="list">list of items</param>
        /// <param name="defaultFormat">default format</param>
        /// <param name="connector">connector between items</param>
        /// <returns>result</returns>
        private string BuildFromList(IEnumerable<string> list, string defaultFormat, string connector)
        {
            string result = string.Empty;
            if (list == null || list.Count() <= 0)
            {
                return result;
            }

            result = list.Select(item =>
            {
                // Only the exact text "Not FL" is turned into a negated End1 term, whatever format
                // the caller passed; the NOT format is written for End1.
                if (string.Compare(item, "Not FL", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return string.Format(EndTypeNotFormat, item.Remove(0, 4));//remove "Not "
                }
                else
                {
                    return string.Format(defaultFormat, item);
                }
            }).Aggregate((a, b) => a + connector + b);

            return result;
        }

        /// <summary>
        /// Change filter string like:
        /// (((Name = 'a' AND End1 = 'b') OR (Name = 'c' AND End1 = 'd')) AND (Name = 'e' AND End1 = 'f'))
        /// into:
        /// (Name = 'a' AND End1 = 'b') OR (Name = 'c' AND End1 = 'd') AND (Name = 'e' AND End1 = 'f')
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        private string SanitizeCondition(string condition)
        {
            var initialFilterInner = condition;

            try
            {
                if (string.IsNullOrEmpty(condition))
                {
                    return initialFilterInner;
                }

                List<string> orConditions = new List<string>();
                //split with OR first
                if (condition.Contains(ConnectionOR))
                {
                    // Splitting drops empty pieces and repeated OR terms, so a trailing operator
                    // or duplicate clause disappears; parentheses are not removed.
                    orConditions = condition.Split(new string[] { ConnectionOR }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
                }
                else
                {
                    orConditions.Add(condition);
                }

                var newOrConditions = new List<string>();

                //split per OR condition with additional AND
                orConditions.ForEach((c) =>
                {
                    if (c.Contains(ConnectionAnd))
                    {
                        var andCondtions = c.Split(new string[] { ConnectionAnd }, StringSplitOptions.RemoveEmptyEntries).Distinct();
                        var anCondition = RebuildCondition(andCondtions, ConnectionAnd);
                        newOrConditions.Add(anCondition);
                    }
                    else
                    {
                        newOrConditions.Add(c);
                    }
                });

                initialFilterInner = RebuildCondition(newOrConditions, ConnectionOR);
            }
            catch
            {

            }

            return initialFilterInner;
        }

        /// <summary>
        /// Rebuild condition
        /// </summary>
        /// <param name="items"></param>
        /// <param name="connector"></param>
        /// <returns></returns>
        private string RebuildCondition(IEnumerable<string> items, string connector)
        {
            string result = string.Empty;
            // Returns empty for no items; a single item is returned unchanged.
            if (items == null || items.Count() <= 0)
            {
                return result;
            }

            result = items.Aggregate((a, b) => a + connector + b);
            return result;
        }
    }
}
