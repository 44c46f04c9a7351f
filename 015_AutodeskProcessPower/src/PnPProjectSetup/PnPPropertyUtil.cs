/*
 * Collects the graphical style names for a class table by passing its inheritance chain to
 * StyleUtil.GetStylesForClassName.
 */
using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.Utility;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class PnPPropertyUtil
	{
		/// <summary>
		/// 得到特定类的图形化样式
		/// </summary>
		/// <param name="tabClass">类级别信息</param>
		/// <param name="sGraphicStyleCol">图形化样式表名集合</param>
		/// <returns>是否还有数据</returns>
		public static bool GetGraphicalStyles(PnPTable tabClass,out StringCollection sGraphicStyleCol)
		{
			// A null table gives false and a null collection without calling StyleUtil.
			if (tabClass == null)
			{
				sGraphicStyleCol = null;
				return false;
			}
			StringCollection tableCol = new StringCollection();
			tableCol.Add(tabClass.Name);
			PnPTable tmpTable = tabClass.BaseTable;
			while(tmpTable != null)
			{
				// Each base is inserted at the front, so a chain A ← B ← C yields "A", "B", "C",
				// root first.
				tableCol.Insert(0, tmpTable.Name);
				tmpTable = tmpTable.BaseTable;
			}
			StyleType type = StyleType.Graphical;
			return StyleUtil.GetStylesForClassName(out sGraphicStyleCol, tableCol, type);
		}
	}
}
