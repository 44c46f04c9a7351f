using System;

namespace Search.Framework
{
    /// <summary>
    /// Represents a state of the search space. A state is cloned before it is expanded, so that
    /// the actions of an iterator work on their own copy (see SuccessorsIteratorFactory.Create).
    /// </summary>
    public interface IState : ICloneable
    {
    }
}
