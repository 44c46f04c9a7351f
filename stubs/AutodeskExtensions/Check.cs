// Stands in for the maker's Autodesk.Extensions.Check: argument guards the cloud clients call.
using System;

namespace Autodesk.Extensions
{
    public static class Check
    {
        public static void IsNotNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static void IsNotNullOrWhitespace(string value, string name)
        {
            IsNotNull(value, name);
            if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException("Value must not be empty or whitespace", name);
        }

        public static void IsPositive(double value, string name)
        {
            if (!(value > 0)) throw new ArgumentOutOfRangeException(name, value, "Value must be positive");
        }

        public static void IsPositiveOrZero(double value, string name)
        {
            if (!(value >= 0)) throw new ArgumentOutOfRangeException(name, value, "Value must be zero or positive");
        }

        public static void IsEqual<T>(T value, T expected, string name)
        {
            if (!Equals(value, expected)) throw new ArgumentException($"Value {value} must equal {expected}", name);
        }

        public static void IsTrue(bool condition, string name)
        {
            if (!condition) throw new ArgumentException($"{name} must hold", name);
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition) throw new InvalidOperationException(message);
        }
    }
}
