/*
 * Declares the contract for content upgraders, which bring a parts repository or a named file up
 * to a target version. CompletionCode's non-success value reports content that cannot be upgraded
 * from its current version.
 */
namespace Autodesk.ProcessPower.ContentUpgrade
{
    using System.Collections.Specialized;

    using Autodesk.ProcessPower.PartsRepository;
    using Autodesk.ProcessPower.PartsRepository.Specification;

    public enum CompletionCode : int
    {
		Success = 0,
		/// <summary>
		/// Implicitly 1; Upgrader2015 throws it when the content's version is newer than the
		/// target.
		/// </summary>
		CannotUpgradeFromVersion
    }
    public interface Upgrader
    {
        #region Methods
        void Upgrade(PartsRepository rep);
        void Upgrade(string fname);
        #endregion
        #region Properties
        string TargetVersion { get; }
        string OriginalContentRootFolder { get; set; }
        string DestinationContentRootFolder { get; set; }
        StringCollection ReferencedCatalogs { get; }
        #endregion
        #region Methods
        void ClearReferencedCatalogs();
        #endregion
    }
}
