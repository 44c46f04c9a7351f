/*
 * Creates pipe segments for PIPE components. CreatePipe looks up one spec part by class name,
 * using the start and end nominal diameters and the description from the mapped spec, and falls
 * back to a custom cylinder part. It then builds a PipeWrapper whose end points are taken straight
 * from the PCF model. Unlike the inline creators, no symbol, alignment or PipingObjectAdder is
 * used; the wrapper is returned to the caller. When no part is found, a center line is drawn
 * instead.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.PartsRepository;

namespace PCFIn.PartCreators
{
    /// <summary>
    /// 创建管子的PartCreator
    /// </summary>
    public class PipeCreator : BaseCreator
    {
        public override bool IsForBlock(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return false;

            if (!base.IsForBlock(pcfComp))
                return false;

            var model = pcfComp.Model;
            // The PIPE class match ignores case.
            return string.Compare(model.ClassName, "PIPE", StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override Part Create(PCFComponent pcfComp)
        {
            if (pcfComp == null || pcfComp.Model == null)
                return null;

            return CreatePipe(pcfComp); // 创建绘图Part
        }

        private PipeWrapper? CreatePipe(PCFComponent pcfComp)
        {
            // 不带管帽属性的管道 Start Point: 起点, End Point: 终点 
            // 带管帽属性     Start Point: 管帽中心点, End Point: 和起点重合
            Component model = pcfComp.Model;
            if (model == null)
                return null;
            var connectionPoints = pcfComp.ConnectionPoints;
            // Exactly two identical points returns null without a center line, which covers a
            // capped pipe whose end repeats its start.
            if (connectionPoints.Count == 2 && connectionPoints[0] == connectionPoints[1])
                return null;

            // 公称直径
            NominalDiameter startND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, model.Start.Diameter);
            NominalDiameter endND = PCFUnitConvertor.ConvertNominalDiameter(PCFSetting.CurrentPCFSetting.NDUnit, model.End.Diameter);

            string mappingTable = PCFSetting.GetMappingSpec(model.Attributes["PIPING-SPEC"]);

            SpecPartNameValues nameValues = new SpecPartNameValues();
            nameValues.Add("NominalDiameter", startND.ToString(), false);
            nameValues.Add("NominalDiameter", endND.ToString(), false);
            nameValues.Add("PartFamilyLongDesc", model.Attributes["DESCRIPTION"], true);

            // The class name doubles as the spec part name, and this lookup passes neither end
            // types nor connection points.
            var part = SpecPartHelper.TryFetchOneSpecPart(mappingTable, model.ClassName, nameValues);
            if (part == null)
            {
                //未找到
                //提取非标准零件: 1. 属性upper:“CUSTOM” 2. 名称与pcfModel一致, 3. 规格与pcf类型一致
                nameValues.Add("Keyword", "cylinder", true);
                // The cylinder keyword is appended to the same diameter and description values
                // before the custom lookup.
                part = SpecPartHelper.TryFetchCustomPartsSpecPart(model.ClassName, nameValues, connectionPoints, Utils.CurrentProjectLengthUnit);

                if (part != null)
                    UpdateSpecPartParameters(part, pcfComp);
            }
            // The desired-spec flag is always logged as true, even when the custom fallback was
            // used.
            AddLog(PCFInLogger.Logger, part, pcfComp, mappingTable, true);
            if (part == null)
            {
                DrawCenterLine(pcfComp); // 创建中心线
                return null;
            }

            PipeWrapper? partOut = null;
            // The using block disposes the PipePart after the wrapper has been created and its
            // points set.
            using (PipePart pipePart = new PipePart(part))
            {
                if (pipePart == null)
                {
                    DrawCenterLine(pcfComp); // 创建中心线
                    return null;
                }

                partOut = pipePart.CreatePipe();
                // The wrapper takes the model's start and end points, not the connection points
                // checked above.
                partOut.StartPoint = model.Start.Point;
                partOut.EndPoint = model.End.Point;
            }

            return partOut;
        }
    }
}
