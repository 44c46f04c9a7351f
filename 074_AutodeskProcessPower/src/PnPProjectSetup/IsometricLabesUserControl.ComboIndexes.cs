/*
 * Converts between the selected positions of the isometric-label combo boxes and the
 * IsoSettingsInteractor enum values for BOM, spool, cut-piece, weld and valve labels. Most
 * categories have a pair of methods: one turns an enum value into a combo index, returning -1 for
 * values that category's list does not hold, and one turns an index back into an enum value. The
 * index-to-enclosure methods also read that category's X-enclosure check box, so the box must
 * already hold the intended state when they run. The enclosure-to-index methods fold each WithX
 * member onto the same index as its plain shape, so only the check box carries the X choice. The
 * weld methods also translate between the WeldsToNumber setting and the field and shop combos.
 */
using System.Windows.Forms;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PnP3dProjectParts;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class IsometricLabesUserControl : UserControl
    {
        /// <summary>
        /// Maps an enclosure type to its position in the six-entry BOM enclosure list (0 to 5).
        /// Each of the five WithX members lands on the same index as its plain shape, e.g.
        /// ConeEnclosureWithX gives 2 just as ConeEnclosure does. Any member without a case, such
        /// as TicEnclosure or the fan shapes, falls to default and returns -1.
        /// </summary>
        private int GetBOMIndexFromEnclosureType(Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI EnclosureType)
        {
            // Every path through the switch assigns this, so the starting 0 is never returned as
            // is.
            int iIndex = 0;
            // Plain shapes come first in list order, then the WithX members that reuse indices 0
            // to 4.
            switch (EnclosureType)
            {
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure):
                    iIndex = 4;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure):
                    iIndex = 5;
                    break;
                // The returned index alone cannot tell NoEnclosureWithX from NoEnclosure; both
                // give 0.
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosureWithX):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosureWithX):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosureWithX):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosureWithX):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosureWithX):
                    iIndex = 4;
                    break;
                // -1 is also the value ComboBox.SelectedIndex uses for no selection.
                default:
                    iIndex = -1;
                    break;
            }
            return iIndex;
        }
        /// <summary>
        /// Inverse of GetBOMIndexFromEnclosureType for indices 0 to 5, plus the X-enclosure check
        /// box. For example index 3 with the box clear gives DiamondEnclosure, and index 5 gives
        /// RoundedDiamondEnclosure whether or not the box is checked.
        /// </summary>
        private IsoSettingsInteractor.EnclosureTypeUI GetEnclosureTypeFromBOMIndex(int iIndex)
        {
            // new on an enum yields its zero value; that value is returned for any index no case
            // matches, such as -1 or 6.
            IsoSettingsInteractor.EnclosureTypeUI EnclosureType = new IsoSettingsInteractor.EnclosureTypeUI();
            // Cases follow the same order as the indices produced by GetBOMIndexFromEnclosureType.
            switch (iIndex)
            {
                case (0):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure);
                    break;
                case (1):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure);
                    break;
                case (2):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure);
                    break;
                case (3):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure);
                    break;
                case (4):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure);
                    break;
                case (5):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure);
                    break;
            }
            // The X check box only affects the first five shapes; index 5 is returned unchanged
            // even when the box is checked, matching the absence of a RoundedDiamond WithX case in
            // the reverse mapping.
            if (checkBox_BOM_XEnclosure.Checked)
            {
                // The explicit list keeps indices 5 and above, and out-of-range values like -1,
                // away from the offset, so the zero value returned for an unmatched index is never
                // shifted.
                if (iIndex == 0 || iIndex == 1 || iIndex == 2 || iIndex == 3 || iIndex == 4)
                {
                    // Enum arithmetic adds 9 to the underlying value of the plain shape picked
                    // above, so the result is whatever member sits nine values after it in
                    // EnclosureTypeUI; e.g. index 2 with the box checked yields ConeEnclosure + 9.
                    EnclosureType = EnclosureType + 9;
                }
            }
            // The result combines the combo index and the check box; the index alone cannot
            // express the X choice.
            return EnclosureType;

        }
        /// <summary>
        /// The BOM numbering list has two entries: 0 for NumberNone and 1 for NumberAll. Any other
        /// index returns the NumberingTypeUI zero value.
        /// </summary>
        private IsoSettingsInteractor.NumberingTypeUI GetNumberingTypeFromBOMIndex(int iIndex)
        {
            IsoSettingsInteractor.NumberingTypeUI NumberType = new IsoSettingsInteractor.NumberingTypeUI();
            switch (iIndex)
            {
                case (0):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberNone);
                    break;
                case (1):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberAll);
                    break;

            }
            // No X check box applies to numbering, so the switch result is returned directly.
            return NumberType;
        }
        /// <summary>
        /// Reverse of GetNumberingTypeFromBOMIndex; numbering types other than NumberNone and
        /// NumberAll, such as NumberFitting or NumberWelds, give -1.
        /// </summary>
        private int GetBOMIndexFromNumberingType(IsoSettingsInteractor.NumberingTypeUI NumberingType)
        {
            int iIndex = 0;
            switch (NumberingType)
            {
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberNone):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberAll):
                    iIndex = 1;
                    break;
                default:
                    iIndex = -1;
                    break;
            }
            // For the two supported values, passing this result back through
            // GetNumberingTypeFromBOMIndex returns the original type.
            return iIndex;
        }

        //spool
        private int GetSpoolIndexFromEnclosureType(Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI EnclosureType)
        {
            // The spool enclosure list has nine entries: the five basic shapes at 0 to 4, then
            // TicEnclosure 5, HexIsoFanEnclosure 6, HexSpoolFanEnclosure 7 and
            // RoundedDiamondEnclosure 8. RoundedDiamondEnclosure sits at 8 here but at 5 in the
            // BOM list, so BOM and spool indices are not interchangeable.
            int iIndex = 0;
            switch (EnclosureType)
            {
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure):
                    iIndex = 4;
                    break;
                // Tic and the two fan shapes have cases in the spool, cut-piece and weld mappings;
                // the BOM mapping returns -1 for them.
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.TicEnclosure):
                    iIndex = 5;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexIsoFanEnclosure):
                    iIndex = 6;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexSpoolFanEnclosure):
                    iIndex = 7;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure):
                    iIndex = 8;
                    break;
                // As in the BOM mapping, WithX members fold onto indices 0 to 4, e.g.
                // HexEnclosureWithX gives 4.
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosureWithX):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosureWithX):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosureWithX):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosureWithX):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosureWithX):
                    iIndex = 4;
                    break;
                // Any type without a case here, including RoundedDiamond or Tic variants with an
                // X, returns -1.
                default:
                    iIndex = -1;
                    break;
            }
            return iIndex;
        }
        /// <summary>
        /// Spool counterpart of GetEnclosureTypeFromBOMIndex over indices 0 to 8; any other index
        /// returns the enum's zero value.
        /// </summary>
        private IsoSettingsInteractor.EnclosureTypeUI GetEnclosureTypeFromSpoolIndex(int iIndex)
        {
            IsoSettingsInteractor.EnclosureTypeUI EnclosureType = new IsoSettingsInteractor.EnclosureTypeUI();
            // Index order matches GetSpoolIndexFromEnclosureType case for case.
            switch (iIndex)
            {
                case (0):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure);
                    break;
                case (1):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure);
                    break;
                case (2):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure);
                    break;
                case (3):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure);
                    break;
                case (4):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure);
                    break;
                case (5):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.TicEnclosure);
                    break;
                case (6):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexIsoFanEnclosure);
                    break;
                case (7):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexSpoolFanEnclosure);
                    break;
                case (8):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure);
                    break;

            }
            // Only indices 0 to 4 are shifted, so Tic, the fan shapes and rounded diamond ignore
            // the spool X check box; e.g. index 6 with the box checked still returns
            // HexIsoFanEnclosure.
            if (checkBox_Spool_XEnclosure.Checked)
            {
                if (iIndex == 0 || iIndex == 1 || iIndex == 2 || iIndex == 3 || iIndex == 4)
                {
                    // Same +9 offset as the BOM reader, with the spool X check box as the switch.
                    EnclosureType = EnclosureType + 9;
                }
            }
            // Unmatched indices reach here as the zero value, unshifted, because they fail the 0
            // to 4 test.
            return EnclosureType;

        }
        /// <summary>
        /// Spool numbering extends the BOM list with NumberFitting 2, NumberFlange 3 and
        /// NumberWelds 4. Indices outside 0 to 4 return the zero value.
        /// </summary>
        private IsoSettingsInteractor.NumberingTypeUI GetNumberingTypeFromSpoolIndex(int iIndex)
        {
            IsoSettingsInteractor.NumberingTypeUI NumberType = new IsoSettingsInteractor.NumberingTypeUI();
            switch (iIndex)
            {
                case (0):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberNone);
                    break;
                case (1):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberAll);
                    break;
                case (2):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberFitting);
                    break;
                case (3):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberFlange);
                    break;
                case (4):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberWelds);
                    break;
            }
            // For example index 3 returns NumberFlange, and -1 returns the NumberingTypeUI zero
            // value.
            return NumberType;
        }
        /// <summary>
        /// Reverse of GetNumberingTypeFromSpoolIndex; each of the five listed types round-trips
        /// through that method to itself, and any other type yields -1.
        /// </summary>
        private int GetSpoolIndexFromNumberingType(IsoSettingsInteractor.NumberingTypeUI NumberingType)
        {
            int iIndex = 0;
            switch (NumberingType)
            {
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberNone):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberAll):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberFitting):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberFlange):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberWelds):
                    iIndex = 4;
                    break;
                default:
                    iIndex = -1;
                    break;
            }
            return iIndex;
        }

        /// <summary>
        /// Maps 0 to Straight, 1 to Curved and 2 to Perpendicular. Unlike the other index readers
        /// it starts from Straight rather than the zero value, so an index outside 0 to 2,
        /// including -1, returns Straight.
        /// </summary>
        private IsoSettingsInteractor.LeaderLineTypeUI GetLeaderLineTypeFromSpoolIndex(int iIndex)
        {
            // Straight doubles as the result for unmatched indices.
            IsoSettingsInteractor.LeaderLineTypeUI LeaderLineType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.LeaderLineTypeUI.Straight);
            switch (iIndex)
            {
                case (0):
                    LeaderLineType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.LeaderLineTypeUI.Straight);
                    break;
                case (1):
                    LeaderLineType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.LeaderLineTypeUI.Curved);
                    break;
                case (2):
                    LeaderLineType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.LeaderLineTypeUI.Perpendicular);
                    break;
            }
            // No check box alters the leader line type.
            return LeaderLineType;
        }


        //cut piece
        private int GetCutPieceIndexFromEnclosureType(Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI EnclosureType)
        {
            // Cut-piece enclosure indices use the same nine-entry layout as the spool list, so
            // each case matches GetSpoolIndexFromEnclosureType, including -1 for types without a
            // case.
            int iIndex = 0;
            switch (EnclosureType)
            {
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure):
                    iIndex = 4;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.TicEnclosure):
                    iIndex = 5;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexIsoFanEnclosure):
                    iIndex = 6;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexSpoolFanEnclosure):
                    iIndex = 7;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure):
                    iIndex = 8;
                    break;
                // WithX members again fold onto 0 to 4, e.g. NoEnclosureWithX gives 0.
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosureWithX):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosureWithX):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosureWithX):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosureWithX):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosureWithX):
                    iIndex = 4;
                    break;
                default:
                    iIndex = -1;
                    break;
            }
            // -1 here marks a type the cut-piece list cannot show.
            return iIndex;
        }
        /// <summary>
        /// Builds a cut-piece enclosure from indices 0 to 8 exactly as the spool reader does,
        /// except that it reads checkBox_Cut_XEnclosure.
        /// </summary>
        private IsoSettingsInteractor.EnclosureTypeUI GetEnclosureTypeFromCutPieceIndex(int iIndex)
        {
            IsoSettingsInteractor.EnclosureTypeUI EnclosureType = new IsoSettingsInteractor.EnclosureTypeUI();
            // Cases follow GetCutPieceIndexFromEnclosureType's order.
            switch (iIndex)
            {
                case (0):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure);
                    break;
                case (1):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure);
                    break;
                case (2):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure);
                    break;
                case (3):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure);
                    break;
                case (4):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure);
                    break;
                case (5):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.TicEnclosure);
                    break;
                case (6):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexIsoFanEnclosure);
                    break;
                case (7):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexSpoolFanEnclosure);
                    break;
                case (8):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure);
                    break;
            }
            // A checked box with index 0 to 4 offsets by 9; e.g. index 4 gives HexEnclosure + 9,
            // while index 5 stays TicEnclosure.
            if (checkBox_Cut_XEnclosure.Checked)
            {
                if (iIndex == 0 || iIndex == 1 || iIndex == 2 || iIndex == 3 || iIndex == 4)
                {
                    EnclosureType = EnclosureType + 9;
                }

            }
            // Indices outside 0 to 8 return the zero value, unshifted.
            return EnclosureType;

        }
        /// <summary>
        /// Cut-piece numbering offers only NumberNone at 0 and NumberAll at 1, as the BOM list
        /// does.
        /// </summary>
        private IsoSettingsInteractor.NumberingTypeUI GetNumberingTypeFromCutPieceIndex(int iIndex)
        {
            IsoSettingsInteractor.NumberingTypeUI NumberType = new IsoSettingsInteractor.NumberingTypeUI();
            switch (iIndex)
            {
                case (0):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberNone);
                    break;
                case (1):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberAll);
                    break;

            }
            // Any other index returns the NumberingTypeUI zero value.
            return NumberType;
        }
        /// <summary>
        /// Reverse of GetNumberingTypeFromCutPieceIndex; every other numbering type, such as
        /// NumberField or NumberFlange, gives -1.
        /// </summary>
        private int GetCutPieceIndexFromNumberingType(IsoSettingsInteractor.NumberingTypeUI NumberingType)
        {
            int iIndex = 0;
            switch (NumberingType)
            {
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberNone):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberAll):
                    iIndex = 1;
                    break;
                default:
                    iIndex = -1;
                    break;
            }
            return iIndex;
        }


        //weld
        private IsoSettingsInteractor.NumberingTypeUI GetNumberingTypeFromWeldIndex(int iIndex)
        {
            // The weld numbering list: 0 NumberNone, 1 NumberAll, 2 NumberField. Other indices
            // fall through to the zero value.
            IsoSettingsInteractor.NumberingTypeUI NumberType = new IsoSettingsInteractor.NumberingTypeUI();
            switch (iIndex)
            {
                case (0):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberNone);
                    break;
                case (1):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberAll);
                    break;
                case (2):
                    NumberType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberField);
                    break;
            }
            // No check box adjusts weld numbering.
            return NumberType;
        }
        /// <summary>
        /// Reverse of GetNumberingTypeFromWeldIndex. NumberField is accepted here but gives -1 in
        /// the BOM, spool and cut-piece readers, and the spool-only types NumberFitting,
        /// NumberFlange and NumberWelds give -1 here.
        /// </summary>
        private int GetWeldIndexFromNumberingType(IsoSettingsInteractor.NumberingTypeUI NumberingType)
        {
            int iIndex = 0;
            switch (NumberingType)
            {
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberNone):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberAll):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.NumberingTypeUI.NumberField):
                    iIndex = 2;
                    break;
                default:
                    iIndex = -1;
                    break;
            }
            // For example NumberField returns 2, while NumberWelds returns -1.
            return iIndex;
        }
        /// <summary>
        /// A single reverse mapping serves both weld enclosure combos, since the field and shop
        /// readers below share the nine-entry layout and differ only in which X check box they
        /// read.
        /// </summary>
        private int GetWeldIndexFromEnclosureType(Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI EnclosureType)
        {
            int iIndex = 0;
            switch (EnclosureType)
            {
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure):
                    iIndex = 4;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.TicEnclosure):
                    iIndex = 5;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexIsoFanEnclosure):
                    iIndex = 6;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexSpoolFanEnclosure):
                    iIndex = 7;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure):
                    iIndex = 8;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosureWithX):
                    iIndex = 0;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosureWithX):
                    iIndex = 1;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosureWithX):
                    iIndex = 2;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosureWithX):
                    iIndex = 3;
                    break;
                case (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosureWithX):
                    iIndex = 4;
                    break;
                // Any type without a case returns -1 for both the field and the shop combos.
                default:
                    iIndex = -1;
                    break;
            }
            // The field and shop X check boxes are not set from this index; WithX and plain shapes
            // return the same value.
            return iIndex;
        }

        /// <summary>
        /// Field-weld enclosure reader; indices follow the nine-entry layout and the X shift
        /// depends on checkBox_Weld_Field_XEnclosure alone.
        /// </summary>
        private IsoSettingsInteractor.EnclosureTypeUI GetEnclosureTypeFromWeldFieldIndex(int iIndex)
        {
            IsoSettingsInteractor.EnclosureTypeUI EnclosureType = new IsoSettingsInteractor.EnclosureTypeUI();
            switch (iIndex)
            {
                case (0):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure);
                    break;
                case (1):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure);
                    break;
                case (2):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure);
                    break;
                case (3):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure);
                    break;
                case (4):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure);
                    break;
                case (5):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.TicEnclosure);
                    break;
                case (6):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexIsoFanEnclosure);
                    break;
                case (7):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexSpoolFanEnclosure);
                    break;
                case (8):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure);
                    break;

            }
            // Field and shop each have their own X check box, so one can produce a WithX value
            // while the other does not.
            if (checkBox_Weld_Field_XEnclosure.Checked)
            {
                if (iIndex == 0 || iIndex == 1 || iIndex == 2 || iIndex == 3 || iIndex == 4)
                {
                    EnclosureType = EnclosureType + 9;
                }
            }
            // Indices outside 0 to 8 return the zero value, unshifted.
            return EnclosureType;

        }
        /// <summary>
        /// Shop-weld counterpart of GetEnclosureTypeFromWeldFieldIndex, identical except that it
        /// reads checkBox_Weld_Shop_XEnclosure.
        /// </summary>
        private IsoSettingsInteractor.EnclosureTypeUI GetEnclosureTypeFromWeldShopIndex(int iIndex)
        {
            IsoSettingsInteractor.EnclosureTypeUI EnclosureType = new IsoSettingsInteractor.EnclosureTypeUI();
            switch (iIndex)
            {
                case (0):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.NoEnclosure);
                    break;
                case (1):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.CircleEnclosure);
                    break;
                case (2):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.ConeEnclosure);
                    break;
                case (3):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.DiamondEnclosure);
                    break;
                case (4):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexEnclosure);
                    break;
                case (5):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.TicEnclosure);
                    break;
                case (6):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexIsoFanEnclosure);
                    break;
                case (7):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.HexSpoolFanEnclosure);
                    break;
                case (8):
                    EnclosureType = (Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.EnclosureTypeUI.RoundedDiamondEnclosure);
                    break;

            }
            // Same 0 to 4 rule and +9 offset as the field reader.
            if (checkBox_Weld_Shop_XEnclosure.Checked)
            {
                if (iIndex == 0 || iIndex == 1 || iIndex == 2 || iIndex == 3 || iIndex == 4)
                {
                    EnclosureType = EnclosureType + 9;
                }
            }
            // For example index 1 with the shop box checked gives CircleEnclosure + 9; with it
            // clear, CircleEnclosure.
            return EnclosureType;

        }

        /// <summary>
        /// Moves the weld enclosure combos named by WeldsToNumber to their last item: Field sets
        /// only the field combo, Shop only the shop combo, Both sets each. Any other value,
        /// including None, returns without changing either selection. Assigning SelectedIndex
        /// raises SelectedIndexChanged when the value changes, so handlers on these combos run
        /// before this method returns.
        /// </summary>
        private void SetWeldsEnclosureTypeIndexFromWeldsToNumber(IsoSettingsInteractor.WeldsToNumberUI WeldsToNumber)
        {
            // Each branch returns, so at most one of the three runs.
            if (WeldsToNumber == Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.WeldsToNumberUI.Field)
            {
                // Items.Count - 1 is the last item; on an empty combo it is -1, which clears the
                // selection rather than throwing.
                comboBox_Weld_EnclosureTypeField.SelectedIndex = comboBox_Weld_EnclosureTypeField.Items.Count - 1;
                return;
            }
            if (WeldsToNumber == Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.WeldsToNumberUI.Shop)
            {
                // The field combo keeps its current item in this case.
                comboBox_Weld_EnclosureTypeShop.SelectedIndex = comboBox_Weld_EnclosureTypeShop.Items.Count - 1;
                return;
            }
            if (WeldsToNumber == Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.WeldsToNumberUI.Both)
            {
                // Both combos end on their last items.
                comboBox_Weld_EnclosureTypeField.SelectedIndex = comboBox_Weld_EnclosureTypeField.Items.Count - 1;
                comboBox_Weld_EnclosureTypeShop.SelectedIndex = comboBox_Weld_EnclosureTypeShop.Items.Count - 1;
                return;
            }
        }
        /// <summary>
        /// Derives WeldsToNumber from two flags: both true gives None, only IsCommonShopItem gives
        /// Field, only IsCommonFieldItem gives Shop, and neither gives Both. For example (true,
        /// false) skips the first two tests, since IsCommonShopItem is false, and returns Shop.
        /// </summary>
        private IsoSettingsInteractor.WeldsToNumberUI GetWeldsToNumberFromWeldIndex(bool IsCommonFieldItem, bool IsCommonShopItem)
        {
            // The both-true case must be tested first; testing either flag alone first would
            // return Field or Shop for it.
            if (IsCommonShopItem == true && IsCommonFieldItem == true)
            {
                return Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.WeldsToNumberUI.None;
            }
            // Reached only when at most one flag is true, so here IsCommonFieldItem is false.
            if (IsCommonShopItem == true)
            {
                return Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.WeldsToNumberUI.Field;
            }
            // Here IsCommonShopItem is already known to be false.
            if (IsCommonFieldItem == true)
            {
                return Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.WeldsToNumberUI.Shop;
            }
            // Reached only when both flags are false.
            return Autodesk.ProcessPower.PnP3dIsoUI.IsoSettingsInteractor.WeldsToNumberUI.Both;
        }

        //Valve
        private IsoSettingsInteractor.EnclosurePlusLeaderTypeUI GetEnclosurePlusLeaderTypeForCV(int iIndex)
        {
            // Control-valve label mapping: 0 none, 1 leader below, 2 leader above, 3 enclosure
            // below, 4 enclosure above. The variable starts at EnclosureJustAboveTheSketch, so any
            // index outside 0 to 4, including -1, returns the same value as index 4.
            IsoSettingsInteractor.EnclosurePlusLeaderTypeUI EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.EnclosureJustAboveTheSketch;
            switch (iIndex)
            {
                case (0):
                    // Index 0 turns off both the enclosure and the leader line.
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.NoEnclosureOrLeaderLine;
                    break;
                case (1):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.LeaderJustBelowTheSketch;
                    break;
                case (2):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.LeaderJustAboveTheSketch;
                    break;
                case (3):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.EnclosureJustBelowTheSketch;
                    break;
                case (4):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.EnclosureJustAboveTheSketch;
                    break;
            }
            // Unlike the enclosure readers, the X check box here alters only index 1, and it names
            // the replacement member directly instead of applying an offset; every other index
            // ignores the box.
            if (checkBox_Valve_CV_XEnclosure.Checked)
            {
                if (iIndex == 1)
                {
                    // Assigned after the switch so it overrides the case 1 result,
                    // LeaderJustBelowTheSketch.
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.NXLeaderJustBelowTheSketch;
                }
            }
            // For example index 1 with the CV box checked returns NXLeaderJustBelowTheSketch;
            // index 2 returns LeaderJustAboveTheSketch either way.
            return EnclosureLeaderType;

        }
        /// <summary>
        /// Same five-way mapping and fallback as GetEnclosurePlusLeaderTypeForCV, driven by its own
        /// index and X check box.
        /// </summary>
        private IsoSettingsInteractor.EnclosurePlusLeaderTypeUI GetEnclosurePlusLeaderTypeForNCV(int iIndex)
        {
            IsoSettingsInteractor.EnclosurePlusLeaderTypeUI EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.EnclosureJustAboveTheSketch;
            switch (iIndex)
            {
                case (0):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.NoEnclosureOrLeaderLine;
                    break;
                case (1):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.LeaderJustBelowTheSketch;
                    break;
                case (2):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.LeaderJustAboveTheSketch;
                    break;
                case (3):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.EnclosureJustBelowTheSketch;
                    break;
                case (4):
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.EnclosureJustAboveTheSketch;
                    break;
            }
            // Only index 1 changes when checkBox_Valve_NCV_XEnclosure is checked; e.g. index 3
            // stays EnclosureJustBelowTheSketch regardless.
            if (checkBox_Valve_NCV_XEnclosure.Checked)
            {
                if (iIndex == 1)
                {
                    EnclosureLeaderType = IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.NXLeaderJustBelowTheSketch;
                }
            }
            // An out-of-range index still returns EnclosureJustAboveTheSketch, since the X test
            // only matches 1.
            return EnclosureLeaderType;

        }


    }
}
