/*
 * Handles reducers, swaged nipples and swages, but not increaser couplings. CreateReducer builds
 * lookup values from both end diameters, ITEM-DESCRIPTION, end types and SKEY, and searches under
 * the name "REDUCER" or "Swage". It tries the mapped spec and then a custom cylinder part. The
 * found symbol is aligned, except for eccentric reducers, and added under the current line group.
 * When no part or symbol results, a center line is drawn and null is returned.
 */
using System;
using System.Collections.Generic;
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
    /// 创建Reducer的PartCreator 
    /// </summary>
    public class ReducerCreator : BaseCreator
    {
        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;

            if (!base.IsForBlock(pcfComp))
                return false;

            // The increaser check is applied first, so an increaser coupling is rejected even
            // though its class starts with REDUCER. The ordinal StartsWith accepts both
            // REDUCER-CONCENTRIC and REDUCER-ECCENTRIC but is case-sensitive.
            return !pcfComp.ReducerIsIncreaser_Coupling() && (
                pcfComp.Model.ClassName.StartsWith("REDUCER", StringComparison.Ordinal) || pcfComp.MiscComponentIsSwagedNipple_Reducer() || pcfComp.ReducerIsSwage()
                );
        }

        public override Part Create(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return null;

            return CreateReducer(pcfComp); // 创建绘图Part
        }

        /// <summary>
        /// 点线展开法创建Part
        /// </summary>
        private PipeInlineAsset? CreateReducer(PCFComponent pcfComp)
        {
            Component model = pcfComp.Model;
            // End types are listed as start then end.
            List<string> pcfEndTypes = new List<string>();
            pcfEndTypes.Add(model.Start.ConnectionType);
            pcfEndTypes.Add(model.End.ConnectionType);

            NominalDiameter startND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, model.Start.Diameter);
            // The two diameters normally differ here; both are converted with the current
            // setting's ND unit.
            NominalDiameter endND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, model.End.Diameter);

            SpecPartNameValues nameValues = new SpecPartNameValues();
            nameValues.Add("NominalDiameter", startND.ToString(), false);
            nameValues.Add("NominalDiameter", endND.ToString(), false);
            nameValues.Add("PartFamilyLongDesc", model.Attributes["ITEM-DESCRIPTION"], true);
            nameValues.Add("EndType", pcfEndTypes, false);

            // 部件的存储元件等级和存储元件代码
            string sKey = model.Attributes["SKEY"];
            // SKEY is passed only when non-empty.
            if (!string.IsNullOrEmpty(sKey))
                nameValues.Add("ContentIsoSymbolDefinition", sKey, false);

            string mappingTable = PCFSetting.GetMappingSpec(model.Attributes["PIPING-SPEC"]);

            string specPartName = "REDUCER";
            // Swages are searched under "Swage" both in the spec and in the custom fallback;
            // everything else uses "REDUCER".
            if (pcfComp.ReducerIsSwage())
                specPartName = "Swage";

            var points = pcfComp.ConnectionPoints;
            bool isDesiredSpec = false;
            // A part that is not from the desired spec counts the same as no part.
            var part = SpecPartHelper.TryFetchSpecPart(mappingTable, specPartName, nameValues, points, Utils.CurrentProjectLengthUnit, out isDesiredSpec);
            if (part == null || !isDesiredSpec)
            {
                // The flag is set to true so that the log below records the custom fallback as the
                // desired result.
                isDesiredSpec = true;
                // 查找非标准零件
                nameValues.Add("Keyword", "cylinder", true);
                part = SpecPartHelper.TryFetchCustomPartsSpecPart(specPartName, nameValues, points, Utils.CurrentProjectLengthUnit);
                if (part != null)
                    UpdateSpecPartParameters(part, pcfComp);
            }

            // Logging runs before the null check, so failures are recorded too.
            AddLog(PCFInLogger.Logger, part, pcfComp, mappingTable, isDesiredSpec);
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

            // Only the exact class name "REDUCER-ECCENTRIC" skips alignment, so swages and swaged
            // nipples are always aligned.
            if (model.ClassName != "REDUCER-ECCENTRIC")//偏心异径管不重新对齐part，否则可能出现二次扭截的情况
                PartAlignment.AlignPart(partOut, pcfComp); // 将Part拼到创建中的管道上

            // 添加进模型空间和txnMgr
            PipingObjectAdder adder = Utils.CreatePipingObjectAdder();
            // The line group is set before Add so the reducer joins the current line group.
            adder.LineGroupId = PCFSetting.CurrentPCFSetting.LineGroupId;
            adder.Add(part, partOut);

            return partOut;
        }
    }
}
