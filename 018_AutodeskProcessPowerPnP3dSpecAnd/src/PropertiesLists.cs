using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Serialization;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dContentMgd;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// The fixed value lists the editor offers for some part properties. End types are those of the end conditions
    /// configuration when one is loaded, else the common ones.
    /// </summary>
    public static class PropertiesLists
    {
        private static readonly List<string> s_endTypes = new List<string> { "BV", "FL", "LUG", "PL", "SW", "THD", "WF", "FE", "ME" };

        public static List<string> EndTypeList
        {
            get
            {
                P3dEndConditionsConfiguration config = P3dEndConditionsUtils.Instance;
                List<string> names = config == null || config.EndConditions == null ? new List<string>()
                    : config.EndConditions.Cast<P3dEndCondition>().Select(c => c.Name).Where(n => !string.IsNullOrEmpty(n)).ToList();
                return names.Count > 0 ? names : new List<string>(s_endTypes);
            }
        }

        public static List<string> FacingList { get; } = new List<string> { "FF", "RF", "RJ", "MF", "TG" };
        public static List<string> ShopFieldsList { get; } = new List<string> { "Shop", "Field" };
        public static List<string> WeightUnitList { get; } = new List<string> { "kg", "lb" };
        public static List<string> LinearWeightUnitList { get; } = new List<string> { "kg/m", "lb/ft" };
        public static List<string> ComponentDesignationList { get; } = new List<string> { "Pipe", "Fitting", "Flange", "Valve", "Gasket", "Bolt", "Support" };
        public static List<string> IsoSymbolTypesList { get; } = new List<string> { "Elbow", "Tee", "Reducer", "Flange", "Valve", "Cap", "Coupling", "Olet", "Cross" };
    }

    /// <summary>
    /// Whether a text box's text is valid for it: filled when it is required (RequiredModifier.IsRequired) and
    /// convertible to its field type (RequiredModifier.FieldType). An invalid box gets its message as tool tip.
    /// </summary>
    public static class TextBoxValidatingConverter
    {
        public static bool ValidateInput(TextBox textBox, string text)
        {
            bool valid = IsValid(text, RequiredModifier.GetFieldType(textBox), RequiredModifier.GetIsRequired(textBox));
            textBox.ToolTip = valid ? null : RequiredModifier.GetRequiredFieldMessage(textBox);
            return valid;
        }

        public static bool IsValid(string text, Type fieldType, bool isRequired)
        {
            if (string.IsNullOrWhiteSpace(text))
                return !isRequired;
            if (fieldType == null || fieldType == typeof(string))
                return true;
            try
            {
                Convert.ChangeType(text.Trim(), fieldType, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>The unit each catalog is edited in (by catalog path), kept in an XML file.</summary>
    [XmlRoot("CatalogEditUnits")]
    public class CatalogEditUnitCollection
    {
        public class CatalogEditUnit
        {
            [XmlAttribute] public string CatalogPath { get; set; }
            [XmlAttribute] public string Unit { get; set; }
        }

        [XmlElement("Catalog")]
        public List<CatalogEditUnit> Items { get; set; } = new List<CatalogEditUnit>();

        public string GetEditUnit(string catalogPath)
        {
            CatalogEditUnit item = Items.FirstOrDefault(i => string.Equals(i.CatalogPath, catalogPath, StringComparison.OrdinalIgnoreCase));
            return item == null ? null : item.Unit;
        }

        public void SetItem(string catalogPath, string unit)
        {
            Items.RemoveAll(i => string.Equals(i.CatalogPath, catalogPath, StringComparison.OrdinalIgnoreCase));
            Items.Add(new CatalogEditUnit { CatalogPath = catalogPath, Unit = unit });
        }

        public static CatalogEditUnitCollection FromXML(string filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
                return (CatalogEditUnitCollection)new XmlSerializer(typeof(CatalogEditUnitCollection)).Deserialize(stream);
        }

        public void ToXML(string filePath)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            using (FileStream stream = File.Create(filePath))
                new XmlSerializer(typeof(CatalogEditUnitCollection)).Serialize(stream, this);
        }
    }

    /// <summary>
    /// Names a valve-with-actuator shape's parameters for the editor: those the valve body's script does not have
    /// are the actuator's, shown as its height and then its width.
    /// </summary>
    public class ParameterMerger
    {
        private static readonly ParameterMerger s_instance = new ParameterMerger();

        public static ParameterMerger GetInstance()
        {
            return s_instance;
        }

        public void RetrieveActuatorParamsForSCEditor(List<string> paramNames, string valveType, string heightName, string widthName)
        {
            PnP3dACPScript body = new PnP3dACPAdapter().getMetaData(valveType);
            if (body == null)
                return;
            HashSet<string> bodyParams = new HashSet<string>(body.Params.Select(p => p.ParamName), StringComparer.OrdinalIgnoreCase);
            string[] names = { heightName, widthName };
            int actuatorParam = 0;
            for (int i = 0; i < paramNames.Count && actuatorParam < names.Length; i++)
            {
                if (!bodyParams.Contains(paramNames[i]))
                    paramNames[i] = names[actuatorParam++];
            }
        }
    }
}
