namespace Search.Framework
{
    /// <summary>
    /// Represents the default search stopper which defines the normal behavior for
    /// each search algorithm.  Which is to quit and return a solution when an optimal
    /// solution is found.
    /// </summary>
    public class DefaultSearchStopper : ISearchStopper
    {
        #region ISearchStopper Members

        /// <summary>
        /// Never asks to stop, so a search runs until its space is exhausted or a YesOptimal goal
        /// is found.
        /// </summary>
        public bool IsDone()
        {
            return false;
        }

        #endregion
    }
}
