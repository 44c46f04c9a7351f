// Stands in for the maker's Autodesk.Extensions.Maybe<T>: an optional value; null converts to an empty Maybe.
using System;

namespace Autodesk.Extensions
{
    public readonly struct Maybe<T>
    {
        private readonly T _value;

        public Maybe(T value)
        {
            _value = value;
            HasValue = value != null;
        }

        public static Maybe<T> None => default;

        public bool HasValue { get; }

        public bool HasNoValue => !HasValue;

        public T Value => HasValue ? _value : throw new InvalidOperationException("Maybe has no value");

        public static implicit operator Maybe<T>(T value) => new Maybe<T>(value);

        public override string ToString() => HasValue ? _value.ToString() : string.Empty;
    }
}
