/*
 * Builds the list of end-connection annotation items from the iso settings' annotation schemes and
 * keeps the selected item's scheme in step with edits made in the token text box. Refresh looks up
 * a fixed list of scheme names and wraps each end-connection scheme it finds in an AnnotationItem.
 * When an item is selected, UpdateTokens parses the scheme's format and fields into tokens, then
 * the client tokens, and caches both on the item so later selections reuse them. Write turns an
 * edited paragraph back into a format string and a field list and stores them either in the client
 * settings or in the scheme, marking the iso style as modified when the scheme changes.
 */
using System.Collections.Generic;
using Autodesk.ProcessPower.Iso.Config;
using System;
using System.Linq;
using System.Windows.Documents;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    /// <summary>
    /// Data source for AnnotationAttribute
    /// </summary>
    public class AnnotationConnectionsDataSource : DataSourceItem
    {
        #region Properties

        /// <summary>
        /// the collection of annotation items
        /// </summary>
        public List<AnnotationItem> AnnotationItems
        {
            get
            {
                return m_annotationItems;
            }
            set
            {
                // The list is replaced as a whole and then announced, because a plain List raises
                // no change events of its own for bound views.
                m_annotationItems = value;
                NotifyPropertyChanged("AnnotationItems");
            }
        }

        /// <summary>
        /// Starts empty, so the property is not null even when UpdateAnnotateItems returns early.
        /// </summary>
        private List<AnnotationItem> m_annotationItems = new List<AnnotationItem>();

        /// <summary>
        /// The property of selected annotation item.
        /// </summary>
        public AnnotationItem SelectedAnnoItem
        {
            get
            {
                return m_selectedAnnoItem;
            }
            set
            {
                m_selectedAnnoItem = value;
                // AnnotationName has no setter and is derived from the selection, so its change is
                // announced here as well.
                NotifyPropertyChanged("SelectedAnnoItem");
                NotifyPropertyChanged("AnnotationName");
            }
        }
        private AnnotationItem m_selectedAnnoItem;

        /// <summary>
        /// Display name of the selected annotation item
        /// </summary>
        public string AnnotationName
        {
            get
            {
                // With no selection an empty string is returned, so bound text shows blank.
                if (SelectedAnnoItem != null)
                {
                    return SelectedAnnoItem.DisplayName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Defaults to true until UpdateCheckStatus copies an item's state.
        /// </summary>
        private bool m_bIsAnnotationEnabled = true;

        /// <summary>
        /// Whether the selected annotation is enabled
        /// </summary>
        public bool IsAnnotationEnabled
        {
            get
            {
                return m_bIsAnnotationEnabled;
            }
            set
            {
                m_bIsAnnotationEnabled = value;
                NotifyPropertyChanged("IsAnnotationEnabled");
                
                // The field is stored and announced even with no selection. The scheme is touched
                // only when its value actually differs, so re-applying the same value does not
                // mark the style as modified.
                if (this.SelectedAnnoItem != null && this.SelectedAnnoItem.Scheme != null)
                {
                    if (this.SelectedAnnoItem.Scheme.Enabled != this.m_bIsAnnotationEnabled)
                    {
                        this.SelectedAnnoItem.Scheme.Enabled = this.m_bIsAnnotationEnabled;
                        // Marks Enabled as explicitly set on the scheme, not left at a default.
                        this.SelectedAnnoItem.Scheme.EnabledSpecified = true;

                        // Flags the current iso style as dirty so the change is saved.
                        PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified = true;
                    }
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AnnotationConnectionsDataSource()
        {
            // Items are loaded at construction, so a bound list has content before the first
            // Refresh call.
            Refresh();
        }

        #endregion

        /// <summary>
        /// IRefresh Interface
        /// </summary>
        public void Refresh()
        {
            UpdateAnnotateItems();
        }

        /// <summary>
        /// Takes over the enabled status of the given item
        /// </summary>
        /// <param name="item"></param>
        public void UpdateCheckStatus(AnnotationItem item)
        {
            if (item == null) return;

            // Goes through the property setter, so the bound checkbox updates and the scheme is
            // written only if item.Enabled differs from the scheme's Enabled value.
            IsAnnotationEnabled = item.Enabled;
        }

        /// <summary>
        /// Generate annotation item list
        /// </summary>
        private void UpdateAnnotateItems()
        {
            IsoSettingsInteractor isoSetting = PnPIsoSettingsAccess.IsoSettingsInteractor;
            // When the interactor or the schemes are missing, AnnotationItems is left as it was.
            if (isoSetting == null) return;

            List<IsoAnnoScheme> schemes = isoSetting.AnnoEndConnectionSchemes;
            if (schemes == null || schemes.Count <= 0) return;

            List<AnnotationItem> items = new List<AnnotationItem>();
            // Fixed display order of the items. Names without a matching end-connection scheme are
            // skipped; if only "EndConnectionsTo" and "EndConnectionsPipe" resolve, the list holds
            // two items in that order.
            List<string> names = new List<string>()
            {
                "EndConnectionsTo",
                "EndConnectionsFrom",
                "EndConnectionsPipe",
                "EndConnectionsEquipment",
                "EndConnectionsDrain",
                "EndConnectionsVent",
                "EndConnectionsOpen",
                "EndConnectionsClose",
            };

            names.ForEach(delegate (string s) 
            {
                var endConnectionScheme = FindScheme(s, schemes);
                if(endConnectionScheme != null)
                {
                    items.Add(new AnnotationItem(endConnectionScheme));
                }
            });

            // Assigned through the property so the change notification fires. SelectedAnnoItem is
            // not reset here.
            AnnotationItems = new List<AnnotationItem>(items);
        }

        /// <summary>
        /// Returns the first scheme whose name matches ignoring case, but only if it is an
        /// end-connection scheme. If that first match is another scheme type, the result is null
        /// even when a later entry has the same name.
        /// </summary>
        private IsoAnnoEndConnectionScheme? FindScheme(string name, List<IsoAnnoScheme> schemes)
        {
            if (schemes == null || schemes.Count <= 0) return null;
            var scheme = schemes.Find(delegate (IsoAnnoScheme s) { return string.Compare(s.Name, name, StringComparison.OrdinalIgnoreCase) == 0; });
            if (scheme != null)
            {
                if (scheme is IsoAnnoEndConnectionScheme ss)
                {
                    return ss;
                }
            }
            return null;
        }

        /// <summary>
        /// write paragraph back to scheme
        /// </summary>
        /// <param name="para">paragraph of IsoTokenTextBox</param>
        /// <param name="bIsClient">whether the para is in overlayer figure or not</param>
        public void Write(Paragraph? para, bool bIsClient)
        {
            // A null paragraph writes nothing and leaves the cache unchanged.
            if (para == null) return;

            List<TokenItem>? tokens = GetTokens(para, bIsClient);
            // The cache is updated before anything is compared, so the next selection of this item
            // shows exactly what was edited, even when the scheme itself ends up unchanged.
            UpdateCachedTokens(tokens, bIsClient);
            
            (string? format,System.Collections.ObjectModel.Collection<string> fields) = TokenUtils.BuildFormatAndFieldsFromTokens(tokens);

            if(bIsClient)
            {
                var fmt = format;
                // The client settings take a StringCollection, so the fields are copied one by
                // one; null or empty fields give an empty collection.
                var flds = new StringCollection();
                if (fields != null && fields.Count > 0)
                {
                    foreach (var f in fields)
                    {
                        flds.Add(f);
                    }
                }
                // The client path writes on every call without a change check and does not set the
                // style-modified flag.
                PnPIsoSettingsAccess.ClientIsoSettingsInteractor.UpdateConnectionText(SelectedAnnoItem.Scheme.Name, flds, fmt);
            }
            else
            {
                bool bIsModified = false;
                // The comparison ignores case, so changing only letter case (for example "Pipe" to
                // "PIPE") is not written back.
                if (string.Compare(this.SelectedAnnoItem.Scheme.Format, format, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    this.SelectedAnnoItem.Scheme.Format = format;
                    this.SelectedAnnoItem.Scheme.FormatSpecified = true;
                    bIsModified = true;
                }
                // Fields are compared in order and ignoring case: [A, B] against [B, A] counts as
                // a change, while [a, b] against [A, B] does not.
                if (!this.SelectedAnnoItem.Scheme.Fields.SequenceEqual(fields, System.StringComparer.InvariantCultureIgnoreCase))
                {
                    this.SelectedAnnoItem.Scheme.Fields = fields;
                    bIsModified = true;
                }

                // to fix defect#308049 - Dirty flag is not set after changing property for multi-plants project
                if (bIsModified && PnPIsoSettingsAccess.CurrentIsoTypeSettings != null)
                {
                    PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified = true;
                }
            }
        }

        public List<TokenItem> GetCachedClientTokens()
        {
            // Null when nothing is selected or when the client tokens have not been loaded.
            return SelectedAnnoItem?.ClientTokens;
        }
        private void UpdateCachedTokens(List<TokenItem> tokens, bool bIsClient)
        {
            // Without a selection the tokens are not cached anywhere.
            if (SelectedAnnoItem != null)
            {
                if (bIsClient)
                {
                    SelectedAnnoItem.ClientTokens = tokens;
                }
                else
                {
                    SelectedAnnoItem.Tokens = tokens;
                }
            }
        }

        private List<TokenItem> GetTokens(Paragraph para, bool bForClient)
        {
            // Returns null for a missing or empty paragraph, so Write then passes null tokens on.
            if (para == null) return null;

            InlineCollection inlines = para.Inlines;
            if (inlines == null || inlines.Count <= 0) return null;

            List<TokenItem> list = new List<TokenItem>();
            // The flag handed to TokenUtils.GetTokenItems is the inverse of bForClient.
            if (bForClient)
            {
                list = TokenUtils.GetTokenItems(inlines, false);
            }
            else
            {
                list = TokenUtils.GetTokenItems(inlines, true);
            }
            return list;
        }

        public List<TokenItem> UpdateTokens(AnnotationItem item)
        {
            if (item == null) return null;

            // A non-empty cached token list is returned as is, and the client tokens are not
            // reloaded on this path.
            if (item.Tokens != null && item.Tokens.Count > 0)
            {
                return item.Tokens;
            }

            IsoAnnoEndConnectionScheme? scheme = item.Scheme;
            if (scheme == null) return null;

            string format = scheme.Format;
            List<string>? fields = new List<string>();
            // Scheme fields are copied into a List<string>; a missing or empty collection gives an
            // empty list.
            if (scheme.Fields != null && scheme.Fields.Count > 0)
            {
                fields = scheme.Fields.Cast<string>().ToList();
            }

            var tokens = TokenUtils.ParseTokens(format, fields, true);
            item.Tokens = tokens;

            // Client tokens are loaded alongside, so the arrow buttons can later show them from
            // the cache.
            UpdateClientTokens(item);

            return tokens;
        }
        public List<TokenItem> UpdateClientTokens(AnnotationItem item)
        {
            if (item == null || item.Scheme == null) return null;
            // A non-empty cached list wins; otherwise the client connection text is looked up by
            // the scheme's name.
            if (item.ClientTokens != null && item.ClientTokens.Count > 0) return item.ClientTokens;
            ClientIsoSettingsInteractor isoSetting = PnPIsoSettingsAccess.ClientIsoSettingsInteractor;
            if (isoSetting == null)
            {
                return null;
            }
            var ct = isoSetting.GetClientConnectionText(item.Scheme.Name);
            if (ct == null) return null;

            string format = ct.Format;
            List<string>? fields = new List<string>();
            foreach (var fld in ct.PropertyFields)
            {
                fields.Add(fld);
            }

            var tokens = TokenUtils.ParseTokens(format, fields, true);
            // Every client token is flagged IsSubItem, which is how the view later finds and
            // removes these inlines again.
            tokens?.ForEach(delegate (TokenItem t) { t.IsSubItem = true; });
            item.ClientTokens = tokens;
            return tokens;
        }
    }
}
