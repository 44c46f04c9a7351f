/*
 * Defines two int-backed values naming kinds of copy-upgrade events.
 */
namespace Autodesk.ProcessPower.ContentUpgrade
{
    public enum CopyUpgradeEventType : int
    {
		OriginalContentNotFound,
		MigrationSourceNeeded
    }
}
