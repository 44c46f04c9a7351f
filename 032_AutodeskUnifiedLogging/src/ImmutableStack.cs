using System.Collections;
using System.Collections.Generic;
using Autodesk.Extensions;

namespace Autodesk.UnifiedLogging
{
    /// <summary>
    /// A simple (probably bad) immutable stack implementation to support bookmarking.
    /// </summary>
    /// <typeparam name="T">The type containing within the stack.</typeparam>
    public class ImmutableStack<T> : IEnumerable<T>
    {
        /// <summary>
        /// Null only for an empty stack; IsEmpty relies on this, so every pushed node must point to
        /// a non-null stack below.
        /// </summary>
        private readonly ImmutableStack<T> _under;

        /// <summary>
        /// An empty ImmutableStack.
        /// </summary>
        public static ImmutableStack<T> Empty { get; } = new ImmutableStack<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ImmutableStack{T}"/> class.
        /// </summary>
        public ImmutableStack()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImmutableStack{T}"/> class.
        /// </summary>
        /// <param name="under">The stack below the new top item.</param>
        /// <param name="top">The item on top of the stack.</param>
        public ImmutableStack(ImmutableStack<T> under, T top)
        {
            // Rejecting null here keeps the rule that only the parameterless constructor makes an
            // empty stack.
            Check.IsNotNull(under, nameof(under));
            _under = under;
            // Count is fixed at construction, so reading it is constant time; pushing onto Empty
            // (count 0) gives 1.
            Count = under.Count + 1;
            Top = top;
        }

        /// <summary>
        /// Gets the count of items in this stack.
        /// </summary>
        public int Count { get; }

        /// <summary>
        /// Gets a value indicating if the stack is empty or not.
        /// </summary>
        public bool IsEmpty => _under == null;

        /// <summary>
        /// Gets the top of the stack.
        /// </summary>
        public T Top { get; }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator()
        {
            // Yields from top to bottom, so a stack built by pushing a, b, c enumerates c, b, a.
            // The walk ends at the empty node, whose default Top is never yielded.
            ImmutableStack<T> next = this;
            while (!next.IsEmpty)
            {
                yield return next.Top;
                next = next._under;
            }
        }

        /// <summary>
        /// Pushes a new T onto the stack.
        /// </summary>
        /// <param name="t">the new T to be pushed.</param>
        /// <returns>A new immutable stack containing the items contained in this stack</returns>
        public ImmutableStack<T> Push(T t)
        {
            // This instance is left unchanged, so an earlier reference still sees the old
            // contents; that is what lets a span keep a bookmark of the stack.
            return new ImmutableStack<T>(this, t);
        }
    }
}
