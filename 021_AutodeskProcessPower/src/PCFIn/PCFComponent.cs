/*
 * Wraps a single piping component model read from PCF input, giving it a numeric id and a weld
 * connection type, and answers many classification questions about it. Ids come from a static
 * counter shared by every instance; it advances when an instance is built from a component or when
 * AssignNewId runs, while copying keeps the source id and clones the model. The connection-point
 * getters rebuild fresh lists from the model on each access and fall back to empty lists when an
 * exception occurs. Most predicates first match Model.ClassName, ignoring case, and then search
 * the DESCRIPTION or SKEY attribute for a keyword, so they need a non-null Model.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.PCFIn
{
    /// <summary>
    /// Marked serializable, and Id is written as an XML attribute, so instances can round-trip
    /// through XmlSerializer; the parameterless constructor exists for that path.
    /// </summary>
    [Serializable]
    public class PCFComponent
    {
        /// <summary>
        /// The wrapped component that every predicate and getter reads; it is public and can be
        /// replaced directly or through the indexer.
        /// </summary>
        public Component Model;
        [XmlAttribute]
        public long Id { get; set; }
        /// <summary>
        /// Shared by all instances and pre-incremented before use, so the first id handed out is 1;
        /// an instance built with the parameterless constructor keeps Id 0 until AssignNewId is
        /// called.
        /// </summary>
        protected static long CurrentId;
        public ConnectionType WeldConnectionType { get; set; }

        public PCFComponent()
        {
        }
        
        /// <summary>
        /// Each call takes the next id from the shared counter, so two wrappers around the same
        /// component still get different ids.
        /// </summary>
        public PCFComponent(Component component)
        {
            if (component == null)
            {
                throw new ArgumentNullException();
            }
            Id = ++CurrentId;
            Model = component;
            WeldConnectionType = ConnectionType.Undefined;
        }

        /// <summary>
        /// Copy constructor: the id and weld type are copied unchanged, and the model is replaced
        /// by Model.Clone(), so edits to the copy's model do not reach the source. A null Model in
        /// the source throws here.
        /// </summary>
        public PCFComponent(PCFComponent pcfc)
        {
            if (pcfc == null)
            {
                throw new ArgumentNullException();
            }
            Id = pcfc.Id;
            Model = pcfc.Model.Clone();
            WeldConnectionType = pcfc.WeldConnectionType;
        }

        /// <summary>
        /// Gives a copy made by Clone or the copy constructor an id of its own, because both copies
        /// otherwise report the same Id.
        /// </summary>
        public void AssignNewId()
        {
            this.Id = ++CurrentId;
        }

        /// <summary>
        /// Excluded from XML because the same data is already serialized through Model. Only
        /// ModelType.Model maps to storage; Symbol reads as null and writes to it are dropped. Any
        /// other value throws ArgumentOutOfRangeException on get but IndexOutOfRangeException on
        /// set.
        /// </summary>
        [XmlIgnore]
        public Component this[ModelType type]
        {
            get
            {
                switch (type)
                {
                    case ModelType.Model:
                        return this.Model;
                    case ModelType.Symbol:
                        return null;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            set
            {
                switch (type)
                {
                    case ModelType.Model:
                        this.Model = value;
                        break;
                    case ModelType.Symbol:
                        break;
                    default:
                        throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Returns a deep-model copy that shares this instance's Id; call AssignNewId on the result
        /// if it must be told apart.
        /// </summary>
        public PCFComponent Clone()
        {
            return new PCFComponent(this);
        }

        /// <summary>
        /// Copies the model's connection points into a new list. Only when the model's dynamic
        /// point count differs from the count of the list built by DynamicConnectionIsoPoints does
        /// it drop points. In that case, for each dynamic point missing from that list, it removes
        /// the first connection point with the same Point and Name. Any exception leaves the list
        /// as built so far.
        /// </summary>
        public List<IsoPoint3d> ConnectionIsoPoints
        {
            get
            {
                List<IsoPoint3d> isoPoints = new List<IsoPoint3d>();
                try
                {
                    if (Model != null && Model.ConnectionPoints != null)
                    {
                        //for some position connection points
                        List<IsoPoint3d> isos = DynamicConnectionIsoPoints;
                        if (isos != null && Model.ConnectionPoints != null && Model.DynamicConnectionPoints.Count != isos.Count())
                        {
                            isoPoints = Model.ConnectionPoints.ToList<IsoPoint3d>();
                            // Each excluded dynamic point removes at most one entry, because the
                            // inner loop stops at the first match.
                            foreach (IsoPoint3d dynIso in Model.DynamicConnectionPoints.Except(isos))
                            {
                                for(int i = 0; i < isoPoints.Count; ++i)
                                {
                                    IsoPoint3d iso = isoPoints[i];
                                    if(iso.Point == dynIso.Point && iso.Name == dynIso.Name)
                                    {
                                        isoPoints.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            isoPoints = Model.ConnectionPoints.ToList<IsoPoint3d>();
                        }
                    }
                    return isoPoints;
                }
                catch (Exception)
                {
                }
                return isoPoints;
            }
        }

        /// <summary>
        /// Copies Model.DynamicConnectionPoints into a new list in the same order; a null model or
        /// a null dynamic list gives an empty list.
        /// </summary>
        public List<IsoPoint3d> DynamicConnectionIsoPoints
        {
            get
            {
                List<IsoPoint3d> isoPoints = new List<IsoPoint3d>();
                try
                {
                    if (Model != null && Model.DynamicConnectionPoints != null)
                    {
                        foreach (var isoPoint3D in Model.DynamicConnectionPoints)
                        {
                            isoPoints.Add(isoPoint3D);
                        }
                    }
                    return isoPoints;
                }
                catch (Exception)
                {
                }
                return isoPoints;
            }
        }

        /// <summary>
        /// Positions only, projected from ConnectionIsoPoints; the whole chain is rebuilt on each
        /// read, so callers that index it several times pay for several rebuilds.
        /// </summary>
        public List<Point3d> ConnectionPoints
        {
            get
            {
                try
                {
                    return ConnectionIsoPoints.Select(p => p.Point).ToList();
                }
                catch (Exception)
                {
                }
                return new List<Point3d>();
            }
        }

        /// <summary>
        /// Positions of the dynamic points in model order, or an empty list when they cannot be
        /// read.
        /// </summary>
        public List<Point3d> DynamicConnectionPoints
        {
            get
            {
                try
                {
                    return DynamicConnectionIsoPoints.Select(p => p.Point).ToList();
                }
                catch (Exception)
                {
                }
                return new List<Point3d>();
            }
        }

        /// <summary>
        /// Gives the id and the runtime type of the model, for example "Id = 5 [Pipe]"; with a null
        /// model the brackets are empty.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Id = {0} [{1}]", Id, Model?.GetType().Name);
        }

        /// <summary>
        /// True for any of the three weld class names, compared with ordinal case-insensitive
        /// matching, so "fieldweld" also counts.
        /// </summary>
        public bool BeWeld()
        {
            if (0 == String.Compare(Model.ClassName, "WELD", StringComparison.OrdinalIgnoreCase)
                || 0 == String.Compare(Model.ClassName, "FieldFitWeld", StringComparison.OrdinalIgnoreCase)
                || 0 == String.Compare(Model.ClassName, "FieldWeld", StringComparison.OrdinalIgnoreCase)
                )
            {
                return true;
            }
            return false;
        }

        public bool BeGasket()
        {
            if (0 == String.Compare(Model.ClassName, "GASKET", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        public bool BeStubEnd()
        {
            if (0 == String.Compare(Model.ClassName, "LAPJOINT-STUBEND", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires a stub end whose DESCRIPTION contains "COLLAR" in any case; a missing or empty
        /// description gives false.
        /// </summary>
        public bool BeCollarTypeStubEnd()
        {
            bool result = false;
            if (BeStubEnd())
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description))
                {
                    if (description.ToUpper().Contains("COLLAR"))
                    {
                        result = true;
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// A clamp is a coupling whose SKEY equals "COCL" in any case; the SKEY must match as a
        /// whole, not as a substring.
        /// </summary>
        public bool BeClamp()
        {
            if (Model.ClassName.ToLower() == "coupling")
            {
                string skey = Model.Attributes["SKEY"];
                if (!String.IsNullOrEmpty(skey) && skey.ToUpper() == "COCL")
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Needs class VALVE and SKEY exactly "VYFL", and a description containing "WFR" or
        /// "WAFER". BeLugValve shares the first two tests, so a description with both "WAFER" and
        /// "LUG" makes both methods return true.
        /// </summary>
        public bool BeWaferValve()
        {
            if (0 != String.Compare(Model.ClassName, "VALVE", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string skey = Model.Attributes["SKEY"];
            if (String.IsNullOrEmpty(skey) || skey.ToUpper() != "VYFL")
            {
                return false;
            }
            string description = Model.Attributes["DESCRIPTION"];
            if (!String.IsNullOrEmpty(description)
                && (description.ToUpper().Contains("WFR")
                || description.ToUpper().Contains("WAFER")))
            {
                return true;
            }
            return false;
        }

        public bool BeLugValve()
        {
            if (0 != String.Compare(Model.ClassName, "VALVE", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string skey = Model.Attributes["SKEY"];
            if (String.IsNullOrEmpty(skey) || skey.ToUpper() != "VYFL")
            {
                return false;
            }
            string description = Model.Attributes["DESCRIPTION"];
            if (!String.IsNullOrEmpty(description)
                && description.ToUpper().Contains("LUG"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The type tests run first; EndConnection, Connector and Bolt models are then excluded
        /// even if they are also Pipe or Fitting types.
        /// </summary>
        public bool BePipeOrFitting()
        {
            bool b_result = false;
            if (Model is Pipe || Model is Fitting)
            {
                if (!(Model is EndConnection) && !(Model is Connector) && !(Model is Bolt))
                {
                    b_result = true;
                }
            }
            return b_result;
        }

        /// <summary>
        /// The checks run in order and stop at the first hit: a SPECIAL-STATUS value equal to
        /// "EXISTING", a STATUS value equal to "DOTTED-DIMENSIONED", a CONTINUATION key, and, for
        /// bolts only, a BOLT-NOT-ON-MATERIAL-LIST key. Value matches are exact and case-sensitive,
        /// and the key tests need only the key to be present, whatever its value.
        /// </summary>
        public bool BeExistingComponent()
        {
            if (Model == null)
            {
                return false;
            }

            Component component = Model;

            bool isExistingComponent = false;

            // Check for the EXISTING status
            string[] lstAttributeValues = component.Attributes.GetValues("SPECIAL-STATUS");

            if (lstAttributeValues != null)
            {
                isExistingComponent = lstAttributeValues.Contains("EXISTING");
            }

            if (!isExistingComponent)
            {
                lstAttributeValues = component.Attributes.GetValues("STATUS");

                if (lstAttributeValues != null)
                {
                    isExistingComponent = lstAttributeValues.Contains("DOTTED-DIMENSIONED");
                }
            }

            if (!isExistingComponent)
            {
                isExistingComponent = this.GetContinuationStatus(component);
            }
            
            if (!isExistingComponent && component is Bolt)
            {
                isExistingComponent = ((NameValueCollection)component.Attributes).AllKeys.Contains<string>("BOLT-NOT-ON-MATERIAL-LIST");
            }

            return isExistingComponent;
        }

        public bool BeContinuationComponent()
        {
            if (Model == null) { return false; }
            Component component = Model;
            return GetContinuationStatus(component);
        }

        /// <summary>
        /// Only the presence of the key is tested, so a CONTINUATION attribute with any value, even
        /// an empty one, counts.
        /// </summary>
        private bool GetContinuationStatus(Component component)
        {
            return ((NameValueCollection)component.Attributes).AllKeys.Contains<string>("CONTINUATION");
        }

        /// <summary>
        /// IsType("Elbow", "Bend") 
        /// </summary>
        public bool IsType(params string[] types)
        {
            // Substring match in any case against the class name first and then the description,
            // for each type in turn; for example IsType("valve") is true for class "VALVE-3WAY" or
            // for a description such as "BALL VALVE". An empty type string matches everything, and
            // an empty argument list returns false.
            foreach (string type in types)
            {
                if (Model.ClassName.ToLower().Contains(type.ToLower()))
                {
                    return true;
                }
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains(type.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        public bool BendIsElbow()
        {
            if (Model.ClassName.ToLower() == "bend")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("elbow"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests for the phrase "union elbow" in the description of an elbow-class model.
        /// </summary>
        public bool ElbowIsSwage()
        {
            if (Model.ClassName.ToLower() == "elbow")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("union elbow"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CouplingIsNipple()
        {
            if (Model.ClassName.ToLower() == "coupling")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("nipple"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CouplingIsSleeve()
        {
            if (Model.ClassName.ToLower() == "coupling")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("sleeve"))
                {
                    return true;
                }
            }
            return false;
        }
        
        public bool MiscComponentIsBleedRing()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("bleed ring"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool InstrumentIsBleedRing()
        {
            if (Model.ClassName.ToLower() == "instrument")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("bleed ring"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool MiscComponentIsSwagedNipple_Reducer()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("swaged nipple"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool MiscComponentIsFlangeNipple_Flange()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("flange nipple"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool MiscComponentIsAdapter_Coupling()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("adapter"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An olet counts as a half coupling when its description contains "half coupling";
        /// CouplingIsHalfCoupling applies the same phrase to coupling-class models.
        /// </summary>
        public bool OletIsHalfCoupling()
        {
            if (Model.ClassName.ToLower() == "olet")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("half coupling"))
                {
                    return true;
                }
            }

            return false;
        }

        public bool CouplingIsHalfCoupling()
        {
            if (Model.ClassName.ToUpper() == "COUPLING")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("half coupling"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The class name must contain "olet". The description is split on commas and spaces, and
        /// the first token containing "olet" is returned in its original case; for example "BRANCH
        /// OLET, 2IN" gives "OLET". Returns an empty string when nothing matches.
        /// </summary>
        public string GetOletKeyword()
        {
            string keyword = "olet";
            if (Model.ClassName.ToLower().Contains(keyword))
            {
                string des = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(des))
                {
                    // Consecutive separators yield empty tokens, which the IsNullOrEmpty test
                    // skips.
                    string[] keywords = des.Split(new char[] { ',', ' ' });
                    foreach(string k in keywords)
                    {
                        if (!String.IsNullOrEmpty(k)
                            && k.ToLower().Contains(keyword))
                        {
                            return k;
                        }
                    }
                }
            }

            return String.Empty;
        }

        public bool MiscComponentIsSpacerDisk()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("spacer disk"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool TeeIsLateral()
        {
            if (Model.ClassName.ToLower() == "tee")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("lateral"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears mayBeWye and sets it only for a tee that has a non-empty SKEY and a description
        /// containing "wye". An SKEY containing "TY" then decides true at once. Otherwise the
        /// geometry of a three-port fitting decides, and mayBeWye stays true even when the result
        /// is false.
        /// </summary>
        public bool TeeIsWye(ref bool mayBeWye)
        {
            mayBeWye = false;
            if (Model.ClassName.ToLower() == "tee")
            {
                string description = Model.Attributes["DESCRIPTION"];
                string skey = Model.Attributes["SKEY"];
                if (!String.IsNullOrEmpty(description) && !String.IsNullOrEmpty(skey) && description.ToLower().Contains("wye"))
                {
                    mayBeWye = true;
                    if (skey.ToUpper().Contains("TY"))
                    {
                        return true;
                    }
                    ThreePortFitting fitting = Model as ThreePortFitting;

                    if (fitting != null)
                    {
                        // v1, v2 and v3 are unit directions from the center to the start, end and
                        // branch ports, and v4 is the run direction from end to start.
                        var v1 = (fitting.Start.Point - fitting.CenterPoint).GetNormal();
                        var v2 = (fitting.End.Point - fitting.CenterPoint).GetNormal();
                        var v3 = (fitting.Branch1.Point - fitting.CenterPoint).GetNormal();
                        var v4 = (fitting.Start.Point - fitting.End.Point).GetNormal();

                        // bParallel is true only when no two of the three port directions are
                        // parallel, and bPerpendicular is true when the branch is not square to
                        // the run. A plain tee, with start and end opposite and the branch at 90
                        // degrees, fails both tests; a branch at 45 degrees passes the second.
                        bool bParallel = !v1.IsParallelTo(v2) && !v1.IsParallelTo(v3) && !v2.IsParallelTo(v3);
                        bool bPerpendicular = !v3.IsPerpendicularTo(v4);

                        if (bParallel || bPerpendicular)
                        {
                            return true;
                        }
                    }

                }
            }
            return false;
        }

        public bool InstrumentIsOrificePlate()
        {
            if (Model.ClassName.ToLower() == "instrument")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("orifice plate"))
                {
                    return true;
                }
            }

            return false;
        }

        public bool InstrumentIsOrificeFlange()
        {
            if (Model.ClassName.ToLower() == "instrument")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("orifice flange"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches class BEND-TEED, TEE or ELBOW whose description contains both "elbow" and "side
        /// outlet". A TEE whose description also contains "tee" satisfies IsTeeSideOutlet as well.
        /// </summary>
        public bool IsElbowSideOutlet()
        {
            if (Model.ClassName.ToUpper() == "BEND-TEED"
                || Model.ClassName.ToUpper() == "TEE" || Model.ClassName.ToUpper() == "ELBOW")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("elbow") 
                    && description.ToLower().Contains("side outlet"))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsTeeSideOutlet()
        {
            if (Model.ClassName.ToUpper() == "CROSS"
                || Model.ClassName.ToUpper() == "TEE")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("tee") 
                    && description.ToLower().Contains("side outlet"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies to misc-component or coupling classes; the test is a substring match, so
        /// "bushing" also counts.
        /// </summary>
        public bool IsBush()
        {
            if (Model.ClassName.ToLower() == "misc-component" 
                || Model.ClassName.ToLower() == "coupling")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("bush"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The class test is a substring match, so any class name containing "reducer" qualifies
        /// before the description is checked for "INCREASER".
        /// </summary>
        public bool ReducerIsIncreaser_Coupling()
        {
            if (Model.ClassName.ToLower().Contains("reducer"))
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToUpper().Contains("INCREASER"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same class filter as IsBush; any description containing "socket" counts, including
        /// "socket weld".
        /// </summary>
        public bool IsSocket()
        {
            if (Model.ClassName.ToLower() == "misc-component" 
                || Model.ClassName.ToLower() == "coupling")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("socket"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Needs both "SOCKET" and "UNION" in the description, in any case and in any order.
        /// </summary>
        public bool UnionIsSocket_Coupling()
        {
            if (Model.ClassName.ToLower() == "union")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToUpper().Contains("SOCKET") 
                    && description.ToUpper().Contains("UNION"))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsPaddleSpacer_SpacerDisk()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("paddle spacer"))
                {
                    return true;
                }
            }

            return false;
        }
        
        public bool IsPaddleBlind_BlindDisk()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("paddle blind"))
                {
                    return true;
                }
            }

            return false;
        }

        public bool ReducerIsSwage()
        {
            if (Model.ClassName.ToLower().Contains("reducer"))
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) 
                    && description.ToLower().Contains("swage"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The class name only has to contain "filter"; the two strainer variants below use exact
        /// class names instead.
        /// </summary>
        public bool FilterIsStrainer()
        {
            if (Model.ClassName.ToLower().Contains("filter"))
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) && description.ToLower().Contains("strainer"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Valve3WayIsStrainer()
        {
            if (Model.ClassName.ToUpper() == "VALVE-3WAY")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) && description.ToLower().Contains("strainer"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool TeeIsStrainer()
        {
            if (Model.ClassName.ToUpper() == "TEE")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) && description.ToLower().Contains("strainer"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluated left to right and stops at the first true result; it is true if any of the
        /// filter, three-way valve or tee variants matches.
        /// </summary>
        public bool IsStrainer()
        {
            return FilterIsStrainer() || Valve3WayIsStrainer() || TeeIsStrainer();
        }

        /// <summary>
        /// A misc-component matches on either its description, containing "SPECTACLE BLIND" or
        /// "SPECTACLE BLANK", or an SKEY equal to "SB"; either one alone is enough.
        /// </summary>
        public bool IsSpectacleBlind()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                bool desMatch = false;
                bool skeyMatch = false;

                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description))
                {
                    if (description.ToUpper().Contains("SPECTACLE BLIND") || description.ToUpper().Contains("SPECTACLE BLANK"))
                    {
                        desMatch = true;
                    }
                }

                // Checks that the key exists before reading SKEY, and then still rejects an empty
                // value.
                if (Model.Attributes.AllKeys.Contains("SKEY"))
                {
                    string skey = Model.Attributes["SKEY"];

                    if (!String.IsNullOrEmpty(skey))
                    {
                        if (skey.ToUpper() == "SB")
                        {
                            skeyMatch = true;
                        }
                    }
                }

                return desMatch || skeyMatch;
            }
            return false;
        }

        public bool IsBlindDisk()
        {
            if (Model.ClassName.ToLower() == "misc-component")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description) && description.ToUpper().Contains("BLIND DISK"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A valve, found by class or description, is angled when the angle between its
        /// center-to-start and center-to-end vectors differs from pi by more than 0.001 radians. A
        /// straight-through valve at 180 degrees gives false; one at 90 degrees, about 1.571
        /// radians from pi, gives true.
        /// </summary>
        public bool IsAngleValve()
        {
            if (IsType("valve"))
            {
                var start = Model.Start.Point;
                var end = Model.End.Point;
                var center = Model.CenterPoint;
                var angle = (start - center).GetAngleTo(end - center);

                if (Math.Abs(angle - Math.PI) > 0.001)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsOlet()
        {
            return Model.ClassName.ToLower() == "olet";
        }

        public bool IsPipe()
        {
            return Model.ClassName.ToLower() == "pipe";
        }

        //Determines whether the start and end ports overlapped
        public bool IsTwoPortsOverlapped()
        {
            if (ConnectionPoints.Count == 2 && ConnectionPoints[0] == ConnectionPoints[1])
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A flange whose two ports coincide, so it has zero length along the run.
        /// </summary>
        public bool IsTwoPortsOverlappedFlange()
        {
            return Model.ClassName.ToLower() == "flange" && IsTwoPortsOverlapped();
        }

        /// <summary>
        /// Each description token is compared whole, in lower case, against the fixed list, so
        /// "BALL" matches but "BALLVALVE" does not. Matches are returned in their original case and
        /// order, with duplicates kept; for example "BALL VALVE, GATE" gives ["BALL", "GATE"]. A
        /// model that is not a valve, or has no description, gives an empty list.
        /// </summary>
        public List<string> GetValveKeywords()
        {
            string[] valveKeywords = new string[] { "globe",        "control",   "angle",
                                                    "ball",         "butterfly", "check",
                                                    "pressure",     "relief",    "plug",
                                                    "needle",       "diaphragm", "gate"};

            List<string> lstValveKeywords = new List<string>();
            // IsType also matches the description, so a model whose description contains "valve"
            // is searched whatever its class.
            if (IsType("valve"))
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description))
                {
                    string[] keywords = description.Split(new char[] { ',', ' ' });
                    foreach (string k in keywords)
                    {
                        if (!String.IsNullOrEmpty(k)
                            && valveKeywords.Contains(k.ToLower()))
                        {
                            lstValveKeywords.Add(k);
                        }
                    }
                }
            }
            return lstValveKeywords;
        }

        /// <summary>
        /// A flange-class model counts as a gland when its description contains "gland" in any
        /// case.
        /// </summary>
        public bool FlangeIsGland()
        {
            if (Model.ClassName.ToLower() == "flange")
            {
                string description = Model.Attributes["DESCRIPTION"];
                if (!String.IsNullOrEmpty(description)
                    && description.ToLower().Contains("gland"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsReversePart { get; set; }
    }
}
