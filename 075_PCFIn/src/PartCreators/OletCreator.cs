/*
 * Turns a PCF component of class OLET or ELBOLET, other than a half coupling, into a placed
 * PipeInlineAsset. IsForBlock decides whether this creator applies, and Create passes the
 * component to CreateOlet. CreateOlet builds spec lookup values from both end diameters, the item
 * description, end types, SKEY and an olet keyword. It tries the mapped spec first and then a
 * custom "cylinder" part. A found part becomes a symbol that is aligned to the component and added
 * under the current line group; when no part or symbol results, a center line is drawn and null is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCFIn;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dObjectsUtils;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PartsRepository;

namespace PCFIn.PartCreators
{
    /// <summary>
    /// 创建管嘴的PartCreator。注意：不是所有的管嘴都由它创建。
    /// 主要有两种处理方式: OletCreator/OtherPartCreator
    /// </summary>
    public class OletCreator : BaseCreator
    {
        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;

            if (!base.IsForBlock(pcfComp))
                return false;

            // ClassName is compared exactly and case-sensitively here, unlike the
            // OrdinalIgnoreCase checks in the pipe and other inline creators, so a lower-case
            // "olet" does not match.
            return (pcfComp.Model.ClassName == "OLET" || pcfComp.Model.ClassName == "ELBOLET") && !pcfComp.OletIsHalfCoupling();
        }

        public override Part Create(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return null;

            return CreateOlet(pcfComp); // 创建绘图Part
        }

        /// <summary>
        /// 点线展开法创建Part
        /// </summary>
        private PipeInlineAsset? CreateOlet(PCFComponent pcfComp)
        {
            // 管嘴 OLET 的 Start Point: 分支起点(主管上已钻孔), End Point: 分支终点(管嘴法兰面中心)
            Component model = pcfComp.Model;
            var connectionPoints = pcfComp.ConnectionPoints;
            // Distinct drops repeated points, so a start and end that coincide count as one.
            connectionPoints = connectionPoints?.Distinct().ToList();
            // With fewer than two distinct points the olet is skipped without drawing a center
            // line.
            if (connectionPoints.Count < 2)
                return null;

            // Entries are start then end, and that order matters because the branch case below
            // overwrites the last slot.
            var pcfEndTypes = new List<string>(); // 管件两端的连接方式
            pcfEndTypes.Add(model.Start.ConnectionType);
            pcfEndTypes.Add(model.End.ConnectionType);

            // Both diameters are converted with the current setting's ND unit so they compare
            // against spec values in one unit.
            NominalDiameter startND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, model.Start.Diameter);
            NominalDiameter endND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, model.End.Diameter);

            // 带分支的管嘴, 以分支端的直径和连接方式作为终点
            if (model is ThreePortFitting)
            {
                ThreePortFitting threePortFitting = model as ThreePortFitting;
                if (threePortFitting != null)
                {
                    // For a three-port olet the branch replaces the end, so the second
                    // NominalDiameter and the last end type describe the branch side rather than
                    // the run.
                    endND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, threePortFitting.Branch1.Diameter);
                    pcfEndTypes[pcfEndTypes.Count - 1] = threePortFitting.Branch1.ConnectionType;
                }
            }

            // 部件名称/参数设置
            SpecPartNameValues nameValues = new SpecPartNameValues();
            // The same key is added twice, once per end. The false flag is the one the other
            // creators use for high-priority conditions, while the description uses true.
            nameValues.Add("NominalDiameter", startND.ToString(), false); // 前三个条件是必要的
            nameValues.Add("NominalDiameter", endND.ToString(), false);
            nameValues.Add("PartFamilyLongDesc", model.Attributes["ITEM-DESCRIPTION"], true);
            nameValues.Add("EndType", pcfEndTypes, false);

            // 部件的存储元件等级和存储元件代码
            string sKey = model.Attributes["SKEY"];
            // SKEY is passed only when non-empty, so a blank code does not narrow the lookup.
            if (!string.IsNullOrEmpty(sKey)) // 某些PCF存储元件代码为空或者"##"
                nameValues.Add("ContentIsoSymbolDefinition", sKey, false);

            // 若REFNO能找到kkey, 则Keyword为WELDOLET/THREADOLET/SOCKOLET/TWINOLET
            string kkey = pcfComp.GetOletKeyword();
            // A keyword is added only when GetOletKeyword returns something.
            if (!string.IsNullOrEmpty(kkey))
                nameValues.Add("Keyword", kkey, false); // 不加Lower, 虽然Keyword中不区分大小写

            // The spec to search is resolved from the component's PIPING-SPEC attribute.
            string mappingTable = PCFSetting.GetMappingSpec(model.Attributes["PIPING-SPEC"]);

            string specPartName = "Olet";
            bool isDesiredSpec = false;
            // isDesiredSpec reports whether the returned part really comes from the wanted spec; a
            // non-null part with false still triggers the fallback below.
            var partPart = SpecPartHelper.TryFetchSpecPart(mappingTable, specPartName, nameValues, connectionPoints, Utils.CurrentProjectLengthUnit, out isDesiredSpec);
            if (partPart == null || !isDesiredSpec)
            {
                isDesiredSpec = true;
                // 使用自定义的Part，设置Keyword为Cylinder，加-Keyword兼容其它类型的自定义Part
                nameValues.Add("Keyword", "cylinder", true);
                if (!string.IsNullOrEmpty(kkey))
                {
                    nameValues.Add("-Keyword", kkey, false);
                    // The comparison upper-cases kkey, so "weldolet" is treated like WELDOLET.
                    // Only other keywords, such as TWINOLET, are also added as a plain Keyword;
                    // the three named ones go in only as -Keyword.
                    if (kkey.ToUpper() != "WELDOLET" && kkey.ToUpper() != "THREADOLET" && kkey.ToUpper() != "SOCKOLET")
                        nameValues.Add("Keyword", kkey, false);
                }
                partPart = SpecPartHelper.TryFetchCustomPartsSpecPart(specPartName, nameValues, connectionPoints, Utils.CurrentProjectLengthUnit);
                // Parameters are updated only for a part from the custom-parts fallback, not for
                // one taken from the spec.
                if (partPart != null)
                    UpdateSpecPartParameters(partPart, pcfComp);
            }
            // Logging runs before the null check, so failed lookups are logged too, always with
            // the desired flag passed as true.
            AddLog(PCFInLogger.Logger, partPart, pcfComp, mappingTable, true);
            if (partPart == null)
            {
                DrawCenterLine(pcfComp); // 创建中心线
                return null;
            }

            ObjectId symbolId = Utils.GetSpecPartSymbolId(partPart, Utils.CurrentProjectLengthUnit);
            if (!symbolId.IsValid)
            {
                DrawCenterLine(pcfComp); // 创建中心线
                return null;
            }

            PipeInlineAsset part = new PipeInlineAsset();
            part.SymbolId = symbolId;
            // Unlike OtherPipeInlineAssetCreator, the spec part is not passed to AlignPart, and
            // alignment is not skipped for overlapping ports.
            PartAlignment.AlignPart(part, pcfComp);

            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            // The line group is set before Add so the new object joins the current line group.
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            adder.Add(partPart, part);

            return part;
        }
    }
}
