/*
 * Orders tree nodes by their Text, ignoring case, using the culture of the product UI language.
 * Both arguments must be TreeNode objects, because a failed cast leaves null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.DataGrid
{
    internal class TreeNodeTextComparer : IComparer
    {
        #region IComparer Members
        public int Compare(object x, object y)
        {
            return System.String.Compare((x as TreeNode).Text, (y as TreeNode).Text, true, CultureInfo.GetCultureInfo(RegUtils.ProductUILanguage));
        }
        #endregion

    }
}
