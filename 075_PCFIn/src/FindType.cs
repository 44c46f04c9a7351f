/*
 * Two-value enumeration: no find mode, or a dynamic one.
 */
namespace PCFIn
{
    internal enum FindType
    {
        None = 0,
        Dynamic = 1,
    }
}
