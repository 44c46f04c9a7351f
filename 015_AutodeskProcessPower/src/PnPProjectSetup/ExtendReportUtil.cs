/*
 * Builds extended report query definitions that join a P&ID report's own query to tables of the
 * Piping project part. PrepareExtendedProjectPart attaches the Piping database to the PnId
 * database under the name "Piping", the same qualifier used in every PnPQualifiedName built below.
 * ExtendQueryDefinationForPiping loads a definition from XML and picks a builder by file name.
 * Each builder inner-joins the original query specification with Piping tables, mostly routed
 * through addDrawingInfo and drawingInfoQuery so that only rows linked to a drawing remain. Each
 * builder also copies the select list and sorts on a key column. GetReportNameWithPnIDSuffix and
 * IsExtensionHasDone derive and test the path of the extended report file.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using System;
using System.Collections.Specialized;
using Form = System.Windows.Forms.Form;
using ListSortDirection = System.ComponentModel.ListSortDirection;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// 扩展报表帮助类
    /// </summary>
	public class ExtendReportUtil
	{
		/// <summary>
		/// Returns null when the plant project has no "PnId" part; otherwise returns the PnId part,
		/// with the Piping database attached only when a Piping part, its DataLinksManager and its
		/// database all exist.
		/// </summary>
		public static Project PrepareExtendedProjectPart(Project prj)
		{
			PlantProject plantProj = prj.OwnerPlantProject;
			PnPDatabase activeprjDb = null;//数据库

			//PnIDModel
			if (!plantProj.ProjectParts.Contains("PnId"))
				return null;
			Project actPrjPart = plantProj.ProjectParts["PnId"];
			// The PnId database is fetched first because it is the target that the Piping database
			// is attached to.
			activeprjDb = actPrjPart.DataLinksManager.GetPnPDatabase();

			//Piping
			if (plantProj.ProjectParts.Contains("Piping"))
			{
				DataLinksManager pipingProjectManager = plantProj.ProjectParts["Piping"].DataLinksManager;
				if (pipingProjectManager != null)
				{
					PnPDatabase pipingDb = pipingProjectManager.GetPnPDatabase();
					if (pipingDb != null)
					{
						// The attach name must stay "Piping", or the "Piping"-qualified tables in
						// the query builders would not resolve against this database.
						activeprjDb.AttachDatabase("Piping", pipingDb);
					}
				}
			}
			return actPrjPart;
		}

		/// <summary>
		/// 获取含有“PnID”后缀的报表名称
		/// </summary>
		/// <param name="strFullReportName">报表全名（含路径）</param>
		/// <returns> 答案 </returns>
		public static string GetReportNameWithPnIDSuffix(string strFullReportName)
		{
			string dirName = System.IO.Path.GetDirectoryName(strFullReportName);
			string fileNameWithOutExt = System.IO.Path.GetFileNameWithoutExtension(strFullReportName);
			// Example: "C:\Reports\ValveList.xml" gives "C:\Reports\ValveListPnID.xml"; the result
			// always ends in ".xml" whatever the input extension, and the separator is a literal
			// backslash.
			return dirName + "\\" + fileNameWithOutExt + "PnID.xml";
		}

		/// <summary>
		/// 查看指定报表是否已经扩展过
		/// </summary>
		/// <param name="strReportName">报表名称</param>
		/// <returns>“是”：已经扩展过；“否”：尚未扩展过  </returns>
		public static bool IsExtensionHasDone(string strReportName)
		{
            // Only the existence of the derived file is tested, not its contents.
            if (System.IO.File.Exists(GetReportNameWithPnIDSuffix(strReportName)))
			{
			    return true;
			}
			return false;
		}

		/// <summary>
		/// 扩展PnP报表的查询定义
		/// </summary>
		/// <param name="strReportName"></param>
		public static PnPQueryDefinition ExtendQueryDefinationForPiping(string strReportName)
		{
			PnPQueryDefinition extQueryDef = null;//扩展后的查询定义
			//读取查询定义
			PnPQueryDefinition PnIDQueryDef = PnPQueryDefinition.FromXmlFile(strReportName);
			string strFileName = System.IO.Path.GetFileName(strReportName);
			// The comparison is ordinal, so it is case-sensitive and uses the bare file name:
			// "valvelist.xml" or any other name matches no branch, leaving extQueryDef null.
			if (string.Compare(strFileName,"EquipmentList.xml",StringComparison.Ordinal) == 0)
			{
				ExtEquipmentListQueryDef(PnIDQueryDef, out extQueryDef);
			}
			else if(string.Compare(strFileName,"ValveList.xml",StringComparison.Ordinal) == 0)
			{
				ExtValveListQueryDef(PnIDQueryDef, out extQueryDef);
			}
			else if(string.Compare(strFileName,"LineSummaryList.xml",StringComparison.Ordinal) == 0)
			{
				ExtLineSummaryListQueryDef(PnIDQueryDef, out extQueryDef);
			}
			else if(string.Compare(strFileName,"NozzleList.xml",StringComparison.Ordinal) == 0)
			{
				ExtNozzleListQueryDef(PnIDQueryDef, out extQueryDef);
			}

	
			//考虑GroupBy(需另行处理)
			if (extQueryDef != null)
			{
				StringCollection groupBys = null;
				// A null or empty GroupBy on the original gives null on the extended definition;
				// otherwise its strings are added one by one to a new collection.
				if (PnIDQueryDef.GroupBy != null && PnIDQueryDef.GroupBy.Count > 0)
				{
					groupBys = new StringCollection();
					foreach (string strItem in PnIDQueryDef.GroupBy)
					{
						groupBys.Add(strItem);
					}
				}
				extQueryDef.GroupBy = groupBys;
			}

			return extQueryDef;
		}

		//扩展Equipment提取（方法：参考“System.Collections.Generic.List<CB3post_EquipReport.ReportRowItem> Equipment()”）
		private static void ExtEquipmentListQueryDef(PnPQueryDefinition PnIDQueryDef, out PnPQueryDefinition ExtQueryDef)
		{
			//准备要扩展的“表格查询规范”
			PnPQuerySpecification EquipTableQuery = PnIDQueryDef.QuerySpecification;
			//准备扩展部分――PipingEquipment
			PnPTableQuerySpecification PipingEquipmentQuery = new PnPTableQuerySpecification(new PnPQualifiedName("Piping", "Equipment"))
					                                          {CorrelationName = "PipingEquipment"};

			// The inner join to drawing info keeps only Piping equipment rows whose PnPID has a
			// data link to a drawing.
			PnPQuerySpecification PAllQuery = addDrawingInfo(PipingEquipmentQuery, "Piping", "PipingDrawingInfo");//加入PipingDrawingInfo

			//PnIDEquipmentGeneralInfo（内连接） ExtEquipment（内连接）
			StringCollection col1 = new StringCollection();
			col1.Add("Tag");//用于连接的属性：Tag（在PnP2dGeneralInfo.pnpgrp中定义）
			StringCollection col2 = new StringCollection();
			col2.Add("Tag");

			// An inner join on Tag drops P&ID equipment that has no Piping counterpart, and also
			// drops Piping equipment that has no P&ID counterpart.
			PnPJoinQuerySpecification PIpingEquipQuery = new PnPEqualJoinQuerySpecification(JoinType.Inner, col1, col2, EquipTableQuery, PAllQuery);
			//查询定义――select(后续指定)/where/orderby

			//查询定义――select
			StringCollection SelectList=new StringCollection();
			// The select list is copied as is, so the extended report keeps the same columns as
			// the original definition.
			foreach (string strSelect in PnIDQueryDef.SelectList)
			{
				SelectList.Add(strSelect);
			}

			//查询定义――orderby
			List<PnPSortItem> SortList = new List<PnPSortItem>();
			SortList.Add(new PnPSortItem("Tag", ListSortDirection.Ascending));

			// Only the copied select list, the join and a fixed ascending Tag sort go into the new
			// definition; GroupBy is added afterwards by ExtendQueryDefinationForPiping.
			ExtQueryDef = new PnPQueryDefinition(SelectList, PIpingEquipQuery, null, SortList);
		}

		//扩展Valves提取（方法：参考“System.Collections.Generic.List<ReportRowItem> Valves()”）
		private static void ExtValveListQueryDef(PnPQueryDefinition PnIDQueryDef, out PnPQueryDefinition ExtQueryDef)
		{
			//准备要扩展的“表格查询规范”
			PnPQuerySpecification ValveTableQuery = PnIDQueryDef.QuerySpecification;
			//准备扩展部分――PipingValve
			PnPTableQuerySpecification PipingValveQuery = new PnPTableQuerySpecification(new PnPQualifiedName("Piping", "Valve"))
				                                          {CorrelationName = "PipingValve"};
			// This is the same drawing-info filter as for equipment, applied to Piping valves.
			PnPQuerySpecification PAllQuery = addDrawingInfo(PipingValveQuery, "Piping", "PipingDrawingInfo");//加入PipingDrawingInfo
		
			//PnIDValveGeneralInfo（内连接） ExtValve（内连接）
			StringCollection col1 = new StringCollection();
			col1.Add("Tag");//用于连接的属性：Tag（在PnP2dGeneralInfo.pnpgrp中定义）
			StringCollection col2 = new StringCollection();
			col2.Add("Tag");

			// Only valves whose Tag is present on both the P&ID side and the drawing-linked Piping
			// side remain.
			PnPJoinQuerySpecification PIpingValveQuery = new PnPEqualJoinQuerySpecification(JoinType.Inner, col1, col2, ValveTableQuery, PAllQuery);
			//查询定义――select(后续指定)/where/orderby

			//查询定义――select
			StringCollection SelectList=new StringCollection();
			foreach (string strSelect in PnIDQueryDef.SelectList)
			{
				SelectList.Add(strSelect);
			}

			//查询定义――orderby
			List<PnPSortItem> SortList = new List<PnPSortItem>();
			SortList.Add(new PnPSortItem("Tag", ListSortDirection.Ascending));


			// The valve definition is built the same way as the equipment one: the copied select
			// list and an ascending Tag sort.
			ExtQueryDef = new PnPQueryDefinition(SelectList, PIpingValveQuery, null, SortList);

		}

		//扩展管线汇总提取
		private static void ExtLineSummaryListQueryDef(PnPQueryDefinition PnIDQueryDef, out PnPQueryDefinition ExtQueryDef)
		{
			//准备要扩展的“表格查询规范”
			PnPQuerySpecification LineSummaryTableQuery = PnIDQueryDef.QuerySpecification;
			//准备扩展部分――PipingLineGroup
			PnPTableQuerySpecification PipingMiscInfoQuery = new PnPTableQuerySpecification(new PnPQualifiedName("Piping", "P3dLineGroup"))
				                                              {CorrelationName = "PipingLineGroup"};
			//PnIDgeneralinfo（内连接） 扩展管线集合“PipingLineGroup”（内连接）
			StringCollection col1 = new StringCollection();
			// The join columns pair by position: P&ID "LineNumber" is matched to P3dLineGroup
			// "Number".
			col1.Add("LineNumber");//用于连接的属性：LineNumber
			StringCollection col2 = new StringCollection();
			col2.Add("Number");

			// Unlike the equipment and valve builders, no drawing-info join is added here, so
			// Piping line groups need no data link to a drawing.
			PnPJoinQuerySpecification PIpingMiscInfoQueryJoin = new PnPEqualJoinQuerySpecification(JoinType.Inner, col1, col2, LineSummaryTableQuery, PipingMiscInfoQuery);

			//查询定义――select(后续指定)/where/orderby
			//查询定义――select
			StringCollection SelectList=new StringCollection();
			foreach (string strSelect in PnIDQueryDef.SelectList)
			{
				SelectList.Add(strSelect);
			}

			//查询定义――orderby
			List<PnPSortItem> SortList = new List<PnPSortItem>();
			// The sort key is LineNumber, the left-hand join column, rather than Tag.
			SortList.Add(new PnPSortItem("LineNumber", ListSortDirection.Ascending));


			ExtQueryDef = new PnPQueryDefinition(SelectList, PIpingMiscInfoQueryJoin, null, SortList);
		}

		//扩展节点提取（参考“System.Collections.Generic.List<CB3post_LineSummaryReport.MiscInfoReports>Nozzles()”）
		private static void ExtNozzleListQueryDef(PnPQueryDefinition PnIDQueryDef, out PnPQueryDefinition ExtQueryDef)
		{
			//准备要扩展的“表格查询规范”
			PnPQuerySpecification NozzleTableQuery = PnIDQueryDef.QuerySpecification;
			//准备扩展部分――PipingNozzle
			PnPTableQuerySpecification PipingNozzleQuery = new PnPTableQuerySpecification(new PnPQualifiedName("Piping", "Nozzle"))
					                                        {CorrelationName = "PipingNozzle"};
			//准备扩展部分――PipingEquipment
			PnPTableQuerySpecification PipingEquipmentQuery = new PnPTableQuerySpecification(new PnPQualifiedName("Piping", "Equipment"))
				                                              {CorrelationName = "PipingEquipment"};
			//准备扩展部分――PipingDrawingInfo
			PnPQuerySpecification PAllQuery = addDrawingInfo(PipingEquipmentQuery, "Piping", "PipingDrawingInfo");

			//PnPModel中的节点表格和设备表格是关系连接――Owned/Owner
			StringCollection relName = new StringCollection();
			relName.Add("AssetOwnership");
			// The AssetOwnership relationship pairs each Piping nozzle (role "Owned") with its
			// owning equipment (role "Owner"). The equipment side carries the drawing-info join,
			// so only nozzles on drawing-linked equipment remain.
			PnPRelationshipQuerySpecification PPipingContained = new PnPRelationshipQuerySpecification(relName, "Owned", "Owner", PipingNozzleQuery, PAllQuery);

			//表格连接:PIpingDrawingInfoPipingNozzlePipingEquipment
			//PnPequality要设置列限制名(“PipingNozzle.Tag”，“PipingEquipment.Tag”）
			StringCollection col1 = new StringCollection();
			// The names are qualified because both sides expose a Tag column; col1 and col2 pair
			// by position, so their order must stay aligned.
			col1.Add("Nozzles.Tag");//用于连接的属性：Tag（在PnP2dGeneralInfo.pnpgrp中定义）
			col1.Add("Equipment.Tag");
			StringCollection col2 = new StringCollection();
			col2.Add("PipingNozzle.Tag");
			col2.Add("PipingEquipment.Tag");

			// Both pairs must match: Nozzles.Tag = PipingNozzle.Tag and Equipment.Tag =
			// PipingEquipment.Tag, so a P&ID nozzle remains only when both it and its equipment
			// are found in Piping.
			PnPJoinQuerySpecification PIpingDrawingInfoPipingNozzlePipingEquipment = new PnPEqualJoinQuerySpecification(JoinType.Inner, col1, col2, NozzleTableQuery, PPipingContained);
			//查询定义――select(后续指定)/where/orderby
			//查询定义――select
			StringCollection SelectList = new StringCollection();
			foreach (string strSelect in PnIDQueryDef.SelectList)
			{
				SelectList.Add(strSelect);
			}

			//查询定义――orderby
			List<PnPSortItem> SortList = new List<PnPSortItem>();
			SortList.Add(new PnPSortItem("Tag", ListSortDirection.Ascending));


			ExtQueryDef = new PnPQueryDefinition(SelectList, PIpingDrawingInfoPipingNozzlePipingEquipment, null, SortList);
		}
		/// <summary>
		/// 两表（torder/corder）连接（torder.PnPID = corder.RowId),其中addDrawingInfo定义于DataIntegrationUtil。
		/// </summary>
		/// <param name="qspec">连接左表的查询规范（反射）</param>
		/// <param name="qualifier">数据库前缀，比如Drawing，Piping，Equipment等</param>
		/// <param name="dwgtabcorrr">名称IDPnPDrawings相关连接表格，缺省情况为“PnPDrawings”</param>
		/// <returns></returns>
		private static PnPQuerySpecification addDrawingInfo(PnPQuerySpecification qspec,
		                                                     string qualifier, string dwgtabcorrr)
		{

			//Get PnPID--->RowId mapping
			PnPQuerySpecification idmap = drawingInfoQuery(qualifier, dwgtabcorrr);

			//centered join with secondary table definition
			StringCollection col1 = new StringCollection();
			// The PnPID of qspec's rows is matched to the RowId exposed by the data-link/drawing
			// join from drawingInfoQuery.
			col1.Add("PnPID");
			StringCollection col2 = new StringCollection();
			col2.Add("RowId");

			// Because this is an inner join, rows of qspec with no data-link entry are dropped.
			return new PnPEqualJoinQuerySpecification(JoinType.Inner, col1, col2, qspec, idmap);
			
		}
		/// <summary>
		///    构建连接查询PnPDatalinks和PnPDrawings,添加PnPDatalinks 和 PnPDrawings 之间的连接信息――torder.DwgId = corder.PnPID（name = PnPRowIdtoIDXrefs）
		/// </summary>
		/// <param name="qualifier">数据库前缀，比如Drawing，Piping，equipment等</param>
		/// <param name="dwgtabcorr">名称IDPnPDrawings相关连接表格，缺省情况为“PnPDrawings”</param>
		/// <returns></returns>
		private static PnPQuerySpecification drawingInfoQuery(string qualifier, string dwgtabcorr)
		{
			PnPTableQuerySpecification PnPDataLinks = new PnPTableQuerySpecification(new PnPQualifiedName(qualifier, "PnPDataLinks"));

			PnPTableQuerySpecification qdrw = new PnPTableQuerySpecification(new PnPQualifiedName(qualifier, "PnPDrawings"));
			// With a null or empty name no correlation name is set; every caller in this class
			// passes "PipingDrawingInfo".
			if (!string.IsNullOrEmpty(dwgtabcorr))
			{
				qdrw.CorrelationName = dwgtabcorr;
			}
			//centered join with secondary table definition
			StringCollection col1 = new StringCollection();
			col1.Add("DwgId");
			StringCollection col2 = new StringCollection();
			col2.Add("PnPID");

			// Each data link is matched to its drawing through PnPDataLinks.DwgId =
			// PnPDrawings.PnPID.
			return new PnPEqualJoinQuerySpecification(JoinType.Inner, col1, col2, PnPDataLinks, qdrw);

		}
	}
}
