namespace Autodesk.ProcessPower.P3dProjectParts
{
    public partial class PipingProject
    {
        /// <summary>
        /// Set by the 3D class settings page when it adds a property to a class; the project setup's save stamps the
        /// spec update time and clears the parts cache, then clears this.
        /// </summary>
        public bool HasNewlyAddedProperty { get; set; }
    }
}
