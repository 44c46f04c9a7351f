/*
 * Holds a mapping configuration (two numeric settings, an auto-connect flag, a keyed set of
 * sections and a keyed set of block entries) and moves it to and from XML files with
 * XmlSerializer. Serialize writes the current instance and returns a bool. The static Deserialize
 * reads a file into a new instance or returns null. Both show any exception in a message box
 * instead of throwing it. DefaultMapping builds a complete configuration in code: eleven sections,
 * each registered and then filled with property pairs, annotation styles, tag formats and classes,
 * followed by three block entries. Classes refer to styles and tag formats by name string.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;


namespace PnID_AutoPLANT
{
    /// <summary>
    /// Marks the type for runtime serialization. The XmlSerializer used below does not depend on
    /// this attribute. It needs the class to be public, to have a public parameterless constructor
    /// and to expose its data as public read-write properties.
    /// </summary>
    [Serializable()]
    public class ClassPropertiesMapping
    {

        /// <summary>
        /// Defaults to 10 both for a new instance and in DefaultMapping; no unit is given here.
        /// XmlSerializer maps each public property to an element of the same name. Renaming a
        /// property therefore means older files no longer set it, and on load it keeps its
        /// constructor default.
        /// </summary>
        public double MaximumInlineAssetWidth { get; set; }

        /// <summary>
        /// This is the one scalar setting whose two defaults differ: the constructor sets 0.01 and
        /// DefaultMapping raises it to 0.1. Among the three scalar properties, new
        /// ClassPropertiesMapping() and DefaultMapping() disagree only here.
        /// </summary>
        public double DistTolerance { get; set; }

        /// <summary>
        /// True by default, and DefaultMapping leaves it unchanged, so the built-in mapping also
        /// has it on.
        /// </summary>
        public bool AutoConnect { get; set; }

        /// <summary>
        /// Sections keyed by section name; DefaultMapping adds each one with section.Name as its
        /// key. The constructor creates it empty, so code that adds to a new instance needs no null
        /// check first.
        /// </summary>
        public SectionMapping Sections { get; set; }

        /// <summary>
        /// Block entries keyed by block name. DefaultMapping passes the same string as the key and
        /// as the first BlockProperties argument, e.g. key "o2way" with new
        /// BlockProperties("o2way", 45).
        /// </summary>
        public BlockMapping Blocks { get; set; }

        /// <summary>
        /// XmlSerializer calls this constructor before applying what it finds in a file, so any
        /// property absent from the XML keeps the value assigned here. For example, a file with no
        /// DistTolerance element loads as 0.01, not the 0.1 that DefaultMapping would give.
        /// </summary>
        public ClassPropertiesMapping()
        {
            MaximumInlineAssetWidth = 10;
            DistTolerance = 0.01;
            AutoConnect = true;
            // Both collections start non-null and empty. A new instance, or one loaded from XML
            // that omits these elements, can be added to straight away.
            Sections = new SectionMapping();
            Blocks = new BlockMapping();
        }

        /// <summary>
        /// Writes this instance to fileName as XML and returns true. If opening or writing throws,
        /// it shows the exception and returns false. The exception is handled here, so callers
        /// learn of a failure only through the returned bool and the message box the user has
        /// already seen.
        /// </summary>
        public bool Serialize(string fileName)
        {
            // Starts true and only the catch block clears it. Reaching the return without an
            // exception means the serializer finished.
            bool success = true;
            // Declared outside the try so the finally block can close it. It stays null when the
            // FileStream constructor itself throws, such as for a missing folder or denied access.
            FileStream stream = null;
            try
            {
                // FileMode.Create replaces an existing file by truncating it, or creates a new
                // one. FileAccess.Write is all the serializer needs.
                stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                // The serializer is built for the whole type on every call. If the type holds
                // members XmlSerializer cannot handle, this constructor throws an
                // InvalidOperationException, which lands in the catch below like any write error.
                XmlSerializer serializer = new XmlSerializer(typeof(ClassPropertiesMapping));
                serializer.Serialize(stream, this);        
            }
            catch (System.Exception e)
            {
                success = false;
                // The message text is e.ToString(), which includes the exception type, message and
                // stack trace. The caption is the IDS_ERR_CANNOT_SAVE_MAP_FILE resource formatted
                // with fileName. The dialog is modal, so this call blocks until the user closes
                // it.
                MessageBox.Show(e.ToString(), string.Format(Resource.IDS_ERR_CANNOT_SAVE_MAP_FILE, fileName));
            }
            finally
            {
                // Runs after the catch, so on failure the file stays open until the message box is
                // dismissed. The null check covers the case where opening failed and no stream
                // exists.
                if (stream != null)
                    stream.Close();
            }
            // Reached on both paths, after the finally block has closed the stream.
            return success;
        }

        /// <summary>
        /// Reads fileName into a new instance and returns it, or returns null after showing the
        /// exception. Unlike Serialize, it reports failure through the null return. Callers must
        /// test the result before using it, for example before reading Sections.
        /// </summary>
        public static ClassPropertiesMapping Deserialize(string fileName)
        {
            // Kept outside the try for the finally block; it is null when the open itself fails.
            FileStream stream = null;
            try
            {
                // FileMode.Open requires the file to exist. A missing file throws
                // FileNotFoundException here, which the catch turns into a message box and a null
                // return.
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                XmlSerializer serializer = new XmlSerializer(typeof(ClassPropertiesMapping));
                // The as cast yields null rather than throwing if the result is not this type.
                // Because this return sits in a try with a finally, the stream is closed after
                // deserialization completes and before the caller receives the object.
                return serializer.Deserialize(stream) as ClassPropertiesMapping;
            }
            catch (System.Exception e)
            {
                // Reports the same way as Serialize but with the IDS_ERR_CANNOT_LOAD_MAP_FILE
                // caption. Malformed XML surfaces here as an InvalidOperationException from
                // XmlSerializer, typically wrapping the parser error.
                MessageBox.Show(e.ToString(), string.Format(Resource.IDS_ERR_CANNOT_LOAD_MAP_FILE, fileName));
                // Null is the only failure signal; no partially read object is returned.
                return null;
            }
            finally
            {
                // Closes the file on success and failure alike; on the failure path it runs after
                // the message box.
                if (stream != null)
                    stream.Close();
            }
        }


        /// <summary>
        /// Builds the built-in configuration by constructing new objects on every call. Sections
        /// are created in a fixed order. Within each one the steps are: construct, register under
        /// its name, then add property pairs, annotation styles, tag formats and classes, wherever
        /// the section has them.
        /// </summary>
        public static ClassPropertiesMapping DefaultMapping()
        {
            ClassPropertiesMapping mapping = new ClassPropertiesMapping();
            // Overrides the constructor's 0.01. MaximumInlineAssetWidth and AutoConnect keep their
            // constructor values of 10 and true.
            mapping.DistTolerance = 0.1;

            // These four locals are reused for every section and entry below. Each one is
            // reassigned only after the object it held has been added, and reassigning a local
            // never alters an object already passed to an Add call.
            Section section = null;
            Section.ClassDsc cds = null;
            Section.AnnoDsc ads = null;
            Section.TagDsc tds = null;

            // First section. The second constructor argument is a fixed string per section, here
            // "EQP_LNK"; the last four sections pass null instead.
            section = new Section("Equipment", "EQP_LNK");
            // Set on three sections only: this one, Links and Instrumentation. The others leave
            // the Section value unchanged.
            section.SkipPartWithoutAttributes = true;
            // The section is registered under its Name before it is filled. Every Properties,
            // AnnotationStyles, TagFormats and Classes call that follows works on the same local
            // object.
            mapping.Sections.Add(section.Name, section);         
            // Each pair links an upper-case key to a target property name. The targets AP_AREA,
            // Type and Number, set by EAREA, ETYP and ENUM, are the names that the equipment tag
            // format added below refers to.
            section.Properties.Add("EAREA","AP_AREA");
            // A null target lists the key without a property name. EMULTI here, and PROJ_STAT,
            // TAG_CODE and KEYTAG further down, are added this way.
            section.Properties.Add("EMULTI",null);
            section.Properties.Add("COMMENT1","Comment");
            section.Properties.Add("EDESC","Description");
            section.Properties.Add("ETYP","Type");
            section.Properties.Add("ENUM","Number");
            section.Properties.Add("EWEIGHT","Weight");
            section.Properties.Add("ESPEC","EquipmentSpec");
            section.Properties.Add("MANUFACTR","Manufacturer");
            section.Properties.Add("MODEL","ModelNumber");
            // The pair TAG_NO to Tag recurs in the Equipment, PipeLineGroups, PipeLines,
            // HandValves and Instrumentation sections. It also appears in the ExtraProperties of
            // the Links classes Nozzle, Reducer, TieInSymbol and the special item class. The
            // nozzle and pipe line tag templates reference this Tag target on another object.
            section.Properties.Add("TAG_NO","Tag");
            // PROJ_STAT, TAG_CODE and KEYTAG, all with null targets, end the property lists of the
            // Equipment, PipeLineGroups, PipeLines and Instrumentation sections. Links and
            // Connectors keep only KEYTAG.
            section.Properties.Add("PROJ_STAT",null);
            section.Properties.Add("TAG_CODE",null);
            section.Properties.Add("KEYTAG",null);
            // Four annotation styles for this section. The first argument is the style name that
            // ClassDsc entries below pass as their fifth argument. The pump, vessel, drivers and
            // general equipment styles are each used by at least one class here.
            ads = new Section.AnnoDsc("AutoPlant Equipment Annotation", "xde_srv", "Equipment", false);
            section.AnnotationStyles.Add(ads);
            ads = new Section.AnnoDsc("AutoPlant Pump Annotation", "xde_pmp", "Pumps", false);
            section.AnnotationStyles.Add(ads);
            ads = new Section.AnnoDsc("AutoPlant Vessel Annotation", "xde_siz", "Tanks", false);
            section.AnnotationStyles.Add(ads);
            ads = new Section.AnnoDsc("AutoPlant Drivers Annotation", "xde_", "MechanicalDrivers", false);
            section.AnnotationStyles.Add(ads);
            // The only tag format in this section; every class below passes its name as the sixth
            // ClassDsc argument. Its placeholders name AP_AREA, Type and Number, the targets of
            // EAREA, ETYP and ENUM above, so renaming one of those targets means editing this
            // template too.
            tds = new Section.TagDsc("AutoPlant Equipment Tag", "Equipment", "#(TargetObject.AP_AREA^N)#(TargetObject.Type)-#(TargetObject.Number)");
            section.TagFormats.Add(tds);
            // ClassDsc takes these arguments throughout: class name, category, style name, a flag,
            // annotation style name and tag format name. An empty string stands where a class
            // gives no value. Each pump class fixes TAG_TYPE to AT_EQPMP and EINT1 to its own
            // code, so classes sharing a TAG_TYPE differ by EINT1 alone.
            cds = new Section.ClassDsc("HorizontalCentrifugalPump", "Pumps", "AutoPlant Horizontal Centrifugal Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PMPCENH");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("VerticalCentrifugalPump", "Pumps", "AutoPlant Vertical Centrifugal Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PMPCENV");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("DoubleSuctionPump", "Pumps", "AutoPlant Double Suction Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PMPCENDS");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("CentrifugalPump", "Pumps", "AutoPlant Centrifugal Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","CPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("VerticalPump", "Pumps", "AutoPlant Vertical Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PMPVERT");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("PositiveDisplacementPump", "Pumps", "AutoPlant Positive Displacement Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PMPPOSD");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TurbineDrivenPump", "Pumps", "AutoPlant Turbine Driven Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PMPTD");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("RotaryPump", "Pumps", "AutoPlant Rotary Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","RPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("DiaphragmPump", "Pumps", "AutoPlant Diaphragm Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","DPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("MeteringPump", "Pumps", "AutoPlant Metering Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","MPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("DrumPump", "Pumps", "AutoPlant Drum Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","DRPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ReciprocatingPump", "Pumps", "AutoPlant Reciprocating Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","RCPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("VacuumPump", "Pumps", "AutoPlant Vacuum Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","VPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("VerticalInlinePump", "Pumps", "AutoPlant Vertical Inline Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PMPNLN");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("InlinePump", "Pumps", "AutoPlant Inline Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","IPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("SumpPump", "Pumps", "AutoPlant Sump Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PMPSMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ScrewPump", "Pumps", "AutoPlant Screw Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","SPMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("WellPump", "Pumps", "AutoPlant Well Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","WPMP");
            section.Classes.Add(cds);
            // Blowers and compressors keep the pump TAG_TYPE and the Pump Annotation style while
            // using their own categories, Blowers and Compressors.
            cds = new Section.ClassDsc("CentrifugalBlower", "Blowers", "AutoPlant Centrifugal Blower Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","CBLW");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("RotaryBlower", "Blowers", "AutoPlant Rotary Blower Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","RBLW");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ReciprocatingCompressor", "Compressors", "AutoPlant Reciprocating Compressor Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","CMP1");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ReciprocatingCompressor2", "Compressors", "AutoPlant Reciprocating Compressor 2 Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","CMP2");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("CentrifugalCompressor", "Compressors", "AutoPlant Centrifugal Compressor Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","CCMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("PistonCompressor", "Compressors", "AutoPlant Piston Compressor Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","PCMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GeneralCompressor", "Compressors", "AutoPlant General Compressor Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","CMP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Expander", "MechanicalDrivers", "AutoPlant Expander Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            cds.ClassProperties.Add("EINT1","EXPDR");
            section.Classes.Add(cds);
            // General entries carry only TAG_TYPE and no EINT1 code. The same shape recurs for
            // GeneralDrum, GeneralVessel, GeneralTower, GeneralTank, GeneralHeatExchanger, Motor
            // and GeneralDriver.
            cds = new Section.ClassDsc("GeneralPump", "Pumps", "AutoPlant General Pump Style", false, "AutoPlant Pump Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQPMP");
            section.Classes.Add(cds);
            
            // Vessel classes all use the Vessel Annotation style but three TAG_TYPE values:
            // AT_EQDRM for drums and the sphere, AT_EQVES for stirred tanks and GeneralVessel, and
            // AT_EQTWR for towers.
            cds = new Section.ClassDsc("BulletDrum", "Tanks", "AutoPlant Bullet Drum Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRM");
            cds.ClassProperties.Add("EINT1","BULLET");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("DemisterDrum", "Tanks", "AutoPlant Demister Drum Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRM");
            cds.ClassProperties.Add("EINT1","DEMIST");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Sphere", "Tanks", "AutoPlant Sphere Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRM");
            cds.ClassProperties.Add("EINT1","SPHERE");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("BinDrum", "Tanks", "AutoPlant Bin Drum Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRM");
            cds.ClassProperties.Add("EINT1","BIN");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("HopperDrum", "Tanks", "AutoPlant Hopper Drum Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRM");
            cds.ClassProperties.Add("EINT1","HOPPER");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GeneralDrum", "Tanks", "AutoPlant General Drum Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRM");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("StirredTank", "Tanks", "AutoPlant Stirred Tank Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQVES");
            cds.ClassProperties.Add("EINT1","TANKS");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("StirredHeatTank", "Tanks", "AutoPlant Stirred Heat Tank Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQVES");
            cds.ClassProperties.Add("EINT1","TANKHS");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GeneralVessel", "Tanks", "AutoPlant General Vessel Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQVES");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TraysTower", "Tanks", "AutoPlant Trays Tower Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQTWR");
            cds.ClassProperties.Add("EINT1","TOWERT");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("PackedTower", "Tanks", "AutoPlant Packed Tower Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQTWR");
            cds.ClassProperties.Add("EINT1","TOWERP");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GeneralTower", "Tanks", "AutoPlant General Tower Style", false, "AutoPlant Vessel Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQTWR");
            section.Classes.Add(cds);
            // From here through the heat exchanger group, the classes use the general Equipment
            // Annotation style; storage tanks take AT_EQTNK.
            cds = new Section.ClassDsc("ConeRoofTank", "Tanks", "AutoPlant Cone Roof Tank Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQTNK");
            cds.ClassProperties.Add("EINT1","CRTANK");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("FloatingRoofTank", "Tanks", "AutoPlant Floating Roof Tank Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQTNK");
            cds.ClassProperties.Add("EINT1","FRTANK");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GeneralTank", "Tanks", "AutoPlant General Tank Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQTNK");
            section.Classes.Add(cds);
            // AT_EQEXC covers heat exchangers, the reboiler, the furnace and the cooling tower,
            // although their categories differ between HeatExchangers, Furnaces and Tanks.
            cds = new Section.ClassDsc("ShellTubeHeatExchanger", "HeatExchangers", "AutoPlant Shell Tube Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","EXST");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("DoublePipeExchanger", "HeatExchangers", "AutoPlant Double Pipe Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","EXDBL");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Reboiler", "Furnaces", "AutoPlant Reboiler Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","EXREB");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Furnace", "Furnaces", "AutoPlant Furnace Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","EXFUR");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("CoolingTower", "Tanks", "AutoPlant Cooling Tower Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","EXTWR");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AirCooledExchanger", "HeatExchangers", "AutoPlant Air Cooled Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","EXAIR");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AirCooledExchanger1", "HeatExchangers", "AutoPlant Air Cooled Heat Exchanger 1 Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","AC1");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AirCooledExchanger2", "HeatExchangers", "AutoPlant Air Cooled Heat Exchanger 2 Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","AC2");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AirCooledExchanger3", "HeatExchangers", "AutoPlant Air Cooled Heat Exchanger 3 Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","AC3");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TEMATypeE", "HeatExchangers", "AutoPlant TEMA Type E Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","TEMAE");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TEMATypeF", "HeatExchangers", "AutoPlant TEMA Type F Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","TEMAF");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TEMATypeG", "HeatExchangers", "AutoPlant TEMA Type G Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","TEMAG");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TEMATypeH", "HeatExchangers", "AutoPlant TEMA Type H Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","TEMAH");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TEMATypeJ", "HeatExchangers", "AutoPlant TEMA Type J Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","TEMAJ");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TEMATypeK", "HeatExchangers", "AutoPlant TEMA Type K Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","TEMAK");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("TEMATypeX", "HeatExchangers", "AutoPlant TEMA Type X Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            cds.ClassProperties.Add("EINT1","TEMAX");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GeneralHeatExchanger", "Tanks", "AutoPlant General Heat Exchanger Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQEXC");
            section.Classes.Add(cds);

            // Driver classes use the Drivers Annotation style. The two motor classes take AT_MOTOR
            // and the rest take AT_EQDRV.
            cds = new Section.ClassDsc("M-Motor", "MechanicalDrivers", "AutoPlant M-Motor Style", false, "AutoPlant Drivers Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_MOTOR");
            cds.ClassProperties.Add("EINT1","MOT");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Motor", "MechanicalDrivers", "AutoPlant Motor Style", false, "AutoPlant Drivers Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_MOTOR");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Turbine", "MechanicalDrivers", "AutoPlant Turbine Style", false, "AutoPlant Drivers Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRV");
            cds.ClassProperties.Add("EINT1","TURBIN");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Piston", "MechanicalDrivers", "AutoPlant Piston Style", false, "AutoPlant Drivers Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRV");
            cds.ClassProperties.Add("EINT1","PISTON");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Engine", "MechanicalDrivers", "AutoPlant Engine Style", false, "AutoPlant Drivers Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRV");
            cds.ClassProperties.Add("EINT1","ENGINE");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("T-Turbine", "MechanicalDrivers", "AutoPlant T-Turbine Style", false, "AutoPlant Drivers Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRV");
            cds.ClassProperties.Add("EINT1","TURB");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GeneralDriver", "MechanicalDrivers", "AutoPlant General Driver Style", false, "AutoPlant Drivers Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQDRV");
            section.Classes.Add(cds);
 
            // Filters, conveyors and miscellaneous equipment all share the TAG_TYPE AT_EQUIP and
            // the Equipment Annotation style, so EINT1 alone tells these classes apart.
            cds = new Section.ClassDsc("LeafFilter", "Filters", "AutoPlant Leaf Filter Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","FIL-LF");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("DrumFilter", "Filters", "AutoPlant Drum Filter Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","FIL-DM");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("CartridgeFilter", "Filters", "AutoPlant Cartridge Filter Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","FIL-CT");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ThickenerSeparator", "Filters", "AutoPlant Thickener Separator Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","THICK");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Baghouse", "Filters", "AutoPlant Baghouse Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","FIL-BG");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("BeltConveyor", "Conveyors", "AutoPlant Belt Conveyor Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","CONV");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ScrewConveyor", "Conveyors", "AutoPlant Screw Conveyor Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","SCREW");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("BucketElevator", "MiscellaneousEquipment", "AutoPlant Bucket Elevator Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","BELV");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("VibratingScreen", "MiscellaneousEquipment", "AutoPlant Vibrating Screen Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","SCRVIB");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Extruder", "MiscellaneousEquipment", "AutoPlant Extruder Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","EXTRUD");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Ejector", "MiscellaneousEquipment", "AutoPlant Ejector Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","EJECT");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Cyclone", "MiscellaneousEquipment", "AutoPlant Cyclone Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","CYCLN");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Mill", "MiscellaneousEquipment", "AutoPlant Mill Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","MILL");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("BallMill", "MiscellaneousEquipment", "AutoPlant Ball Mill Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","MILLBL");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("JawMill", "MiscellaneousEquipment", "AutoPlant Jaw Mill Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","MILLJW");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Roll Mill", "MiscellaneousEquipment", "AutoPlant Roll Mill Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_EQUIP");
            cds.ClassProperties.Add("EINT1","MILLRL");
            section.Classes.Add(cds);
            // Last class of the section and the only one here without TAG_TYPE. EINT1 goes into
            // ExtraProperties with a null value rather than into ClassProperties with a fixed
            // code. The final valve and instrument classes in their sections follow the same
            // pattern with VINT1 and IINT1.
            cds = new Section.ClassDsc("General Equipment", "Equipment", "AutoPlant General Equipment Style", false, "AutoPlant Equipment Annotation", "AutoPlant Equipment Tag");
            cds.ExtraProperties.Add("EINT1",null);
            section.Classes.Add(cds);

            // Second section. It shares the second constructor argument "PROC_LNK" with PipeLines
            // below but is registered under its own name, so the two are separate entries in
            // Sections.
            section = new Section("PipeLineGroups", "PROC_LNK");        
            mapping.Sections.Add(section.Name, section); 
            // LineNumber, Service and AP_AREA, the targets of PNUM, PSERV and PAREA, are the names
            // the process line tag template below uses.
            section.Properties.Add("PNUM","LineNumber");
            section.Properties.Add("PSZ_NOM","NominalSize");
            section.Properties.Add("PSPEC_NOM","NominalSpec");
            section.Properties.Add("PSERV","Service");
            section.Properties.Add("COMMENTS","Comment");
            section.Properties.Add("TAG_NO","Tag");
            section.Properties.Add("PAREA","AP_AREA");
            section.Properties.Add("FLUID_DESC","Description");
            section.Properties.Add("PROJ_STAT",null);
            section.Properties.Add("TAG_CODE",null);
            section.Properties.Add("KEYTAG",null);
            // The section's only class passes this format's name. Its placeholders read AP_AREA,
            // Service and LineNumber from TargetObject.
            tds = new Section.TagDsc("AutoPlant Process Line Tag", "PipeLineGroup", "#(TargetObject.AP_AREA^N)#(TargetObject.Service)#(TargetObject.LineNumber)");
            section.TagFormats.Add(tds);

            // The single class of this section has an empty category, style and annotation name.
            // Its name matches both the second TagDsc argument above and the PipeLineGroup prefix
            // in the pipe line tag template of the next section.
            cds = new Section.ClassDsc("PipeLineGroup", "", "", true, "", "AutoPlant Process Line Tag");
            section.Classes.Add(cds);

            section = new Section("PipeLines", "PROC_LNK");        
            mapping.Sections.Add(section.Name, section); 
            // Size and Spec, the targets of PSZ and PSPEC, feed the pipe line tag template below.
            // PSZ also maps to Size in HandValves and in the Links reducer class.
            section.Properties.Add("PSZ","Size");
            section.Properties.Add("PSPEC","Spec");
            section.Properties.Add("RUN_NAME","Description");
            section.Properties.Add("INSTYPE","InsulationType");
            section.Properties.Add("INSTHKNS","Insulation");
            section.Properties.Add("DESIGNPRESSPSIG","DesignPressure");
            section.Properties.Add("DESIGNTEMPF","DesignTemperature");
            section.Properties.Add("TAG_NO","Tag");
            section.Properties.Add("PROJ_STAT",null);
            section.Properties.Add("TAG_CODE",null);
            section.Properties.Add("KEYTAG",null);
            // Like the nozzle template in Links, its first placeholder refers to another object,
            // PipeLineGroup.Tag, rather than TargetObject. Size and Spec follow, with hyphens
            // between them in the template text.
            tds = new Section.TagDsc("AutoPlant Pipe Line Tag", "PipeLines", "#(PipeLineGroup.Tag)-#(TargetObject.Size)-#(TargetObject.Spec)");
            section.TagFormats.Add(tds);
            // Line classes have no annotation style and differ only in their fixed PINT1 code,
            // e.g. MAJOR for Primary and MINOR for Secondary.
            cds = new Section.ClassDsc("Primary", "PipeLines", "AutoPlant Primary Style", false, "", "AutoPlant Pipe Line Tag");
            cds.ClassProperties.Add("PINT1", "MAJOR");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Secondary", "PipeLines", "AutoPlant Secondary Style", false, "", "AutoPlant Pipe Line Tag");
            cds.ClassProperties.Add("PINT1", "MINOR");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ExistingPrimary", "PipeLines", "AutoPlant Existing Primary Style", false, "", "AutoPlant Pipe Line Tag");
            cds.ClassProperties.Add("PINT1", "EXISTMA");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ExistingSecondary", "PipeLines", "AutoPlant Existing Secondary Style", false, "", "AutoPlant Pipe Line Tag");
            cds.ClassProperties.Add("PINT1", "EXISTMI");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("NewPrimary", "PipeLines", "AutoPlant New Primary Style", false, "", "AutoPlant Pipe Line Tag");
            cds.ClassProperties.Add("PINT1", "NEWMAJ");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("NewSecondary", "PipeLines", "AutoPlant New Secondary Style", false, "", "AutoPlant Pipe Line Tag");
            cds.ClassProperties.Add("PINT1", "NEWMIN");
            section.Classes.Add(cds);
            // Last line class, with no PINT1 value, following the six coded ones above.
            cds = new Section.ClassDsc("AutoPlant Pipe Line", "PipeLines", "AutoPlant Pipe Line Style", false, "", "AutoPlant Pipe Line Tag");
            section.Classes.Add(cds);
            


            // Fourth section, for hand valves, with "VAL_LNK" and no SkipPartWithoutAttributes
            // setting.
            section = new Section("HandValves", "VAL_LNK");        
            mapping.Sections.Add(section.Name, section); 
            // VSIZE here and PSZ at the end of this list both name Size as their target. AP_AREA
            // is again a target, although the valve tag template below does not reference it.
            section.Properties.Add("VAREA","AP_AREA");
            section.Properties.Add("VCODE","Code");
            section.Properties.Add("VSIZE","Size");
            section.Properties.Add("VMULTI",null);
            section.Properties.Add("VTYP","Type");
            section.Properties.Add("VCLASS","ValveCode");
            section.Properties.Add("VNUM","Number");
            section.Properties.Add("MANUFACTR","Manufacturer");
            section.Properties.Add("MODEL","ModelNumber");
            section.Properties.Add("TAG_NO","Tag");
            section.Properties.Add("PROJ_STAT",null);
            section.Properties.Add("TAG_CODE",null);
            section.Properties.Add("KEYTAG",null);
            section.Properties.Add("PSZ","Size");
            // Two annotation styles; the relief valve one is the only style here with a true last
            // argument. An identical AnnoDsc is built again for the Instrumentation section, so
            // each section gets its own object.
            ads = new Section.AnnoDsc("AutoPlant HandValve Annotation", "xdhv", "HandValves", false);
            section.AnnotationStyles.Add(ads);
            ads = new Section.AnnoDsc("AutoPlant Relief Valve Annotation", "xdpsv", "ReliefValves", true);
            section.AnnotationStyles.Add(ads);
            // The placeholders Type and Number are the targets of VTYP and VNUM. Every class in
            // this section names this tag format.
            tds = new Section.TagDsc("AutoPlant HandValve Tag", "HandValves", "#(TargetObject.Type)-#(TargetObject.Number)");
            section.TagFormats.Add(tds);
            // The relief valve class fixes VCODE, a key the section also maps to Code, to PSV. The
            // rupture disk and the hand valve classes below fix VINT1 instead.
            cds = new Section.ClassDsc("AutoPlant Relief Valve", "ReliefValves", "AutoPlant Relief Valve Style", false, "AutoPlant Relief Valve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VCODE", "PSV");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("RuptureDisk", "ReliefValves", "AutoPlant Rupture Disk Style", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "RUPD");
            section.Classes.Add(cds);
            // Hand valve classes leave category and style empty, pass true as the flag and use the
            // HandValve annotation style. Several of these names reappear in Instrumentation as
            // control valves with different keys and codes. For example, BallValve has VINT1
            // "BALL,CBALL" here but IINT1 "CBALL" there.
            cds = new Section.ClassDsc("ButterflyValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "BFLY");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GateValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            // A single string holding two comma-separated codes. The same convention appears in
            // FourWayValve and in the block and layer name lists of later sections.
            cds.ClassProperties.Add("VINT1", "GATE,CGATE");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("BallValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "BALL,CBALL");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GlobeValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "GLOBE");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("CheckValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "SCHK");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AngleValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "OANG");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("PlugValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "PLUG");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ThreeWayValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "3WAY");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("FourWayValve", "", "", true, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ClassProperties.Add("VINT1", "4WAY,4BALL,4BFLY,4GATE");
            section.Classes.Add(cds);
            // Closing valve class, with the HandValves category and style. Its name also appears
            // in Instrumentation, where it carries TAG_TYPE AT_CVALVE instead of an open VINT1.
            cds = new Section.ClassDsc("AutoPlant Valve", "HandValves", "AutoPlant HandValve Style", false, "AutoPlant HandValve Annotation", "AutoPlant HandValve Tag");
            cds.ExtraProperties.Add("VINT1", null);
            section.Classes.Add(cds);
           

            
            // Links section, with "PID_LNK" and the skip flag set. Its section property list holds
            // only KEYTAG; the other fields of each linked item are given per class through
            // ExtraProperties.
            section = new Section("Links", "PID_LNK");
            section.SkipPartWithoutAttributes = true;
            mapping.Sections.Add(section.Name, section); 
            section.Properties.Add("KEYTAG",null);
            ads = new Section.AnnoDsc("AutoPlant Reducer Annotation", "xdhv", "AutoPlant Reducer", false);
            section.AnnotationStyles.Add(ads);
            // Three tag formats for three classes. The nozzle template reads Tag from Equipment
            // rather than from TargetObject. It reads Code from the nozzle itself, the target of
            // NCODE in the Nozzle class below.
            tds = new Section.TagDsc("AutoPlant Nozzle Tag", "AutoPlant Nozzle", "#(Equipment.Tag)-N#(TargetObject.Code^N)");
            section.TagFormats.Add(tds);
            // TieInNumber, Type and AP_AREA here are the targets of TNUM, TTYP and TAREA in the
            // TieInSymbol class.
            tds = new Section.TagDsc("AutoPlant TieIn Tag", "AutoPlant TieIn", "#(TargetObject.AP_AREA^N)#(TargetObject.Type)-#(TargetObject.TieInNumber)");
            section.TagFormats.Add(tds);
            // AP_AREA, Type and Number match SAREA, STYP and SNUM in the special item class.
            tds = new Section.TagDsc("AutoPlant Special Item Tag", "AutoPlant Special Item", "#(TargetObject.AP_AREA^N)#(TargetObject.Type)-#(TargetObject.Number)");
            section.TagFormats.Add(tds);
            // Nozzle fixes TAG_TYPE and lists its own property pairs in ExtraProperties, including
            // null-valued NDIRECT, PDIRECT, PROJ_STAT and TAG_CODE.
            cds = new Section.ClassDsc("Nozzle", "Nozzles", "AutoPlant Nozzle Style", false, "", "AutoPlant Nozzle Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_PID_NOZZLE");
            cds.ExtraProperties.Add("NTYP","Type");
            cds.ExtraProperties.Add("NNUM","Number");
            cds.ExtraProperties.Add("NCODE","Code");
            cds.ExtraProperties.Add("NDECS","Description");
            cds.ExtraProperties.Add("NDIRECT",null);
            cds.ExtraProperties.Add("PDIRECT",null);
            cds.ExtraProperties.Add("TAG_NO","Tag");
            cds.ExtraProperties.Add("PROJ_STAT",null);
            cds.ExtraProperties.Add("TAG_CODE",null);
            section.Classes.Add(cds);
            // Reducer has neither an annotation name nor a tag format name. The same class name,
            // category and style appear again in the Blocks section, where the class is identified
            // by DWG_BLOCK_NAME instead of TAG_TYPE.
            cds = new Section.ClassDsc("Reducer", "Reducers", "AutoPlant Reducer Style", false, "", "");
            cds.ClassProperties.Add("TAG_TYPE","AT_PID_REDUCER");
            cds.ExtraProperties.Add("TAG_NO","Tag");
            cds.ExtraProperties.Add("PSZ","Size");
            cds.ExtraProperties.Add("MODEL","ModelNumber");
            section.Classes.Add(cds);
            // TieInSymbol is the first class marked IsBubble. Every class given IsBubble in this
            // method also passes true as the fourth ClassDsc argument.
            cds = new Section.ClassDsc("TieInSymbol", "NonEngineeringItems", "AutoPlant TieIn Style", true, "", "AutoPlant TieIn Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_TIEIN");
            cds.ExtraProperties.Add("COMMENTS","Comment");
            cds.ExtraProperties.Add("TTYP","Type");
            cds.ExtraProperties.Add("TNUM","TieInNumber");
            cds.ExtraProperties.Add("TAREA","AP_AREA");
            cds.ExtraProperties.Add("TAG_NO","Tag");
            cds.ExtraProperties.Add("PROJ_STAT",null);
            cds.ExtraProperties.Add("TAG_CODE",null);
            section.Classes.Add(cds);
            // Special item class, another bubble, whose tag draws on the SAREA, STYP and SNUM
            // targets. Its MANUFACT and MODEL_NO keys target Manufacturer and ModelNumber, which
            // Equipment and HandValves reach through MANUFACTR and MODEL.
            cds = new Section.ClassDsc("AutoPlant Special Item", "PipingSpecialtyItems", "AutoPlant Special Item Style", true, "", "AutoPlant Special Item Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_SPEC_ITEM");
            cds.ExtraProperties.Add("DESCRIPT","Description");
            cds.ExtraProperties.Add("MANUFACT","Manufacturer");
            cds.ExtraProperties.Add("MODEL_NO","ModelNumber");
            cds.ExtraProperties.Add("SINT1",null);
            cds.ExtraProperties.Add("SAREA","AP_AREA");
            cds.ExtraProperties.Add("SNUM","Number");
            cds.ExtraProperties.Add("STYP","Type");
            cds.ExtraProperties.Add("TAG_NO","Tag");
            cds.ExtraProperties.Add("PROJ_STAT",null);
            cds.ExtraProperties.Add("TAG_CODE",null);
            section.Classes.Add(cds);
            // Instrumentation section, with "INST_LNK" and the skip flag set, as in Equipment and
            // Links.
            section = new Section("Instrumentation", "INST_LNK");
            section.SkipPartWithoutAttributes = true;           
            mapping.Sections.Add(section.Name, section);
            // AP_AREA, Type and Number, the targets of IAREA, ITYP and INUM, feed the instrument
            // tag template. ILOC_PID, SERVICE, IMULTI and IDIV are listed with null targets.
            section.Properties.Add("DESCRIPT","Description");
            section.Properties.Add("IAREA","AP_AREA");
            section.Properties.Add("ITYP","Type");
            section.Properties.Add("INUM","Number");
            section.Properties.Add("LOC_CODE","Location");
            section.Properties.Add("ILOC_PID",null);
            section.Properties.Add("SERVICE",null);
            section.Properties.Add("IMULTI",null);
            section.Properties.Add("IDIV",null);
            section.Properties.Add("TAG_NO","Tag");
            section.Properties.Add("PROJ_STAT",null);
            section.Properties.Add("TAG_CODE",null);
            section.Properties.Add("KEYTAG",null);
            // The first two styles share the name Instrument Annotation and the Instrumentation
            // category, differing only in the second argument. The closing instrument class refers
            // to that shared name.
            ads = new Section.AnnoDsc("AutoPlant Instrument Annotation", "xdin_", "Instrumentation", false);
            section.AnnotationStyles.Add(ads);
            ads = new Section.AnnoDsc("AutoPlant Instrument Annotation", "xdin3_", "Instrumentation", false);
            section.AnnotationStyles.Add(ads);
            // Control valve and relief valve styles, both with true as the last argument; the
            // relief one repeats the HandValves entry.
            ads = new Section.AnnoDsc("AutoPlant Control Valve Annotation", "xdcv", "ControlValve", true);
            section.AnnotationStyles.Add(ads);
            ads = new Section.AnnoDsc("AutoPlant Relief Valve Annotation", "xdpsv", "ReliefValves", true);
            section.AnnotationStyles.Add(ads);

            // Shared by every class in this section.
            tds = new Section.TagDsc("AutoPlant Instrument Tag", "Instrumentation", "#(TargetObject.AP_AREA^N)#(TargetObject.Type)-#(TargetObject.Number)");
            section.TagFormats.Add(tds);
            // Control valve variants fix TAG_TYPE to AT_CVALVE and IINT1 to one or two
            // comma-separated codes, and pass no annotation style. ControlValve further down is
            // the one AT_CVALVE class that names an annotation style.
            cds = new Section.ClassDsc("AngleValve", "", "", true, "", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_CVALVE");
            cds.ClassProperties.Add("IINT1","CANG,COANG");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("BallValve", "", "", true, "", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_CVALVE");
            cds.ClassProperties.Add("IINT1","CBALL");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ButterflyValve", "", "", true, "", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_CVALVE");
            cds.ClassProperties.Add("IINT1","CBFLY,CGABFLY");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GateValve", "", "", true, "", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_CVALVE");
            cds.ClassProperties.Add("IINT1","CGATE,CBFGATE");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("GlobeValve", "", "", true, "", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_CVALVE");
            cds.ClassProperties.Add("IINT1","CBFGLOBE");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ThreeWayValve", "", "", true, "", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_CVALVE");
            cds.ClassProperties.Add("IINT1","C3WAY,CO3WAY");
            section.Classes.Add(cds);
            // TAG_TYPE AT_CVALVE with no IINT1; this class reuses the HandValves category and
            // style strings.
            cds = new Section.ClassDsc("AutoPlant Valve", "HandValves", "AutoPlant HandValve Style", false, "", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_CVALVE");
            section.Classes.Add(cds);
            // ControlValve has an empty style name but does have a category and an annotation
            // style. FAIL_MODE maps to Failure here and again on the relief valve instrument
            // class.
            cds = new Section.ClassDsc("ControlValve", "InlineInstruments", "", true, "AutoPlant Control Valve Annotation", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_CVALVE");
            cds.ExtraProperties.Add("FAIL_MODE","Failure");
            section.Classes.Add(cds);
            // The only class with TAG_TYPE AT_PSV; it uses the Relief Valve Annotation style
            // defined above in this section.
            cds = new Section.ClassDsc("AutoPlant Relief Valve Instrument", "ReliefValves", "AutoPlant Relief Valve Instrument Style", false, "AutoPlant Relief Valve Annotation", "AutoPlant Instrument Tag");
            cds.ClassProperties.Add("TAG_TYPE","AT_PSV");
            cds.ExtraProperties.Add("FAIL_MODE","Failure");
            section.Classes.Add(cds);
            // Inline instrument bubbles: Orifice has only TAG_TYPE AT_INST_ORF, while Magnetic and
            // Vortex share AT_INST_FLO and differ by IINT1.
            cds = new Section.ClassDsc("Orifice", "InlineInstruments", "AutoPlant Orifice Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_ORF");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Magnetic", "InlineInstruments", "AutoPlant Magnetic Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_FLO");
            cds.ClassProperties.Add("IINT1","MAG");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Vortex", "InlineInstruments", "AutoPlant Vortex Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_FLO");
            cds.ClassProperties.Add("IINT1","VORTEX");
            section.Classes.Add(cds);
            // Six general instrument symbols share TAG_TYPE AT_INST_ and the
            // GeneralInstrumentSymbols category and are told apart by IINT1 codes. All six are
            // bubbles with no annotation style.
            cds = new Section.ClassDsc("AutoPlant BUB", "GeneralInstrumentSymbols", "AutoPlant BUB Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_");
            cds.ClassProperties.Add("IINT1","ISABUB");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AutoPlant DCA", "GeneralInstrumentSymbols", "AutoPlant DCA Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_");
            cds.ClassProperties.Add("IINT1","ISADCA");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AutoPlant DCD", "GeneralInstrumentSymbols", "AutoPlant DCD Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_");
            cds.ClassProperties.Add("IINT1","ISADCD");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AutoPlant HEX", "GeneralInstrumentSymbols", "AutoPlant HEX Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_");
            cds.ClassProperties.Add("IINT1","ISAHEX");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AutoPlant LT", "GeneralInstrumentSymbols", "AutoPlant LT Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_");
            cds.ClassProperties.Add("IINT1","ISALT");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("AutoPlant PAT", "GeneralInstrumentSymbols", "AutoPlant PAT Style", true, "", "AutoPlant Instrument Tag");
            cds.IsBubble = true;
            cds.ClassProperties.Add("TAG_TYPE","AT_INST_");
            cds.ClassProperties.Add("IINT1","ISAPAT");
            section.Classes.Add(cds);
            // Closing instrument class, with the Instrumentation category and the shared
            // Instrument Annotation name. It has IINT1 as an open ExtraProperties entry, matching
            // the shape of General Equipment and the final HandValves class.
            cds = new Section.ClassDsc("AutoPlant Instrument", "Instrumentation", "AutoPlant Instrument Style", false, "AutoPlant Instrument Annotation", "AutoPlant Instrument Tag");
            cds.ExtraProperties.Add("IINT1", null);
            section.Classes.Add(cds);
            // Connectors section with "PID_TLNK". NOTE and NOTES both map to Comment, so either
            // key names the same target.
            section = new Section("Connectors", "PID_TLNK");
            mapping.Sections.Add(section.Name, section); 
            section.Properties.Add("NOTE","Comment");
            section.Properties.Add("NOTES","Comment");
            section.Properties.Add("MDOC_NAME","DocName");
            section.Properties.Add("FLOW_DIR","FlowDirection");
            section.Properties.Add("KEYTAG",null);
            // One annotation style and one class; OffPageConnector passes an empty tag format
            // name.
            ads = new Section.AnnoDsc("AutoPlant Offpage Annotation", "xto_frm4", "OffPageConnector", false);
            section.AnnotationStyles.Add(ads);
            cds = new Section.ClassDsc("OffPageConnector", "", "", true, "AutoPlant Offpage Annotation", "");
            section.Classes.Add(cds);
            // Actuators is the first of four sections built with a null second argument. These
            // sections add no properties, styles or tag formats, and each of their classes carries
            // a fixed DWG_BLOCK_NAME or DWG_LAYER_NAME value.
            section = new Section("Actuators", null);
            mapping.Sections.Add(section.Name, section);
            // Block names are plain strings and may contain spaces, as "Hand Wheel" does here.
            cds = new Section.ClassDsc("ManualOperator", "", "", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "Hand Wheel");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Diaphragm", "", "", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "D-SPR-1");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("RotaryMotor", "", "", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "M-ROT-6");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("CylinderOrPiston", "", "", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "C-SNG-8");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("PressureReducingRegulator", "", "", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "FRWD-10");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("BackPressureRegulator", "", "", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "BACK-13");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Solenoid", "", "", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "SOL-17");
            section.Classes.Add(cds);
            // The only actuator with a category, a style name and a false flag; the others leave
            // category and style empty and pass true.
            cds = new Section.ClassDsc("ReliefValveActuator", "Actuators", "AutoPlant Relief Valve Actuator Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "RV");
            section.Classes.Add(cds);
            
            // This section is named Blocks but lives in Sections. The mapping's separate Blocks
            // collection is filled at the end of the method with BlockProperties entries.
            section = new Section("Blocks", null);
            mapping.Sections.Add(section.Name, section);
            cds = new Section.ClassDsc("Flange", "PipingFittings", "AutoPlant Flange Style", false, "", "");
            // Comma-separated block names in one string, here two. Gap below lists three, one of
            // which, Brk1New, is also a key in the Blocks collection.
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "flange,pflange");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("SprayNozzle", "PipingSpecialtyItems", "AutoPlant Spray Nozzle Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "spray");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("SpacerWithFlanges", "PipingFittings", "AutoPlant SpacerWithFlanges Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "blind-o");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("OpenFigure8BlindWithFlanges", "PipingFittings", "AutoPlant OpenFigure8BlindWithFlanges Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "8blind-o");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("HoseConnection", "PipingFittings", "AutoPlant HoseConnection Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "hoze");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Cap", "PipingFittings", "AutoPlant Cap Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "pcap,m5");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ChemicalSeal", "PipingFittings", "AutoPlant ChemicalSeal Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "ch-seal");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("YTypeStrainer", "PipingFittings", "AutoPlant YTypeStrainer Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "ystrva");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("PipeInsulated", "PipingSpecialtyItems", "AutoPlant Pipe Insulation Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "pinsE");
            section.Classes.Add(cds);
            // Gap, SegmentBreaker and OpenDrainNoPID are the classes in this section with true as
            // the flag.
            cds = new Section.ClassDsc("Gap", "NonEngineeringItems", "AutoPlant Gap Style", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "totext,Brk1New,Brk2New");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("SegmentBreaker", "LineBreakers", "AutoPlant Line Breaker Style", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "lnbrk");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("OpenDrainNoPID", "NonEngineeringItems", "AutoPlant Drain Style", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "drain");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Reducer", "Reducers", "AutoPlant Reducer Style", false, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "reducer");
            section.Classes.Add(cds);

          
            // SignalLines identifies classes by lists of DWG_LAYER_NAME values rather than block
            // names. Every class here passes true as the flag and has no annotation or tag format.
            section = new Section("SignalLines", null);
            mapping.Sections.Add(section.Name, section);
            cds = new Section.ClassDsc("CapillaryTube", "SignalLines", "AutoPlant Capillary Tube Style", true, "", "");
            cds.ClassProperties.Add("DWG_LAYER_NAME", "D-INST-CPLY,I-INST-CPLY");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Electrical", "SignalLines", "AutoPlant Electrical Style", true, "", "");
            cds.ClassProperties.Add("DWG_LAYER_NAME", "D-INST-ELEC,I-INST-ELEC,inst-l2");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("ElectromagneticSignal", "SignalLines", "AutoPlant ElectromagneticSignal Style", true, "", "");
            cds.ClassProperties.Add("DWG_LAYER_NAME", "D-INST-ESON,I-INST-ESON");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Hydraulic", "SignalLines", "AutoPlant Hydraulic Style", true, "", "");
            cds.ClassProperties.Add("DWG_LAYER_NAME", "D-INST-HYDR,I-INST-HYDR");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("MechanicalLink", "SignalLines", "AutoPlant MechanicalLink Style", true, "", "");
            cds.ClassProperties.Add("DWG_LAYER_NAME", "D-INST-MECH,I-INST-MECH");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Pneumatic", "SignalLines", "AutoPlant Pneumatic Style", true, "", "");
            cds.ClassProperties.Add("DWG_LAYER_NAME", "D-INST-PNEU,I-INST-PNEU");
            section.Classes.Add(cds);
            cds = new Section.ClassDsc("Software", "SignalLines", "AutoPlant Software Style", true, "", "");
            cds.ClassProperties.Add("DWG_LAYER_NAME", "D-INST-SOFT,I-INST-SOFT,inst-l3");
            section.Classes.Add(cds);
            // Tubing is the only class here with a second class property, DWG_OBJECT_CLASS,
            // alongside its two layer names.
            cds = new Section.ClassDsc("Tubing", "SignalLines", "AutoPlant Tubing Style", true, "", "");
            cds.ClassProperties.Add("DWG_LAYER_NAME", "inst-l1,inst");
            cds.ClassProperties.Add("DWG_OBJECT_CLASS","AcDbLine");
            section.Classes.Add(cds);
            // Last section: one class with two comma-separated block names.
            section = new Section("FlowArrows", null);
            mapping.Sections.Add(section.Name, section);
            cds = new Section.ClassDsc("FlowArrow", "NonEngineeringItems", "Flow Arrow Style", true, "", "");
            cds.ClassProperties.Add("DWG_BLOCK_NAME", "arrow1-c,inst-ar");
            section.Classes.Add(cds);
            // Filled after all sections. Each key equals the first BlockProperties argument; the
            // second argument is 45 for o2way and 90 for o3way and Brk1New.
            mapping.Blocks.Add("o2way", new BlockProperties("o2way", 45));
            mapping.Blocks.Add("o3way", new BlockProperties("o3way", 90));
            mapping.Blocks.Add("Brk1New", new BlockProperties("Brk1New", 90));
            // Nothing is written to disk here; a caller that wants a file from this default passes
            // the result to Serialize.
            return mapping;
        }


     

    
    }
}
