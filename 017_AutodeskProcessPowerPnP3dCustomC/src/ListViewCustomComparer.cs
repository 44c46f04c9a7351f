/*
 * Orders CatalogPartRow objects in a list view by the property named in SortBy, following
 * SortDirection. Size and nominal diameter use size-expression comparison. Pressure class and wall
 * thickness go through HelperUtils.SortCompare with double as the target type. Other properties
 * are dispatched on the runtime type of the first row's value: integers, doubles and
 * NominalDiameter compare natively, and anything else compares as ordinal text. Descending order
 * comes from swapping the operands rather than negating the result.
 */
using Autodesk.ProcessPower.PartsRepository;
using System.Collections;
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class ListViewCustomComparer : IComparer
    {
        private string m_SortBy = string.Empty;

        public string SortBy { get => m_SortBy; set => m_SortBy = value; }

        private ListSortDirection direction = ListSortDirection.Ascending;
        public ListSortDirection SortDirection { get => direction; set => direction = value; }

        public virtual int Compare(object x, object y)
        {
            // Both arguments are expected to be CatalogPartRow instances; the as casts yield null
            // otherwise.
            var port_x = x as CatalogPartRow;
            var port_y = y as CatalogPartRow;
            // A null SortBy makes every pair compare equal.
            if (m_SortBy == null)
                return 0;

            // for size and nominal diameter, it need to be parse first.
            if (m_SortBy == HelperUtils.Size || m_SortBy == HelperUtils.NominalDiameter)
            {
                var first = port_x.PropertyValue(m_SortBy);
                var second = port_y.PropertyValue(m_SortBy);

                if (direction == ListSortDirection.Ascending)
                    return HelperUtils.SizeExpressionCompare(first.ToString(), second.ToString());
                else
                    return HelperUtils.SizeExpressionCompare(second.ToString(), first.ToString());
            }

            // for PressureClass, it need to be parse first.
            if (m_SortBy == HelperUtils.PressureClass)
            {
                var first = port_x.PropertyValue(m_SortBy);
                var second = port_y.PropertyValue(m_SortBy);

                // Pressure class values go to SortCompare with double as the target type, and the
                // first value's runtime type as the source type.
                if (direction == ListSortDirection.Ascending)
                    return HelperUtils.SortCompare(first, second, first.GetType(), typeof(double));
                else
                    return HelperUtils.SortCompare(second, first, first.GetType(), typeof(double));
            }

            if (m_SortBy == HelperUtils.WallThickness)
            {
                // Wall thickness sorts on the selected combo entry, not on the stored combo item.
                var first = port_x.SelectedWallThickness;
                var second = port_y.SelectedWallThickness;

                if (direction == ListSortDirection.Ascending)
                    return HelperUtils.SortCompare(first, second, first.GetType(), typeof(double));
                else
                    return HelperUtils.SortCompare(second, first, first.GetType(), typeof(double));
            }

            // Only the first row's property type picks the branch, matched by full type name. The
            // second row's value is cast to that same type.
            string proptype = port_x.PropertyType(m_SortBy).ToString();
            switch (proptype)
            {
                case "System.Int32":
                    int x_int = (int)port_x.PropertyValue(m_SortBy);
                    int y_int = (int)port_y.PropertyValue(m_SortBy);
                    if (direction == ListSortDirection.Ascending)
                        return x_int.CompareTo(y_int);
                    else
                        return y_int.CompareTo(x_int);

                case "System.Double":
                    object o_x_d = port_x.PropertyValue(m_SortBy);
                    object o_y_d = port_y.PropertyValue(m_SortBy);
                    // Missing or blank doubles become negative infinity, so they come first when
                    // ascending and last when descending. For example, (null, 2.5) compares as
                    // (-∞, 2.5) and gives -1.
                    if (o_x_d == null || string.IsNullOrEmpty(o_x_d.ToString()))
                        o_x_d = double.NegativeInfinity;
                    if (o_y_d == null || string.IsNullOrEmpty(o_y_d.ToString()))
                        o_y_d = double.NegativeInfinity;
                    double xd = (double)o_x_d;
                    double yd = (double)o_y_d;
                    if (direction == ListSortDirection.Ascending)
                        return xd.CompareTo(yd);
                    else
                        return yd.CompareTo(xd);

                case "Autodesk.ProcessPower.PartsRepository.NominalDiameter":
                    NominalDiameter x_d = (NominalDiameter)port_x.PropertyValue(m_SortBy);
                    NominalDiameter y_d = (NominalDiameter)port_y.PropertyValue(m_SortBy);
                    if (direction == ListSortDirection.Ascending)
                        return x_d.CompareTo(y_d);
                    else
                        return y_d.CompareTo(x_d);

                default:
                    // Remaining types compare as text in case-sensitive ordinal order, so "B"
                    // sorts before "a".
                    string xs = port_x.PropertyValueAsString(m_SortBy);
                    string ys = port_y.PropertyValueAsString(m_SortBy);
                    if (direction == ListSortDirection.Ascending)
                        return string.Compare(xs, ys, System.StringComparison.Ordinal);
                    else
                        return string.Compare(ys, xs, System.StringComparison.Ordinal);
            }
        }
    }
}
