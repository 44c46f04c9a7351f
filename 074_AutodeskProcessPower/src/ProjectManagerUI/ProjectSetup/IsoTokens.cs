/*
 * Describes the tokens shown in a token-editing UI. Each TokenItem carries names, key and layout
 * flags, a control type and drop-down choices, and raises change notifications for DisplayName and
 * IsEnabled through the DataSourceItem base. A TokenProfile groups a named list of tokens. The
 * copy constructor lets a token be duplicated from an existing one.
 */
using System.Collections.Generic;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class TokenItem : DataSourceItem
    {
        string m_displayName = string.Empty;
        /// <summary>
        /// Tokens start enabled; HasRemoveButton, Removable, ShowSelectionBoxInComboBox and
        /// ShowExpandArrowButton also default to true.
        /// </summary>
        bool m_bIsEnabled = true;

        public string DisplayName
        {
            get { return m_displayName; }
            set
            {
                m_displayName = value;
                NotifyPropertyChanged("DisplayName");
            }
        }
        public string Name { get; set; }
        public bool IsLineBreak { get; set; }
        public bool IsWhitespace { get; set; }
        public bool IsKey { get; set; }
        public bool HasRemoveButton { get; set; } = true;
        public bool IsSubItem { get; set; }
        public string KeyName { get; set; }
        public bool ShowSubItemsByDefault { get; set; }
        public KeyTokenType KeyType { get; set; }
        public bool ShowSelectionBoxInComboBox { get; set; } = true;
        public bool ShowExpandArrowButton { get; set; } = true;
        /// <summary>
        /// Derived from HasRemoveButton: true gives Visible, false Collapsed. No notification is
        /// raised for this property, so a later HasRemoveButton change is not reported for Visible.
        /// </summary>
        public Visibility Visible
        {
            get
            {
                return HasRemoveButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public object Tag { get; set; }
        public TokenControlType ControlType { get; set; }
        public List<TokenComboBoxItem> DropDownItems { get; set; }
        public bool Removable { get; set; } = true;
        public bool IsUnicodeSymbol { get; set; }
        public int CombobboxWidth { get; set; }
        public bool OccupyOneRow { get; set; }

        public bool IsEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                m_bIsEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        public TokenItem()
        {

        }
        /// <summary>
        /// Copies each property from item, which must not be null. DropDownItems and Tag are
        /// assigned by reference, so both tokens share the same list and Tag object, and a change
        /// made through one shows in the other.
        /// </summary>
        public TokenItem(TokenItem item)
        {
            this.HasRemoveButton = item.HasRemoveButton;
            this.Name = item.Name;
            this.DisplayName = item.DisplayName;            
            this.IsSubItem = item.IsSubItem;
            this.IsLineBreak = item.IsLineBreak;
            this.IsWhitespace = item.IsWhitespace;
            this.IsKey = item.IsKey;
            this.KeyName = item.KeyName;
            this.KeyType = item.KeyType;
            this.ShowSubItemsByDefault = item.ShowSubItemsByDefault;
            this.Tag = item.Tag;
            this.ControlType = item.ControlType;
            this.DropDownItems = item.DropDownItems;
            this.Removable = item.Removable;
            this.IsUnicodeSymbol = item.IsUnicodeSymbol;
            this.ShowSelectionBoxInComboBox = item.ShowSelectionBoxInComboBox;
            this.CombobboxWidth = item.CombobboxWidth;
            this.OccupyOneRow = item.OccupyOneRow;
            this.ShowExpandArrowButton = item.ShowExpandArrowButton;
            this.IsEnabled = item.IsEnabled;
        }
    }

    public class TokenProfile
    {
        public virtual string Name { get; set; }
        /// <summary>
        /// Has no initializer, unlike IsoListItem.Tokens, so it stays null until assigned.
        /// </summary>
        public List<TokenItem> Tokens { get; set; }
    }
}
