/*
 * Declares a graph of components joined by typed, directed relations, which can be read one
 * relation type at a time as a QuickGraph bidirectional graph.
 */
using System.Collections.Generic;
using QuickGraph;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// Components joined by typed relations.
    /// </summary>
    public interface IComponentGraph<T>
    {
        IEnumerable<T> Components { get; }

        IEnumerable<Relation<T>> Relations { get; }

        bool Add(T component);

        bool Remove(T component);

        bool Contains(T component);

        /// <summary>
        /// Each relation runs from source to target and carries a type, which FindRelated and
        /// GetGraph select by.
        /// </summary>
        bool Relate(RelationType type, T source, T target);

        IEnumerable<T> FindRelated(RelationType type, T component);

        IBidirectionalGraph<T, Relation<T>> GetGraph(RelationType type);
    }
}
