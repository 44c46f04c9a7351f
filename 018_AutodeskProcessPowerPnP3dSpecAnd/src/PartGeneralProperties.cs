using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.ExtensionMethods;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI {
	#region PartGeneralProperties
	/// <summary>
	/// The general properties of the part in the part family 
	/// The general properties include common piping properties and custom properties
	/// </summary>
	public class PartGeneralProperties : OrderedKeyValueCollection<string, PartPortProperty> {
		private readonly PartFamilyWrapper m_owner;
		internal PartGeneralProperties(PartFamilyWrapper owner) { m_owner = owner; }

		public void Update() {
			for (int i = 0; i < Count; i++) {
				PartPortProperty property = this[i];
				if ((property.IsModified == true) || (property.IsAdded == true)) {
					// Added properties are written too, so a family-wide property that was new but
					// never edited still reaches every part.
					Owner.PartFamily.UpdatePartRegularPropertyForWholeFamily(property.Name, property.PropertyValue);
				}
			}
		}

		public bool Check() {
			for (int i = 0; i < Count; i++) {
				PartPortProperty property = this[i];
				if (property.IsRequired == true) {
					// Whitespace alone counts as empty, so a blank required value fails the check.
					if (String.IsNullOrEmpty(property.PropertyValue.SafeToString().Trim())) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// This method will update the properties in this instance once the owner partFamilyWrapper
		/// gets updated
		/// </summary>
		/// <param name="propName"></param>
		/// <param name="propValue"></param>
		public void UpdateGeneralProperty(string propName, object propValue) {
			UpdateFamilyProperty(propName, propValue);

			// The weight unit and the linear weight unit are kept consistent: setting either one
			// also sets the other, converted by GetRelatedWeightUnitPropValue, when that property
			// exists.
			if (String.Compare(propName, HelperUtils.WeightUnit, StringComparison.OrdinalIgnoreCase) == 0) {
				object objVal = Helper.GetRelatedWeightUnitPropValue(propValue);
				if (Contains(HelperUtils.LinearWeightUnit)) {
					UpdateFamilyProperty(HelperUtils.LinearWeightUnit, objVal);
				}
			} else if (String.Compare(propName, HelperUtils.LinearWeightUnit, StringComparison.OrdinalIgnoreCase) == 0) {
				object objVal = Helper.GetRelatedWeightUnitPropValue(propValue);
				if (Contains(HelperUtils.WeightUnit)) {
					UpdateFamilyProperty(HelperUtils.WeightUnit, objVal);
				}
			} 
		}

		private void UpdateFamilyProperty(string propName, object propValue) {
			if (!Contains(propName))
				return;

			PartPortProperty pp = this[propName];
			// An empty component designation is stored as DBNull so the family gets a database
			// null rather than an empty string.
			if (pp.Name == HelperUtils.ComponentDesignation && propValue.Equals(string.Empty)) {
				propValue = System.DBNull.Value;
			}

			// This compares references, so a boxed value equal to the current one still counts as
			// a change and marks the property modified.
			if (pp.PropertyValue != propValue) {
				pp.PropertyValue = propValue;
				pp.IsModified = true;
			}
		}

		public void PrepareProperties() {
			// Family-wide values are read from the first part only; a family with no parts gets no
			// properties.
			if (Owner.PartFamily.Parts.Count > 0) {
				Part temp = Owner.PartFamily.Parts[0];
				OrderedKeyValueCollection<string, PartPortProperty> pipingCollection = PartHelper.getPartFamilyPipingProperties(temp);
				this.Append(pipingCollection);

				OrderedKeyValueCollection<string, PartPortProperty> customCollection = PartHelper.getPartFamilyCustomProperties(temp);
				this.Append(customCollection);
			}
		}

		public PartFamilyWrapper Owner {
			get {
				return m_owner;
			}
		}
	}

	#endregion

	#region PortPropertiesKeyValueCollection
	/// <summary>
	/// This class is used for comparing two port property collection on whether they are equal or not 
	/// </summary>
	public class PortPropertiesKeyValueCollection : OrderedKeyValueCollection<string, PartPortProperty> {
		/// <summary>
		/// compare whether two PortPropertiesKeyValueCollection equal or not
		/// </summary>
		/// <param name="ppc"></param>
		/// <returns></returns>
		public virtual bool Equals(PortPropertiesKeyValueCollection ppc) {
			// A null argument throws rather than returning false.
			if (ppc == null) {
				throw new NullReferenceException();
			}
			if (Count != ppc.Count) {
				return false;
			}
			// The port name is skipped so two ports with different names but the same values
			// compare as equal.
			int ignorePropIndex = -1;
			if (ppc.Contains(HelperUtils.PortName)) {
				ignorePropIndex = GetIndex(HelperUtils.PortName);
			}
			// Values are compared by position, not by key, so both collections must list their
			// properties in the same order.
			for (int i = 0; i < Count; i++) {
				if (ignorePropIndex != i) {
					PartPortProperty left = (this.Values[i] as PartPortProperty);
					PartPortProperty right = (ppc.Values[i] as PartPortProperty);
					// Values are compared as ordinal strings, so 1 and "1" match but "1.0" and "1"
					// do not.
					if (String.Compare(left.PropertyValue.SafeToString(), right.PropertyValue.SafeToString(), StringComparison.Ordinal) != 0) {
						return false;
					}
				}
			}
			return true;
		}
	}

	#endregion

	#region PortsGeneralProperties
	/// <summary>
	/// This class represents general port properties of a part family 
	/// A part family could contains one to many part. 
	/// When a property in this class gets updated, the property value in the part family 
	/// will be updated accordingly
	/// </summary>
	public class PortsGeneralProperties : OrderedKeyValueCollection<string, PortPropertiesKeyValueCollection> {
		private readonly PartFamilyWrapper m_owner;
		internal PortsGeneralProperties(PartFamilyWrapper owner){ m_owner = owner; }
		public void Update() {
			for (int j = 0; j < this.Count; j++) {			
                PortPropertiesKeyValueCollection portProperties = this[j];
                for (int i = 0; i < portProperties.Count; i++) {
                    PartPortProperty partProperty = portProperties[i];
                    if (partProperty.IsModified == true) {
                        // The index j is passed as the port index, so this collection's order must
                        // match the port order of every part in the family.
                        Owner.PartFamily.UpdatePortPropertyForWholeFamily(j, partProperty.Name, partProperty.PropertyValue);
                    }
                }
			}
		}

		public bool Check() {
			for (int i = 0; i < Count; i++) {
				PortPropertiesKeyValueCollection portProperties = this[i];
				for (int j = 0; j < portProperties.Count; j++) {
					PartPortProperty partProperty = portProperties[j];
					if (partProperty.IsRequired == true) {
						if (String.IsNullOrEmpty(partProperty.PropertyValue.SafeToString().Trim())) {
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// This method will update the port general property into instance elements 
		/// once the owner Part family gets changed
		/// </summary>
		/// <param name="portName">therefore the port can be identified</param>
		/// <param name="portPropName">the port property name</param>
		/// <param name="portPropValue">the port property value</param>
		public void UpdatePortGeneralProperty(string portName, string portPropName, object portPropValue) {
			if (Contains(portName)) {
				UpdatePortGeneralProperty(GetIndex(portName), portPropName, portPropValue);
			}
		}

		/// <summary>
		/// This method will update the port general property into instance elements 
		/// once the owner Part family gets changed
		/// </summary>
		/// <param name="portIndex">therefore the port can be identified</param>
		/// <param name="portPropName">the port property name</param>
		/// <param name="portPropValue">the port property value</param>
		public void UpdatePortGeneralProperty(int portIndex, string portPropName, object portPropValue) {
		   
            // An index outside the port range is ignored without error; an unknown property name
            // is left to the indexer.
            if (portIndex >= 0 && portIndex < Count) {
                PartPortProperty partProperty = this[portIndex][portPropName];
                partProperty.PropertyValue = portPropValue;
                partProperty.IsModified = true;
            }		  
		}

		/// <summary>
		/// get a port property value
		/// </summary>
		/// <param name="portName"></param>
		/// <param name="portPropName"></param>
		/// <returns></returns>
		public object GetPortGeneralPropertyValue(string portName, string portPropName) {
			if (Contains(portName)) {
				return GetPortGeneralPropertyValue(GetIndex(portName), portPropName);
			}
			return null;
		}

		/// <summary>
		/// get a port property value
		/// </summary>
		/// <param name="portIndex"></param>
		/// <param name="portPropName"></param>
		/// <returns></returns>
		public object GetPortGeneralPropertyValue(int portIndex, string portPropName) {

            if (portIndex >= 0 && portIndex < Count)
                return this[portIndex][portPropName].PropertyValue;
			return null;
		}

		/// <summary>
		/// prepare the general port properties to an array, and the elements in the array will be
		/// displayed in PartFamilyEditor
		/// </summary>
		/// <param name="partType">the part type</param>
		public void PrepareProperties(string partType) {
			// Port properties are read from the first part only; a family with no parts gets none.
			if (Owner.Count > 0) {
				OrderedKeyValueCollection<string, PortPropertiesKeyValueCollection> portsProps = 
                    PartHelper.getPartFamilyPortProperties(Owner.Parts[0]);
				this.Append(portsProps);
			}
		}

		public PartFamilyWrapper Owner {
			get {
				return m_owner;
			}
		}
	}

	#endregion

	#region PartNonGeneralPropertiesKeyValueCollection

	/// <summary>
	/// The non general part properties collection including decimal geometry parameter, port size prop, component size prop
	/// will be prepared in this class
	/// </summary>
	public class PartNonGeneralPropertiesKeyValueCollection : OrderedKeyValueCollection<string, PartPortProperty> {
		private Part part;
		private OrderedKeyValueCollection<string, PortNonGeneralProperties> m_ports;
        private PartParameterPropertiesKeyValueCollection m_geometries;
		/// <summary>
		/// Construct the class
		/// </summary>
		/// <param name="part">the target part</param>
		public PartNonGeneralPropertiesKeyValueCollection(Part part) {
			this.part = part;
			PrepareProperties();
		}

		public Part Part {
			get {
				return part;
			}
		}

		/// <summary>
		/// Prepare the non-general properties of the part
		/// </summary>
		private void PrepareProperties() {
			// Size properties are appended before ports and geometry are built; Update and Check
			// go through them in that same order.
			PrepareSizeComponentNonGeneralProperties();
			PreparePortsNonGeneralProperties();						
			m_geometries = new PartParameterPropertiesKeyValueCollection(part);			
		}

		#region the following methods are used for updating the non-general properties section of the part

		/// <summary>
		/// Update the non-general property of the component
		/// </summary>
		/// <param name="compSizePropertyName"></param>
		/// <param name="propValue"></param>
		public void UpdateComponentSizeProperty(string compSizePropertyName, object propValue) {
			PartPortProperty partProp = this[compSizePropertyName];
			partProp.PropertyValue = propValue;
			partProp.IsModified = true;
		}

		/// <summary>
		/// Update the non-general property of the port
		/// </summary>
		/// <param name="portIndex"></param>
		/// <param name="PortPropName"></param>
		/// <param name="PortPropValue"></param>
		public void UpdatePortParameter(int portIndex, string PortPropName, object PortPropValue) {
			if (portIndex >= 0 && portIndex < Ports.Count) {
				PartPortProperty partProperty = Ports[portIndex][PortPropName];
				partProperty.PropertyValue = PortPropValue;
				partProperty.IsModified = true;
			}
		}

		/// <summary>
		/// Update the non-general property of the port
		/// </summary>
		/// <param name="portName"></param>
		/// <param name="PortPropName"></param>
		/// <param name="PortPropValue"></param>
		public void UpdatePortParameter(string portName, string PortPropName, object PortPropValue) {
			if (Ports.Keys.Contains(portName)) {
				PartPortProperty partProperty = Ports[portName][PortPropName];
				partProperty.PropertyValue = PortPropValue;
				partProperty.IsModified = true;
			}
		}

        /// <summary>
        /// Update the non-general property of the geometry parameters
        /// </summary>
        /// <param name="GeoKey"></param>
        /// <param name="GeoValue"></param>
        public void UpdateGeometryParam(string GeoKey, object GeoValue) {
            PartPortProperty partProp = Geometries[GeoKey];
            partProp.PropertyValue = GeoValue;
            partProp.IsModified = true;
        }

		/// <summary>
		/// This method update all the modified properties of the part, including geometry parameters,the ports properties
		/// and the part size non-general properties
		/// </summary>
		public void Update() {			
			for (int i = 0; i < Count; i++) {
				PartPortProperty property = this[i];
				if ((property.IsModified == true) || (property.IsAdded == true)) {
					// Only edited or added size properties are written back to the part.
					part[property.Name] = property.PropertyValue;
				}
			}
			for (int i = 0; i < m_ports.Count; i++) {
				m_ports[i].Update();
			}
			m_geometries.Update();
		}

		#endregion

		#region Verify that the individual columns are filled out properly
		public bool Check() {
			// Any exception during the check counts as a failed check rather than being passed on.
			try {
				// check the part size general properties to see whether they are filled corretly
				for (int i = 0; i < Count; i++) {
					PartPortProperty partProperty = this[i];
					if (partProperty.IsRequired == true) {
						if (String.IsNullOrEmpty(partProperty.PropertyValue.SafeToString().Trim())) {
							return false;
						}
					}
				}
				// The ports of a ValveActuator are not checked.
				if (!String.Equals(this.part.PartType, "ValveActuator", StringComparison.OrdinalIgnoreCase))
				{
				   // check the port general properties to see whether they are filled corretly
					for (int j = 0; j < m_ports.Count; j++) {
						if (m_ports[j].Check() == false) {
							return false;
						}
					}
				}
				// Check the decimal geometry parameter to see whether they are filled correctly
				if (!m_geometries.Check()) {
					return false;
				}
				return true;
			} catch (Exception) {
				return false;
			}
		}
		#endregion

		#region Prepare the part non general properties

		/// <summary>
		/// Prepare the part size properties
		/// </summary>
		private void PrepareSizeComponentNonGeneralProperties() {
			#region  Prepare the properties column
			this.Append(PartHelper.getPartSizePipingProperties(part));
			this.Append(PartHelper.getPartSizeCustomProperties(part));
			#endregion
			
		}

		/// <summary>
		/// Prepare the general properties of ports
		/// </summary>
		private void PreparePortsNonGeneralProperties() {
			if (m_ports == null) {
				m_ports = new OrderedKeyValueCollection<string, PortNonGeneralProperties>();
			}
			// Ports are keyed by name, so two ports with the same name on one part would clash
			// when added.
			foreach (Port port in part.Ports) {
				m_ports.Add(port.Name, new PortNonGeneralProperties(port , part.PartType));
			}
		}

		#endregion

		#region Properties
		public NominalDiameter Size {
			get {
				return part.NominalDiameter;
			}
		}

		public OrderedKeyValueCollection<string, PortNonGeneralProperties> Ports {
			get {
				return m_ports;
			}
		}

        public PartParameterPropertiesKeyValueCollection Geometries {
            get {
                return m_geometries;
            }
        }
		#endregion
	}

	#endregion

    #region PartParameterPropertiesKeyValueCollection
    /// <summary>
    /// Parameter properties
    /// </summary>
    public class PartParameterPropertiesKeyValueCollection : OrderedKeyValueCollection<string, PartPortProperty> {
        private Autodesk.ProcessPower.PartsRepository.Part part;
        private PnP3dContentAdapter m_adapter;
        public PartParameterPropertiesKeyValueCollection(Part part) {
            this.part = part;
            PrepareProperties();
        }

        private void PrepareProperties() {
            m_adapter = PartHelper.getContentAdapter(part);
            this.Append(PartHelper.getPartSizeParamProperties(m_adapter, part));

            UpdateActuatorParamDisplayNames();
            UpdateGeometryParamType();
        }

        /// <summary>
        /// This method is used to update the names of parameters if it is a valve actuator.
        /// Because the parameter names are changed according to CPVX part files.
        /// In SCE, we should reset them to be Width and Height.
        /// </summary>
        private void UpdateActuatorParamDisplayNames() {
            // The constructor stores part before calling PrepareProperties, so a null part reaches
            // this guard only after getContentAdapter and getPartSizeParamProperties have already
            // run with it.
            if (part == null)
                return;

            string geomName = part.Geometry.Name;
            if (string.IsNullOrEmpty(geomName))
                return;

            List<string> propNames = new List<string>();
            foreach (var item in Values) {
                PartPortProperty prop = item as PartPortProperty;
                if (null != prop)
                    propNames.Add(prop.Name);
            }

            // Only geometries whose name contains "CPVX" have their parameters renamed; the rest
            // of the geometry name is passed on as the valve type.
            if (geomName.Contains("CPVX")) {
                string valveTypeStr = geomName.Replace("CPVX", string.Empty);
                List<string> paramNames = new List<string>();
                paramNames.AddRange(propNames);
                ParameterMerger.GetInstance().RetrieveActuatorParamsForSCEditor(paramNames, 
                    valveTypeStr,
                    Resources.IDS_ACTUATOR_HEIGHT,
                    Resources.IDS_ACTUATOR_WIDTH);

                // RetrieveActuatorParamsForSCEditor may rewrite paramNames in place; this relies
                // on it keeping the same order and count so index ix in both lists names the same
                // parameter.
                for (int ix = 0; ix < propNames.Count; ix++) {
                    string name = propNames[ix];
                    if (!paramNames.Contains(name)) {
                        PartPortProperty prop = this[name] as PartPortProperty;
                        if (null != prop) {
                            prop.Name = paramNames[ix]; // This will set the DisplayName;
                            // The key is removed and re-added under the new name so lookups by the
                            // new display name work; the entry moves to the end of the ordered
                            // collection.
                            Remove(name); // reset the key of it.
                            Add(prop.Name, prop);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to truncate the double data in geometry params.
        /// So, there is no long decimal format any longer.
        /// </summary>
        public void UpdateGeometryParamType() {
            for (int ix = 0; ix < Count; ix++) {
                PartPortProperty portProp = this[ix] as PartPortProperty;
                if (null != portProp) {
                    portProp.Type = typeof(double);
                    // Values are turned into doubles here so geometry cells show parsed numbers;
                    // an empty string stays empty so Check can still flag a missing required
                    // value.
                    portProp.PropertyValue = string.IsNullOrEmpty(portProp.PropertyValue.ToString()) ? string.Empty : (object)GlobalizationService.Parse(portProp.PropertyValue);
                }
            }
        }

        /// <summary>
        /// This method is used to update data
        /// </summary>
        public void Update() {
            Dictionary<string, string> propMap = new Dictionary<string, string>();

            bool isGeomModified = false;

            for (int ix = 0; ix < Count; ix++) {
                PartPortProperty portProp = this[ix] as PartPortProperty;
                if (portProp.IsModified)
                    isGeomModified = true;
                // Doubles go through GlobalizationService.Format so the written text matches the
                // format Parse expects; anything else is written as its plain string.
                if (portProp.PropertyValue is double) {
                    string paraName = ParserParameterName(portProp.Name);
                    // propMap.Add throws if two property names reduce to the same parameter name
                    // after ParserParameterName, for example "Height (mm)" and "Height [in]" both
                    // becoming "Height".
                    propMap.Add(paraName, GlobalizationService.Format((double)portProp.PropertyValue));
                }
                else {
                    string paraName = ParserParameterName(portProp.Name);
                    propMap.Add(paraName, portProp.PropertyValue.SafeToString());
                }
            }

            // Every parameter is sent, not just the changed ones, but only when at least one was
            // modified; an unchanged set never reaches the adapter.
            if (isGeomModified && m_adapter != null && part != null)
                m_adapter.setPartGeometryData(part, propMap);
        }

        private string ParserParameterName(string parameterName) {
            if (string.IsNullOrEmpty(parameterName))
                return string.Empty;
            // Only the renamed actuator Height and Width entries get their suffix removed; the
            // name is cut at the first space, or at '(' when there is no space.
            if (parameterName.Contains(Resources.IDS_ACTUATOR_HEIGHT) ||
                parameterName.Contains(Resources.IDS_ACTUATOR_WIDTH)) {
                // Remove the additional information in the parameter name.
                int spaceIndex = parameterName.IndexOf(' ');
                if (spaceIndex < 0)
                    spaceIndex = parameterName.IndexOf('(');
                // A separator at position 0 would leave an empty name, so the full name is kept in
                // that case.
                if (spaceIndex > 0)
                    return parameterName.Substring(0, spaceIndex);
            }
            return parameterName;
        }

        /// <summary>
        /// This method is used to verify the check
        /// </summary>
        /// <returns></returns>
        public bool Check() {
            for (int ix = 0; ix < Count; ix++) {
                PartPortProperty propertyItem = this[ix] as PartPortProperty;
                if (propertyItem.IsRequired == true) {
                    bool isValid = true;
                    if (String.IsNullOrEmpty(propertyItem.PropertyValue.SafeToString().Trim())) {
                        isValid = false;
                    }
                    else {
                        try {
                            double paraNumber = GlobalizationService.Parse(propertyItem.PropertyValue);
                            // Values within 0.01 of either invalid sentinel count as unfilled,
                            // even though they parse as numbers.
                            if (Math.Abs(paraNumber - Helper.InvalidNumber) < 0.01 || Math.Abs(paraNumber - Helper.InvalidMetricNumber) < 0.01) {
                                isValid = false;
                            }
                        }
                        catch {
                            isValid = false;
                        }
                    }
                    if (!isValid) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// get the part object
        /// </summary>
        public Part Part {
            get {
                return part;
            }
            set {
                part = value;
            }
        }
    }
    #endregion

    #region PartsNonGeneralProperties
    /// <summary>
	/// This class contains the non-general properties of all the parts in the current Part Family
	/// </summary>
	public class PartsNonGeneralProperties : OrderedKeyValueCollection<string, PartNonGeneralPropertiesKeyValueCollection> {
		private readonly PartFamilyWrapper m_owner;
		internal PartsNonGeneralProperties(PartFamilyWrapper owner){ m_owner = owner; }

		/// <summary>
		/// Update the non-general properties of all the parts in this kvc
		/// </summary>
		public void Update() {
			for (int i = 0; i < Count; i++) {
				this[i].Update();
			}
		}

		/// <summary>
		/// Verify whether the cells of all the parts are all filled out
		/// </summary>
		/// <returns></returns>
		public bool Check() {
			for (int i = 0; i < Count; i++) {
				if (!this[i].Check())
					return false;
			}
			return true;
		}
		/// <summary>
		/// prepares the part non- general properties
		/// </summary>
		public void PrepareProperties() {
		   foreach  (Part part in m_owner.Parts) {
					PartNonGeneralPropertiesKeyValueCollection pipingProperty = new PartNonGeneralPropertiesKeyValueCollection(part);
                    // A pipe's weight is made read-only so it can't be edited per size.
                    if(part.PartType.Equals(HelperUtils.Pipe) && pipingProperty.Keys.Contains(HelperUtils.Weight))
                    {
                          pipingProperty[HelperUtils.Weight].IsReadOnly = true;
                    }
                    // Parts are keyed by their part GUID.
                    Add(part.PartGuid, pipingProperty);
			}
		}

		public PartFamilyWrapper Owner {
			get {
				return m_owner;
			}
		}
	}
	#endregion

	#region PortNonGeneralProperties
	/// <summary>
	/// Class to represent the key-values pairs of a specific port's non-general properties.
	/// Specific means that this PortNonGeneralProperties object is only for one port.
	/// </summary>
	public class PortNonGeneralProperties : PortPropertiesKeyValueCollection {
		private Port m_port;
		/// <summary>
		/// compare the PortNonGeneralProperties object is equal to the specific 
		/// PortNonGeneralProperties object.
		/// </summary>
		/// <param name="ppc"></param>
		/// <returns></returns>
		public virtual bool Equals(PortNonGeneralProperties ppc) {
			return base.Equals(ppc);
		}

		public PortNonGeneralProperties() {			
		}

		public PortNonGeneralProperties(Port port, string partType) {
			m_port = port;
			PrepareProperties(partType);
		}

		/// <summary>
		/// Prepare the port size properties
		/// </summary>
		/// <param name="partType"></param>
		private void PrepareProperties(string partType) {
			m_port.Name.Remove(0,1);
			this.Append(PartHelper.getPortSizeProperties(m_port, partType));
		}

		/// <summary>
		/// Update the port size properties
		/// </summary>
		public void Update() {
			for (int i = 0; i < Count; i++) {
				PartPortProperty property = this[i];
				if (property.IsModified == true) {
					m_port[property.Name] = property.PropertyValue;
				}
			}
		}

		public bool Check() {
			for (int i = 0; i < Count; i++) {
				PartPortProperty propertyItem = this[i];
				if (propertyItem.IsRequired == true) {
					bool isValid = true;
					if (String.IsNullOrEmpty(propertyItem.PropertyValue.SafeToString().Trim())) {
						isValid = false;
					} else if (typeof(Double) == propertyItem.Type) {
						try {
							double paraNumber = GlobalizationService.Parse(propertyItem.PropertyValue);
							if (Math.Abs(paraNumber - Helper.InvalidNumber) < 0.01 || Math.Abs(paraNumber - Helper.InvalidMetricNumber) < 0.01) {
								isValid = false;
							}
						} catch {
							isValid = false;
						}
					}
					if (!isValid) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Format a key for the collection object to support duplicate keys.
		/// </summary>
		/// <param name="portProp"></param>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		private string FormatString(string portProp, string portIndex) {
			return String.Format("{0} {1}", portProp, portIndex);
		}
	}
	#endregion

	/// <summary>
	/// Class to track a port which forms the pair with another port
	/// </summary>
	internal class PortLinkElement {
		public PortLinkElement(Port port) {
			if (port != null) {
				this.PortName = port.Name;
				// The index is the port's position in its own part; if the name isn't found it
				// stays 0, so a stray port looks like port 0.
				for (int i = 0; i < port.Part.Ports.Count; i++) {
					if (port.Part.Ports[i].Name == port.Name) {
						this.PortIndex = i;
						break;
					}
				}
			}
		}

		public PortLinkElement(string portName, int portIndex) {
			this.PortName = portName;
			this.PortIndex = portIndex;
		}

		public string PortName {
			get;
			set;
		}

		public int PortIndex {
			get;
			set;
		}
	}

	/// <summary>
	/// This class builds a binding pair, two portRows will form a pair.
	/// If a change occurs in one PortRow, the change will be applied to other rows 
	/// </summary>
	internal class PortLinkPair {
		/// <summary>
		/// The first PortLinkElement
		/// </summary>
		private PortLinkElement m_element1;
		/// <summary>
		/// The second PortLinkElement
		/// </summary>
		private PortLinkElement m_element2;

		public PortLinkPair(PortLinkElement element1, PortLinkElement element2) {
			m_element1 = element1;
			m_element2 = element2;
		}

		/// <summary>
		/// check whether this pair contains the port row which is named portName
		/// </summary>
		/// <param name="portName"></param>
		/// <returns></returns>
		public bool Contains(string portName) {
			bool found = false;
			found = Contains(m_element1, portName);

			if (found) {
				return found;
			}

			return Contains(m_element2, portName);

		}

		/// <summary>
		/// check whether this pair contains the port row which indexs portIndex
		/// </summary>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		public bool Contains(int portIndex) {
			bool found = false;
			found = Contains(m_element1, portIndex);

			if (found) {
				return found;
			}

			return Contains(m_element2, portIndex);
		}

		/// <summary>
		/// check whether this pair contains the port row which is named portName1 and portName2
		/// </summary>
		/// <param name="portName1"></param>
		/// <param name="portName2"></param>
		/// <returns></returns>
		public bool Contains(string portName1, string portName2) {
			bool found = false;

			//examine whether the two arguments are equal this' two elements just in their order
			if (String.Compare(m_element1.PortName, portName1, StringComparison.OrdinalIgnoreCase) == 0 && String.Compare(m_element2.PortName, portName2, StringComparison.OrdinalIgnoreCase) == 0) {
				found = true;
			}//examine whether the two arguments are equal this' two elements just in their order disparity
			else if (String.Compare(m_element2.PortName, portName1, StringComparison.OrdinalIgnoreCase) == 0 && String.Compare(m_element1.PortName, portName2, StringComparison.OrdinalIgnoreCase) == 0) {
				found = true;
			}

			return found;
		}

		/// <summary>
		/// check whether this pair contains the port rows which indexs are portIndex1 and portIndex2
		/// </summary>
		/// <param name="portIndex1"></param>
		/// <param name="portIndex2"></param>
		/// <returns></returns>
		public bool Contains(int portIndex1, int portIndex2) {
			bool found = false;

			//examine whether the two arguments are equal this' two elements just in their order
			if (m_element1.PortIndex == portIndex1 && m_element2.PortIndex == portIndex2) {
				found = true;
			}//examine whether the two arguments are equal this' two elements just in their order disparity
			else if (m_element2.PortIndex == portIndex1 && m_element1.PortIndex == portIndex2) {
				found = true;
			}

			return found;
		}

		/// <summary>
		/// auxiliary method for checking whether this pair contains the port which index is portIndex
		/// </summary>
		/// <param name="element"></param>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		private bool Contains(PortLinkElement element, int portIndex) {
			if (element.PortIndex == portIndex) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// auxiliary method for checking whether this pair contains the port which name is portName
		/// </summary>
		/// <param name="element"></param>
		/// <param name="portName"></param>
		/// <returns></returns>
		private bool Contains(PortLinkElement element, string portName) {
			if (String.Compare(element.PortName, portName, StringComparison.OrdinalIgnoreCase) == 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// This method find and return the element in this pair whose port name isnot portName
		/// </summary>
		/// <param name="portName"></param>
		/// <returns></returns>
		public PortLinkElement AnotherElement(string portName) {
			if (String.Compare(m_element1.PortName, portName, StringComparison.OrdinalIgnoreCase) == 0) {
				return m_element2;
			} else if (String.Compare(m_element2.PortName, portName, StringComparison.OrdinalIgnoreCase) == 0) {
				return m_element1;
			} else {
				return null;
			}
		}

		/// <summary>
		/// This method find and return the element in this pair whose port index is not portIndex
		/// </summary>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		public PortLinkElement AnotherElement(int portIndex) {
			if (m_element1.PortIndex == portIndex) {
				return m_element2;
			} else if (m_element2.PortIndex == portIndex) {
				return m_element1;
			} else {
				return null;
			}
		}

		#region Properties
		/// <summary>
		/// return a PortRowElement instance in this pair according to the specified port index
		/// </summary>
		public PortLinkElement this[int portIndex] {
			get {
				if (m_element1.PortIndex == portIndex) {
					return m_element1;
				} else if (m_element2.PortIndex == portIndex) {
					return m_element2;
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// return a PortRowElement instance in this pair according to the specified port name
		/// </summary>
		public PortLinkElement this[string portName] {
			get {
				if (String.Compare(m_element1.PortName, portName, StringComparison.OrdinalIgnoreCase) == 0) {
					return m_element1;
				} else if (String.Compare(m_element2.PortName, portName, StringComparison.OrdinalIgnoreCase) == 0) {
					return m_element2;
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// read-only property for returning m_element1
		/// </summary>
		public PortLinkElement Element1 {
			get {
				return m_element1;
			}
		}

		/// <summary>
		/// read-only property for returning m_element2
		/// </summary>
		public PortLinkElement Element2 {
			get {
				return m_element2;
			}
		}
		#endregion
	}

	/// <summary>
	/// This class uses List to build a binding pair collection.
	/// </summary>
	internal class PortLinkPairCollection {
		/// <summary>
		/// A List to store the pairs
		/// </summary>
		private List<PortLinkPair> m_collection = new List<PortLinkPair>();

		/// <summary>
		/// add a PortRowPair in this collection
		/// </summary>
		/// <param name="pair"></param>
		public void Add(PortLinkPair pair) {
			// A pair whose two names already form a pair, in either order, is not added again.
			if (!this.Contains(pair.Element1.PortName, pair.Element2.PortName)) {
				m_collection.Add(pair);
			}
		}

		/// <summary>
		/// Ad a PortRowPair in this collection through specifying two Ports as parameters
		/// </summary>
		/// <param name="port1"></param>
		/// <param name="port2"></param>
		public void Add(Port port1, Port port2) {
			if (!this.Contains(port1.Name, port2.Name)) {
				PortLinkElement e1 = new PortLinkElement(port1);
				PortLinkElement e2 = new PortLinkElement(port2);
				PortLinkPair pair = new PortLinkPair(e1, e2);
				m_collection.Add(pair);
			}
		}

		/// <summary>
		/// Remove a PortRowPair from this collection 
		/// </summary>
		/// <param name="pair"></param>
		public void Remove(PortLinkPair pair) {
			Remove(pair.Element1.PortName, pair.Element2.PortName);
		}

		/// <summary>
		/// This method will remove a PortRowPair if the names of which port 
		/// pair are the specified portName1 and portName2
		/// </summary>
		/// <param name="portName1"></param>
		/// <param name="portName2"></param>
		public void Remove(string portName1, string portName2) {
			PortLinkPair pair = this.GetPair(portName1, portName2);
			if (pair != null) {
				m_collection.Remove(pair);
			}
		}

		/// <summary>
		/// This method is similar as above, but this time it will use index rather than name
		/// </summary>
		/// <param name="portIndex1"></param>
		/// <param name="portIndex2"></param>
		public void Remove(int portIndex1, int portIndex2) {
			PortLinkPair pair = this.GetPair(portIndex1, portIndex2);
			if (pair != null) {
				m_collection.Remove(pair);
			}
		}

		/// <summary>
		/// clear the collection
		/// </summary>
		public void Clear() {
			m_collection.Clear();
		}

		/// <summary>
		/// This method check whether there is one PortLinkPair containing the specified portName
		/// </summary>
		/// <param name="portName"></param>
		/// <returns></returns>
		public bool Contains(string portName) {
			bool found = false;

			foreach (PortLinkPair pair in m_collection) {
				found = pair.Contains(portName);
				if (found) {
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// This method is similar with the above method and this time it uses index rather than name
		/// </summary>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		public bool Contains(int portIndex) {
			bool found = false;

			foreach (PortLinkPair pair in m_collection) {
				found = pair.Contains(portIndex);
				if (found) {
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// This method checks whether there is one PortLinkPair containing the specified pair which is composed by
		/// two port names.
		/// </summary>
		/// <param name="portName1"></param>
		/// <param name="portName2"></param>
		/// <returns></returns>
		public bool Contains(string portName1, string portName2) {
			bool found = false;

			foreach (PortLinkPair pair in m_collection) {
				found = pair.Contains(portName1, portName2);
				if (found) {
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// This method is similar as the above method and this time it uses index rather than name
		/// </summary>
		/// <param name="portIndex1"></param>
		/// <param name="portIndex2"></param>
		/// <returns></returns>
		public bool Contains(int portIndex1, int portIndex2) {
			bool found = false;

			foreach (PortLinkPair pair in m_collection) {
				found = pair.Contains(portIndex1, portIndex2);
				if (found) {
					break;
				}
			}

			return found;
		}

		/// <summary>
		/// read-only property returns the collection
		/// </summary>
		public List<PortLinkPair> Pairs {
			// This is the live list, not a copy; changes through it bypass the duplicate check in
			// Add.
			get {
				return m_collection;
			}
		}

		/// <summary>
		/// returns the first PortLinkPair containing the specified port name
		/// </summary>
		/// <param name="portName"></param>
		/// <returns></returns>
		public PortLinkPair GetFirstPair(string portName) {
			foreach (PortLinkPair pair in m_collection) {
				if (pair.Contains(portName)) {
					return pair;
				}
			}
			return null;
		}

		/// <summary>
		/// returns the first PortLinkPair containing the specified port index
		/// </summary>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		public PortLinkPair GetFirstPair(int portIndex) {
			foreach (PortLinkPair pair in m_collection) {
				if (pair.Contains(portIndex)) {
					return pair;
				}
			}
			return null;
		}

		/// <summary>
		/// returns the specified pair containing the two port names
		/// </summary>
		/// <param name="portName1"></param>
		/// <param name="portName2"></param>
		/// <returns></returns>
		public PortLinkPair GetPair(string portName1, string portName2) {
			foreach (PortLinkPair pair in m_collection) {
				if (pair.Contains(portName1, portName2)) {
					return pair;
				}
			}
			return null;
		}

		/// <summary>
		/// returns the specified pair containing the two port index
		/// </summary>
		/// <param name="portIndex1"></param>
		/// <param name="portIndex2"></param>
		/// <returns></returns>
		public PortLinkPair GetPair(int portIndex1, int portIndex2) {
			foreach (PortLinkPair pair in m_collection) {
				if (pair.Contains(portIndex1, portIndex2)) {
					return pair;
				}
			}
			return null;
		}

		/// <summary>
		/// returns the elements linked to the specified port name
		/// </summary>
		/// <param name="portName"></param>
		/// <returns></returns>
		public List<PortLinkElement> GetLinkedElements(string portName) {
			List<PortLinkElement> elements = new List<PortLinkElement>();
			foreach (PortLinkPair pair in m_collection) {
				if (pair.Contains(portName)) {
					// AnotherElement returns the first element when both sides have the given
					// name, so a port linked to itself lists itself.
					elements.Add(pair.AnotherElement(portName));
				}
			}
			return elements;
		}

		/// <summary>
		/// returns the elements linked to the specified port index
		/// </summary>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		public List<PortLinkElement> GetLinkedElements(int portIndex) {
			List<PortLinkElement> elements = new List<PortLinkElement>();
			foreach (PortLinkPair pair in m_collection) {
				if (pair.Contains(portIndex)) {
					elements.Add(pair.AnotherElement(portIndex));
				}
			}
			return elements;
		}

		/// <summary>
		/// returns all the PortLinkPairs in this collection that contain the specified port name
		/// </summary>
		/// <param name="portName"></param>
		/// <returns></returns>
		public List<PortLinkPair> GetLinkedPairs(string portName) {
			List<PortLinkPair> pairs = new List<PortLinkPair>();
			foreach (PortLinkPair pair in m_collection) {
				if (pair.Contains(portName)) {
					pairs.Add(pair);
				}
			}
			return pairs;
		}

		/// <summary>
		/// returns all the PortLinkPairs in this collection that contain the specified port index
		/// </summary>
		/// <param name="portIndex"></param>
		/// <returns></returns>
		public List<PortLinkPair> GetLinkedPairs(int portIndex) {
			List<PortLinkPair> pairs = new List<PortLinkPair>();
			foreach (PortLinkPair pair in m_collection) {
				if (pair.Contains(portIndex)) {
					pairs.Add(pair);
				}
			}
			return pairs;
		}
	}

    /// <summary>
    /// This class is used to build a combox item
    /// </summary>
    internal class SpecComboBoxItem : System.Windows.Controls.ComboBoxItem {
        /// <summary>
        /// full path for a spec
        /// </summary>
        private string m_FilePath = string.Empty;

        public string FilePath {
            get { return m_FilePath; }
            set { this.m_FilePath = value; }
        }
    }

    /// <summary>
    /// This class is used to build a tab item
    /// </summary>
    internal class CatalogTabItem : System.Windows.Controls.TabItem {
        /// <summary>
        /// full path of a catalog
        /// </summary>
        private string m_FilePath = string.Empty;

        public string FilePath {
            get { return this.m_FilePath; }
            set { this.m_FilePath = value; }
        }
    }

    /// <summary>
    /// This class is used to build a property display setting that has the new IsOverrideChecked property
    /// </summary>
    internal class OverridePropertyDisplaySetting : PropertyDisplaySetting {
        /// <summary>
        /// This property is used to store the mapping PDS
        /// </summary>
        PropertyDisplaySetting m_MappingPDS;

        /// <summary>
        /// This property is used to store whether the checkbox of IsOverride is checked
        /// </summary>
        bool m_IsOverrideChecked;

        /// <summary>
        /// This is the construction method
        /// </summary>
        /// <param name="pds"> the PDS we use as original data </param>
        public OverridePropertyDisplaySetting(PropertyDisplaySetting pds) {
            //copy properties of the passed PDS
            this.DisplayName = pds.DisplayName;
            this.IdentityName = pds.IdentityName;
            this.ToolTipMsg = pds.ToolTipMsg;
            this.Value = pds.Value;
            this.Source = pds.Source;
            this.IsTextWithBtn = pds.IsTextWithBtn;
            this.IsReadOnly = pds.IsReadOnly;
            this.TextAlignment = pds.TextAlignment;
            this.UpdateAction = pds.UpdateAction;
            this.UpdateActions = pds.UpdateActions;
            this.IsEnabled = pds.IsEnabled;
            this.ValueType = pds.ValueType;
            // The constructor sets IsReadOnly twice; this later write wins, and since
            // m_IsOverrideChecked is still false here, a new setting is always read-only until
            // MappingPDS is assigned.
            this.IsRequiredField = pds.IsRequiredField;

            //the setting is read-only as long as the override is not checked
            this.IsReadOnly = !m_IsOverrideChecked;
        }

        /// <summary>
        /// This property is used to get/set the mapping PDS
        /// </summary>
        public PropertyDisplaySetting MappingPDS {
            get { return m_MappingPDS; }
            set {
                m_MappingPDS = value;
                //set the IsOverrideChecked property and IsReadOnly property by using whether
                //the values of a pair PDS are different
                IsOverrideChecked = !object.Equals(this.Value, m_MappingPDS?.Value);
                // IsReadOnly must follow IsOverrideChecked so the cell becomes editable only while
                // the override is on.
                this.IsReadOnly = !IsOverrideChecked;
                OnPropertyChange("m_MappingPDS");
            }
        }

        /// <summary>
        /// This property is used to get/set whether the checkbox of IsOverride is checked
        /// </summary>
        public bool IsOverrideChecked {
            get { return m_IsOverrideChecked; }
            set {
                m_IsOverrideChecked = value;
                OnPropertyChange("IsOverrideChecked");
            }
        }
    }
}
