/*
 * Carries spec and catalog events: SpecAndCatalog_EventArgs pairs an SnCEventType with a payload
 * typed as RootEventArgsData, and each payload class below holds one shape of data. A handler
 * reads EventType and casts Data to the subclass it expects. The constructors store their
 * arguments as given, with no null checks and no copying, so any collection, array or dictionary
 * passed in stays shared with the caller. ResolveUnavailableData does not derive from
 * RootEventArgsData, so it cannot be carried in Data.
 */
using Autodesk.ProcessPower.CatalogLookupBase;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using Autodesk.ProcessPower.PartsRepository;
using System.Windows.Controls;
using Autodesk.ProcessPower.CatGUIHelper;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Both EventType and Data can be replaced after construction through their setters, so a
    /// handler can change what later handlers see.
    /// </summary>
    public class SpecAndCatalog_EventArgs:EventArgs
    {
        /// <summary>
        /// Typed as the common base class, so every payload below except ResolveUnavailableData
        /// fits here; it is null if the sender passes null.
        /// </summary>
        private RootEventArgsData m_Data;

        public RootEventArgsData Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        private SnCEventType m_EventType;

        public SnCEventType EventType
        {
            get { return m_EventType; }
            set { m_EventType = value; }
        }

        /// <summary>
        /// Calls the parameterless EventArgs constructor and stores both arguments unchanged.
        /// </summary>
        public SpecAndCatalog_EventArgs(SnCEventType EventType,RootEventArgsData Data):base()
        {
            m_EventType = EventType;
            m_Data = Data;
        }

    }

    /// <summary>
    /// Has no members; its only use in these types is as the common type of
    /// SpecAndCatalog_EventArgs.Data.
    /// </summary>
    public class RootEventArgsData
    {
        public RootEventArgsData()
        {
        }
    }

    /// <summary>
    /// Wraps one string, exposed through a property named String.
    /// </summary>
    public class StringData : RootEventArgsData
    {
        private string m_StringData;

        public string String
        {
            get { return m_StringData; }
            set { m_StringData = value; }
        }

        public StringData(string StringData)
        {
            m_StringData = StringData;
        }
    }


    /// <summary>
    /// The field starts as an empty collection, but the constructor overwrites it with its
    /// argument, so a null argument leaves Data null. The caller's collection instance is kept, so
    /// later edits through Data are seen by the caller.
    /// </summary>
    public class StringCollectionData : RootEventArgsData
    {
        private StringCollection m_Data = new StringCollection();

        public StringCollection Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }


        public StringCollectionData(StringCollection Data)
        {
            m_Data = Data;
        }
    }


    /// <summary>
    /// Wraps one boolean, exposed as Flag.
    /// </summary>
    public class BooleanData : RootEventArgsData
    {
        private bool m_bFlag;

        public bool Flag
        {
            get { return m_bFlag; }
            set { m_bFlag = value; }
        }

        public BooleanData(bool bFlag)
        {
            m_bFlag = bFlag;
        }
    }

    /// <summary>
    /// Wraps one int, exposed as Int.
    /// </summary>
    public class IntData : RootEventArgsData
    {
        private int m_value;

        public int Int
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public IntData(int intValue)
        {
            m_value = intValue;
        }
    }



    /// <summary>
    /// Has the same shape as BooleanData, but the flag is named Minimize.
    /// </summary>
    public class ChevronData : RootEventArgsData
    {
        private bool m_Minimize;

        public bool Minimize
        {
            get { return m_Minimize; }
            set { m_Minimize = value; }
        }

        public ChevronData(bool bMinimize)
        {
            m_Minimize = bMinimize;
        }
    }

    /// <summary>
    /// Wraps one SpecSheetEditorRow reference.
    /// </summary>
    public class SpecSheetEditorRowData : RootEventArgsData
    {
        private SpecSheetEditorRow m_SpecSheetEditorRow;

        public SpecSheetEditorRow Row
        {
            get { return m_SpecSheetEditorRow; }
            set { m_SpecSheetEditorRow = value; }
        }

        public SpecSheetEditorRowData(SpecSheetEditorRow Row)
        {
            m_SpecSheetEditorRow = Row;
        }
    }

    /// <summary>
    /// Keeps the array reference passed in; neither the array nor its rows are copied here.
    /// </summary>
    public class SpecSheetEditorRowsCopyData : RootEventArgsData
    {
        private SpecSheetEditorRow[] m_SpecSheetEditorRow;

        public SpecSheetEditorRow[] Rows
        {
            get { return m_SpecSheetEditorRow; }
            set { m_SpecSheetEditorRow = value; }
        }

        public SpecSheetEditorRowsCopyData(SpecSheetEditorRow[] rows)
        {
            m_SpecSheetEditorRow = rows;
        }
    }

    /// <summary>
    /// Holds an untyped ArrayList, so receivers must cast each element themselves.
    /// </summary>
    public class BranchSymbolRowData : RootEventArgsData
    {
        private ArrayList m_BranchSymbolRows;

        public ArrayList BranchSymbolRows
        {
            get { return m_BranchSymbolRows; }
            set{  m_BranchSymbolRows=value;}
        }

        public BranchSymbolRowData(ArrayList Rows)
        {
            m_BranchSymbolRows = Rows;
        }
    }

    /// <summary>
    /// Read-only after construction: Type says how the untyped Data object is to be read.
    /// </summary>
    public class BranchTableCellEditedData : RootEventArgsData
    {
        private BranchTableCellEditedType m_type;
        public BranchTableCellEditedType Type
        {
            get { return m_type; }
        }

        private object m_data;
        public object Data
        {
            get { return m_data; }
        }

        public BranchTableCellEditedData(BranchTableCellEditedType type, object data)
        {
            m_type = type;
            m_data = data;
        }
    }

    /// <summary>
    /// Read-only pair of a Type and a type name, both fixed by the constructor.
    /// </summary>
    public class AdvancedEditTableData : RootEventArgsData
    {
        private Type m_dataType;
        private string m_typeName;
        public AdvancedEditTableData(Type dataType,string typeName)
        {
            m_dataType = dataType;
            m_typeName = typeName;
        }
        public Type Type
        {
            get { return m_dataType;}
        }
        public string TypeName
        {
            get { return m_typeName; }
        }
    }
  
    /// <summary>
    /// Pairs replacement text with the TextBox cells it applies to.
    /// </summary>
    public class ResolveUnavailableData
    {
        public string NewText
        {
            get;
            set;
        }
        public List<TextBox> UnavailableCells
        {
            get;
            set;
        }
        public ResolveUnavailableData(string text,List<TextBox> cellList)
        {
            NewText = text;
            UnavailableCells = cellList;
        }

    }
    /// <summary>
    /// Pairs a string with an arbitrary object. The string field defaults to empty, but the
    /// constructor overwrites it, so passing null leaves US null.
    /// </summary>
    public class ObjectData : RootEventArgsData
    {
        private string m_UtilString=string.Empty;
        public string US
        {
            get { return m_UtilString; }
            set { m_UtilString=value;}
        }

        private object m_Object;
        public object O
        {
            get { return m_Object; }
            set { m_Object = value; }
        }

        public ObjectData(string US, object O)
        {
            m_UtilString = US;
            m_Object = O;
        }
    }

    /// <summary>
    /// The constructor takes the parts list first and the path second. It overwrites both field
    /// initializers, so null arguments stay null.
    /// </summary>
    public class CatalogPartsData : RootEventArgsData
    {
        private string m_CatalogPath=string.Empty;

        public string CatalogPath
        {
            get { return m_CatalogPath; }
            set { m_CatalogPath = value; }
        }
        private List<Part> m_PartsList=new List<Part>();

        public List<Part> PartsList
        {
            get { return m_PartsList; }
            set { m_PartsList = value; }
        }
        public CatalogPartsData(List<Part> PartsList, string CatalogPath)
        { 
            m_PartsList=PartsList;
            m_CatalogPath=CatalogPath;
        }
    }

    /// <summary>
    /// Pairs an include flag with a string-to-string property dictionary, both stored as given.
    /// </summary>
    public class IncludePropertiesData : RootEventArgsData
    {
        private bool m_bIncludeProperties;

        public bool IncludeProperties
        {
            get { return m_bIncludeProperties; }
            set { m_bIncludeProperties = value; }
        }

        private Dictionary<string, string> m_PropertiesDict;

        public Dictionary<string, string> PropertiesDict
        {
            get { return m_PropertiesDict; }
            set { m_PropertiesDict = value; }
        }

        public IncludePropertiesData(bool bInclude, Dictionary<string, string> PropertiesDict)
        {
            m_bIncludeProperties = bInclude;
            m_PropertiesDict = PropertiesDict;
        }
    }

    /// <summary>
    /// Because dictionary keys are unique, it holds at most one filter string per FilterType.
    /// </summary>
    public class FilterData : RootEventArgsData
    {
        private Dictionary<FilterType, string> m_FilterDict;

        public Dictionary<FilterType, string> FilterDict
        {
            get { return m_FilterDict; }
            set { m_FilterDict = value; }
        }

        public FilterData(Dictionary<FilterType, string> FilterDict)
        {
            m_FilterDict = FilterDict;
        }
    }

    /// <summary>
    /// Read-only holder for one Part.
    /// </summary>
    public class PartData : RootEventArgsData
    {
        private Part m_part;

        public Part Part
        {
            get { return m_part; }
        }

        public PartData(Part part)
        {
            m_part = part;
        }
    }

    /// <summary>
    /// The one-argument constructor leaves UtilString as an empty string; the two-argument form
    /// takes the string first.
    /// </summary>
    public class ArrayListData : RootEventArgsData
    {
        private string m_UtilString = string.Empty;

        public string UtilString
        {
            get { return m_UtilString; }
            set { m_UtilString = value; }
        }

        private ArrayList m_ArrayList;

        public ArrayList ArrayListOfObjects
        {
            get { return m_ArrayList; }
            set { m_ArrayList = value; }
        }

        public ArrayListData(ArrayList ArrayListOfObjects)
        {
            m_ArrayList = ArrayListOfObjects;
        }


        public ArrayListData(string UtilString, ArrayList ArrayListOfObjects)
        {
            m_UtilString = UtilString;
            m_ArrayList = ArrayListOfObjects;
        }

    }

    /// <summary>
    /// The two-list constructor leaves UtilString empty. The three-argument form takes the string
    /// last, which is the opposite order to ArrayListData.
    /// </summary>
    public class DoubleArrayListData : RootEventArgsData
    {
        private string m_UtilString = string.Empty;

        public string UtilString
        {
            get { return m_UtilString; }
            set { m_UtilString = value; }
        }

        private ArrayList m_ArrayList1;

        public ArrayList ArrayList1
        {
            get { return m_ArrayList1; }
            set { m_ArrayList1 = value; }
        }

        private ArrayList m_ArrayList2;

        public ArrayList ArrayList2
        {
            get { return m_ArrayList2; }
            set { m_ArrayList2 = value; }
        }


        public DoubleArrayListData(ArrayList ArrayList1, ArrayList ArrayList2)
        {
            m_ArrayList1 = ArrayList1;
            m_ArrayList2 = ArrayList2;
        }

        public DoubleArrayListData(ArrayList ArrayList1, ArrayList ArrayList2,string UtilString)
        {
            m_ArrayList1 = ArrayList1;
            m_ArrayList2 = ArrayList2;
            m_UtilString = UtilString;
        }

    }



    /// <summary>
    /// Holds the old and new row of an update together with the IsSize flag; all three stay
    /// settable.
    /// </summary>
    public class ColunmFilterSourceUpdateData : RootEventArgsData
    {
        public CatalogPartRowGeneral OldRow { get; set; }
        public CatalogPartRowGeneral NewRow { get; set; }
        public bool IsSize { get; set; }

        public ColunmFilterSourceUpdateData(CatalogPartRowGeneral oldrow, CatalogPartRowGeneral newrow, bool isSize)
        {
            OldRow = oldrow;
            NewRow = newrow;
            IsSize = isSize;
        }
    }

}
