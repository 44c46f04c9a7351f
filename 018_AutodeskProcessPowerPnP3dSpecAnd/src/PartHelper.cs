/*
 * Builds the property lists that a spec and catalog editor shows for a piping part: family and
 * size properties at part level, family and size properties per port, user-added custom
 * properties, and the parameters of a part's parametric geometry. Each list is returned as an
 * ordered collection that maps a property name to a property wrapper. The five static name lists
 * split property names among these views. The family view keeps every part property that no other
 * list claims, while the size and port views take only the names they list. Most getters return
 * null for a null part and swallow exceptions, so a failure partway through returns whatever was
 * collected up to that point. The rest covers valves and actuators: it resolves catalog family
 * ids, finds operators through valve–actuator map entries whose nominal diameter range covers the
 * part, and folds per-port values into one "all ports" value.
 */
using System;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PnP3dContentMgd;
using System.Drawing;
using System.Linq;
using System.Windows;
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public static class PartHelper
    {
        /// <summary>
        /// Port-level family names. getPortFamilyProperties takes only these names from a port, and
        /// getPartFamilyPipingProperties excludes them from the part-level view, so none of them
        /// shows up twice.
        /// </summary>
        public static readonly StringCollection PartFamilyPortProperties = new StringCollection()
    		{
        		HelperUtils.PortName,
            	HelperUtils.EndType,
            	HelperUtils.Schedule,
            	HelperUtils.PressureClass,
            	HelperUtils.Facing,
            	HelperUtils.NominalUnit,
        		HelperUtils.FlangeStd,
        		HelperUtils.GasketStd,
    		};
        
        public static readonly StringCollection PartFamilyPipingProperties = new StringCollection()
    		{
                HelperUtils.PartFamilyLongDesc,
			    HelperUtils.ShortDescription,
        		HelperUtils.Material,
        		HelperUtils.MaterialCode,
        		HelperUtils.Manufacturer,
        		HelperUtils.WeightUnit,
        		HelperUtils.IndustryStd,
        		HelperUtils.DesignStd,
				HelperUtils.ComponentDesignation,
                HelperUtils.ContentIsoSymbolDefinition,
                HelperUtils.ConnectionPortCount
        	};
        
        /// <summary>
        /// Size-level names, read in this order by getPartSizePipingProperties. The family view
        /// excludes them, which keeps a property out of both views at once.
        /// </summary>
        public static readonly StringCollection PartSizePipingProperties = new StringCollection()
    		{
                HelperUtils.PartSizeLongDesc,
			    HelperUtils.ItemCode,
        		HelperUtils.Weight,
        		HelperUtils.LinearWeight
    		};
        
        /// <summary>
        /// Extra size-level names appended after the piping size names. Except for the two actuator
        /// dimensions, these are plain literals rather than HelperUtils constants.
        /// </summary>
        public static readonly StringCollection SizeAdditionalProperties = new StringCollection()
        	{
                HelperUtils.ActuatorHeight,
                HelperUtils.ActuatorWidth,
                "MinLength",
                "MaxLength",
                "Length",
                "BoltSize",
                "NumberInSet",
                "FlangeOffset",
                "CurveRadius"
            };
        
        /// <summary>
        /// Per-port size names. getPortSizeProperties walks this list, so display order follows the
        /// list and not the port's own property order.
        /// </summary>
        public static readonly StringCollection PartSizePortProperties = new StringCollection()
    		{
        		HelperUtils.PortName,
            	HelperUtils.NominalDiameter,
            	HelperUtils.OuterDiameter,
            	HelperUtils.WallThickness,
            	HelperUtils.EngagementLength,
            	HelperUtils.FlangeThickness,
    		};
        
        /// <summary>
        /// Builds the family view by exclusion and keeps part.PropertyNames order. A null part
        /// gives null. An exception part way through gives the entries collected so far instead of
        /// failing.
        /// </summary>
        public static OrderedKeyValueCollection<string, PartPortProperty> getPartFamilyPipingProperties(Part part)
        {
        	if (part == null) {return null;}
        	OrderedKeyValueCollection<string, PartPortProperty> item_OKVC = new OrderedKeyValueCollection<string, PartPortProperty>();
    		try {
                for (int i = 0; i < part.PropertyNames.Count; i++)
                {
                    string propertyName = part.PropertyNames[i];
                    // A name gets here only when no size or port list, no custom size property and
                    // none of the fixed names claims it; everything else becomes a family property
                    // by default.
                    if (!PartSizePipingProperties.Contains(propertyName) &&
                        !PartFamilyPortProperties.Contains(propertyName) &&
                        !PartSizePortProperties.Contains(propertyName) &&
                        !SizeAdditionalProperties.Contains(propertyName) &&
						!part.CustomPartSizePropertyNames.Contains(propertyName) &&
                        propertyName != "Status" &&
                        propertyName != "ItemCode" &&
                        propertyName != "UseFixedLength" &&
                        propertyName != HelperUtils.Size
                            )
                    {
                        // On valves, the actuator and operator fields are skipped here, so the
                        // family grid of a valve never lists them.
                        if(part.PartType == HelperUtils.Valve && 
                            (propertyName == HelperUtils.ActuatorType || 
                             propertyName == HelperUtils.OperatorType || 
                             propertyName == HelperUtils.ActuatorFamilyName)
                          )
                        {
                            continue;
                        }
                        PnPDatabase database = part.Repository.Database;
                        // Actuators and part types that the database classes as fasteners do not
                        // show a connection port count. Other part types show it, as a read-only
                        // field.
                        if(part.PartType == "ValveActuator" || Helper.IsPipePartType(database, part.PartType, "Fasteners") )
                        {
                            if (propertyName == HelperUtils.ConnectionPortCount)
                            {
                                continue;
                            }
                        }
                        
                        // Properties marked hidden in their descriptor are left out before a
                        // wrapper is built or a value is read.
                        PartProperty partPropDesc = part.GetPropertyDesc(propertyName);
                        if(partPropDesc.IsHidden)
                        {
                            continue;
                        }
                        PartPortProperty itemPPP = new PartPortProperty(partPropDesc);
            			itemPPP.PropertyValue = part[propertyName];
                        if(propertyName == HelperUtils.PartFamilyLongDesc)
                        {
                            itemPPP.IsRequired = true;
                        }
						if(propertyName == HelperUtils.ActuatorType && part.PartType == "ValveActuator")
                        {
                            itemPPP.IsRequired = true;
                        }
                        
                        // The port count is shown but cannot be edited from this view.
                        if(propertyName == HelperUtils.ConnectionPortCount)
                        {
                            itemPPP.IsReadOnly = true;
                        }
            			// User-added properties are skipped here because
            			// getPartFamilyCustomProperties returns them; without this check they
            			// would appear in both lists.
            			if(!itemPPP.IsAdded)
						{
            				item_OKVC.Add(propertyName, itemPPP);
                            // The ISO symbol definition is followed at once by its derived Type
                            // and Skey children, so the children sit right after their parent in
                            // the ordered result.
                            if (propertyName == HelperUtils.ContentIsoSymbolDefinition)
                            {
                                ArrayList childProperties = GenerateChildProps(itemPPP);
                                foreach (ChildPartPortProperty itemChildProp in childProperties)
                                {
                                    if (itemChildProp != null)
                                    {
                                        item_OKVC.Add(itemChildProp.Name, itemChildProp);
                                    }
                                }

                            }
                        }
            		}
            	}
    		}
    		catch (Exception){}
        	return item_OKVC;
        }

        /// <summary>
        /// Makes two children of an ISO symbol property, Type first and then Skey. Both are
        /// registered on a compound wrapper around the parent and returned in an ArrayList in that
        /// order.
        /// </summary>
        public static ArrayList GenerateChildProps(PartPortProperty parentPPP)
        {
            ArrayList childProps = new ArrayList();
            CompoundPartPortProperty cppp = new CompoundPartPortProperty(parentPPP);
            ChildPartPortProperty typePPP = new ChildPartPortProperty(parentPPP);
            cppp.addChildProperty(typePPP);
            typePPP.Name = HelperUtils.Type;
            typePPP.DisplayName = Properties.Resources.IDS_PROPERTY_ISO_TYPE_DISPLAY_NAME;
            // An empty placeholder is set here; the real value is filled in only after both
            // children exist and are registered.
            typePPP.PropertyValue = string.Empty;

            childProps.Add(typePPP);
            ChildPartPortProperty skeyPPP = new ChildPartPortProperty(parentPPP);
            cppp.addChildProperty(skeyPPP);
            skeyPPP.Name = HelperUtils.Skey;
            skeyPPP.DisplayName = Properties.Resources.IDS_PROPERTY_ISO_SKEY_DISPLAY_NAME;
            skeyPPP.PropertyValue = string.Empty;
            childProps.Add(skeyPPP);
            // Both child values are worked out from the parent's current value, so they match the
            // definition as it stands when the list is built.
            typePPP.PropertyValue = Helper.GetISOSymbolTypeValue(parentPPP.PropertyValue);
            skeyPPP.PropertyValue = Helper.GetISOSymbolSKEYValue(parentPPP.PropertyValue);


            return childProps;
        }
        
        /// <summary>
        /// One entry per port, keyed by port name and in part.Ports order. An exception keeps the
        /// ports already added.
        /// </summary>
        public static OrderedKeyValueCollection<string, PortPropertiesKeyValueCollection> getPartFamilyPortProperties(Part part)
        {
            if (part == null) { return null; }
            OrderedKeyValueCollection<string, PortPropertiesKeyValueCollection> item_OKVC = new OrderedKeyValueCollection<string, PortPropertiesKeyValueCollection>();
            try {
                for (int i = 0; i < part.Ports.Count; i++)
                {
                  	Port port = part.Ports[i];
                    PortPropertiesKeyValueCollection item_portKVC = getPortFamilyProperties(port,part.PartType);
                    item_OKVC.Add(port.Name, item_portKVC);
                }
            }
            catch(Exception) { }
            return item_OKVC;
        }

        /// <summary>
        /// Keeps only names from PartFamilyPortProperties, in the port's own property order, and
        /// tags each property with its port's name. End type is required for every part type except
        /// BoltSet.
        /// </summary>
        public static PortPropertiesKeyValueCollection getPortFamilyProperties(Port port,string partType)
        {
            if (port == null) { return null; }
            PortPropertiesKeyValueCollection portFamilyProperties = new PortPropertiesKeyValueCollection();
            try {
                for (int j = 0; j < port.PropertyNames.Count; j++)
                {
                    string propertyName = port.PropertyNames[j];
                	if(PartFamilyPortProperties.Contains(propertyName)) {
                    	PartPortProperty itemPPP = new PartPortProperty(port.GetPropertyDesc(propertyName));
                    	itemPPP.PropertyValue = port[propertyName];
                    	itemPPP.PortName = port.Name;
                    	portFamilyProperties.Add(propertyName, itemPPP);
                        if(propertyName == HelperUtils.EndType  && partType != "BoltSet")
                        {
                            itemPPP.IsRequired = true;
                        }
                	}
                }
            }
            catch {}
            return portFamilyProperties;
        }
        
        /// <summary>
        /// Walks PartSizePortProperties in list order and skips names the port lacks. Nominal
        /// diameter is always required. Outer diameter is required unless the part is a BoltSet.
        /// Engagement length and flange thickness are made editable whatever their descriptor says.
        /// </summary>
        public static PortNonGeneralProperties getPortSizeProperties(Port port,string partType)
        {
            if (port == null) { return null; }
            PortNonGeneralProperties portSizeProperties = new PortNonGeneralProperties();
            try {
            	foreach (string propertyName in PartSizePortProperties)
                {
                    if (port.PropertyNames.Contains(propertyName))
                    {
                        PartPortProperty itemPPP = new PartPortProperty(port.GetPropertyDesc(propertyName));
                        itemPPP.PropertyValue = port[propertyName];
                        itemPPP.PortName = port.Name;
                        if(propertyName == HelperUtils.NominalDiameter)
                        {
                            itemPPP.IsRequired = true;
                        }
                        if (propertyName == HelperUtils.OuterDiameter && partType != "BoltSet")
                        {
                            itemPPP.IsRequired = true;
                        }
                        
                        if((propertyName == HelperUtils.EngagementLength) || 
                        	(propertyName == HelperUtils.FlangeThickness) )
                        {
                        	itemPPP.IsReadOnly = false;
                        }
                        portSizeProperties.Add(propertyName, itemPPP);
                	}
                }
            }
            catch{}
            return portSizeProperties;
        }
        
        /// <summary>
        /// Extension method for the custom family view. It takes user-added properties that are not
        /// custom size properties, so together with getPartSizeCustomProperties every added
        /// property falls into exactly one of the two lists.
        /// </summary>
        public static OrderedKeyValueCollection<string, PartPortProperty> getPartFamilyCustomProperties(this Part part)
        {
        	if (part == null) {return null;}
        	OrderedKeyValueCollection<string, PartPortProperty> item_OKVC = new OrderedKeyValueCollection<string, PartPortProperty>();
    		try {
                for (int i = 0; i < part.PropertyNames.Count; i++)
                {
                    string propertyName = part.PropertyNames[i];
              	
            		PartPortProperty itemPPP = new PartPortProperty(part.GetPropertyDesc(propertyName));
            		if(itemPPP.IsAdded && !part.CustomPartSizePropertyNames.Contains(itemPPP.Name))
					{
						
						// A value is copied only when it is non-null and its string form is not
						// empty; otherwise the wrapper keeps whatever value it got from its
						// descriptor.
						if((part[propertyName] != null) && (!string.IsNullOrEmpty(part[propertyName].ToString())) )
                        {
                            itemPPP.PropertyValue = part[propertyName];
                        }
            			// Keyed by the descriptor's Name rather than the loop's propertyName; the
            			// two differ only if the descriptor renames the property.
            			item_OKVC.Add(itemPPP.Name, itemPPP);
            		}
            	}
    		}
    		catch{}
        	return item_OKVC;
        }

        /// <summary>
        /// Counterpart of getPartFamilyCustomProperties: it keeps user-added properties whose names
        /// appear among the part's custom size property names.
        /// </summary>
        public static OrderedKeyValueCollection<string, PartPortProperty> getPartSizeCustomProperties(this Part part)
        {
        	if (part == null) {return null;}
        	OrderedKeyValueCollection<string, PartPortProperty> item_OKVC = new OrderedKeyValueCollection<string, PartPortProperty>();
    		try {
                for (int i = 0; i < part.PropertyNames.Count; i++)
                {
                    string propertyName = part.PropertyNames[i];
            		PartPortProperty itemPPP = new PartPortProperty(part.GetPropertyDesc(propertyName));

					if(itemPPP.IsAdded && part.CustomPartSizePropertyNames.Contains(itemPPP.Name))
					{
						
						if((part[propertyName] != null) && (!string.IsNullOrEmpty(part[propertyName].ToString())) )
                        {
                            itemPPP.PropertyValue = part[propertyName];
                        }
            			item_OKVC.Add(itemPPP.Name, itemPPP);
            		}
            	}
    		}
    		catch{}
        	return item_OKVC;
        }
        
        /// <summary>
        /// Two passes over fixed name lists: piping size names first, then the additional size
        /// names, so the result order follows those lists. The first pass drops user-added
        /// properties; the second does not check that flag.
        /// </summary>
        public static OrderedKeyValueCollection<string, PartPortProperty> getPartSizePipingProperties(Part part)
        {
        	if (part == null) {return null;}
        	OrderedKeyValueCollection<string, PartPortProperty> item_OKVC = new OrderedKeyValueCollection<string, PartPortProperty>();
    		try {
                foreach (string propertyName in PartSizePipingProperties)
                {
                    if (part.PropertyNames.Contains(propertyName))
                    {
                        PartPortProperty itemPPP = new PartPortProperty(part.GetPropertyDesc(propertyName));
                        itemPPP.PropertyValue = part[propertyName];
                        // The size long description is the one required piping size field.
                        if(propertyName == HelperUtils.PartSizeLongDesc)
                        {
                            itemPPP.IsRequired = true;
                        }
						if(!itemPPP.IsAdded)
						{
                           item_OKVC.Add(propertyName, itemPPP);
						}
            		}
            	}
                
	            foreach (string propertyName in SizeAdditionalProperties)
                {
                    if (part.PropertyNames.Contains(propertyName))
                    {
                        PartPortProperty itemPPP = new PartPortProperty(part.GetPropertyDesc(propertyName));
                        itemPPP.PropertyValue = part[propertyName];
                        // BLK-domain actuators skip their height and width. These two values are
                        // dropped even though the wrapper was already built and its value read.
                        if ((propertyName == HelperUtils.ActuatorHeight || 
                             propertyName == HelperUtils.ActuatorWidth) &&
                             part.PartType == "ValveActuator" && 
                             part.Geometry.Domain == "BLK")
                        {
                            continue;
                        }
                        item_OKVC.Add(propertyName, itemPPP);
            		}
            	}
    		}
    		catch{}
        	return item_OKVC;
        }
        
        /// <summary>
        /// Wraps the part in a parameter collection and refreshes each geometry parameter's type
        /// before returning it. A null part gives null.
        /// </summary>
        public static PartParameterPropertiesKeyValueCollection getPartGeos(Part part)
        {
        	if (part == null) {return null;}
        	PartParameterPropertiesKeyValueCollection collisionGeos = new PartParameterPropertiesKeyValueCollection(part);
			if(collisionGeos == null) 
				return null;
			collisionGeos.UpdateGeometryParamType();
            return collisionGeos;
        }
        /// <summary>
        /// Builds the editable parameters of a part's parametric geometry from the content
        /// adapter's metadata. It returns null when no metadata can be found, and an empty
        /// collection if an exception occurs, for example with a null adapter.
        /// </summary>
        public static OrderedKeyValueCollection<string, PartPortProperty> getPartSizeParamProperties(PnP3dContentAdapter adapter, Part part)
        {
            if (part == null) { return null; }
            OrderedKeyValueCollection<string, PartPortProperty> item_OKVC = new OrderedKeyValueCollection<string, PartPortProperty>();
            try {
                PnP3dACPScript metaData = adapter.getMetaData(part);
                if (metaData == null)
                {
                    // Fallback for parts with an actuator type: the geometry name's last three
                    // characters are replaced with "000", so "ABC123" becomes "ABC000", and that
                    // name is looked up instead. A name shorter than three characters throws, and
                    // the catch returns an empty collection.
                    if (part.PropertyNames.Contains(HelperUtils.ActuatorType) && part[HelperUtils.ActuatorType] != null)
                    {
                        string  partgeoname = part.Geometry.Name;
                        string newpartgeoname = partgeoname.Substring(0, partgeoname.Length - 3) + "000";
                        // Only the ACP adapter can look up metadata by name, so any other adapter
                        // ends the fallback with null.
                        if (!(adapter is PnP3dACPAdapter))
                            return null;
                        metaData = ((PnP3dACPAdapter)adapter).getMetaData(newpartgeoname);
                    }
                    if (metaData == null)
                        return null;

                }
                foreach (PnP3dACPParam param in metaData.Params)
                {
                    // Each parameter is a required string part parameter, initialised to its
                    // metadata default. It counts as a unit property when its type string contains
                    // "LENGTH".
                    PartPortProperty paraPPP = new PartPortProperty(param.ParamName, typeof(string), false, false, false, param.LongTip);
                    paraPPP.PropertyValue = param.DefaultValue;
                    paraPPP.IsUnitProperty = param.ParamType.Contains("LENGTH") ? true : false;
                    paraPPP.IsRequired = true;
                    paraPPP.IsPartParameter = true;
                    item_OKVC.Add(param.ParamName, paraPPP);
                }
                // The part's stored geometry values overwrite the defaults, but only for keys that
                // are already parameters; keys with no matching parameter are ignored.
                foreach (KeyValuePair<string, string> item in adapter.getPartGeometryData(part))
                { 
                    if(item_OKVC.Contains(item.Key))
                    {
                        item_OKVC[item.Key].PropertyValue = item.Value;
                    }
                }
            }
            catch (Exception) { }
            return item_OKVC;
        }

        /// <summary>
        /// Picks the content adapter registered for the part's geometry domain. Returns null when
        /// there is no content manager or the domain is empty, and on any exception, including a
        /// null part or geometry.
        /// </summary>
        public static PnP3dContentAdapter getContentAdapter(Part part)
        {
            try {
                PnP3dContentManager contentMgr = PnP3dContentManager.getContentManager();
                if (contentMgr == null)
                {
                    return null;
                }
                string domainname = part.Geometry.Domain;
                if(string.IsNullOrEmpty(domainname))
                {
                    return null;
                }
                PnP3dContentAdapter contentAdapter = contentMgr.findAdapterByContentDomain(domainname);
                return contentAdapter;
            }
            catch{}
            return null;
        }

        /// <summary>
        /// BLK-domain actuators get a preview image and all other domains get a sizing image.
        /// Without an adapter, for example with a null part, the result is null.
        /// </summary>
        public static System.Drawing.Bitmap getValveSizePreviewImg(Part actuator_part)
        {
            PnP3dContentAdapter contentAdapter = getContentAdapter(actuator_part);
            if (contentAdapter == null)
            {
                return null;
            }

            if(actuator_part.Geometry.Domain == "BLK")
            {
                return contentAdapter.getPreviewImage(actuator_part);
            }
            else
            {
                return contentAdapter.getSizingImage(actuator_part);
            }
     
        }

        /// <summary>
        /// Folds one property across all ports into a single display value. The port name always
        /// shows the "all ports" text. Otherwise the first port's value is compared with each later
        /// one by Equals, and the first mismatch gives the "varies" text. Example: 100, 100, 150
        /// gives "varies"; 100, 100, 100 gives 100. The list must be non-empty and every port must
        /// have the property.
        /// </summary>
        public static object GetValueByPropNameForAllPorts(OrderedKeyValueCollection<string, PortPropertiesKeyValueCollection> list, string propName)
        {
            if(propName == HelperUtils.PortName)
            {
                return Properties.Resources.IDS_CP_ALL_PORTS;
            }
            object value = list[0][propName].PropertyValue;
            for (int i = 1; i < list.Count; i++)
            {
                PartPortProperty item = list[i][propName];
                object value2 =  item.PropertyValue;
                if (!value.Equals(value2)) 
                { 
                    value = Properties.Resources.IDS_VARIES;
                    break; 
                }
            }
            return value;
        }

        /// <summary>
        /// Converts each value with 'as'. Values that are not PortPropertiesKeyValueCollection
        /// become null entries, and the other overload then reads from those entries.
        /// </summary>
        public static object GetValueByPropNameForAllPorts(OrderedKeyValueCollection<string, PortNonGeneralProperties> list, string propName)
        {
            OrderedKeyValueCollection<string, PortPropertiesKeyValueCollection> pPropsCollection = new OrderedKeyValueCollection<string, PortPropertiesKeyValueCollection>();
            foreach(string id in list.Keys)
            {
                PortPropertiesKeyValueCollection tempcollection = list[id] as PortPropertiesKeyValueCollection;
                pPropsCollection.Add(id, tempcollection);
            }
            return GetValueByPropNameForAllPorts(pPropsCollection, propName);
        }

        /// <summary>
        /// Prefers the catalog family id and falls back to the part family id when the catalog id
        /// is empty or reading it throws. For a valve, a non-empty valve body family id overrides
        /// both. Convert.ToString turns a null body id into an empty string, so the earlier result
        /// stays.
        /// </summary>
        public static string GetPartCatalogFamilyId(Part part)
        {
            if (part == null) { return null; }
            string catalogfamilyid = string.Empty;
            try {
                catalogfamilyid = part[HelperUtils.CatalogPartFamilyId].ToString();
                if (string.IsNullOrEmpty(catalogfamilyid))
                {
                    catalogfamilyid = part[HelperUtils.PartFamilyId].ToString();
                }
            }
            catch { catalogfamilyid = part[HelperUtils.PartFamilyId].ToString(); }
            if (part.PartType == HelperUtils.Valve)
            {
              string valvebodyfamilyid = Convert.ToString(part[HelperUtils.ValveBodyFamilyId]);
                if (!string.IsNullOrEmpty(valvebodyfamilyid))
                {
                    catalogfamilyid = valvebodyfamilyid;
                }
            }
            return catalogfamilyid;
        }

        /// <summary>
        /// A valve that has a body family id is reported under the ValveBody class; every other
        /// part keeps the class name it was given.
        /// </summary>
        public static string GetPartCatalogClassName(Part part,string originClassName)
        {
            if(part.PartType == PnP3dCustomControlLibrary.HelperUtils.Valve)
            {
              string valvebodyfamilyid = Convert.ToString(part[PnP3dCustomControlLibrary.HelperUtils.ValveBodyFamilyId]);
                if (!string.IsNullOrEmpty(valvebodyfamilyid))
                {
                    return PnP3dCustomControlLibrary.HelperUtils.ValveBody;
                }
            }
            return originClassName;
        }

        /// <summary>
        /// Returns the distinct part types in first-seen order, for example valve, pipe, valve
        /// gives [valve, pipe]. A null or empty input gives an empty list, never null.
        /// </summary>
        public static ArrayList GetSelectedPartTypes(ArrayList parts)
        {
			ArrayList selectedpart_types = new ArrayList();
			if (parts == null || parts.Count == 0)
			{
				return selectedpart_types;
			}
			
			if (parts is ArrayList)
			{
				IEnumerator enumtors = (parts as ArrayList).GetEnumerator();
				while(enumtors.MoveNext())
				{
					Part item = enumtors.Current as Part;
					if(!selectedpart_types.Contains(item.PartType))
					{
						selectedpart_types.Add(item.PartType);
					}
				}
				return selectedpart_types;
			}
			return selectedpart_types;
        }

        /// <summary>
        /// getParts returns null for an empty collection, and the overload above turns that into an
        /// empty list.
        /// </summary>
        public static ArrayList GetSelectedPartTypes(PartCollection parts)
		{
        	return GetSelectedPartTypes(getParts(parts));
		}

        /// <summary>
        /// Copies the collection into an ArrayList. The result is null, not an empty list, when the
        /// input is null or empty.
        /// </summary>
        public static ArrayList getParts(PartCollection parts)
        {
            ArrayList mparts = new ArrayList();
			if(parts == null || parts.Count == 0)
			{
				return null;
			}
			foreach(Part part in parts)
			{
				mparts.Add(part);
			}
             	
            return mparts;
        }

        /// <summary>
        /// Lists the operator descriptions a valve may use. The actuator currently assigned through
        /// ActuatorPartSizeId comes first. Then come the actuators of map entries whose nominal
        /// diameter range covers the part. Descriptions are trimmed, and later ones are skipped
        /// when a trimmed duplicate is already present.
        /// </summary>
        public static List<string> GetSpecAvailableValveOperators(PartsRepository.PartsRepository repo, Part part)
        {
			List<string> availableOperatorsDescs = new List<string>();

            if (part.PropertyNames.Contains(PnP3dCustomControlLibrary.HelperUtils.ActuatorPartSizeId))
            {
                string partguid = part[PnP3dCustomControlLibrary.HelperUtils.ActuatorPartSizeId].ToString();
                if (!string.IsNullOrEmpty(partguid))
                {
                    PartsRepository.Part actuatorPart = repo.FindPart(partguid);
                    if (actuatorPart != null)
                    {
                        string actuatorPartDessc = actuatorPart[PnP3dCustomControlLibrary.HelperUtils.PartSizeLongDesc].ToString();
                        availableOperatorsDescs.Add(actuatorPartDessc.Trim());
                    }
                }
            }
			PartsRepository.ValveActuatorMapEntry[] entries = GetSpecValveActuatorMapEntries(repo, part);
			if (entries == null)
			{
				return availableOperatorsDescs;
			}
			
			foreach (PartsRepository.ValveActuatorMapEntry entry in entries)
			{
				// Both range ends are inclusive. With ND 4 and entries 2–6 and 4–8 both match,
				// while 6–10 does not.
				if (part.NominalDiameter.CompareTo(entry.NdFrom) >= 0)
				{
					if (part.NominalDiameter.CompareTo(entry.NdTo) <= 0)
					{
						PartsRepository.Part actuatorPart = repo.FindPart(entry.ActuatorSizeRecordId);
                        if (actuatorPart != null && actuatorPart[PnP3dCustomControlLibrary.HelperUtils.PartSizeLongDesc] != null)
                        {
                            object obj = actuatorPart[PnP3dCustomControlLibrary.HelperUtils.PartSizeLongDesc];
                            if (!availableOperatorsDescs.Contains(obj.ToString().Trim()))
                            {
                                availableOperatorsDescs.Add(obj.ToString().Trim());
                            }
                        }
					}
				}
			}
            return availableOperatorsDescs;
        }

		/// <summary>
		/// Map entries are keyed by the valve body family id, read as a Guid. The result is null
		/// when that property is missing, null or Guid.Empty, or when reading or selecting throws.
		/// </summary>
		public static PartsRepository.ValveActuatorMapEntry[] GetSpecValveActuatorMapEntries(PartsRepository.PartsRepository repo, Part part)
		{
			if(!part.PropertyNames.Contains(PnP3dCustomControlLibrary.HelperUtils.ValveBodyFamilyId))
			{
				return null;
			}

			Guid mapId = Guid.Empty;
			
			try
			{
				if (part[PnP3dCustomControlLibrary.HelperUtils.ValveBodyFamilyId] == null)
				{
					return null;
				}
				
				// The cast needs a boxed Guid. A value stored as a string throws here, the catch
				// swallows the exception, and the method returns null.
				mapId = (Guid)part[PnP3dCustomControlLibrary.HelperUtils.ValveBodyFamilyId];
				
				if (mapId.Equals(Guid.Empty))
				{
                    return null;
                }
				
                return repo.SelectValveActuatorMapEntries(mapId);
			}
            catch{}
            return null;
		}

        /// <summary>
        /// Returns the assigned actuator's long description only if that description is among the
        /// valve's available operators. Otherwise, and when the part, the actuator id or the
        /// actuator cannot be found, it returns null.
        /// </summary>
        public static object GetSpecValveDefaultOperator(PartsRepository.PartsRepository repo, string partguid)
        {
            PartsRepository.Part part = repo.FindPart(partguid);
            if (part == null)
            {
                return null;
            }

            if (!part.PropertyNames.Contains(PnP3dCustomControlLibrary.HelperUtils.ActuatorPartSizeId) ||
                part[PnP3dCustomControlLibrary.HelperUtils.ActuatorPartSizeId] == null ||
                part[PnP3dCustomControlLibrary.HelperUtils.ActuatorPartSizeId].ToString() == string.Empty)
            {
                return null;
            }

            PartsRepository.Part actuator = repo.FindPart(part[PnP3dCustomControlLibrary.HelperUtils.ActuatorPartSizeId].ToString());
            if (actuator == null)
            {
                return null;
            }
            List<string> availableOperatrs = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.PartHelper.GetSpecAvailableValveOperators(repo, part);
            // Contains<object> compares the raw stored value with trimmed strings, so it matches
            // only a string value that has no surrounding whitespace.
            if (availableOperatrs.Contains<object>(actuator[PnP3dCustomControlLibrary.HelperUtils.PartSizeLongDesc]))
            {
                return actuator[PnP3dCustomControlLibrary.HelperUtils.PartSizeLongDesc];
            }
            return null;
        }

        /// <summary>
        /// Finds the operator for a catalog valve. Map entries come from the valve's family id,
        /// which must parse as a Guid, and Helper filters them by the valve's nominal diameter. No
        /// match gives an empty string, several matches give "varies", and a single match gives
        /// that actuator's long description.
        /// </summary>
        public static string GetCatalogValveOperatorFromMapping(PartsRepository.PartsRepository repo,PartsRepository.Part catalog_valve_part)
        {
			if (repo == null)
			{
				return string.Empty;
			}
			string curBodyFamily = catalog_valve_part[PnP3dCustomControlLibrary.HelperUtils.PartFamilyId].ToString();
			List<PartsRepository.ValveActuatorMapEntry> originMatchValveActuatorMapEntries = repo.SelectValveActuatorMapEntries(new Guid(curBodyFamily)).ToList();
			PartsRepository.Part[] matchActuatorParts = Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Helper.GetMatchActuatorsForVavle(repo, catalog_valve_part[PnP3dCustomControlLibrary.HelperUtils.NominalDiameter].ToString(), originMatchValveActuatorMapEntries);

			if (matchActuatorParts == null || matchActuatorParts.Length == 0)
			{
				return string.Empty;
			}
			
			if (matchActuatorParts.Length > 1)
			{
				return Properties.Resources.IDS_VARIES;
			}
			
			if (matchActuatorParts.Length == 1)
			{
				PartsRepository.Part actuatorPart = matchActuatorParts[0];				
				return actuatorPart[PnP3dCustomControlLibrary.HelperUtils.PartSizeLongDesc].ToString();
			}
			return string.Empty;
        }
    }
}
