/*
 * Scoped setup of a DataLinksManager's PnPTagRegistry handling. The constructor picks cached or
 * uncached tag lookup and immediate or deferred commits, saving the previous settings. Dispose
 * commits deferred tags, releases the cache and restores those settings.
 */
using System;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.VaultService
{
	/// <summary>
	/// TagUpdateHelper.
	/// </summary>
    /// 
    internal class TagUpdateHelper : IDisposable
    {
        private static string TAGREGISTRY = "PnPTagRegistry"; // reusable table name for DataLinks TagRegistry cache methods.

        private DataLinksManager m_dlm;
        private bool m_bUseCachedTags;
        private bool m_bImmediateCommit;
        private bool m_bOldUseCachedTags;
        private bool m_bOldImmediateCommit;

        public TagUpdateHelper(bool bUseCachedTags, bool bImmediateCommit, DataLinksManager dlm)
        {
            m_dlm = dlm;

            m_bUseCachedTags = bUseCachedTags;
            m_bImmediateCommit = bImmediateCommit;

            if (m_bUseCachedTags)
            {
                // With caching on, commits are always deferred: (true, true) becomes (true,
                // false), so Dispose commits the cache.
                m_bImmediateCommit = false;
                // Set to True to use cached tags
                m_bOldUseCachedTags = m_dlm.SetUseCachedTags(TAGREGISTRY, true);
                m_dlm.LoadTagCache(TAGREGISTRY);
            }
            else
            {
                m_dlm.ReleaseTagCache(TAGREGISTRY);
            }

            // Set to True to Commit tags as they are seen
            m_bOldImmediateCommit = m_dlm.SetImmediateCommitTags(TAGREGISTRY, m_bImmediateCommit);
        }

        #region IDisposable Members
        public void Dispose()
        {
            // Runs whenever commits were deferred, including the uncached (false, false) case.
            if (!m_bImmediateCommit)
            {
                m_dlm.CommitTagCache(TAGREGISTRY);
            }

            m_dlm.ReleaseTagCache(TAGREGISTRY);

            if (m_bUseCachedTags)
            {
                // Restored only when the constructor changed the setting; otherwise
                // m_bOldUseCachedTags was never set.
                m_dlm.SetUseCachedTags(TAGREGISTRY, m_bOldUseCachedTags);
            }

            m_dlm.SetImmediateCommitTags(TAGREGISTRY, m_bOldImmediateCommit);
        }
        #endregion  
    }
}
