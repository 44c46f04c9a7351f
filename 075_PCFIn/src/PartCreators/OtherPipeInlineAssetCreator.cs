/*
 * Converts the many inline components that are neither pipes, olets nor reducers into placed
 * PipeInlineAsset parts. These include crosses, flanges, blind flanges, caps, couplings, unions,
 * valves, plugs, instruments and misc items recognised by PCFComponent predicates. IsForBlock
 * first rejects clamps, glands, half couplings and orifice flanges. CreatePipeInlineAsset calls
 * TryFetchPartFromSpecDB, which uses GetPartName for the spec part name and
 * CollectPerpertyNameValues for the lookup values. It tries the mapping spec, retries as Nipple or
 * Sleeve for bushes and sockets, and finally falls back to a custom cylinder or valve part. The
 * symbol is aligned unless ports overlap and added to the line group; failure draws a center line.
 */
using System;
using System.Collections.Generic;
using PCFIn;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dObjectsUtils;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PCFIn;
using System.Linq;
using Autodesk.ProcessPower.PartsRepository;

namespace PCFIn.PartCreators
{
    /// <summary>
    /// 创建除管嘴外的部件的PartCreator。
    /// 主要有两种处理方式: OletCreator/OtherPartCreator
    /// </summary>
    public class OtherPipeInlineAssetCreator : BaseCreator
    {
        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;

            if (!base.IsForBlock(pcfComp))
                return false;

            var pcfModel = pcfComp.Model;

            // These exclusions are checked before any class test, so a half coupling is rejected
            // even though COUPLING matches below.
            if (pcfComp.BeClamp() || pcfComp.FlangeIsGland() || pcfComp.CouplingIsHalfCoupling() || pcfComp.InstrumentIsOrificeFlange())
                return false;

            // The class names here are compared ignoring case, but the final INSTRUMENT test is
            // exact.
            return string.Compare(pcfModel.ClassName, "CROSS", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(pcfModel.ClassName, "FLANGE", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(pcfModel.ClassName, "FLANGE-BLIND", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(pcfModel.ClassName, "CAP", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(pcfModel.ClassName, "COUPLING", StringComparison.OrdinalIgnoreCase) == 0
                // 非 modelname类
                || pcfComp.MiscComponentIsBleedRing() || pcfComp.InstrumentIsBleedRing() || pcfComp.MiscComponentIsFlangeNipple_Flange()
                || pcfComp.MiscComponentIsAdapter_Coupling() || pcfComp.MiscComponentIsSpacerDisk() || pcfComp.InstrumentIsOrificePlate()
                || pcfComp.IsTeeSideOutlet() || pcfComp.IsBush() || pcfComp.ReducerIsIncreaser_Coupling()
                || pcfComp.IsSocket() || pcfComp.UnionIsSocket_Coupling() || pcfComp.IsPaddleSpacer_SpacerDisk() || pcfComp.IsPaddleBlind_BlindDisk() || pcfComp.IsStrainer()
                || pcfComp.IsSpectacleBlind() || pcfComp.IsBlindDisk()
                || pcfComp.IsType(new string[] { "UNION", "VALVE", "PLUG" })
                || pcfModel.ClassName == "INSTRUMENT"; // 兼容特殊的变送器
        }

        public override Part Create(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return null;

            return CreatePipeInlineAsset(pcfComp); // 创建绘图Part
        }

        /// <summary>
        /// 点线展开法创建Part
        /// </summary>
        public PipeInlineAsset? CreatePipeInlineAsset(PCFComponent? pcfComp)
        {
            // Fewer than two iso connection points returns null without drawing a center line.
            if (pcfComp.ConnectionIsoPoints.Count() < 2)
                return null;

            // 批量提取零件
            SpecPart? part = TryFetchPartFromSpecDB(pcfComp);
            // Each lookup stage has already run and been logged by this point; null means every
            // stage failed.
            if (part == null)
            {
                DrawCenterLine(pcfComp); // 创建中心线
                return null;
            }

            ObjectId symbolId = Utils.GetSpecPartSymbolId(part, Utils.CurrentProjectLengthUnit);
            if (!symbolId.IsValid)
            {
                DrawCenterLine(pcfComp); // 创建中心线
                return null;
            }

            PipeInlineAsset partOut = new PipeInlineAsset();
            partOut.SymbolId = symbolId;
            // Alignment is skipped when the PCF component's two ports overlap or the new asset's
            // two ports do. The spec part is passed so alignment can use its data, which the olet
            // and reducer creators do not do.
            if (!pcfComp.IsTwoPortsOverlapped() && !Utils.IsTwoPortsOverlapped(partOut))
                PartAlignment.AlignPart(partOut, pcfComp, part); // 将Part拼到创建中的管道上

            // 添加进模型空间和txnMgr
            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            // The spec part and the drawn asset are added together under the current line group.
            adder.Add(part, partOut);

            return partOut;
        }

        private string GetPartName(PCFComponent pcfComp)
        {
            // The class name is the default, so CROSS, CAP or COUPLING with no special predicate
            // keep their PCF class name as the part name. The first matching branch wins; for
            // example, a coupling that is a nipple becomes "Nipple" before the coupling checks are
            // reached, and class UNION becomes "Coupling".
            string partName = pcfComp.Model.ClassName;
            // 以下按判断难易程度降序
            if (pcfComp.CouplingIsNipple())
                partName = "Nipple";
            else if (pcfComp.CouplingIsSleeve())
                partName = "Sleeve";
            else if (pcfComp.IsStrainer())
                partName = "Strainer";
            else if (pcfComp.IsSpectacleBlind())
                partName = "SpectacleBlind";
            else if (pcfComp.IsTeeSideOutlet())
                partName = "TeeSideOutlet";
            else if (pcfComp.MiscComponentIsBleedRing() || pcfComp.InstrumentIsBleedRing())
                partName = "BleedRing";
            else if (pcfComp.InstrumentIsOrificePlate())
                partName = "OrificePlate";
            else if (pcfComp.Model.ClassName == "FLANGE-BLIND")
                partName = "BlindFlange";
            else if (pcfComp.Model.ClassName == "UNION" || pcfComp.MiscComponentIsAdapter_Coupling() || pcfComp.IsBush() || pcfComp.ReducerIsIncreaser_Coupling() || pcfComp.UnionIsSocket_Coupling())
                partName = "Coupling";
            else if (pcfComp.MiscComponentIsFlangeNipple_Flange())
                partName = "Flange";
            else if (pcfComp.MiscComponentIsSpacerDisk() || pcfComp.IsPaddleSpacer_SpacerDisk())
                partName = "SpacerDisk";
            else if (pcfComp.IsPaddleBlind_BlindDisk() || pcfComp.IsBlindDisk())
                partName = "BlindDisk";
            else if (pcfComp.IsType(new string[] { "VALVE" }))
                partName = "Valve";
            else if (pcfComp.IsType(new string[] { "PLUG" }))
                partName = "Plug";
            else if (pcfComp.BeClamp())
                partName = "Clamp";
            else if (pcfComp.Model.ClassName == "INSTRUMENT")
                partName = "InlineInstrument";
            // This name is also reused by the custom-part fallback unless the bush or socket retry
            // replaced it.
            return partName;
        }

        /// <summary>
        /// A null component yields an empty set rather than null.
        /// </summary>
        private SpecPartNameValues CollectPerpertyNameValues(PCFComponent? pcfComp)
        {
            SpecPartNameValues nameValues = new SpecPartNameValues();
            if (pcfComp == null)
                return nameValues;

            Component model = pcfComp.Model;
            var pcfEndTypes = new List<string>(); // 管件两端的连接方式
            // 部分特殊管件的evelope中就已有连接方式, 无需设置
            if (pcfComp.BeWaferValve() || pcfComp.InstrumentIsBleedRing() || pcfComp.MiscComponentIsBleedRing() || pcfComp.InstrumentIsOrificePlate()
                || pcfComp.MiscComponentIsSpacerDisk() || pcfComp.IsPaddleSpacer_SpacerDisk() || pcfComp.IsSpectacleBlind() || pcfComp.IsBlindDisk() || pcfComp.IsPaddleBlind_BlindDisk())
            {
                // Wafer valves and the disk-like items get "WF" on both ends, whatever connection
                // types the PCF gives.
                pcfEndTypes.Add("WF");
                pcfEndTypes.Add("WF");
            }
            else if (pcfComp.BeLugValve())
            {
                // Lug valves likewise get "LUG" on both ends.
                pcfEndTypes.Add("LUG");
                pcfEndTypes.Add("LUG");
            }
            else
            {
                // This is the start type for all other components and is never rewritten.
                pcfEndTypes.Add(model.Start.ConnectionType);

                // 法兰的SKEY以SO/LB结尾时, BW连接方式改为SO/LAP
                string endType = model.End.ConnectionType;
                if (model.ClassName == "FLANGE")
                {
                    var flangeSKey = model.Attributes["SKEY"];
                    // Only a BW end on a FLANGE with a non-empty SKEY is rewritten. The SKEY is
                    // upper-cased, so for example "flso" turns BW into "SO" and an SKEY ending in
                    // LB turns it into "LAP". Any other suffix leaves BW.
                    if (!string.IsNullOrEmpty(endType) && !string.IsNullOrEmpty(flangeSKey) && endType.ToUpper() == "BW")
                    {
                        if (flangeSKey.ToUpper().EndsWith("SO", StringComparison.Ordinal))
                            endType = "SO";
                        else if (flangeSKey.ToUpper().EndsWith("LB", StringComparison.Ordinal))
                            endType = "LAP";
                    }
                }
                // For ordinary components this gives exactly two entries, start then end, before
                // any branch types are appended.
                pcfEndTypes.Add(endType);
            }

            // 公称直径
            NominalDiameter startND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, model.Start.Diameter);
            // Start and end diameters are converted with the current setting's ND unit.
            NominalDiameter endND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, model.End.Diameter);

            // 部件名称/参数设置
            nameValues.Add("NominalDiameter", startND.ToString(), false); // 前三个条件是必要的
            nameValues.Add("NominalDiameter", endND.ToString(), false);

            // 三通的type="branch"
            try
            {
                // Branch diameters and types are appended after start and end, giving the order
                // start, end, branch1, branch2 for four ports. The empty catch swallows any
                // exception here, and whatever values were added before it stay in the set.
                if (model is FourPortFitting)
                {
                    FourPortFitting fourPortFitting = (FourPortFitting)model;
                    if (fourPortFitting != null)
                    {
                        NominalDiameter branch1ND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, fourPortFitting.Branch1.Diameter);
                        NominalDiameter branch2ND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, fourPortFitting.Branch2.Diameter);
                        nameValues.Add("NominalDiameter", branch1ND.ToString(), false);
                        nameValues.Add("NominalDiameter", branch2ND.ToString(), false);
                        pcfEndTypes.Add(fourPortFitting.Branch1.ConnectionType);
                        pcfEndTypes.Add(fourPortFitting.Branch2.ConnectionType);
                    }
                }
                else if (model is ThreePortFitting && !pcfComp.IsStrainer())
                {
                    // 过滤器需要特别判断连接方式PL
                    ThreePortFitting threePortFitting = (ThreePortFitting)model;
                    if (threePortFitting != null)
                    {
                        // Reached only for three-port models that are not strainers. Strainers
                        // keep just start and end, and the strainer keyword is added further down.
                        NominalDiameter branch1ND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, threePortFitting.Branch1.Diameter);
                        nameValues.Add("NominalDiameter", branch1ND.ToString(), false);
                        pcfEndTypes.Add(threePortFitting.Branch1.ConnectionType);
                    }
                }
            }
            catch (Exception) { }

            // 公称直径和连接方式均提高优先级，便于提取符合要求的Part而非开放点的Part（非常必要）
            nameValues.Add("EndType", pcfEndTypes, false);
            // This creator reads DESCRIPTION, while the olet and reducer creators read
            // ITEM-DESCRIPTION.
            nameValues.Add("PartFamilyLongDesc", model.Attributes["DESCRIPTION"], true);

            // 部件的额定压力PressureClass和管子系列SCHClass, 优先级降级, 用于筛选付合上面参数的part
            string pressureClass = model.Attributes["PressureClass"];
            // PressureClass and SCHClass are added only when present and with the low-priority
            // flag, so they narrow the results without blocking a match on diameter and end type.
            if (!string.IsNullOrEmpty(pressureClass))
                nameValues.Add("PressureClass", pressureClass, true);

            string schClass = model.Attributes["SCHClass"];
            if (!string.IsNullOrEmpty(schClass))
                nameValues.Add("SCHClass", schClass, true);

            // 部件的存储元件等级和存储元件代码
            string sKey = model.Attributes["SKEY"];
            // SKEY is passed only when non-empty.
            if (!string.IsNullOrEmpty(sKey))
                nameValues.Add("ContentIsoSymbolDefinition", sKey, false);

            // PCF之所以具有类型为Bush的Component, 可能是将Reducer-Concentric的高度置为0
            if (pcfComp.IsBush())
                nameValues.Add("Keyword", "bush", false);

            // Component类型为STRAINER时, 可用的Part可能有: STRAINER, Strainer-Basket
           // Component类型为VALVE时, 可能有多个Keywords: VALV/CHV/CHV-SR/PVRV
            if (pcfComp.IsStrainer())// 过滤器: 两步, 先提取 "Strainer", 再提取 "cylinder keyword = strainer"
                nameValues.Add("Keyword", "strainer", false);
            else if (pcfComp.IsType(new string[] { "VALVE" }))
            {
                // Each valve keyword is added as a separate Keyword entry under the same key.
                var kkeys = pcfComp.GetValveKeywords();
                foreach (var kkey in kkeys)
                    nameValues.Add("Keyword", kkey, false);
            }

            // The caller keeps adding to this same set in later fallback stages.
            return nameValues;
        }

        /// <summary>
        /// 从Spec数据库批量提取零件
        /// </summary>
        private SpecPart? TryFetchPartFromSpecDB(PCFComponent? pcfComp)
        {
            // A null component produces no part and no log entry.
            if (pcfComp == null)
                return null;

            SpecPart? partPart = null;
            // step1: 根据pcf的类型/连接方式/直径等信息从Mapping Spec中获取Spec Part
            string mappingTable = PCFSetting.GetMappingSpec(pcfComp.Model.Attributes["PIPING-SPEC"]);
            // partName and nameValues are built once and shared by every attempt below.
            var partName = GetPartName(pcfComp);
            var nameValues = CollectPerpertyNameValues(pcfComp);
            var connectionPoints = pcfComp.ConnectionPoints;
            // 提取零件
            bool isDesiredSpec = false;
            // isDesiredSpec decides the fallbacks: a part from the wrong spec counts the same as
            // no part.
            partPart = SpecPartHelper.TryFetchSpecPart(mappingTable, partName, nameValues, connectionPoints, Utils.CurrentProjectLengthUnit, out isDesiredSpec);
            if (partPart == null || !isDesiredSpec)
            {
                // Bushes retry as Nipple and sockets as Sleeve with unchanged values. The new name
                // stays in partName, so the custom lookup below also searches under it.
                if (pcfComp.IsBush())
                {
                    // 未找到
                    // 提取零件名 Nipple
                    partName = "Nipple";
                    partPart = SpecPartHelper.TryFetchSpecPart(mappingTable, partName, nameValues, connectionPoints, Utils.CurrentProjectLengthUnit, out isDesiredSpec);
                }
                else if (pcfComp.IsSocket())
                {
                    // 提取零件名 Sleeve
                    partName = "Sleeve";
                    partPart = SpecPartHelper.TryFetchSpecPart(mappingTable, partName, nameValues, connectionPoints, Utils.CurrentProjectLengthUnit, out isDesiredSpec);
                }
            }
            // This stage runs for any component still without a part from the desired spec,
            // including bushes and sockets whose retry failed.
            if (partPart == null || !isDesiredSpec)
            {
                // 第二步: 批量提取零件
                // 前面构建Spec表时未录入的类型或是根据Spec未找到该部件,使用自定义的"Cylinder",并补充零件创建器需要的参数
                isDesiredSpec = true;
                // Valves move their keywords to -Keyword and add "valve" with low priority; all
                // other components get the custom "cylinder" keyword. These entries stack on the
                // keywords added by CollectPerpertyNameValues.
                if (pcfComp.IsType(new string[] { "VALVE" }))
                {
                    var kkeys = pcfComp.GetValveKeywords();
                    foreach (var kkey in kkeys)
                        nameValues.Add("-Keyword", kkey, false);
                    nameValues.Add("Keyword", "valve", true);
                }
                else
                    nameValues.Add("Keyword", "cylinder", true);
                partPart = SpecPartHelper.TryFetchCustomPartsSpecPart(partName, nameValues, connectionPoints, Utils.CurrentProjectLengthUnit);
                if (partPart != null)
                {
                    // An angle valve component rejects any custom part that is not an angle valve,
                    // leaving null so a center line is drawn.
                    if (pcfComp.IsAngleValve() && !SpecPartHelper.IsAngleValve(partPart))
                        partPart = null;
                    else
                        UpdateSpecPartParameters(partPart, pcfComp);
                }
            }

            // isDesiredSpec is true here whenever the custom stage ran, even if it found nothing.
            AddLog(PCFInLogger.Logger, partPart, pcfComp, mappingTable, isDesiredSpec);

            return partPart;
        }
    }
}
