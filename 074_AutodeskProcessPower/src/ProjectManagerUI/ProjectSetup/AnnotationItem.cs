/*
 * Wraps an isometric end-connection annotation scheme as a list item for the project setup UI. The
 * constructor stores the scheme and copies its name and enabled flag into the inherited Name and
 * Enabled members. DisplayName then reads the stored scheme on every access, turning the eight
 * known end-connection scheme names into localized captions and passing any other name through
 * unchanged. ClientTokens holds a separate list of TokenItem objects that starts out empty.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class AnnotationItem : IsoListItem
    {
        public override string DisplayName
        {
            get
            {
                // Stays empty when there is no scheme or its name is null or empty, so the caller
                // gets "" rather than null.
                string displayName = string.Empty;
                if (Scheme != null && !string.IsNullOrEmpty(Scheme.Name))
                {
                    // Each name is matched ordinally and case-insensitively, so
                    // "endconnectionspipe" still picks the pipe caption; the first match in this
                    // chain wins.
                    if (string.Compare(Scheme.Name, "EndConnectionsEquipment", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.Isometric_Annotation_Connections_Equipment;
                    }
                    else if (string.Compare(Scheme.Name, "EndConnectionsPipe", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.Isometric_Annotation_Connections_Pipe;
                    }
                    else if (string.Compare(Scheme.Name, "EndConnectionsOpen", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.Isometric_Annotation_Connections_Open_Ends;
                    }
                    else if (string.Compare(Scheme.Name, "EndConnectionsClose", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.Isometric_Annotation_Connections_Close_Ends;
                    }
                    else if (string.Compare(Scheme.Name, "EndConnectionsVent", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.Isometric_Annotation_Connections_Vent;
                    }
                    else if (string.Compare(Scheme.Name, "EndConnectionsDrain", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.Isometric_Annotation_Connections_Drain;
                    }
                    else if (string.Compare(Scheme.Name, "EndConnectionsTo", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.Isometric_Annotation_Connections_To;
                    }
                    else if (string.Compare(Scheme.Name, "EndConnectionsFrom", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.Isometric_Annotation_Connections_From;
                    }
                    else
                    {
                        // Any unrecognized scheme name is shown exactly as stored, without
                        // localization.
                        displayName = Scheme.Name;
                    }
                }

                return displayName;
            }
        }

        /// <summary>
        /// May be null; assigning a new scheme here changes DisplayName but does not update the
        /// Name or Enabled values copied by the constructor.
        /// </summary>
        private Autodesk.ProcessPower.Iso.Config.IsoAnnoEndConnectionScheme _scheme = null;
        public Autodesk.ProcessPower.Iso.Config.IsoAnnoEndConnectionScheme Scheme
        {
            get { return _scheme; }
            set { _scheme = value; }
        }

        /// <summary>
        /// Created as an empty list so callers can add tokens without creating one first; the
        /// setter replaces the whole list.
        /// </summary>
        private List<TokenItem> _clientTokens = new List<TokenItem>();
        public List<TokenItem> ClientTokens
        {
            get { return _clientTokens; }
            set { _clientTokens = value; }
        }

        public AnnotationItem(Autodesk.ProcessPower.Iso.Config.IsoAnnoEndConnectionScheme scheme) : base()
        {
            Scheme = scheme;
            // With a null scheme, Name and Enabled keep whatever the base constructor left in
            // them, while Scheme is still set to null.
            if (scheme != null)
            {
                this.Name = scheme.Name;
                this.Enabled = scheme.Enabled;
            }
        }
    }
}
