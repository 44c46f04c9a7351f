using System;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    /// <summary>The iso label of one kind of reference dimension: its message, enclosure and centre line.</summary>
    public struct RefDimSettings
    {
        public RefCategory m_category;
        public MessageEnclosure m_enclosure;
        public RefCenterline m_centerline;
        public string m_message;
    }

    public partial class PipingProject
    {
        /// <summary>Settings category holding one element per RefCategory (Category0 ...): "enclosure|centerline|message".</summary>
        public const string RefDimSettingsCategory = "IsoReferenceDimensions";

        /// <summary>
        /// The category's settings; one not set yet has no message, no enclosure and the default centre line.
        /// False when the stored value can't be read.
        /// </summary>
        public bool GetRefDimSettings(RefCategory category, ref RefDimSettings settings)
        {
            settings = new RefDimSettings { m_category = category, m_message = string.Empty };
            string value = GetProjectPropertyValue(new ProjectProperty(RefDimSettingsCategory, "Category" + (int)category));
            if (string.IsNullOrEmpty(value))
                return true;
            string[] fields = value.Split(new[] { '|' }, 3);
            if (fields.Length != 3 || !Enum.TryParse(fields[0], out settings.m_enclosure) || !Enum.TryParse(fields[1], out settings.m_centerline))
                return false;
            settings.m_message = fields[2];
            return true;
        }

        public void SetRefDimSettings(RefCategory category, RefDimSettings settings)
        {
            SetProjectPropertyValue(new ProjectProperty(RefDimSettingsCategory, "Category" + (int)category),
                settings.m_enclosure + "|" + settings.m_centerline + "|" + settings.m_message);
        }
    }
}
