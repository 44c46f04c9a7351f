/*
 * Builds one validation detail that lists each mapped property whose value differs between a P&ID
 * object and its linked 3D object. The model row comes from ModelGroupId when set, and otherwise
 * from the error's ObjectId. The P&ID/3D property pairs come from the interop mapping for the P&ID
 * class, and only pairs whose 3D property exists on the model row are compared. Size is compared
 * through the size and diameter readers without regard to case; other properties are compared
 * exactly through GetProperties. Each difference appends one formatted line to HelperString, and
 * an exception makes Details return null.
 */
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using System.Collections.Specialized;
using static Module1;

namespace Autodesk.ProcessPower.Interop
{
    public partial class MismatchedPropsError : DrawingError
    {
        /// <summary>
        /// The P&amp;ID row being compared; it also supplies the drawing name in the message
        /// header.
        /// </summary>
        private int pidRowId;

        public int PidRowId
        {
            get { return pidRowId; }
            set { pidRowId = value; }
        }

        /// <summary>
        /// -1 means unset, and Details then falls back to the row of the error's ObjectId.
        /// </summary>
        private int group3dId = -1;

        public int ModelGroupId
        {
            set { group3dId = value; }
            get { return group3dId; }
        }

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                try
                {
                    LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();
                    Assert(details);
                    ValidationDetail detail = new ValidationDetail();
                    Assert(detail);

                    detail.Field = ResourceString(ValidationResourceType.PIDPROPNAME);
                    detail.Value = ResourceString(ValidationResourceType.MISMATCHEDPROPS);

                    DataLinksManager modelLinksManager = PnP3dInterop.Get3dLinksManager();
                    DataLinksManager pidLinksManager = PnP3dInterop.GetPIDLinksManager();

                    Assert(modelLinksManager);
                    Assert(pidLinksManager);

                    int modelRowId;
                    // For example, ModelGroupId 42 uses row 42 directly, while leaving it at -1
                    // looks up the row from ObjectId.
                    if (group3dId != -1)
                    {
                        modelRowId = group3dId;
                    }
                    else
                    {
                        PpObjectId modelId = ObjectId;
                        modelRowId = modelLinksManager.FindAcPpRowId(modelId);
                    }
                    
                    //get 3d errorobject info
                    string modelClassName = modelLinksManager.GetObjectClassname(modelRowId);
                    string modelClassDisplayName = RuleUtils.Get3dClassDisplayName(modelClassName);
                    // Get3dClassDisplayName returns null after an exception, so the raw class name
                    // stands in.
                    if (string.IsNullOrEmpty(modelClassDisplayName))
                    {
                        modelClassDisplayName = modelClassName;
                    }
                    string modelTag = PnP3dInteropValidate.Get3DTagByRowId(modelRowId);

                    // The drawing name is taken from the P&ID row through the P&ID links manager.
                    string modelDrawingName = PnP3dInteropValidate.DrawingNameFromRowId(PidRowId, pidLinksManager);
                    // The header line is followed by a blank line, and each mismatch entry is
                    // appended after it.
                    detail.HelperString = string.Format(ResourceString(ValidationResourceType.MISMATCHINGPROPS1), modelDrawingName);
                    detail.HelperString += System.Environment.NewLine;
                    detail.HelperString += System.Environment.NewLine;

                    StringCollection modelPropNames = new StringCollection();
                    StringCollection modelPropDisplayNames = new StringCollection();
                    Assert(modelPropDisplayNames);
                    Assert(modelPropNames);
                    // These are parallel collections: a 3D property name and its display name
                    // share an index, which labels each mismatch below.
                    PnP3dInterop.Get3dPropertiesForClass(modelClassName, modelPropNames, modelPropDisplayNames);

                    PnP3dInteropMapping propMap = PnP3dInteropMapping.GetInteropMapping();
                    Assert(propMap);

                    string pidClassName = pidLinksManager.GetObjectClassname(pidRowId);
                    StringCollection pidProps = new StringCollection();
                    StringCollection modelProps = new StringCollection();
                    Assert(pidProps);
                    Assert(modelProps);
                    // These are filled in parallel: pidProps[i] maps to modelProps[i] for the
                    // given P&ID class.
                    propMap.GetMappedProperties(pidClassName, pidProps, modelProps);
           
                    //compare the matched properties values
                    StringCollection pidPropValues = new StringCollection();
                    StringCollection modelPropValues = new StringCollection();
                    foreach (string pidProp in pidProps)
                    {
                        // The partner is found by the P&ID name's first position, so a repeated
                        // P&ID name always pairs with its first 3D property.
                        string modelProp = modelProps[pidProps.IndexOf(pidProp)];
                        
                        // A pair whose 3D property is absent on the model row is skipped and adds
                        // no line.
                        if (!modelLinksManager.HasProperty(modelRowId, modelProp))
                        {
                            continue;
                        }
                       
                        // The one-item request collections are reused for every pair, so they are
                        // emptied first.
                        pidPropValues.Clear();
                        modelPropValues.Clear();

                        // A case-insensitive name test, so "size" or "SIZE" also takes this
                        // branch. Here the P&ID size string is compared with the 3D nominal
                        // diameter without regard to case, and null counts as empty, so two
                        // missing values count as equal.
                        if (string.Compare(pidProp, "Size", true)==0)
                        {
                            string nd = null;
                            string pidValue = PnP3dInterop.GetPIDSize(pidRowId, out nd);
                            string modelValue = PnP3dInterop.Get3dNominalDiameter(modelRowId);

                            if (pidValue == null)
                            {
                                pidValue = string.Empty;
                            }
                            if (modelValue == null)
                            {
                                modelValue = string.Empty;
                            }
                            if (string.Compare(pidValue, modelValue, true)==0)
                            {
                                continue;
                            }
                            string propName = ResourceString(ValidationResourceType.PIDSIZENAME);
                            // Size values are printed as they are, so an empty one shows blank
                            // rather than "?".
                            string mismatcheditm = string.Format(ResourceString(ValidationResourceType.MISMATCHINGPROPS2), propName, pidValue, modelValue);
                            detail.HelperString += mismatcheditm;
                           
                        }
                        else
                        {
                            // modelPropValues carries the P&ID property name and pidPropValues the
                            // 3D name; each is then passed to the links manager of its own side.
                            modelPropValues.Add(pidProp);
                            pidPropValues.Add(modelProp);

                            StringCollection pidValues = pidLinksManager.GetProperties(pidRowId, modelPropValues, true);
                            StringCollection modelValues = modelLinksManager.GetProperties(modelRowId, pidPropValues, true);
                            // If either side returns no value, the pair is skipped.
                            if (pidValues.Count == 0 || modelValues.Count == 0)
                            {
                                continue;
                            }
                            string modelValue = modelValues[0];
                            string pidValue = pidValues[0];

                            // An exact, case-sensitive comparison, unlike the Size branch.
                            if (string.Compare(pidValue, modelValue) == 0)
                            {
                                continue;
                            }
                            // If modelProp is not among the class's 3D property names, IndexOf
                            // gives -1 and the indexer throws, so Details returns null.
                            string propName = modelPropDisplayNames[modelPropNames.IndexOf(modelProp)];
                            if (string.IsNullOrEmpty(propName))
                            {
                                propName = modelProp;
                            }

                            // An empty value is shown as "?", so a P&ID "150" against an empty 3D
                            // value is listed as "150" and "?".
                            if (string.IsNullOrEmpty(modelValue))
                            {
                                modelValue = "?";
                            }
                            else
                            {
                                modelValue = modelValues[0];
                            }
                            if (string.IsNullOrEmpty(pidValue))
                            {
                                pidValue = "?";
                            }
                            else
                            {
                                pidValue = pidValues[0];
                            }
                            string mismatcheditm = string.Format(ResourceString(ValidationResourceType.MISMATCHINGPROPS2), propName, pidValue, modelValue);
                            detail.HelperString += mismatcheditm;
                        }
                    }

                    details.AddLast(detail);
                    return details;

                }
                catch (Exception ex)
                {
                }
                // Reached only after an exception was caught.
                return null;
            }

        }

    }
}
