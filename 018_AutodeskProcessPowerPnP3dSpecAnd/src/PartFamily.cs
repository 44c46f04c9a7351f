using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using PartsRepository = Autodesk.ProcessPower.PartsRepository;
using PnP3dContentMgd = Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// A class represents a collection of Parts which belong to one family.  
    /// </summary>
    public class PartFamily
    {
        private string m_partFamilyID;
        private FamilyType m_FamilyType;
        private string m_partType;
        private bool m_newCreated;
        private string m_FamilyPreviewImagePath;
        private string m_FamilyDWGPath;
        private CatalogFileObject m_catalogFile;
        private SpecFileObject m_specFile;
        private PartsRepository.PartsRepository m_repository;
        private PartCollection m_partcoll;
        private PartsRepository.Part m_siblingPart;

        internal PartFamily(CatalogFileObject catalogFile, string partType, string PartFamilyGUID)
        {
            m_catalogFile = catalogFile;
            m_repository = m_catalogFile.PartsRepository;
            m_partFamilyID = PartFamilyGUID;
            m_partType = partType;
            m_partcoll = new PartCollection(this);
            // A sibling part is copied from the first member only when the family has parts; for
            // an empty family SiblingPart stays null.
            if (m_partcoll.Count > 0)
                m_siblingPart = m_repository.NewPart(m_partcoll[0], string.Empty, true);
            m_FamilyType = FamilyType.eNone;
        }

        internal PartFamily(SpecFileObject specFile, string partType, string PartFamilyGUID)
        {
            // A spec-based family has no catalog file; the members that follow branch on which of
            // the two source objects is set.
            m_catalogFile = null;
            m_specFile = specFile;
            m_repository = m_specFile.PartsRepository;
            m_partFamilyID = PartFamilyGUID;
            m_partType = partType;
            m_partcoll = new PartCollection(this);
            if (m_partcoll.Count > 0)
                m_siblingPart = m_repository.NewPart(m_partcoll[0], string.Empty, true);
            m_FamilyType = FamilyType.eNone;
        }

        public CatalogFileObject CatalogFile
        {
            get { return m_catalogFile; }
        }

        public SpecFileObject SpecFile
        {
            get { return m_specFile; }
        }

        public PartsRepository.PartsRepository Repository
        {
            get { return m_repository; }
        }

        /// <summary>
        /// Returns the family type. It can be block based or P3D parametric smart part.
        /// </summary>
        public FamilyType PartFamilyType
        {
            get
            {
                // The type is worked out lazily from the first part's geometry domain and then
                // cached. An empty family, or a domain other than "BLK" or "P3D", leaves eNone, so
                // the check runs again on the next read.
                if (FamilyType.eNone == m_FamilyType && m_partcoll.Count > 0)
                {
                    string ContentDomain = m_partcoll[0].Geometry.Domain;

                    if (ContentDomain == "BLK")
                        m_FamilyType = FamilyType.eBlockBased;
                    else if (ContentDomain == "P3D")
                        m_FamilyType = FamilyType.eP3dParametric;
                }

                return m_FamilyType;
            }
        }

        /// <summary>
        /// True if PartsFamily is pipe type.
        /// </summary>
        public bool IsPipe
        {
            get
            {
                // The part type is compared without regard to case, so "pipe" and "PIPE" both
                // count.
                if (string.Compare(m_partType, "Pipe", StringComparison.OrdinalIgnoreCase) == 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Return the block family preview image.
        /// return null if it's not block based family.
        /// </summary>
        public string BlockFamilyPreviewImagePath
        {
            get
            {
                // Lookup runs only while the cached path is null, so a found image is resolved
                // once. A new family, or one with no parts, never queries the content manager and
                // always yields null.
                if (FamilyType.eBlockBased == PartFamilyType && !IsNewCreated &&
                    null == m_FamilyPreviewImagePath &&
                    m_partcoll.Count > 0)
                {
                    PartsRepository.Part p = m_partcoll[0];
                    string blockContentDomain = p.Geometry.Domain;

                    // Both the BLK domain and a PnP3dGenericAdapter are needed before asking for a
                    // path; in any other case the cached value stays null.
                    if (!string.IsNullOrEmpty(blockContentDomain) && ("BLK" == blockContentDomain))
                    {
                        PnP3dContentMgd.PnP3dContentManager ContentManager =
                            PnP3dContentMgd.PnP3dContentManager.getContentManager();
                        if (null != ContentManager)
                        {
                            PnP3dContentMgd.PnP3dContentAdapter adapter =
                                ContentManager.findAdapterByContentDomain(blockContentDomain);
                            PnP3dContentMgd.PnP3dGenericAdapter adp = adapter as PnP3dContentMgd.PnP3dGenericAdapter;
                            if (null != adp)
                            {
                                m_FamilyPreviewImagePath = adp.getPreviewImagePath(p);
                            }
                        }
                    }
                }

                // If we can not find the block family or Preview Image in SpecEditor.SelectedFamilyPart
                if (String.IsNullOrEmpty(m_FamilyPreviewImagePath) || !File.Exists(m_FamilyPreviewImagePath))
                    m_FamilyPreviewImagePath = null;

                return m_FamilyPreviewImagePath;
            }
        }

        /// <summary>
        /// Return the block family DWG File Path.
        /// return null if it's not block based family.
        /// </summary>
        public string BlockFamilyDWGPath
        {
            get
            {
                // This follows the same lazy, cached lookup as the preview image, asking the
                // adapter for the content drawing path instead.
                if (FamilyType.eBlockBased == PartFamilyType && !IsNewCreated &&
                    null == m_FamilyDWGPath &&
                    m_partcoll.Count > 0)
                {
                    PartsRepository.Part p = m_partcoll[0];
                    string blockContentDomain = p.Geometry.Domain;

                    if (!string.IsNullOrEmpty(blockContentDomain) && ("BLK" == blockContentDomain))
                    {
                        PnP3dContentMgd.PnP3dContentManager ContentManager =
                            PnP3dContentMgd.PnP3dContentManager.getContentManager();
                        if (null != ContentManager)
                        {
                            PnP3dContentMgd.PnP3dContentAdapter adapter =
                                ContentManager.findAdapterByContentDomain(blockContentDomain);
                            PnP3dContentMgd.PnP3dGenericAdapter adp = adapter as PnP3dContentMgd.PnP3dGenericAdapter;
                            if (null != adp)
                            {
                                m_FamilyDWGPath = adp.getContentDWGPath(p);
                            }
                        }
                    }
                }

                // If we can not find the block family or DWG Path in SpecEditor.SelectedFamilyPart
                if (String.IsNullOrEmpty(m_FamilyDWGPath) || !File.Exists(m_FamilyDWGPath))
                    m_FamilyDWGPath = null;

                return m_FamilyDWGPath;
            }
        }

        /// <summary>
        /// True if this part family is a new created part family.
        /// </summary>
        public bool IsNewCreated
        {
            get { return m_newCreated; }
            set { m_newCreated = value; }
        }

        /// <summary>
        /// PartType like JIG.
        /// </summary>
        public string PartType
        {
            get { return m_partType; }
        }

        /// <summary>
        /// Gets the unique ID of this part family.
        /// </summary>
        public string PartFamilyGUID
        {
            get { return m_partFamilyID; }
        }

        /// <summary>
        /// Returns the number of Parts in this family.
        /// </summary>
        public int Count
        {
            get { return m_partcoll.Count; }
        }

        /// <summary>
        /// Gets the Part, given its GUID, in this PartFamily.
        /// </summary>
        /// <param name="partGuid">GUID of the part we want to find.</param>
        public PartsRepository.Part this[string partGuid]
        {
            get
            {
                // Any failure of the collection lookup, such as an unknown GUID, is reported as
                // eElementNotFound, and the original exception is dropped.
                try
                {
                    return (m_partcoll[partGuid]);
                }
                catch
                {
                    throw new PartsRepository.PartRepositoryException(PartsRepository.ErrorStatus.eElementNotFound);
                }
            }
        }


        /// <summary>
        /// Gets the Part collection
        /// </summary>
        public PartCollection Parts
        {
            get { return m_partcoll; }
        }

        /// <summary>
        /// Gets the sibling part that is created at the time of creation of part family. Using this part we can 
        /// know the CatalogFile handle. This part family is orphaned, if this sibling part is not part of part family.
        /// </summary>
        public PartsRepository.Part SiblingPart
        {
            get { return m_siblingPart; }
        }

        /// <summary>
        /// Update the Part Regular Property For whole PartFamily (All the Size part).
        /// For the property uigroup == "General" (red property), the property will be added into PropertySheet,
        /// and assume the properties display name doesn't change in the whole PartFamily.
        /// So we add this API to update value for all the parts belong to the same partFamily if value
        /// entered in PropertySheet.Catch for size/component tab.
        /// </summary>
        /// <param name="propertyName"></param> propertyName
        /// <param name="propertyValue"></param> propertyValue
        public bool UpdatePartRegularPropertyForWholeFamily(string propertyName, object propertyValue)
        {
            // Every part's write runs inside one edit session, so either all parts of the family
            // take the new value or, on any exception, CancelEdits discards the writes made so far
            // and the method returns false.
            m_repository.Database.BeginEdits();//need to start EditMode to update some properties
            bool updated = true;
            try
            {
                foreach (PartsRepository.Part p in m_partcoll)
                {
                    // The same name and value are written to each size part; a property missing on
                    // one part makes the whole update fail and roll back.
                    p[propertyName] = propertyValue;
                }
                m_repository.Database.EndEdits();
            }
            catch (Exception)
            {
                updated = false;
                m_repository.Database.CancelEdits();
            }
            return updated;
        }

        public bool UpdatePortPropertyForWholeFamily(int portIndex, string propertyName, object propertyValue)
        {
            m_repository.Database.BeginEdits();
            bool updated = true;
            try
            {
                foreach (PartsRepository.Part p in m_partcoll)
                {
                    // portIndex must be valid for every part in the family; if any part has fewer
                    // ports the indexer throws, and the whole family update is rolled back rather
                    // than leaving some sizes changed.
                    p.Ports[portIndex][propertyName] = propertyValue;//Spec/Catalog database contain the port record
                }
                m_repository.Database.EndEdits();
            }
            catch (Exception)
            {
                updated = false;
                m_repository.Database.CancelEdits();
            }
            return updated;
        }

        /// <summary>
        /// Set the SrcFile modified.
        /// </summary>
        /// <param name="value"></param>
        public void SetSrcFileModified(bool value)
        {
            // Only one of the two source objects is set by either constructor, so this marks
            // exactly that catalog or spec file.
            if (null != m_catalogFile)
                m_catalogFile.CatalogModified = value;
            if (null != m_specFile)
                m_specFile.SpecModified = value;
        }

        /// <summary>
        /// Get the SrcFileName.
        /// </summary>
        public string FileName
        {
            get
            {
                // The catalog file is checked before the spec file, and an empty string is
                // returned when neither is set.
                if (null != m_catalogFile)
                    return m_catalogFile.ToString();
                if (null != m_specFile)
                    return m_specFile.ToString();
                return string.Empty;
            }
        }
    }
}
