/*
 * Describes one iso style as JSON: a style name, a unit, and eight IsoStyleFile entries, each
 * preset to a fixed file name with an empty Urn. Every file entry and the unit are
 * Required.Always, so Newtonsoft rejects JSON that is missing any of them. Only the style name may
 * be null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Autodesk.Plant.Common.Entities.Iso
{
    public class IsoConfig
    {
        /// <summary>
        /// These default file names each initialize the matching property below, so a newly
        /// constructed config already names every file it needs.
        /// </summary>
        private const string IsoFileNameAtr = "Iso.atr";
        private const string IsoFileNameDwt = "Iso.dwt";
        private const string IsoFileNameXml = "IsoConfig.xml";
        private const string IsoFileNameBoltSizeMapping = "BoltSizeMappings.xml";
      
        private const string IsoFileNameSkeyAcad = "IsoSkeyAcadBlockMap.xml";
        private const string IsoFileNameSymbolsDwg = "IsoSymbolStyles.dwg";
        private const string IsoFileNamePlant3DIsoSymbolsDwg = "Plant3dIsoSymbols.dwg";
        private const string IsoFileNamePropertyTranslationMapping = "PropertyTranslationMapping.xml";

        [JsonProperty("iso-style-name", Required = Required.AllowNull)]
        public string IsoStyleName { get; set; } = string.Empty;

        #region File Name
        /// <summary>
        /// Newtonsoft's default object handling fills in this preset instance rather than replacing
        /// it. A JSON entry that omits FileName therefore keeps the constant name, and the same
        /// holds for each file entry below.
        /// </summary>
        [JsonProperty("iso-style-file-iso-atr", Required = Required.Always)]
        public IsoStyleFile IsoAttributesFile { get; set; } = new IsoStyleFile() { FileName = IsoFileNameAtr };

        [JsonProperty("iso-style-file-iso-dwt", Required = Required.Always)]
        public IsoStyleFile IsoDrawingTemplateFile { get; set; } = new IsoStyleFile { FileName = IsoFileNameDwt };

        [JsonProperty("iso-style-file-isoconfig-xml", Required = Required.Always)]
        public IsoStyleFile IsoConfigFile { get; set; } = new IsoStyleFile { FileName = IsoFileNameXml };

        [JsonProperty("iso-style-file-boltsizemappings-xml", Required = Required.Always)]
        public IsoStyleFile IsoBoltSizeMappingsFile { get; set; } = new IsoStyleFile { FileName = IsoFileNameBoltSizeMapping };
        
        [JsonProperty("iso-style-file-isoskeyacadblockmap-xml", Required = Required.Always)]
        public IsoStyleFile IsoSKeyFile { get; set; } = new IsoStyleFile { FileName = IsoFileNameSkeyAcad };

        [JsonProperty("iso-style-file-isosymbolstyles-dwg", Required = Required.Always)]
        public IsoStyleFile IsoSymbolStylesFile { get; set; } = new IsoStyleFile { FileName = IsoFileNameSymbolsDwg };

        [JsonProperty("iso-style-file-plant3disosymbols-dwg", Required = Required.Always)]
        public IsoStyleFile IsoPlant3DSymbolsFile { get; set; } = new IsoStyleFile { FileName = IsoFileNamePlant3DIsoSymbolsDwg };

        [JsonProperty("iso-style-file-propertytranslationmapping-xml", Required = Required.Always)]
        public IsoStyleFile IsoPropertyTranslationMappingFile { get; set; } = new IsoStyleFile { FileName = IsoFileNamePropertyTranslationMapping };
        
        #endregion
        /// <summary>
        /// Unit is written and read as the enum member name, not its number. Because it is
        /// Required.Always, the key must be present. A Unit that is never assigned still
        /// serializes, as default(IsoUnits).
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("iso-unit", Required = Required.Always)]
        public IsoUnits Unit { get; set; }
    }
}
