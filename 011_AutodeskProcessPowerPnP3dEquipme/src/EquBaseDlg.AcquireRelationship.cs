using System;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    /// <summary>
    /// This class represents the Dialog template for processing Equipment.
    /// </summary>
    public partial class EquBaseDlg : Form
    {
        #region Is Acquire Relationship

        /// <summary>
        /// Compares two symbol strings to determine if there is a relationship.
        /// </summary>
        /// <param name="strOrgName">Original symbol string</param>
        /// <param name="strName">String to compare against</param>
        /// <returns>true if a relationship exists, otherwise false</returns>
        private bool IsAcquireRelationship(string strOrgName, string strName)
        {
            // Each blocked swap is listed in both directions, so the result doesn't depend on
            // which shape is the original. Equals here is ordinal and case-sensitive.
            if (strOrgName.Equals(PNP3D_EQ_SHAPE_EQCONE) && strName.Equals(PNP3D_EQ_SHAPE_EQPYRAMID))
            {
                return false;
            }
            if (strOrgName.Equals(PNP3D_EQ_SHAPE_EQPYRAMID) && strName.Equals(PNP3D_EQ_SHAPE_EQCONE))
            {
                return false;
            }
            if (strOrgName.Equals(PNP3D_EQ_SHAPE_EQBOX) && strName.Equals("EQCYLINDER"))
            {
                return false;
            }
            if (strOrgName.Equals("EQCYLINDER") && strName.Equals(PNP3D_EQ_SHAPE_EQBOX))
            {
                return false;
            }
            if (strOrgName.Equals(PNP3D_EQ_SHAPE_EQPYRAMID) && strName.Equals("EQCYLINDER"))
            {
                return false;
            }
            if (strOrgName.Equals("EQCYLINDER") && strName.Equals(PNP3D_EQ_SHAPE_EQPYRAMID))
            {
                return false;
            }

            // A head in m_HeadSet may not become a box, and a box may not become a head.
            if (m_HeadSet.Contains(strOrgName) && strName.Equals(PNP3D_EQ_SHAPE_EQBOX))
            {
                return false;
            }
            if (strOrgName.Equals(PNP3D_EQ_SHAPE_EQBOX) && m_HeadSet.Contains(strName))
            {
                return false;
            }
            // Any pair not listed above is allowed, including a shape paired with itself.
            return true;
        }

        /// <summary>
        /// Determines whether the symbol name is an equipment accessory name.
        /// </summary>
        /// <param name="strName">symbol name</param>
        /// <returns>When the symbol starts with "EQ_ACC_", true is returned; otherwise, false is returned.</returns>
        private static bool IsEquipmentAccessoryName(string strName)
        {
            // A null or empty name is never an accessory. Checking first also avoids calling
            // StartsWith on null.
            if (string.IsNullOrEmpty(strName))
            {
                return false;
            }
            // The ordinal match is case-sensitive, so "eq_acc_x" is not treated as an accessory.
            return strName.StartsWith("EQ_ACC_", StringComparison.Ordinal);
        }
        #endregion
        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up the resources being used.
        /// </summary>
        /// <param name="disposing">true if the managed resource should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null when the designer added no components. base.Dispose still runs
            // whether disposing is true or false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion
    }
}
