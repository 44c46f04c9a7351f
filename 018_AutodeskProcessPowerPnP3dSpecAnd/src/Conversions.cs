/*
 * Supplies the data items and WPF converters used by the spec and catalog editor's views. Compound
 * and child port properties form a two-level tree. The compound side flattens its children into
 * one "name=value" string and reports a change if any child changed. Size items come as a plain
 * class and as a DependencyObject for grids; each is keyed by a size plus either a part guid or a
 * size dictionary. BlockInfo describes a block with its drawing and preview paths, which a
 * converter turns into a bitmap. BlockDescription is the XML-serialized form of a block entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;
using Autodesk.ProcessPower.PartsRepository;
using System.Xml.Serialization;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    #region CompoundPartPortProperty
    /// <summary>
    /// Groups child properties under one parent. Children should be added through addChildProperty
    /// so that each one gets its back-reference.
    /// </summary>
    internal class CompoundPartPortProperty : PartPortProperty
    {
        private List<PartPortProperty> m_subProperties = new List<PartPortProperty>();

        public CompoundPartPortProperty(string name, Type type, bool added, bool hidden, bool onlyread, string dispName)
            :base(name, type, added, hidden, onlyread, dispName)
        {
        }
        public CompoundPartPortProperty(PartPortProperty prop)
            : base(prop)
        {
        }

        public List<PartPortProperty> SubProperties { get { return m_subProperties; } }

        /// <summary>
        /// Becomes true as soon as any child reports a change; an empty child list yields false.
        /// </summary>
        public bool IsModified
        {
            get
            {
                bool isModified = false;
                foreach (PartPortProperty prop in m_subProperties)
                {
                    if (prop.IsModified)
                    {
                        isModified = true;
                        break;
                    }
                }
                return isModified;
            }
        }

        /// <summary>
        /// Builds "Name=value" pairs joined by commas, skipping children whose value is null or
        /// formats to an empty string. For children A=1.5 (Double), B=null and C="X", the result is
        /// "A=1.5,C=X", with the number formatted by the helper. No children gives "".
        /// </summary>
        public Object PropertyValue
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (PartPortProperty prop in m_subProperties)
                {
                    if (prop.PropertyValue != null)
                    {
                        string tmpString;
                        if (prop.Type == typeof(Double))
                        {
                            // Double values go through the helper with the display culture's and
                            // the neutral culture's number formats instead of plain ToString.
                            tmpString = Helper.GlobalizationFormat(prop.PropertyValue, 
                                                                   GlobalizationService.NumberDisplayCultrulInfo.NumberFormat,
                                                                   GlobalizationService.NumericNeutralInfo.NumberFormat);
                        }
                        else
                        {
                            tmpString = prop.PropertyValue.ToString();
                        }

                        if (!string.IsNullOrEmpty(tmpString))
                        {
                            // A comma is written only before the second and later pairs, so the
                            // string never starts with one.
                            if (sb.Length != 0)
                                sb.Append(",");

                            sb.Append(prop.Name);
                            sb.Append("=");
                            sb.Append(tmpString.ToString());
                        }
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Parent is set after the add so the child can reach its compound owner.
        /// </summary>
        public void addChildProperty(ChildPartPortProperty prop)
        {
            m_subProperties.Add(prop);
            prop.Parent = this;
        }
    }

    /// <summary>
    /// Knows its compound owner only after being passed to addChildProperty; until then Parent is
    /// null.
    /// </summary>
    internal class ChildPartPortProperty : PartPortProperty
    {
        private CompoundPartPortProperty m_parent;

        public ChildPartPortProperty(string name, Type type, bool added, bool hidden, bool onlyread, string dispName)
            : base(name, type, added, hidden, onlyread, dispName)
        {
        }
        public ChildPartPortProperty(PartPortProperty prop)
            : base(prop)
        {
        }

        public CompoundPartPortProperty Parent
        {
            get { return this.m_parent; }
            set { this.m_parent = value; }
        }
    }
    #endregion

    /// <summary>
    /// A size entry identified either by a part guid or by a size dictionary, depending on the
    /// constructor. DisplaySize defaults to Size when not given.
    /// </summary>
    public class SizeListItem : ISizeItem, System.ComponentModel.INotifyPropertyChanged
    {

        private string m_size;
        private string m_displaysize;
        private string m_partGuid;
        private bool m_isnew;
        private Dictionary<string, List<string>> m_sizedic;
        /// <summary>
        /// Starts true. IsPartPropsValid is the only property here that raises PropertyChanged, so
        /// bindings see updates to this flag alone.
        /// </summary>
        private bool m_isPartPropsValid = true;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public SizeListItem(string size, string partGuid, bool valid = true)
        {
            m_size = size;
            m_displaysize = size;
            m_partGuid = partGuid;
            m_isPartPropsValid = valid;
        }

        public SizeListItem(string size, string displaysize, string partGuid, bool valid = true)
        {
            m_size = size;
            m_displaysize = displaysize;
            m_partGuid = partGuid;
            m_isPartPropsValid = valid;
        }

        public SizeListItem(string size, Dictionary<string, List<string>> sizedic, bool valid = true)
        {
            m_size = size;
            m_displaysize = size;
            m_sizedic = sizedic;
            m_isPartPropsValid = valid;

        }

        public SizeListItem(string size, string displaysize, Dictionary<string, List<string>> sizedic, bool valid = true)
        {
            m_size = size;
            m_displaysize = displaysize;
            m_sizedic = sizedic;
            m_isPartPropsValid = valid;
        }

        public string Size
        {
            get { return this.m_size; }
            set { this.m_size = value; }
        }

        public string DisplaySize
        {
            get { return this.m_displaysize; }
            set { this.m_displaysize = value; }
        }

        public string PartGuid
        {
            get { return this.m_partGuid; }
            set { this.m_partGuid = value; }
        }

        public bool IsNew
        {
            get { return this.m_isnew; }
            set { this.m_isnew = value; }
        }

        public bool IsPartPropsValid
        {
            get { return this.m_isPartPropsValid; }
            set { this.m_isPartPropsValid = value; NotifyPropertyChanged("IsPartPropsValid");}
        }

        public Dictionary<string, List<string>> SizeDic
        {
            get { return this.m_sizedic; }
            set { this.m_sizedic = value; }
        }

        /// <summary>
        /// Returns the size only when it is set together with a part guid or a size dictionary;
        /// otherwise returns the localized undefined text.
        /// </summary>
        public override string ToString()
        {
            if (m_size != null && m_partGuid != null)
            {
                return m_size;
            }
            else if (m_size != null && m_sizedic != null)
            {
                return m_size;
            }
            return Resources.IDS_UNDEFINED;
        }

        public static bool operator !=(SizeListItem s1, SizeListItem s2)
        {
            return !(s1==s2);
        }

        /// <summary>
        /// Two items are equal when they are the same instance, or when both are non-null with the
        /// same part guid and size. DisplaySize, IsNew and the dictionary are not compared. The
        /// casts to object keep the null checks from re-entering this operator.
        /// </summary>
        public static bool operator ==(SizeListItem s1, SizeListItem s2)
        {
            if ((System.Object) s1 == s2)
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((System.Object)s1 == null) || ((System.Object)s2 == null))
            {
                return false;
            }

            return ((s1.m_partGuid == s2.m_partGuid) && (s1.m_size == s2.m_size));
        }

        /// <summary>
        /// Equals and GetHashCode keep reference semantics, so collections that rely on them treat
        /// two distinct items with equal guid and size as different.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public virtual void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            
             PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }

    /// <summary>
    /// Grid-row counterpart of SizeListItem. Size, Model and the size dictionary are dependency
    /// properties so the grid can bind to them; the other members are plain properties.
    /// </summary>
    public class SizeGridViewItem:DependencyObject, ISizeItem, System.ComponentModel.INotifyPropertyChanged
    {
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size",typeof(string), typeof(SizeGridViewItem));
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model",typeof(bool), typeof(SizeGridViewItem));
        public static readonly DependencyProperty SizedicProperty = DependencyProperty.Register("Sizedic", typeof(Dictionary<string, List<string>>),typeof(SizeGridViewItem));

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Units Units { get;set;}

        public string PartGuid { get; set; }

        public bool IsModified { get; set; }

        /// <summary>
        /// Stores isPartValid directly, so in this constructor it is not combined with Model.
        /// </summary>
        public SizeGridViewItem(string size, bool model, bool isPartValid, string guid)
        {
            this.Size = size;
            this.DisplaySize = size;
            this.Model = model;
            m_isPartPropsValid = isPartValid;
            PartGuid = guid;
        }
        /// <summary>
        /// Goes through the IsPartPropsValid setter after Model is set, so with model false the
        /// flag stores false whatever isPartValid is.
        /// </summary>
        public SizeGridViewItem(string size, bool model, Dictionary<string, List<string>> sizedic, bool isPartValid)
        {
            this.Size = size;
            this.DisplaySize = size;
            this.Model = model;
            this.SizeDic = sizedic;
            this.IsPartPropsValid = isPartValid;
        }
        public SizeGridViewItem(string size, string displaySize, bool model, bool isPartValid, string guid)
        {
            this.Size = size;
            this.DisplaySize = displaySize;
            this.Model = model;
            m_isPartPropsValid = isPartValid;
            PartGuid = guid;
        }
        
        public string Size
        {
            get { return (string)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public string DisplaySize
        {
            get;
            set;
        }

         public bool Model
        {
            get { return (bool)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public Dictionary<string, List<string>> SizeDic
        {
            get { return (Dictionary<string, List<string>>)GetValue(SizedicProperty); }
            set { SetValue(SizedicProperty, value); }
        }

        public bool IsNew
        {
            get;
            set;
        }

        public override string ToString()
        {
            return this.Size!=null?this.Size:Resources.IDS_UNDEFINED;
        }

        private bool m_isPartPropsValid;
        public bool IsPartPropsValid
        {
            get { return this.m_isPartPropsValid; }
            set
            {
                // The flag can be true only for a modeled size: setting it to true while Model is
                // false stores false.
                m_isPartPropsValid = value && Model;
                NotifyPropertyChanged("IsPartPropsValid");
            }
        }

        public virtual void NotifyPropertyChanged ([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
    
    /// <summary>
    /// Shows the element when the bound bool equals the bool parsed from the converter parameter,
    /// and hides it otherwise. The parameter must parse as a bool and the value must be a bool, or
    /// the conversion throws. ConvertBack is unsupported, so bindings must be one-way.
    /// </summary>
    public class BoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
 
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            bool parameterValue = bool.Parse(parameter as string);
            return ((bool)value == parameterValue ? Visibility.Visible : Visibility.Hidden);
        }
 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(bool?), typeof(Visibility))]
    public class NullBoolToVisibilityConverter : System.Windows.Data.IValueConverter
    {
 
        /// <summary>
        /// The parameter picks the state used for null or false: "Hide" gives Hidden and
        /// "Collapsed" gives Collapsed. Any other parameter gives Visible, making the result
        /// Visible for every input. Only true is guaranteed to be Visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility nonVisibleState = Visibility.Visible;
            switch ((string)parameter)
            {
                case "Hide":
                    nonVisibleState = Visibility.Hidden;
                    break;
                case "Collapsed":
                    nonVisibleState = Visibility.Collapsed;
                    break;
            }

            // Non-bool values also land here, because the as cast yields null.
            if (value as bool? == null) return nonVisibleState;
            return (value as bool? == true) ? Visibility.Visible : nonVisibleState;
        }
 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(bool?), typeof(Visibility))]
    public class NullBoolToVisibilityConverter2 : System.Windows.Data.IValueConverter
    {
 
        /// <summary>
        /// Mirror of the previous converter: false, not true, maps to Visible, while null or
        /// non-bool values take the parameter's state.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility nonVisibleState = Visibility.Visible;
            switch ((string)parameter)
            {
                case "Hide":
                    nonVisibleState = Visibility.Hidden;
                    break;
                case "Collapsed":
                    nonVisibleState = Visibility.Collapsed;
                    break;
            }

            if (value as bool? == null) return nonVisibleState;
            return (value as bool? == false) ? Visibility.Visible : nonVisibleState;
        }
 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(BlockInfo), typeof(System.Windows.Media.Imaging.BitmapSource))]
    public class BlockInfo2BitmapSourceConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Returns null for anything that is not a BlockInfo, or whose preview image file does not
        /// exist.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BlockInfo bInfo = value as BlockInfo;
            if (bInfo == null)
                return null;

            return GetBitmapSource(bInfo.PreviewImagePath);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private System.Windows.Media.Imaging.BitmapSource GetBitmapSource(string imagePath)
        {
            System.Windows.Media.Imaging.BitmapSource imgS = null;
            if (File.Exists(imagePath))
            {
                // The file is loaded as a GDI+ bitmap and passed to the helper, which converts it
                // into the WPF image source.
                imgS = HelperUtils.loadBitmap(new System.Drawing.Bitmap(imagePath));
            }
            return imgS;
        }

    }

    public class BlockInfo
    {
        public string PartGuid
        {
            get;
            set;
        }
        public string BlockName
        {
            get;
            set;
        }
        public string PreviewImagePath
        {
            get;
            set;
        }
        public string PartFamilyPreviewImagePath
        {
            get;
            set;
        }
        public string DWGPath
        {
            get;
            set;
        }
        public string Size
        {
            get;
            set;
        }
        /// <summary>
        /// When block name and part guid match, shows the guid alone. Otherwise shows the block
        /// name, followed by the size in parentheses if one is set; for example, block ELBOW with
        /// size 4 gives "ELBOW(4)".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (PartGuid == BlockName)
                {
                    return PartGuid;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(Size))
                    {
                        return BlockName + "(" + Size + ")";
                    }
                    return BlockName;
                }
            }
        }
        public bool IsEmpty
        {
            get;
            set;
        }
        public BlockInfo NewBlockInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Compares only block name, drawing path, part guid and preview path. Size, IsEmpty, the
        /// family preview path and NewBlockInfo do not affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            BlockInfo other = obj as BlockInfo;
            if (other == null) return false;

            if (other.BlockName != this.BlockName ||
                other.DWGPath != this.DWGPath ||
                other.PartGuid != this.PartGuid ||
                other.PreviewImagePath != this.PreviewImagePath)
                return false;

            // skip newBlockInfo
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    #region SerializableClasses
    /// <summary>
    /// XmlType renames the element to "block". XmlSerializer writes the public fields and needs the
    /// parameterless constructor, which sets empty names and zero ports.
    /// </summary>
    [Serializable,
    XmlType("block")]
    public class BlockDescription
    {
        public string name;
        public int portCnt;
        public string imageName;

        public BlockDescription() 
        {
            name = String.Empty;
            portCnt = 0;
            imageName = String.Empty;
        }
    }
    #endregion
}
