namespace Autodesk.Storage.Client
{
    /// <summary>
    /// Represents the nested urn that follows the "urn" in an object's lineage.
    /// </summary>
    public class OssObject
    {
        /// <summary>
        /// Name of the bucket a object exists in
        /// </summary>
        public string Bucket { get; set; }

        /// <summary>
        /// Name of the object
        /// </summary>
        public string Key { get; set; }
    }
}
