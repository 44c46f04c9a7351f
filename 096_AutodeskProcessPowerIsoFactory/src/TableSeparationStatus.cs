/*
 * Mutable value type with four public flags and one spacing value; a default instance holds false
 * and zero.
 */
namespace Autodesk.ProcessPower.Iso.Factory
{
    public struct TableSeparationStatus
    {
        public bool SeparationToBeChanged;
        public bool SequenceToBeChanged;
        public bool Separated;
        public bool ShopItemsAbove;
        public double TableSpacing;
    }
}
