namespace Autodesk.ProcessPower.PnIDGUIUtil
{
  using System;
  using System.Collections;
  using System.IO;
  using System.Xml.Serialization;
  using Autodesk.AutoCAD.DatabaseServices;
  using Autodesk.ProcessPower.PlantInstance;

  /// <summary>
  /// This class is use to load, read and write XML datafile for the DWF Datasettings
  /// </summary>
  public class DWFXMLUtils
  {
    /// <summary>
    /// These tables are static and shared by every caller in the process. They stay empty until
    /// InitializeDWFStatus runs.
    /// </summary>
    private static Hashtable m_xmlObjectHash = new Hashtable();
    private static Hashtable m_xmlProjectHash = new Hashtable();
    private static Hashtable m_xmlDrawingHash = new Hashtable();
    private static bool m_bInitialized;

    /// <summary>
    /// This is read when building the default file path. loadXml and writeToXML overwrite it, so
    /// the path follows the part that was last loaded or written.
    /// </summary>
    private static string m_sProjectPart = "PnId";  

    /// <summary>
    /// Initilize the XML data from the Settings file, so user can query against any property 
    /// as needed.
    /// </summary>
    public static void InitializeDWFStatus()
    {
      // The tables must be emptied first, because populating a tab uses Add, which throws on a key
      // already present.
      clearHashTable();

      // The flag is set after the build, so a build that throws does not set it.
      buildHashTable();

      // Set the flag so the settings can be queried
      m_bInitialized = true;
    }

    /// <summary>
    /// Clean up the hashtable
    /// </summary>
    public static void UnInitializeDWFStatus()
    {
      clearHashTable();
      m_bInitialized = false;
      return;
    }

    /// <summary>
    /// Check the object Property to see whether that property need to export to DWF or not
    /// </summary>
    /// <param name="strClassName">Unmanaged Class Name</param>
    /// <param name="strPopertyName">Property Name</param>
    /// <param name="strDWFValue">Return value</param>
    public static void GetObjectPropertyDWFStatus(string strClassName, string strPopertyName, out string strDWFValue)
    {
      getPropertyDWFStatus(strClassName, strPopertyName, out strDWFValue, m_xmlObjectHash);
    }

    /// <summary>
    /// Check the Project Property to see whether that Property need to export to DWF or not
    /// </summary>
    /// <param name="strCategoryName">Category name</param>
    /// <param name="strPopertyName">Property Name</param>
    /// <param name="strDWFValue">Return value</param>
    public static void GetProjectPropertyDWFStatus(string strCategoryName, string strPopertyName, out string strDWFValue)
    {
      getPropertyDWFStatus(strCategoryName, strPopertyName, out strDWFValue, m_xmlProjectHash);
    }

    /// <summary>
    /// Check the Drawing Property to see whether that Property need to export or not
    /// </summary>
    /// <param name="strCategoryName">Category name</param>
    /// <param name="strPopertyName">Property Name</param>
    /// <param name="strDWFValue">Return value</param>
    public static void GetDrawingPropertyDWFStatus(string strCategoryName, string strPopertyName, out string strDWFValue)
    {
      getPropertyDWFStatus(strCategoryName, strPopertyName, out strDWFValue, m_xmlDrawingHash);
    }

    /// <summary>
    /// Throws until InitializeDWFStatus has run. A name missing from the table gives a null node,
    /// and the answer is then "True".
    /// </summary>
    private static void getPropertyDWFStatus(string strCName, string strPopertyName, out string strDWFValue, Hashtable xmlHash)
    {
      if (!m_bInitialized)
      {
        throw new Exception("DWFStatus not initialized.");
      }
      // find node in hash table using CName as key
      XMLTreeNode n = xmlHash[strCName] as XMLTreeNode;

      //Supporting inheritance when querying the status for a property
      strDWFValue = getAttributeValue(n, strPopertyName);
      return;
    }

    /// <summary>
    /// Build the Hash Table 
    /// </summary>
    private static void buildHashTable()
    {
      // Uses the user file when it belongs to this project. Otherwise it falls back to the project
      // default, then to an empty tree.
      XMLRootNode xmlRootNodeWorking = new XMLRootNode();

      //use the Default Setting when all needed, if Dsf not found, then go with it.
      loadXml(ref xmlRootNodeWorking, false, m_sProjectPart);

      //Load the Hashtable for Search Purpose
      XMLTabNode xmlTabNode = xmlRootNodeWorking.ObjectProperties;

      populateHashTable(ref m_xmlObjectHash, xmlTabNode);

      //We are dealing with two Tabs in sheet properties
      xmlTabNode = xmlRootNodeWorking.SheetProperties;

      // Lets Extract Project Details tab & Drawing Details into two separate hashtables.....
      prepopulateHashTable(ref m_xmlProjectHash, ref m_xmlDrawingHash, xmlTabNode);
    }

    private static void clearHashTable()
    {
      m_xmlObjectHash.Clear();
      m_xmlProjectHash.Clear();
      m_xmlDrawingHash.Clear();
    }

    private static void prepopulateHashTable(ref Hashtable xmlProjectHash, ref Hashtable xmlDrawingHash, XMLTabNode xmlTabNode)
    {
      //We are dealing with two Tabs in sheet properties
      ArrayList al = xmlTabNode.SubTreeNodes;
      // With fewer than two sheet subtrees, the project and drawing tables stay empty and every
      // query for them answers "True".
      if (2 > al.Count)
      {
        return;
      }
      // Only the first two subtrees are used. If the first is not named "ProjectDetails", the
      // second is taken as the project tab, whatever its name.
      XMLTreeNode node1 = al[0] as XMLTreeNode;
      XMLTreeNode node2 = al[1] as XMLTreeNode;

      // Lets Extract Project Details tab & Drawing Details into two separate hashtables.....
      if (node1.TreeNodeName == "ProjectDetails")
      {
        populateHashTable(ref xmlProjectHash, node1);
        populateHashTable(ref xmlDrawingHash, node2);
      }
      else
      {
        populateHashTable(ref xmlProjectHash, node2);
        populateHashTable(ref xmlDrawingHash, node1);
      }
    }

    private static void populateHashTable(ref Hashtable xmlHash, XMLTabNode xmlTabNode)
    {
      ArrayList al = xmlTabNode.SubTreeNodes;
      for (int i = 0; i < al.Count; i++)
      {
        // Top-level names must be unique, since Add throws on a repeat. These nodes get no
        // ParentTreeNode here, so inheritance stops at them.
        XMLTreeNode x = al[i] as XMLTreeNode;
        // fill hash table with the tabpage names first
        xmlHash.Add(x.TreeNodeName, x);
        // lets call recursive function to fill hash with the rest of nodes
        populateHashTable(ref xmlHash, x);
      }
    }

    private static void populateHashTable(ref Hashtable xmlHash, XMLTreeNode xmlParentTreeNode)
    {
      ArrayList al = xmlParentTreeNode.SubTreeNodes;
      for (int i = 0; i < al.Count; i++)
      {
        XMLTreeNode x = al[i] as XMLTreeNode;
        // getAttributeValue walks this link to inherit values from ancestors.
        x.ParentTreeNode = xmlParentTreeNode;
        // Don't duplicate the "Items" node
        if (!xmlHash.ContainsKey(x.TreeNodeName))
        {
          // The first node met with a given name wins. Later nodes with the same name, such as
          // repeated "Items", stay unreachable by name.
          xmlHash.Add(x.TreeNodeName, x);
        }

        // recursive call to fill hash with the rest of nodes
        populateHashTable(ref xmlHash, x);
      }
    }

    /// <summary>
    /// Get the attribute Value
    /// Recursively looks for the attribute in the parent nodes also
    /// </summary>
    /// <param name="strAttributeName"></param>
    /// <returns></returns>
    public static string getAttributeValue(XMLTreeNode xmlTreeNode, string strAttributeName)
    {
      // Default answer for a null node, a property set nowhere on the chain, or any failure while
      // walking it.
      string retValue = "True";
      try
      {
        XMLTreeNode node = xmlTreeNode;
        while (null != node)
        {
          ArrayList al = node.NameValuePairs;
          for (int i = 0; i < al.Count; i++)
          {
            XMLNameValuePair nv = al[i] as XMLNameValuePair;
            if (nv.PropertyName == strAttributeName)
            {
              return nv.PropertyValue;
            }
          }
          // The nearest ancestor holding the property decides. For example, a value on the parent
          // is used when the child has none.
          node = node.ParentTreeNode;
        }//End while
      }
      catch
      {
        //ignore error and return true
      }
      return retValue;
    }

    /// <summary>
    /// Read from the XML datafile to the Node structure
    /// </summary>
    /// <param name="xmlRootNode"></param>
    public static void loadXml(ref XMLRootNode xmlRootNode, bool bDefaultSettings, string sProjectPart)
    {
      m_sProjectPart = sProjectPart;
      string projInterferenceFile = PlantApplication.ProjectPart(sProjectPart).ProjectDirectory;

      if (bDefaultSettings)
      {
        loadDefaultXml(ref xmlRootNode, projInterferenceFile);
        return;
      }

      try
      {
        // One user file serves every project and part, so it records the project directory it was
        // saved for.
        string userSettingsFileName = getUserSettingsFileName();
        XmlSerializer serializer = new XmlSerializer(typeof(XMLRootNode));
        TextReader reader = new StreamReader(userSettingsFileName);
        xmlRootNode = (XMLRootNode)serializer.Deserialize(reader);
        reader.Close();
        //Check to see whether it is under the right project. Otherwise
        //Refresh the data from the Default settings
        if (xmlRootNode.ProjectPathName != projInterferenceFile)
        {
          // A user file saved for another project directory is ignored in favour of this project's
          // defaults.
          loadDefaultXml(ref xmlRootNode, projInterferenceFile);
        }
      }
      catch
      {
        //if the XML file can not open, create a new XML in memory
        //The user can decide whether to save it back to disk when the OK/SAVEDefault button is clicked
        //No reason to throw another error
        loadDefaultXml(ref xmlRootNode, projInterferenceFile);
      }
    }

    /// <summary>
    /// Load the data from the Default Settings into XML Structure
    /// </summary>
    /// <param name="xmlRootNode">XML RootDode</param>
    /// <param name="strUniqueIdentifier">Project Unique Path</param>
    private static void loadDefaultXml(ref XMLRootNode xmlRootNode, string strUniqueIdentifier)
    {
      string defaultSettingsFileName = getDefaultSettingsFileName();
      try
      {
        XmlSerializer serializer = new XmlSerializer(typeof(XMLRootNode));
        TextReader reader = new StreamReader(defaultSettingsFileName);
        xmlRootNode = (XMLRootNode)serializer.Deserialize(reader);

        reader.Close();
        // The defaults are stamped with this project's directory, so a user file saved from them
        // passes the project check in loadXml.
        xmlRootNode.ProjectPathName = strUniqueIdentifier;
      }
      catch
      {
        // An unreadable default file yields two empty tabs. Every query then answers "True".
        createNewXML(ref xmlRootNode, strUniqueIdentifier);
      }
    }

    /// <summary>
    /// Create new XML Structre
    /// </summary>
    /// <param name="xmlRootNode">Return new structure</param>
    private static void createNewXML(ref XMLRootNode xmlRootNode, string strUniqueIdentifier)
    {
      // Fills in the root passed by the caller, so it must be non-null. Failures are swallowed.
      try
      {
        XMLTabNode objectTab = new XMLTabNode();
        objectTab.TabName = "ObjectProperties";
        XMLTabNode sheetTab = new XMLTabNode();
        sheetTab.TabName = "SheetProperties";
        xmlRootNode.ObjectProperties = objectTab;
        xmlRootNode.SheetProperties = sheetTab;
        xmlRootNode.ProjectPathName = strUniqueIdentifier;
      }
      catch
      {
      }
    }

    /// <summary>
    /// Write to the XML file
    /// </summary>
    /// <param name="xmlRootNode">data</param>
    /// <param name="bDefaultSettings">default data or retain data</param>
    /// <param name="sProjectPart">project part(PIPING or PID)</param>
    public static void writeToXML(XMLRootNode xmlRootNode, bool bDefaultSettings, string sProjectPart)
    {
      try
      {
        // Must be set before the default file name is built, because that name is derived from it.
        m_sProjectPart = sProjectPart;
        string userSettingsFileName = getUserSettingsFileName();
        //if it is to save the Default Settinds for the project
        if (bDefaultSettings)
        {
          userSettingsFileName = getDefaultSettingsFileName();
        }

        //DSF file can be save in the default setting or $Application location
        //part is also make sure the $Application location exists
        string dirName = Path.GetDirectoryName(userSettingsFileName);
        // Creates the folder for the first save. Any failure here or while writing is swallowed,
        // and the caller is not told.
        if (false == Directory.Exists(dirName))
        {
          Directory.CreateDirectory(dirName);
        }

        XmlSerializer serializer = new XmlSerializer(typeof(XMLRootNode));
        TextWriter writer = new StreamWriter(userSettingsFileName);
        serializer.Serialize(writer, xmlRootNode);
        //Clean up
        writer.Close();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Use to clean up the User Preference setting. 
    /// </summary>
    public static void resetUserDWFSettings()
    {
      try
      {
        string userSettingsFileName = getUserSettingsFileName();

        if (File.Exists(userSettingsFileName))
        {
          // With the user file gone, the next load falls back to the project defaults.
          File.Delete(userSettingsFileName);
        }
      }
      catch
      {
        //No messagebox here
      }
    }

    /// <summary>
    /// Get the User Setting File Name
    /// </summary>
    /// <returns></returns>
    private static string getUserSettingsFileName()
    {
      string sharedSettings = HostApplicationServices.Current.RoamableRootFolder;

      string filename = "DWFSettings.dsf";
      // The root folder is joined with no separator, so it must end with one.
      return sharedSettings + "Support\\PnPProjects\\" + filename;
    }

    /// <summary>
    /// Get the PnP Folder $Setting/Default fodler
    /// </summary>
    /// <returns></returns>
    private static string getDefaultSettingsFileName()
    {
      string strProjectDir = PlantApplication.ProjectPart(m_sProjectPart).ProjectDirectory;
      // Assumes the project directory has no trailing separator. For example, "<dir>" becomes
      // "<dir>\DefaultDWFSettings.dsf".
      string filename = "\\" + "DefaultDWFSettings.dsf";
      return (strProjectDir + filename);
    }
  }
}
