// Stands in for the maker's Autodesk.Extensions event id helpers: enum members named and numbered by an attribute.
using System;
using System.Linq;
using System.Reflection;

namespace Autodesk.Extensions
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventIdAttribute : Attribute
    {
        public EventIdAttribute(int baseId, string name)
        {
            BaseId = baseId;
            Name = name;
        }

        public int BaseId { get; }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public static class Enum<T> where T : struct, Enum
    {
        public static TAttribute GetAttribute<TAttribute>(T value) where TAttribute : Attribute =>
            typeof(T).GetField(value.ToString())?.GetCustomAttributes(typeof(TAttribute), false).OfType<TAttribute>().FirstOrDefault();

        // The attribute's text when the member carries one, else the member name.
        public static string ToString<TAttribute>(T value) where TAttribute : Attribute =>
            GetAttribute<TAttribute>(value)?.ToString() ?? value.ToString();
    }

    public static class EventIdEnum<T> where T : struct, Enum
    {
        // The attribute's base id plus the member's value, so each member of one enum gets its own id.
        public static int GetId(T value) =>
            (Enum<T>.GetAttribute<EventIdAttribute>(value)?.BaseId ?? 0) + Convert.ToInt32(value);

        public static string GetName(T value) => Enum<T>.ToString<EventIdAttribute>(value);
    }
}
