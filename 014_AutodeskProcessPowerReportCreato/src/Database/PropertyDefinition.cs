using System;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Database
{
	/// <summary>
	/// Represents a property (or attribute) of a plant 3d consumable part type.
	/// </summary>
	public class PropertyDefinition {
		private readonly PnPColumn m_column;
		private readonly ClassDefinition m_classDef;
		private readonly bool m_isInherited;

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyDefinition"/> class.
		/// </summary>
		/// <param name="clsDef">The class def.</param>
		/// <param name="col">The col.</param>
		/// <param name="isInherited">if set to <c>true</c> [is inherited].</param>
		internal PropertyDefinition(ClassDefinition clsDef, PnPColumn col, bool isInherited) 
		{
			if (clsDef == null)
				throw new ArgumentNullException("clsDef");
			if (col == null)
				throw new ArgumentNullException("col");
		
			m_column = col;			
			m_classDef = clsDef;
			m_isInherited = isInherited;
		}
		/// <summary>
		/// Gets the property name.
		/// </summary>
		/// <value>The property name.</value>
		public string Name {
			get {
				return m_column.Name;
			}
		}
		/// <summary>
		/// Gets or sets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName {
			get {
				// Display attributes live in the class definition, so setting them here changes
				// the shared definition, not this object.
				return m_classDef.GetPropertyDisplayName(this);
			}
			set {
				m_classDef.SetPropertyDisplayName(this, value);
			}
		}
		/// <summary>
		/// Gets the localized display name.
		/// </summary>
		/// <value>The localized display name.</value>
		public string LocalizedDisplayName
		{
			get
			{
				return m_classDef.GetPropertyLocalizedDisplayName(this);
			}
		}

		/// <summary>
		/// Gets the class definition.
		/// </summary>
		/// <value>The class definition.</value>
		public ClassDefinition ClassDefinition
		{
			get
			{
				return m_classDef;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="PropertyDefinition"/> is non-modifiable, read-only.
		/// </summary>
		/// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
		public bool ReadOnly {
			get {
				return m_classDef.GetPropertyReadOnlyFlag(this);
			}
			set {
				m_classDef.SetPropertyReadOnlyFlag(this, value);
			}
		}




		/// <summary>
		/// Gets a value indicating whether the property is user visible.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is user visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsUserVisible {
			get {
				return m_classDef.IsPropertyUserVisible(this);
			}
		}
		/// <summary>
		/// Gets a value indicating whether this <see cref="PropertyDefinition"/> is inherited.
		/// </summary>
		/// <value><c>true</c> if inherited; otherwise, <c>false</c>.</value>
		public bool IsInherited {
			get {
				return m_isInherited;
			}
		}

		
		
		

		/// <summary>
		/// Gets the name of the user display.
		/// </summary>
		/// <value>The name of the user display.</value>
		public string UserDisplayName {
			get {
				if (IsInherited)
					return "*" + DisplayName;

				return DisplayName;
			}
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description {
			get {
				return m_classDef.GetPropertyDescription(this);
			}
			set {
				m_classDef.SetPropertyDescription(this, value);
			}
		}
		

		/// <summary>
		/// Gets the type of the property.
		/// </summary>
		/// <value>The type of the property.</value>
		public string PropertyType {
			get {
				return m_classDef.GetPropertyType(this);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property description is inherited.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is description inherited; otherwise, <c>false</c>.
		/// </value>
		public bool IsDescriptionInherited
		{
			get
			{
				return m_classDef.IsPropertyDescriptionInherited(this);
			}
		}

		/// <summary>
		/// Gets a value indicating if the property default value is inherited.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if is inherited; otherwise, <c>false</c>.
		/// </value>
		public bool IsDefaultValueInherited
		{
			get
			{
				return m_classDef.IsPropertyDefaultValueInherited(this);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the property hidden attribute is inherited.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is hidden attribute inherited; otherwise, <c>false</c>.
		/// </value>
		public bool IsHiddenAttributeInherited
		{
			get
			{
				return m_classDef.IsPropertyHiddenAttributeInherited(this);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the DisplayName attribute is inherited.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [is display name attribute inherited]; otherwise, <c>false</c>.
		/// </value>
		public bool IsDisplayNameAttributeInherited
		{
			get
			{
				return m_classDef.IsPropertyDisplayNameAttributeInherited(this);
			}
		}
		/// <summary>
		/// Gets a value indicating whether the Read Only Attribute is inherited.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is read only inherited; otherwise, <c>false</c>.
		/// </value>
		public bool IsReadOnlyInherited
		{
			get
			{
				return m_classDef.IsPropertyReadOnlyInherited(this);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the Selection List type is inherited.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [is selection list type inherited]; otherwise, <c>false</c>.
		/// </value>
		public bool IsSelectionListTypeInherited
		{
			get
			{
				return m_classDef.IsPropertySelectionListInherited(this);
			}
		}

		/// <summary>
		/// Gets or sets the default value.
		/// </summary>
		/// <value>The default value.</value>
		public string DefaultValue
		{
			get
			{
				return m_classDef.GetPropertyDefaultValue(this);
			}
			set
			{
				m_classDef.SetPropertyDefaultValue(this,value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="PropertyDefinition"/> is hidden.
		/// </summary>
		/// <value><c>true</c> if hidden; otherwise, <c>false</c>.</value>
		public bool Hidden
		{
			get
			{
				return m_classDef.GetPropertyHiddenFlag(this);
			}
			set
			{
				m_classDef.SetPropertyHiddenFlag(this, value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is regular pick list column.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is regular pick list column; otherwise, <c>false</c>.
		/// </value>
		public bool IsRegularPickListColumn
		{
			get
			{
				return m_classDef.IsRegularPickListColumn(this);
			}
		}
		/// <summary>
		/// Gets a value indicating whether this instance is symbol pick list column.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is symbol pick list column; otherwise, <c>false</c>.
		/// </value>
		public bool IsSymbolPickListColumn
		{
			get
			{
				return m_classDef.IsSymbolPickListColumn(this);
			}
		}


		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"></see> to compare with the current <see cref="T:System.Object"></see>.</param>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"></see> is equal to the current <see cref="T:System.Object"></see>; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Equality is by column name only, so properties from different class definitions with
			// the same name compare equal.
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}

			PropertyDefinition d = obj as PropertyDefinition;
			return this.Name == d.Name;
		}
		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"></see> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"></see>.
		/// </returns>
		public override int GetHashCode()
		{
			// Reference-based hash that does not follow Equals; do not use as a hashed key.
			return base.GetHashCode();
		}

		/// <summary>
		/// Gets the name of the picklist.
		/// </summary>
		/// <returns></returns>
		public string GetPicklistName()
		{
			return m_classDef.GetPicklistName(this);
		}

		/// <summary>
		/// The column
		/// </summary>
		internal PnPColumn Column {
			get {
				return m_column;
			}
		}
	}
}
