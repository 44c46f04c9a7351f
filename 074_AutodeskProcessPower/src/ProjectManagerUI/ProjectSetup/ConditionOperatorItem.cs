namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Class for condition and operation combo item.
    /// </summary>
    /// <seealso cref="IAddDialogToken" />
    public class ConditionOperatorItem : IAddDialogToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionOperatorItem"/> class.
        /// </summary>
        public ConditionOperatorItem()
        {
            // This needs Operators to be non-empty. A new item starts on the first entry, the
            // localized "and" operator.
            Operator = StaticResource.Operators[0];
        }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>
        /// The operator.
        /// </value>
        public string Operator { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
    }
}
