/*
 * Turns a parsed PCF component into inputs for a piping part and records what happened to it.
 * IsForBlock rejects null and continuation components. AddLog writes a detailed and a summary log
 * entry for each failure or substitution case. UpdateSpecPartParameters rewrites a spec part's
 * parameter definition from the PCF geometry. DrawCenterLine draws lines from each port to the
 * center as a marker when no part is placed. Create returns null here, so derived creators build
 * the part and call the other methods; BendCreator, for example, runs UpdateSpecPartParameters on
 * a custom part, then AddLog, then DrawCenterLine when nothing could be built.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PnP3dObjects;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace PCFIn.PartCreators
{
    /// <summary>
    /// Base for creators that accept any non-continuation component but build nothing; subclasses
    /// narrow IsForBlock and override Create.
    /// </summary>
    public class BaseCreator : IPartCreator
    {
        #region IPartCreator Members

        /// <summary>
        /// Returns true for every component with a model unless it is a continuation component;
        /// subclasses call this first and then add their own class-name test.
        /// </summary>
        public virtual bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;
            if (pcfComp.BeContinuationComponent())
                return false;
            return true;
        }

        /// <summary>
        /// Builds no part, so a creator that does not override Create yields null for every
        /// component it accepts.
        /// </summary>
        public virtual Part Create(PCFComponent pcfComp)
        {
            return null;
        }

        /// <summary>
        /// Writes log entries keyed by the current PCF file. The checks run in a fixed order: empty
        /// spec name, missing spec part, geometry mismatch, placeholder replacement, custom-part
        /// replacement. The first that applies logs one detailed and one summary block and returns.
        /// A part found normally with matching geometry falls through every check, so nothing is
        /// logged for it. pcfComp and its Model are read before any check, so both must be
        /// non-null.
        /// </summary>
        public virtual void AddLog(PCFInLogger logger, SpecPart specPart, PCFComponent pcfComp, string specName, bool geometryMatched = true)
        {
            LogDetailedBlock detailedBlock = new LogDetailedBlock();
            detailedBlock.PCFBlockName = pcfComp.Model.ClassName;

            // The DESCRIPTION attribute is the identifier shown in the log description.
            string pcfComponentId = pcfComp.Model.Attributes["DESCRIPTION"];
            detailedBlock.PCFBlockDescription = String.Format(Resource.LogPCFDescription, pcfComponentId);

            detailedBlock.PCFFile = PCFSetting.CurrentPCFSetting.PCFFile;
            var s = pcfComp.Model.Start.Point;
            detailedBlock.PCFBlockPosition = new StringPoint(s.X, s.Y, s.Z);

            // Both flags start false and are set only by the not-found branches and the
            // custom-part branch below.
            detailedBlock.PartCouldNotBeFound = false;
            detailedBlock.CreatedWithCustomPart = false;

            LogSummaryBlock summaryBlock = new LogSummaryBlock();
            summaryBlock.PCFFile = PCFSetting.CurrentPCFSetting.PCFFile;
            summaryBlock.HasDetailedResult = true;

            // An empty or null spec name is reported as an unknown part, before the lookup result
            // is looked at.
            if (String.IsNullOrEmpty(specName))
            {
                detailedBlock.PartCouldNotBeFound = true;
                detailedBlock.Message = Resource.LogPartUnknown;

                logger.AddDetailedLog(PCFSetting.CurrentPCFSetting.PCFFile, detailedBlock);

                summaryBlock.Messages = new List<LogMessage>() { new LogMessage(Resource.LogPartUnknown, true) };
                logger.AddSummaryLog(PCFSetting.CurrentPCFSetting.PCFFile, summaryBlock);

                return;
            }

            if (specPart == null)
            {
                detailedBlock.PartCouldNotBeFound = true;
                detailedBlock.Message = Resource.LogPartNotFound;

                logger.AddDetailedLog(PCFSetting.CurrentPCFSetting.PCFFile, detailedBlock);

                summaryBlock.Messages = new List<LogMessage>() { new LogMessage(Resource.LogPartNotFound, true) };
                logger.AddSummaryLog(PCFSetting.CurrentPCFSetting.PCFFile, summaryBlock);

                return;
            }

            // The default detailed message names the spec the part came from; the geometry branch
            // overwrites it, and the placeholder and custom-part branches keep it.
            detailedBlock.Message = String.Format(Resource.LogPartReplaced, specPart.Spec);

            // A geometry mismatch is summarized with the same not-found message as a missing part,
            // while the detailed entry carries the mismatch message.
            if (!geometryMatched)
            {
                detailedBlock.Message = Resource.LogGeometryNotMatched;
                logger.AddDetailedLog(PCFSetting.CurrentPCFSetting.PCFFile, detailedBlock);

                summaryBlock.Messages = new List<LogMessage>() { new LogMessage(Resource.LogPartNotFound, true) };
                logger.AddSummaryLog(PCFSetting.CurrentPCFSetting.PCFFile, summaryBlock);

                return;
            }

            // The helper compares the requested spec name with the spec the part was taken from; a
            // placeholder substitution logs the LogPartNotFoundUsePH summary.
            if (SpecPartHelper.IsReplacedWithPlaceHolderSpecPart(specName, specPart.Spec))
            {                
                logger.AddDetailedLog(PCFSetting.CurrentPCFSetting.PCFFile, detailedBlock);

                summaryBlock.Messages = new List<LogMessage>() { new LogMessage(Resource.LogPartNotFoundUsePH, true) };
                logger.AddSummaryLog(PCFSetting.CurrentPCFSetting.PCFFile, summaryBlock);

                return;
            }

            // A custom-part substitution also sets CreatedWithCustomPart in the detailed entry.
            if (SpecPartHelper.IsReplacedWithCustomPartsSpecPart(specName, specPart.Spec))
            {
                detailedBlock.CreatedWithCustomPart = true;

                logger.AddDetailedLog(PCFSetting.CurrentPCFSetting.PCFFile, detailedBlock);

                summaryBlock.Messages = new List<LogMessage>() { new LogMessage(Resource.LogPartNotFoundUseCP, true) };
                logger.AddSummaryLog(PCFSetting.CurrentPCFSetting.PCFFile, summaryBlock);

                return;
            }
        }

        /// <summary>
        /// Fills the length, diameter, angle, thickness and radius parameters of specPart from the
        /// PCF geometry and writes them back into specPart.Definition. Each diameter is converted
        /// from the PCF nominal-diameter unit and looked up as a pipe outside diameter in the
        /// project length unit. A null part, component or model leaves the part untouched.
        /// </summary>
        public virtual void UpdateSpecPartParameters(SpecPart specPart, PCFComponent pcfComp)
        {
            if (specPart == null || pcfComp == null || pcfComp.Model == null)
                return;

            bool isStrainer = pcfComp.IsStrainer();

            Component component = pcfComp.Model;

            // The unit in definition should be as same as current units setting of project.
            Autodesk.ProcessPower.PCFIn.PCFUnits oldUnit = PCFSetting.CurrentPCFSetting.NDUnit;
            Autodesk.ProcessPower.PartsRepository.Units targetUnit = Utils.CurrentProjectLengthUnit;

            NominalDiameter startND = PCFUnitConvertor.ConvertNominalDiameter(oldUnit, component.Start.Diameter);
            NominalDiameter endND = PCFUnitConvertor.ConvertNominalDiameter(oldUnit, component.End.Diameter);

            // Unset values stay 0 and the angle defaults to 90 degrees. Zeros are still written
            // for L, L1 to L4 and D2 to D4, whereas D, B and R are written only when above 1e-06.
            double L = 0;
            double L1 = 0;
            double L2 = 0;
            double L3 = 0;
            double L4 = 0;
            double angle = 90;
            double D = 0;
            double D2 = 0;
            double D3 = 0;
            double D4 = 0;
            double B = 0;
            double R = 0;

            // D starts as the outside diameter at the start of the run; OLET and ELBOLET replace
            // it below.
            D = SpecPartHelper.FindMatchingPipeOD(specPart, startND, targetUnit);

            // L is the straight start-to-end distance; L1 and L2 are the distances from each end
            // to the center point.
            L = component.Start.Point.DistanceTo(component.End.Point);
            L1 = component.Start.Point.DistanceTo(component.CenterPoint);
            L2 = component.End.Point.DistanceTo(component.CenterPoint);

            double startOuterDiameter = SpecPartHelper.FindMatchingPipeOD(specPart, startND, targetUnit);
            D2 = SpecPartHelper.FindMatchingPipeOD(specPart, endND, targetUnit);

            // Four-port fittings take L3, L4, D3 and D4 from their two branches.
            if (component is FourPortFitting)
            {
                FourPortFitting fitting = component as FourPortFitting;

                if (fitting != null)
                {
                    L3 = fitting.Branch1.Point.DistanceTo(component.CenterPoint);
                    L4 = fitting.Branch2.Point.DistanceTo(component.CenterPoint);
                    D3 = SpecPartHelper.FindMatchingPipeOD(specPart, PCFUnitConvertor.ConvertNominalDiameter(oldUnit, fitting.Branch1.Diameter), targetUnit);
                    D4 = SpecPartHelper.FindMatchingPipeOD(specPart, PCFUnitConvertor.ConvertNominalDiameter(oldUnit, fitting.Branch2.Diameter), targetUnit);
                }
            }
            else if (component is ThreePortFitting)
            {
                ThreePortFitting fitting = component as ThreePortFitting;

                if (fitting != null)
                {
                    NominalDiameter branch1ND = PCFUnitConvertor.ConvertNominalDiameter(oldUnit, fitting.Branch1.Diameter);
                    L3 = fitting.Branch1.Point.DistanceTo(component.CenterPoint);
                    D3 = SpecPartHelper.FindMatchingPipeOD(specPart, branch1ND, targetUnit);

                    // The angle in degrees between the branch vector and the end vector, both
                    // measured from the center; GetAngleTo returns 0 to pi, so the result lies
                    // between 0 and 180.
                    angle = (fitting.Branch1.Point - component.CenterPoint).GetAngleTo(component.End.Point - component.CenterPoint) / Math.PI * 180.0;

                    // For an OLET the branch outside diameter becomes D.
                    if (component.ClassName == "OLET")
                    {
                        D = SpecPartHelper.FindMatchingPipeOD(specPart, branch1ND, targetUnit);
                    }

                    // Strainers carry their branch diameter in D4.
                    if (isStrainer)
                    {
                        D4 = SpecPartHelper.FindMatchingPipeOD(specPart, branch1ND, targetUnit);
                    }
                }
            }

            bool isTee = pcfComp.IsType("TEE");

            // An ANGLE attribute overrides the computed angle for every component except tees; an
            // unparsable value leaves the previous angle in place.
            if (component.Attributes.AllKeys.Contains("ANGLE") && !isTee)
            {
                double tmp;
                if (Utils.TryParseInvariant(component.Attributes["ANGLE"], out tmp))
                {
                    angle = tmp;
                }

                string upperClassName = component.ClassName.ToUpper();
                // Bend and elbow angles above 90 are folded to their supplement, so 135 becomes
                // 45; BendCreator folds its angle the same way.
                if (angle > 90)
                {
                    if (upperClassName.Contains("BEND") || upperClassName.Contains("ELBOW"))
                    {
                        angle = 180 - angle;
                    }
                }
            }

            // For an OLET, D2 is the outside diameter at the start and L is the branch leg minus
            // half of it, e.g. L3 = 150 and D2 = 100 give L = 100.
            if (component.ClassName == "OLET")
            {
                D2 = SpecPartHelper.FindMatchingPipeOD(specPart, startND, targetUnit);
                L = L3 - D2 * 0.5;
            }
            else if (component.ClassName == "ELBOLET")
            {
                // An ELBOLET uses the end diameter as D.
                D = SpecPartHelper.FindMatchingPipeOD(specPart, endND, targetUnit);
            }

            bool isWye = false;
            bool isLateral = false;
            // TeeIsWye also sets isLateral through the ref argument; both flags help decide
            // whether the A parameter is written.
            isWye = pcfComp.TeeIsWye(ref isLateral);
            bool isElbow = component.ClassName.Contains("ELBOW") || pcfComp.BendIsElbow();

            bool isValve = pcfComp.IsType("VALVE");

            // Flange and coupling are judged from the spec part, the other types from the PCF
            // component.
            bool isFlange = SpecPartHelper.IsType(specPart, "FLANGE");
            bool isCoupling = SpecPartHelper.IsType(specPart, "COUPLING");

            // Update lengths in case of coupling
            if (isCoupling)
            {
                // Couplings replace L1 and L2 with each end's engagement length and extend L by
                // both, e.g. L = 50 with engagements of 20 and 25 gives 95.
                L1 = SpecPartHelper.GetEngamementLength(specPart, startND, targetUnit);
                L2 = SpecPartHelper.GetEngamementLength(specPart, endND, targetUnit);
                L += (L1 + L2);
            }

            if (isFlange)
            {
                // Flange thickness is capped at the overall length, so B never exceeds L.
                B = SpecPartHelper.GetFlangeThickness(specPart, targetUnit);
                if (B > L)
                {
                    B = L;
                }
            }

            // The radius comes from the tangent length, R = start-to-center distance /
            // tan(angle/2): a 90 degree elbow with tangent 100 gives R = 100, a 45 degree one with
            // tangent 41.42 gives about 100. Angles near zero are skipped, which avoids dividing
            // by tan(0).
            if (isElbow && (angle > 1e-06))
            {
                R = component.Start.Point.DistanceTo(component.CenterPoint) / Math.Tan(Math.PI * angle * 0.5 / 180);
            }

            try
            {
                // Only parameters already present in the definition are set, and names not matched
                // below keep their values. A is written only for elbows, wyes, laterals, tees and
                // strainers.
                ParameterList parametersList = ParameterList.FromDefinition(specPart.Definition);
                foreach (ParameterInfo parameterInfo in parametersList)
                {
                    if (parameterInfo.Name == "L")
                    {
                        parameterInfo.Value = L.ToString();
                    }
                    else if (parameterInfo.Name == "L1")
                    {
                        parameterInfo.Value = L1.ToString();
                    }
                    else if (parameterInfo.Name == "L2")
                    {
                        parameterInfo.Value = L2.ToString();
                    }
                    else if (parameterInfo.Name == "L3")
                    {
                        parameterInfo.Value = L3.ToString();
                    }
                    else if (parameterInfo.Name == "L4")
                    {
                        parameterInfo.Value = L4.ToString();
                    }
                    else if (parameterInfo.Name == "D" && D > 1e-06)
                    {
                        parameterInfo.Value = D.ToString();
                    }
                    else if (parameterInfo.Name == "D3")
                    {
                        parameterInfo.Value = D3.ToString();
                    }
                    else if (parameterInfo.Name == "D4")
                    {
                        parameterInfo.Value = D4.ToString();
                    }
                    else if (parameterInfo.Name == "A" &&
                        ((isElbow) || (isWye) || (isLateral) || isTee || isStrainer))
                    {
                        parameterInfo.Value = angle.ToString();
                    }
                    else if (parameterInfo.Name == "D2")
                    {
                        parameterInfo.Value = D2.ToString();
                    }
                    else if (parameterInfo.Name == "B" && isFlange && B > 1e-06)
                    {
                        parameterInfo.Value = B.ToString();
                    }
                    else if (parameterInfo.Name == "R" && isElbow && R > 1e-06)
                    {
                        parameterInfo.Value = R.ToString();
                    }
                }

                // The definition is reassigned only after every parameter is set, so an exception
                // anywhere in the loop leaves the original definition in place.
                specPart.Definition = parametersList.ToString();
            }
            catch (Exception e)
            {
                // A failure is only written as a debug message; the caller is not told that the
                // update did not happen.
                Utils.PrintDebugMessage(e.ToString());
            }
        }

        /// <summary>
        /// Draws a line from each port (start, end and any branches) to the component's center
        /// inside a named block. It then inserts that block on the SpecPartNotFound layer in the
        /// current space as a visible marker.
        /// </summary>
        public virtual void DrawCenterLine(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return;

            Component component = pcfComp.Model;
            Point3d centerPoint = component.CenterPoint;
            List<Point3d> pts = new List<Point3d>();
            pts.Add(component.Start.Point);
            pts.Add(component.End.Point);

            if (component is FourPortFitting)
            {
                FourPortFitting fittingComp = component as FourPortFitting;
                if (fittingComp != null)
                {
                    pts.Add(fittingComp.Branch1.Point);
                    pts.Add(fittingComp.Branch2.Point);
                }
            }
            else if (component is ThreePortFitting)
            {
                ThreePortFitting fittingComp = component as ThreePortFitting;
                if (fittingComp != null)
                {
                    pts.Add(fittingComp.Branch1.Point);
                }
            }

            string layerName = @"SpecPartNotFound";
            // The block name is the class name plus ITEM-CODE, with characters that are invalid in
            // file names replaced by underscores, e.g. VALVE with item code A/B becomes VALVE_A_B.
            string blockName = component.ClassName + "_" + component.Attributes["ITEM-CODE"];

            // Remove illegal characters in block name
            Regex r = new Regex(String.Format("[{0}]", Regex.Escape(new String(System.IO.Path.GetInvalidFileNameChars()))));
            blockName = r.Replace(blockName, "_");

            // If the layer or block id is invalid, the method returns without drawing anything.
            var centerLineLayerId = Utils.FindOrCreateLayer(layerName);
            if (!centerLineLayerId.IsValid)
                return;

            var blockId = Utils.FindOrCreateBlock(blockName);
            if (!blockId.IsValid)
                return;

            Autodesk.AutoCAD.DatabaseServices.Database database = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            using (var acTrans = database.TransactionManager.StartTransaction())
            {
                acTrans.GetObject(centerLineLayerId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);

                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blockDefRecord = acTrans.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite)
                    as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                // Each call appends its lines to whatever block FindOrCreateBlock returns for this
                // name.
                foreach (var pt in pts)
                {
                    using (var line = new Autodesk.AutoCAD.DatabaseServices.Line(pt, centerPoint))
                    {
                        blockDefRecord.AppendEntity(line);
                    }
                }

                // The lines hold world coordinates, so the reference is inserted at the origin
                // with no further transform.
                using (var blockRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Point3d(0, 0, 0), blockDefRecord.Id))
                {
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord currentSpace = acTrans.GetObject(database.CurrentSpaceId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                    blockRef.LayerId = centerLineLayerId;
                    currentSpace.AppendEntity(blockRef);
                    acTrans.AddNewlyCreatedDBObject(blockRef, true);
                }

                // Commit keeps the new entities; disposing the transaction without it would
                // discard them.
                acTrans.Commit();
            }
        }
        #endregion
    }
}
