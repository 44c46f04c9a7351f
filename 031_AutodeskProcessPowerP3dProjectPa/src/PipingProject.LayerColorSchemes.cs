using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.ProcessPower.Constants
{
    /// <summary>The layer of pipe supports in a layer and colour scheme, by the position in the project setup's list.</summary>
    public enum PipeSupportLayerOptions
    {
        /// <summary>The plant's own layer settings (no template).</summary>
        PlantLayerSettings = 0,
        /// <summary>The pipe's layer with a prefix and a suffix: template "prefix*suffix".</summary>
        PrefixAndSuffix = 1,
        /// <summary>One layer of that name: the template is the name.</summary>
        Custom = 2
    }
}

namespace Autodesk.ProcessPower.P3dProjectParts
{
    /// <summary>
    /// The automatic layer and colour assignment of piping: whether it is on, the current scheme and the schemes, each with the
    /// property that gives the colour (a colour per property value) and the property that gives the layer, and the pipe supports'
    /// layer template. Kept in the part's settings file (section LayerAndColorSettings).
    /// </summary>
    public partial class PipingProject
    {
        public const string LayerAndColorSection = "LayerAndColorSettings";
        public const string DefaultSchemeName = "Default";

        /// <summary>Raised when the current scheme changes or a scheme is renamed or removed.</summary>
        public event LayerAndColorSettingsEvent LayerAndColorSettingsHandler;

        private XmlElement LayerAndColorElement
        {
            get
            {
                if (null == DocumentElement)
                    AppendChild(CreateElement("Project"));
                return DocumentElement[LayerAndColorSection] ?? (XmlElement)DocumentElement.AppendChild(CreateElement(LayerAndColorSection));
            }
        }

        private XmlElement FindScheme(string scheme)
        {
            return LayerAndColorElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == "Scheme" && e.GetAttribute("Name") == scheme);
        }

        private XmlElement FindColor(XmlElement scheme, string value)
        {
            return scheme?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("Value") == value);
        }

        private void RaiseLayerAndColorSettings(string scheme, LayerandColorSettingsEventOption option)
        {
            LayerAndColorSettingsHandler?.Invoke(scheme, option);
        }

        public StringCollection GetAllSchemes()
        {
            var names = new StringCollection();
            foreach (XmlElement scheme in LayerAndColorElement.SelectNodes("Scheme"))
                names.Add(scheme.GetAttribute("Name"));
            return names;
        }

        public bool CheckSchemeExists(string scheme)
        {
            return !string.IsNullOrEmpty(scheme) && FindScheme(scheme) != null;
        }

        /// <summary>Makes the scheme "Default" (colour by layer, no layer property) and makes it current when none is.</summary>
        public void CreateDefaultScheme()
        {
            if (!CheckSchemeExists(DefaultSchemeName))
            {
                XmlElement scheme = (XmlElement)LayerAndColorElement.AppendChild(CreateElement("Scheme"));
                scheme.SetAttribute("Name", DefaultSchemeName);
                scheme.SetAttribute("ColorBy", "ByLayer");
                scheme.SetAttribute("LayerBy", string.Empty);
                scheme.SetAttribute("PipeSupportsLayerTemplate", string.Empty);
            }
            if (!CheckSchemeExists(LayerAndColorElement.GetAttribute("CurrentScheme")))
                SetCurrentAutomationScheme(DefaultSchemeName);
        }

        /// <summary>A new scheme with the settings and colours of the source scheme (an empty one when the source doesn't exist).</summary>
        public bool CreateLayerAndColorSchemeCopy(string sourceScheme, string newScheme)
        {
            if (string.IsNullOrEmpty(newScheme) || CheckSchemeExists(newScheme))
                return false;
            XmlElement source = FindScheme(sourceScheme);
            XmlElement scheme = null != source ? (XmlElement)source.CloneNode(true) : CreateElement("Scheme");
            scheme.SetAttribute("Name", newScheme);
            LayerAndColorElement.AppendChild(scheme);
            return true;
        }

        /// <summary>Removes a scheme; the current scheme and the last one stay.</summary>
        public bool RemoveScheme(string scheme)
        {
            XmlElement element = FindScheme(scheme);
            string current = string.Empty;
            GetCurrentAutomationScheme(ref current);
            if (null == element || scheme == current || GetAllSchemes().Count < 2)
                return false;
            LayerAndColorElement.RemoveChild(element);
            RaiseLayerAndColorSettings(scheme, LayerandColorSettingsEventOption.eSchemeRemoved);
            return true;
        }

        public bool UpdateSchemeName(string oldScheme, string newScheme)
        {
            XmlElement element = FindScheme(oldScheme);
            if (null == element || string.IsNullOrEmpty(newScheme) || CheckSchemeExists(newScheme))
                return false;
            element.SetAttribute("Name", newScheme);
            if (LayerAndColorElement.GetAttribute("CurrentScheme") == oldScheme)
            {
                LayerAndColorElement.SetAttribute("CurrentScheme", newScheme);
                RaiseLayerAndColorSettings(newScheme, LayerandColorSettingsEventOption.EventOptionSchemeNameUpdated);
            }
            return true;
        }

        public void GetCurrentAutomationScheme(ref string scheme)
        {
            scheme = LayerAndColorElement.GetAttribute("CurrentScheme");
        }

        public bool SetCurrentAutomationScheme(string scheme)
        {
            if (!CheckSchemeExists(scheme))
                return false;
            LayerAndColorElement.SetAttribute("CurrentScheme", scheme);
            RaiseLayerAndColorSettings(scheme, LayerandColorSettingsEventOption.EventOptionSchemeNameUpdated);
            return true;
        }

        public void GetAutomateLayerAndColor(ref bool automate)
        {
            automate = LayerAndColorElement.GetAttribute("Automate") == "true";
        }

        public bool SetAutomateLayerAndColor(bool automate)
        {
            LayerAndColorElement.SetAttribute("Automate", automate ? "true" : "false");
            return true;
        }

        /// <summary>Whether the drawings' existing piping takes the current scheme's layers and colours again (set when the current scheme changes).</summary>
        public bool GetLayerColorNeedUpdateAll()
        {
            return LayerAndColorElement.GetAttribute("NeedUpdateAll") == "true";
        }

        public void SetLayerColorNeedUpdateAll(bool needUpdate)
        {
            LayerAndColorElement.SetAttribute("NeedUpdateAll", needUpdate ? "true" : "false");
        }

        private bool GetSchemeAttribute(string scheme, string name, ref string value)
        {
            XmlElement element = FindScheme(scheme);
            value = null == element ? string.Empty : element.GetAttribute(name);
            return null != element;
        }

        private bool SetSchemeAttribute(string scheme, string name, string value)
        {
            XmlElement element = FindScheme(scheme);
            if (null == element)
                return false;
            element.SetAttribute(name, value ?? string.Empty);
            return true;
        }

        public bool GetColorByProp(string scheme, ref string property) => GetSchemeAttribute(scheme, "ColorBy", ref property);

        public bool UpdateColorByProp(string scheme, string property) => SetSchemeAttribute(scheme, "ColorBy", property);

        public bool GetLayerByProp(string scheme, ref string property) => GetSchemeAttribute(scheme, "LayerBy", ref property);

        public bool UpdateLayerByProp(string scheme, string property) => SetSchemeAttribute(scheme, "LayerBy", property);

        /// <summary>The pipe supports' layer: empty (the plant's layer settings), "prefix*suffix" or a layer name.</summary>
        public bool GetPipeSupportsLayerTemplateProp(string scheme, ref string template) => GetSchemeAttribute(scheme, "PipeSupportsLayerTemplate", ref template);

        public bool UpdatePipeSupportsLayerTemplateProp(string scheme, string template) => SetSchemeAttribute(scheme, "PipeSupportsLayerTemplate", template);

        /// <summary>The scheme's colours: property value (string) -> Color.</summary>
        public bool GetColorSettings(string scheme, ref Hashtable colors)
        {
            colors = new Hashtable();
            XmlElement element = FindScheme(scheme);
            if (null == element)
                return false;
            foreach (XmlElement color in element.SelectNodes("Color"))
                colors[color.GetAttribute("Value")] = ReadColor(color);
            return true;
        }

        public bool AddColorSetting(string scheme, string value, Color color)
        {
            XmlElement element = FindScheme(scheme);
            if (null == element || null != FindColor(element, value))
                return false;
            XmlElement setting = (XmlElement)element.AppendChild(CreateElement("Color"));
            setting.SetAttribute("Value", value);
            WriteColor(setting, color);
            return true;
        }

        public bool UpdateColorSetting(string scheme, string value, Color color)
        {
            XmlElement setting = FindColor(FindScheme(scheme), value);
            if (null == setting)
                return AddColorSetting(scheme, value, color);
            WriteColor(setting, color);
            return true;
        }

        public bool RemoveColorSetting(string scheme, string value)
        {
            XmlElement setting = FindColor(FindScheme(scheme), value);
            if (null == setting)
                return false;
            setting.ParentNode.RemoveChild(setting);
            return true;
        }

        public bool ClearColorSettings(string scheme)
        {
            XmlElement element = FindScheme(scheme);
            if (null == element)
                return false;
            foreach (XmlElement setting in element.SelectNodes("Color").OfType<XmlElement>().ToList())
                element.RemoveChild(setting);
            return true;
        }

        private static void WriteColor(XmlElement setting, Color color)
        {
            setting.SetAttribute("Method", color.ColorMethod.ToString());
            setting.SetAttribute("Index", color.ColorIndex.ToString(CultureInfo.InvariantCulture));
            setting.SetAttribute("Rgb", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", color.Red, color.Green, color.Blue));
        }

        private static Color ReadColor(XmlElement setting)
        {
            ColorMethod method;
            short index;
            if (!Enum.TryParse(setting.GetAttribute("Method"), out method))
                method = ColorMethod.ByLayer;
            if (method == ColorMethod.ByColor)
            {
                byte[] rgb = setting.GetAttribute("Rgb").Split(',').Select(v => byte.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                return Color.FromRgb(rgb[0], rgb[1], rgb[2]);
            }
            short.TryParse(setting.GetAttribute("Index"), NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
            return Color.FromColorIndex(method, index);
        }
    }
}
