/*
 * Holds the ortho drawing configuration that is read from and written to XML. A definition holds a
 * list of themes, and each theme carries symbol layer schemes, style names, offsets and rotation.
 * Only the first theme is used, and reading it creates one when the list is empty. MigrateConfig
 * adds missing built-in layer schemes to that theme and creates matching layers in the active
 * drawing, then reports whether the definition should be saved. OrthoThemeContext builds a runtime
 * view from a definition: style and layer names read from the active drawing, the theme's chosen
 * style names, a scheme-name-to-layer map and the small bore sizes.
 */
#region Namespaces

using ACCo=Autodesk.AutoCAD.Colors;
using AcAp=Autodesk.AutoCAD.ApplicationServices;
using AcDb=Autodesk.AutoCAD.DatabaseServices;

using System;
using System.Xml.Serialization;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
#endregion // Namespaces
namespace Autodesk.ProcessPower.Ortho.Config
{
    #region OrthoConfig
    /// <summary>
    /// One theme, written as a "Theme" element of the definition. The parameterless constructor
    /// leaves Symbols and ThemeContext null and the offsets and rotation zero, so readers must
    /// handle the nulls, as MigrateConfig, InitializeDefaultTheme and InitializeDefaultLayerMapping
    /// do.
    /// </summary>
    public class OrthoConfig
    {
        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }

        [XmlElement]
        public OrthoSymbolConfig Symbols
        {
            get;
            set;
        }

        /// <summary>
        /// Only stored and copied here; OrthoThemeContext copies it into its own BeUseLayerAsModel
        /// when it is built.
        /// </summary>
        [XmlElement]
        public bool BeUseLayerAsModel
        {
            get;
            set;
        }
        [XmlElement]
        public OrthoThemeContextStyle ThemeContext { get; set; }
        /// <summary>
        /// The offsets and Rotation are only stored and copied within this file.
        /// </summary>
        [XmlElement]
        public double OffsetX { get; set; }
        [XmlElement]
        public double OffsetY { get; set; }
        [XmlElement]
        public double OffsetZ { get; set; }
        [XmlElement]
        public double Rotation { get; set; }
        
        

        /// <summary>
        /// Gets or sets a value indicating whether to use "modelPipeLength" and "modelSupportSize" for ortho length and size instead of conduit length.
        /// </summary>
        [XmlElement]
        public bool UseModelProperties { get; set; }//internal_VTWO_BUG-88953 add the Option to switch


        public OrthoConfig()
        {
            Name               = "Default";
            BeUseLayerAsModel  = false;
        }

        /// <summary>
        /// Symbols is deep-copied down to each layer scheme, but ThemeContext is the same instance,
        /// so changing the style names on the copy also changes them on the source.
        /// </summary>
        public OrthoConfig(OrthoConfig obj)
        {
            if (obj == null)
                throw new ArgumentNullException();

            Name              = obj.Name;
            BeUseLayerAsModel = obj.BeUseLayerAsModel;
            UseModelProperties = obj.UseModelProperties;
            ThemeContext = obj.ThemeContext;
            Symbols           = obj.Symbols != null ? obj.Symbols.Clone() : null;

            OffsetX = obj.OffsetX;
            OffsetY = obj.OffsetY;
            OffsetZ = obj.OffsetZ;
            Rotation = obj.Rotation;
        }

        /// <summary>
        /// Virtual so a derived theme can return a copy of its own type; the base version goes
        /// through the copy constructor.
        /// </summary>
        public virtual OrthoConfig Clone()
        {
            return new OrthoConfig(this);
        }

    }
    #endregion // OrthoConfig

    #region OrthoConfigDefinition
    [Serializable]
    public class OrthoConfigDefinition
    {
        /// <summary>
        /// Themes has no setter, so XmlSerializer adds deserialized themes to this existing
        /// collection, which the constructor must therefore create.
        /// </summary>
        private Collection<OrthoConfig> _themes;


        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Order matters: the first item is the default theme used by MigrateConfig and
        /// OrthoThemeContext.
        /// </summary>
        [XmlArrayItem("Theme", typeof(OrthoConfig))]
        public Collection<OrthoConfig> Themes
        {
            get { return _themes; }
        }

        public OrthoConfigDefinition()
        {
            Name = "Default";
            _themes = new Collection<OrthoConfig>();
        }

        /// <summary>
        /// Reading this property can change the definition: on an empty list it adds a new theme
        /// first. For example, a fresh definition has Count 0; reading DefaultTheme adds one theme,
        /// and Count becomes 1.
        /// </summary>
        public OrthoConfig DefaultTheme
        {
            get
            {
                if (Themes.Count == 0)
                    InitDefaultTheme();

                return Themes.FirstOrDefault();
            }
        }

        /// <summary>
        /// The new theme gets an empty Symbols with an empty LayerSchemes collection, and its
        /// ThemeContext stays null.
        /// </summary>
        void InitDefaultTheme()
        {
            OrthoConfig cfg = new OrthoConfig();

            cfg.Symbols = new OrthoSymbolConfig();
            // We need to be sure LayerSchemes is non-null before Migrate
            cfg.Symbols.LayerSchemes = new Collection<OrthoSymbolLayerScheme>();
            _themes.Add(cfg);
        }

        /// <summary>
        /// add new layer scheme elements like "Insulation" etc.
        /// </summary>
        /// <returns>true on DefinitionChanges (iow. Definition need to be saved)</returns>
        public bool MigrateConfig()
        {
            // Creating the theme here does not set the result by itself. Because a newly created
            // theme has no schemes, all three built-in schemes are added below, and the method
            // returns true.
            OrthoConfig theme = DefaultTheme;
            // Each guard returns false, meaning nothing was added and nothing needs saving.
            if (theme == null)
                return false;
            OrthoSymbolConfig lss = theme.Symbols;
            if (lss == null)
                return false;
            System.Collections.ObjectModel.Collection<OrthoSymbolLayerScheme> ls = lss.LayerSchemes;
            if (ls == null)
                return false;
            bool hasDefinitionChanges = false;

            #region migrate for ticket VTWO-18366
            string insStr = "Insulation";
            string layerName = "INSULATION";
            // Matching uses exact, case-sensitive Name equality, so a scheme named "insulation"
            // does not match and a second scheme is added. An existing match is left as it is,
            // even if its LayerName differs, and no layer is created for it.
            OrthoSymbolLayerScheme sch = ls.Where(t => t.Name == insStr).FirstOrDefault();
            if (null == sch)
            {
                // The internal name also serves as display name and tooltip; Filter and Size stay
                // null.
                sch = new OrthoSymbolLayerScheme
                    {
                        Name = insStr,
                        LocalDisplayName = insStr,
                        Enabled = true,
                        LayerName = layerName,
                        ToolTip = insStr
                    };
                ls.Add(sch);
                // The returned layer id is ignored. With no open drawing, or when creation fails,
                // the scheme is still added and the change is still reported.
                FindCreateLayer(layerName, "DASHED2", ACCo.Color.FromColorIndex(ACCo.ColorMethod.ByAci, 112));
                hasDefinitionChanges = true;
            }
            #endregion
            #region migrate for ticket VTWO=18417
            // Same check-and-add step as above, reusing the same two variables for the next
            // built-in scheme.
            insStr = "Fasteners";
            layerName = "FASTENERS";
            sch = ls.Where(t => t.Name == insStr).FirstOrDefault();
            if (null == sch)
            {
                sch = new OrthoSymbolLayerScheme
                    {
                        Name = insStr,
                        LocalDisplayName = insStr,
                        Enabled = true,
                        LayerName = layerName,
                        ToolTip = insStr
                    };
                ls.Add(sch);
                FindCreateLayer(layerName, "Continuos", ACCo.Color.FromColorIndex(ACCo.ColorMethod.ByAci, 1));
                hasDefinitionChanges = true;
            }
            #endregion
            #region VTWO-42144
            insStr = "Single Line Piping";
            layerName = "SINGLELINE";
            sch = ls.Where(t => t.Name == insStr).FirstOrDefault();
            if (null == sch)
            {
                sch = new OrthoSymbolLayerScheme
                {
                    Name = insStr,
                    LocalDisplayName = insStr,
                    Enabled = true,
                    LayerName = layerName,
                    ToolTip = insStr
                };
                ls.Add(sch);
                FindCreateLayer(layerName, "Continuos", ACCo.Color.FromColorIndex(ACCo.ColorMethod.ByAci, 5));
                hasDefinitionChanges = true;
            }
            #endregion VTWO-42144
            // True when at least one scheme was added; the caller decides whether to save the
            // definition.
            return hasDefinitionChanges;
        }

        /// <summary>
        /// Returns the id of an existing layer without changing its color or linetype, or creates
        /// the layer. Returns ObjectId.Null when there is no active document or when any exception
        /// occurs, because the empty catch swallows it.
        /// </summary>
        AcDb.ObjectId FindCreateLayer(
            string layerName, string ltypeName, ACCo.Color color)
        {
            AcDb.ObjectId layerId = AcDb.ObjectId.Null;
            try
            {
                AcAp.Document doc = AcAp.Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                     AcDb.Database db = doc.Database;
                     using (doc.LockDocument())
                     using (AcDb.OpenCloseTransaction tr = new AcDb.OpenCloseTransaction())
                     {
                         // The table is opened for read first and reopened for write only when a
                         // layer has to be added.
                         AcDb.LayerTable lt = tr.GetObject(db.LayerTableId, AcDb.OpenMode.ForRead) as AcDb.LayerTable;
                         // New Check if Layer with specified name exists
                         if (lt.Has(layerName))
                         {
                             layerId = lt[layerName];
                         }
                         else
                         {
                             AcDb.LayerTableRecord lr = new AcDb.LayerTableRecord()
                                 {
                                     Name = layerName,
                                     Color = color,
                                     IsOff = false,
                                     IsHidden = false,
                                     IsFrozen = false
                                 };
                             // When the linetype cannot be found or loaded, the new layer keeps
                             // its default linetype.
                             AcDb.ObjectId ltId = FindLoadLineType(db, ltypeName, true);
                             if (!ltId.IsNull)
                                 lr.LinetypeObjectId = ltId;
                             lt = tr.GetObject(db.LayerTableId, AcDb.OpenMode.ForWrite) as AcDb.LayerTable;
                             // Add gives the record its id; AddNewlyCreatedDBObject must follow so
                             // the transaction takes ownership of the new record before Commit.
                             lt.Add(lr);
                             layerId = lr.Id;
                             tr.AddNewlyCreatedDBObject(lr, true);
                         }
                         tr.Commit();
                     }
                }
            }
            catch{}
            return layerId;
        }

        /// <summary>
        /// Uses two passes with at most one file load. For example, if "DASHED2" is absent, the
        /// first pass gives Null, bLoad is true, so the linetype is loaded from acad.lin. The
        /// recursive call with bLoad false then only looks it up again and returns its id or Null.
        /// Any exception is swallowed and gives Null.
        /// </summary>
        AcDb.ObjectId FindLoadLineType(AcDb.Database db, string ltypeName, bool bLoad)
        {
            AcDb.ObjectId result = AcDb.ObjectId.Null;
            try
            {
                using (AcDb.OpenCloseTransaction tr = new AcDb.OpenCloseTransaction())
                {
                    AcDb.LinetypeTable ltt = tr.GetObject(db.LinetypeTableId, AcDb.OpenMode.ForRead, false) as AcDb.LinetypeTable;
                    if (ltt.Has(ltypeName))
                        result = ltt[ltypeName];
                    tr.Commit();
                }
                if (result.IsNull & bLoad)
                {
                    db.LoadLineTypeFile(ltypeName, "acad.lin");
                    result = FindLoadLineType(db, ltypeName, false);
                }
            }
            catch { }
            return result;
        }
    }
    #endregion OrthoConfigDefinition

    #region OrthoSymbolConfig
    /// <summary>
    /// LayerSchemes is written as "LayerScheme" items. It is null after the parameterless
    /// constructor, so a theme built in code must set it, as InitDefaultTheme does.
    /// </summary>
    public class OrthoSymbolConfig
    {
        [XmlArrayItem("LayerScheme", typeof(OrthoSymbolLayerScheme))]
        public Collection<OrthoSymbolLayerScheme> LayerSchemes
        {
            get;
            set;
        }

        public OrthoSymbolConfig()
        { }

        /// <summary>
        /// A null LayerSchemes stays null in the copy. Otherwise the copy gets a new collection
        /// holding a clone of each scheme in the same order.
        /// </summary>
        public OrthoSymbolConfig(OrthoSymbolConfig obj)
        {
            if (obj.LayerSchemes != null)
            {
                this.LayerSchemes = new Collection<OrthoSymbolLayerScheme>();
                foreach (OrthoSymbolLayerScheme sym in obj.LayerSchemes)
                {
                    this.LayerSchemes.Add(sym.Clone());
                }
            }
        }

        public OrthoSymbolConfig Clone()
        {
            return new OrthoSymbolConfig(this);
        }
    }
    #endregion // OrthoSymbolConfig

    #region OrthoSymbolLayerScheme
    /// <summary>
    /// Name is the key used by MigrateConfig and by the layer mapping. LayerName is the layer the
    /// mapping points to. Size is numeric text, read only for the two small bore schemes.
    /// </summary>
    public class OrthoSymbolLayerScheme : IFilterDefinition, INamedItem
    {
        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }
        //internal_VTWO_BUG-58481 display the local language name
        [XmlAttribute]
        public string LocalDisplayName
        {
            get;
            set;
        }


        [XmlAttribute]
        public bool Enabled
        {
            get;
            set;
        }


        [XmlAttribute]
        public string Filter
        {
            get;
            set;
        }


        [XmlAttribute]
        public string LayerName
        {
            get;
            set;
        }


        [XmlAttribute]
        public string Size
        {
            get;
            set;
        }

        [XmlAttribute]
        public string ToolTip
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer runs this constructor, so a scheme whose XML lacks the Enabled attribute
        /// reads as enabled.
        /// </summary>
        public OrthoSymbolLayerScheme()
        {
            this.Enabled = true;
        }

        /// <summary>
        /// Copies all seven properties; they are strings and a bool, so the copy does not share
        /// mutable state with the source.
        /// </summary>
        public OrthoSymbolLayerScheme(OrthoSymbolLayerScheme obj)
        {
            if (obj == null)
                throw new ArgumentNullException();

            this.Name = obj.Name;
            this.LocalDisplayName = obj.LocalDisplayName;
            this.Enabled = obj.Enabled;
            this.Filter = obj.Filter;
            this.LayerName = obj.LayerName;
            this.Size = obj.Size;
            this.ToolTip = obj.ToolTip;
        }

        public OrthoSymbolLayerScheme Clone()
        {
            return new OrthoSymbolLayerScheme(this);
        }
    }
    #endregion // OrthoSymbolLayerScheme

    #region OrthoThemeContext

    /// <summary>
    /// A snapshot taken once at construction. GetStylesNames can be called again to refresh the
    /// style and layer lists, but the mapping and flags are read only in the constructor.
    /// </summary>
    public class OrthoThemeContext
    {
        /// <summary>
        /// May be null, in which case the theme styles, layer mapping and flags keep their
        /// defaults.
        /// </summary>
        OrthoConfigDefinition m_configDef;
      
        public OrthoThemeContext(OrthoConfigDefinition def)
        {
            this.Initialize(def);
        }

       
        // intializing the values to theme properties
        void Initialize(OrthoConfigDefinition def)
        {
            m_configDef = def;

            // The collections must exist before GetStylesNames, which clears them. Likewise, the
            // dictionaries must exist before InitializeDefaultLayerMapping, which clears them.
            DimensionStyles = new StringCollection();
            MLeaderStyles = new StringCollection();
            TextStyles = new StringCollection();
            LayerNames = new StringCollection();
            
            
            // Dictionary to hold the Key and Value where given
            // key = Standard Symbol name
            // value = Actual layer name where system ortho should be placed
            layerMappingDic = new Dictionary<string, string>();
            
            layerSchemeMapping = new Dictionary<string, OrthoSymbolLayerScheme>();
            
            // The sizes stay 0.0 when no matching scheme exists or its Size does not parse.
            SmallBorePipingSize = 0.0;
            SmallBoreSupportSize = 0.0;

            // With no active document the four name lists stay empty.
            GetStylesNames();

            // Gets first configuration and populates dim styles and text styles

            this.InitializeDefaultTheme();

            this.InitializeDefaultLayerMapping();            
        }

        // Populates the DimensionStyles, TextStyles and LayerNames
        public void GetStylesNames()
        {
            // All four lists are filled in one transaction under a document lock, in table order.
            // Nothing here catches exceptions, so a failure propagates to the caller, including
            // the constructor.
            AcAp.Document doc = AcAp.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            AcDb.Database db = doc.Database;

            using (doc.LockDocument())
            using (AcDb.OpenCloseTransaction tr = new AcDb.OpenCloseTransaction())
            {
                #region DimensionStyles

                DimensionStyles.Clear();
                AcDb.DimStyleTable dst = tr.GetObject(db.DimStyleTableId, AcDb.OpenMode.ForRead, false) as AcDb.DimStyleTable;
                foreach (AcDb.ObjectId id in dst)
                {
                    AcDb.DimStyleTableRecord rec = tr.GetObject(id, AcDb.OpenMode.ForRead, false) as AcDb.DimStyleTableRecord;
                    DimensionStyles.Add(rec.Name);
                }

                #endregion

                #region TextStyles

                TextStyles.Clear();
                AcDb.TextStyleTable tst = tr.GetObject(db.TextStyleTableId, AcDb.OpenMode.ForRead, false) as AcDb.TextStyleTable;
                foreach (AcDb.ObjectId id in tst)
                {
                    AcDb.TextStyleTableRecord rec = tr.GetObject(id, AcDb.OpenMode.ForRead, false) as AcDb.TextStyleTableRecord;
                    TextStyles.Add(rec.Name);
                }

                #endregion

                #region Layers

                LayerNames.Clear();
                AcDb.LayerTable layerTable = tr.GetObject(db.LayerTableId, AcDb.OpenMode.ForRead, false) as AcDb.LayerTable;
                foreach (AcDb.ObjectId id in layerTable)
                {
                    AcDb.LayerTableRecord rec = tr.GetObject(id, AcDb.OpenMode.ForRead, false) as AcDb.LayerTableRecord;
                    LayerNames.Add(rec.Name);
                }

                #endregion Layers
                #region MultileaderStyles
                //VTWO-18647 Add Multileader style to the options based on Annotation style
                AcDb.DBDictionary mLeaderDic = tr.GetObject(db.NamedObjectsDictionaryId,
                                    AcDb.OpenMode.ForRead) as AcDb.DBDictionary;

                // Multileader styles are not a symbol table; they sit in the named objects
                // dictionary under ACAD_MLEADERSTYLE, so their names are the dictionary keys.
                AcDb.DBDictionary namedStyles = (AcDb.DBDictionary)
                                tr.GetObject(mLeaderDic.GetAt("ACAD_MLEADERSTYLE"),
                                                AcDb.OpenMode.ForRead);

                MLeaderStyles.Clear();
                foreach (AcDb.DBDictionaryEntry entry in namedStyles)
                {
                    MLeaderStyles.Add(entry.Key);
                }

                #endregion MlutileaderStyles

                // Commit only ends the transaction; nothing was modified.
                tr.Commit();
            }
        }
        
        // Initialize the default theme properites
        void InitializeDefaultTheme()
        {
            // With no definition, DimensionStyle, TextStyle and LeaderStyle stay null.
            if (m_configDef == null)
                return;
            
            // Reading DefaultTheme may add a theme to the definition. A missing ThemeContext falls
            // back to "Standard" for all three styles, and MultileaderStyle feeds LeaderStyle.
            OrthoThemeContextStyle ts = m_configDef.DefaultTheme.ThemeContext ?? new OrthoThemeContextStyle();
            DimensionStyle = ts.DimensionStyle;
            TextStyle = ts.TextStyle;
            LeaderStyle = ts.MultileaderStyle;
        }

        // Getting Layer Mapping from configuration
        void InitializeDefaultLayerMapping()
        {
            if (m_configDef == null)
                return;

            // Clearing existing contents
            layerMappingDic.Clear();
            layerSchemeMapping.Clear();

            OrthoSymbolConfig symbols = m_configDef.DefaultTheme.Symbols;
            if (symbols != null && symbols.LayerSchemes != null)
            foreach (OrthoSymbolLayerScheme lsch in symbols.LayerSchemes)
            {
                // Duplicate names resolve to the last scheme. For example, two "Insulation"
                // schemes with layers A then B leave the mapping Insulation → B.
                // layerSchemeMapping stores the scheme objects themselves, not copies.
                if (layerMappingDic.Keys.Contains(lsch.Name))
                {
                    layerMappingDic[lsch.Name] = lsch.LayerName;
                    layerSchemeMapping[lsch.Name] = lsch;
                }
                else
                {
                    layerMappingDic.Add(lsch.Name, lsch.LayerName);
                    layerSchemeMapping.Add(lsch.Name, lsch);
                }
                
                // Exact ordinal match on the name; only these two schemes supply the small bore
                // sizes.
                if (String.Compare(lsch.Name, "Small Bore Piping", StringComparison.Ordinal) == 0)
                {
                    string borePipeSizeStr = lsch.Size;
                    SmallBorePipingSize = GetNumberFromString(borePipeSizeStr);
                }
                else if (String.Compare(lsch.Name, "Small Bore Pipe Supports", StringComparison.Ordinal) == 0)
                {
                    string borePipeSupports = lsch.Size;
                    SmallBoreSupportSize = GetNumberFromString(borePipeSupports);
                }
            }

            // Both flags are copied once here and are not kept in sync with the theme afterwards.
            BeUseLayerAsModel = m_configDef.DefaultTheme.BeUseLayerAsModel;
            //internal_VTWO_BUG-88953 add the Option to switch
            UseModelProperties = m_configDef.DefaultTheme.UseModelProperties;
        }

        /// <summary>
        /// Parses with the current culture. Null, empty or fractional text such as "1/2" gives 0.0,
        /// while "0.75" gives 0.75 where the decimal separator is a dot.
        /// </summary>
        double GetNumberFromString(string sizeString)
        {
            double size;
            if (Double.TryParse(sizeString, out size))
                return size;

            return 0.0;
        }

        public StringCollection DimensionStyles { get; set; }
        public StringCollection MLeaderStyles { get; set; }
        public StringCollection TextStyles { get; set; }
        public StringCollection LayerNames { get; set; }

        /// <summary>
        /// Key is the scheme Name, and value is its LayerName.
        /// </summary>
        public Dictionary<string, string> layerMappingDic { get; set;}
        /// <summary>
        /// Values are the definition's own scheme objects, so edits through this map change the
        /// configuration.
        /// </summary>
        public Dictionary<string, OrthoSymbolLayerScheme> layerSchemeMapping { get; set; }

        public bool BeUseLayerAsModel { get; set; }

        //internal_VTWO_BUG-88953 add the Option to switch
        public bool UseModelProperties { get; set; }

        public string DimensionStyle { get; set; }
        public string TextStyle { get; set; }
        public string LeaderStyle { get; set; }
        /// <summary>
        /// A value of 0.0 means not configured or not parseable.
        /// </summary>
        public double SmallBorePipingSize {get; set;}
        public double SmallBoreSupportSize {get; set;}
    }
    #endregion // OrthoThemeContext
    
    #region OrthoThemeContextStyle
    // This class contains only the theme context values which need to migrate

    public class OrthoThemeContextStyle
    {
        /// <summary>
        /// DimensionStyle and TextStyle feed the same-named context properties, and
        /// MultileaderStyle feeds LeaderStyle.
        /// </summary>
        [XmlElement]
        public string DimensionStyle { get; set; }
        [XmlElement]
        public string MultileaderStyle { get; set; }
        [XmlElement]
        public string TextStyle { get; set; }

        /// <summary>
        /// XmlSerializer uses this constructor, so any style element missing from the XML stays
        /// "Standard".
        /// </summary>
        public OrthoThemeContextStyle()
        {
            this.DimensionStyle = "Standard";
            this.MultileaderStyle = "Standard";
            this.TextStyle = "Standard";
        }
        public OrthoThemeContextStyle(OrthoThemeContextStyle obj)
        {
            this.DimensionStyle = obj.DimensionStyle;
            this.MultileaderStyle = obj.MultileaderStyle;
            this.TextStyle = obj.TextStyle;
        }
        public OrthoThemeContextStyle Clone()
        {
            return new OrthoThemeContextStyle(this);
        }


    }
    #endregion // OrthoThemeContextStyle
}
