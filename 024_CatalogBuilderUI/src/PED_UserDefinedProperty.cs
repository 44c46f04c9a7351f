/*
 * Editable view of one user-defined property for the property editor. It holds the name, display
 * name, type name, length and default value as strings, plus a flag that marks copies taken from a
 * base class. Every setter stores its value and then raises PropertyChanged with the property's
 * name, so bound controls refresh, and it raises the event even when the value is unchanged. The
 * constructors fill all six values through those setters, using raw strings, a stored
 * UserDefinedProperty or another instance.
 */
using System.ComponentModel;
using CatalogBuilderUI.Models;

namespace CatalogBuilderUI
{
    public partial class PED_UserDefinedProperty : INotifyPropertyChanged
    {
        private string _PropertyName;
        /// <summary>
        /// Name lookups in PED_UserDefinedPropertyCollection ignore case, so "Size" and "SIZE"
        /// count as the same property.
        /// </summary>
        public string PropertyName
        {
            get { return _PropertyName; }
            set
            {
                _PropertyName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PropertyName"));
            }
        }

        private string _PropertyDisplayName;
        public string PropertyDisplayName
        {
            get { return _PropertyDisplayName; }
            set
            {
                _PropertyDisplayName = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PropertyDisplayName"));
            }
        }

        private string _PropertyType;
        /// <summary>
        /// Holds a type name as text. The editor's add handler stores Type.ToString(), for example
        /// "System.Int32" for the integer entry.
        /// </summary>
        public string PropertyType
        {
            get { return _PropertyType; }
            set
            {
                _PropertyType = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PropertyType"));
            }
        }

        private string _PropertyLength;
        /// <summary>
        /// Also stored as text. The add handler writes "-1" for every type except string.
        /// </summary>
        public string PropertyLength
        {
            get { return _PropertyLength; }
            set
            {
                _PropertyLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PropertyLength"));
            }
        }

        private string _PropertyDefaultValue;
        public string PropertyDefaultValue
        {
            get { return _PropertyDefaultValue; }
            set
            {
                _PropertyDefaultValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PropertyDefaultValue"));
            }
        }

        private bool _PropertyIsInherited;
        /// <summary>
        /// True on the copies that PropertyEditorData makes of base-class properties. Entries
        /// stored in its dictionary are created with false.
        /// </summary>
        public bool PropertyIsInherited
        {
            get { return _PropertyIsInherited; }
            set
            {
                _PropertyIsInherited = value;
                OnPropertyChanged(new PropertyChangedEventArgs("PropertyIsInherited"));
            }
        }

        #region INotifyPropertyChanged Interface Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke does nothing while no handler is attached, which is the case
        /// during construction.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        #endregion
    }

    public partial class PED_UserDefinedProperty
    {
        /// <summary>
        /// Builds an own property for a class, so PropertyIsInherited starts false.
        /// </summary>
        public PED_UserDefinedProperty(string propertyName, string propertyDisplayName, string propertyType, string propertyLength, string propertyDefaultValue)
        {
            this.PropertyName = propertyName;
            this.PropertyDisplayName = propertyDisplayName;
            this.PropertyType = propertyType;
            this.PropertyLength = propertyLength;
            this.PropertyDefaultValue = propertyDefaultValue;
            this.PropertyIsInherited = false;
        }

        public PED_UserDefinedProperty(string propertyName, string propertyDisplayName, string propertyType, string propertyLength, string propertyDefaultValue, bool propertyIsInherited)
        {
            this.PropertyName = propertyName;
            this.PropertyDisplayName = propertyDisplayName;
            this.PropertyType = propertyType;
            this.PropertyLength = propertyLength;
            this.PropertyDefaultValue = propertyDefaultValue;
            this.PropertyIsInherited = propertyIsInherited;
        }

        /// <summary>
        /// The source's ClassName is not kept here, because PropertyEditorData uses it as the
        /// dictionary key. The flag starts false.
        /// </summary>
        public PED_UserDefinedProperty(UserDefinedProperty userDefinedProperty)
        {
            this.PropertyName = userDefinedProperty.PropertyName;
            this.PropertyDisplayName = userDefinedProperty.PropertyDisplayName;
            this.PropertyType = userDefinedProperty.PropertyType;
            this.PropertyLength = userDefinedProperty.PropertyLength;
            this.PropertyDefaultValue = userDefinedProperty.PropertyDefaultValue;
            this.PropertyIsInherited = false;
        }

        /// <summary>
        /// Copies every value, including PropertyIsInherited, into a separate object, so edits to
        /// the copy do not reach the source.
        /// </summary>
        public PED_UserDefinedProperty(PED_UserDefinedProperty pedUserDefinedProperty)
        {
            this.PropertyName = pedUserDefinedProperty.PropertyName;
            this.PropertyDisplayName = pedUserDefinedProperty.PropertyDisplayName;
            this.PropertyType = pedUserDefinedProperty.PropertyType;
            this.PropertyLength = pedUserDefinedProperty.PropertyLength;
            this.PropertyDefaultValue = pedUserDefinedProperty.PropertyDefaultValue;
            this.PropertyIsInherited = pedUserDefinedProperty.PropertyIsInherited;
        }
    }
}
