using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Linq;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.Ortho
{
    /// <summary>
    /// Helpers for unit-aware size text and XML (de)serialization of the ortho settings files.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Returns an empty string for NaN input or when the conversion throws, so callers can show
        /// the result directly without checking it.
        /// </summary>
        public static string ConvertSizeFromDoubleToUserUnits(double InputValue, ProjectUnitsType ProjectType)
        {
            // If NaN return
            if (double.IsNaN(InputValue)) return string.Empty;

            try
            {
                if (ProjectType == ProjectUnitsType.Metric)
                    return Converter.DistanceToString(InputValue, DistanceUnitFormat.Decimal, 2);

                // Used for every non-metric project: architectural format.
                return Converter.DistanceToString(InputValue, DistanceUnitFormat.Architectural, -1);
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Return an instance of the object type T from path.
        /// Calls Deserialize(Stream).
        /// </summary>
        public static T Deserialize<T>(string path)
        {
            // Both null and empty are rejected here with ArgumentNullException, before any file
            // access.
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException("path");

            T obj = default(T);
            // The stream is closed when the method returns, including when deserialization throws.
            using (FileStream file = File.OpenRead(path))
            {
                obj = Deserialize<T>(file);
            }
            return obj;
        }

        /// <summary>
        /// Return an instance of the object type T from a xml stream.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Serialize the provided object to an xml file at the given path.
        /// If preserveComments is true, then attempt to preserve any comment
        /// nodes in the existing xml document before serialization.
        /// Calls Serialize(Stream, Object).
        /// </summary>
        public static void Serialize(string path, object obj, bool preserveComments)
        {
            // Bad arguments throw here; a failure to read or write the file is thrown on to the
            // caller below.
            if (string.IsNullOrEmpty(path) || obj == null) throw new ArgumentNullException();

            try
            {
                bool fileExisted = false;
                XmlDocument xdoc = null;
                // The old document must be read before File.Create below truncates the file, or
                // its comments would be gone.
                if (preserveComments && File.Exists(path))
                {
                    xdoc = new XmlDocument();
                    xdoc.Load(path);
                    fileExisted = true;
                }

                // File.Create overwrites any existing file, so the plain serialized output
                // replaces the old content first.
                using (FileStream file = File.Create(path))
                {
                    Serialize(file, obj);
                }

                // Comments are restored only when an earlier file was actually loaded; a brand-new
                // file gets none.
                if ((preserveComments & fileExisted) && xdoc != null)
                {
                    XmlDocument xdocNew = new XmlDocument();
                    xdocNew.Load(path);

                    // Each old comment is anchored to the element that followed it and reinserted
                    // before the element at the same indexed path in the new output. A comment
                    // whose anchor no longer exists is dropped.
                    foreach (XmlNode oldNode in FindCommentNodes(xdoc))
                    {
                        // Find the next non-comment node that it was before
                        XmlNode nextNonCommentNode = oldNode.NextSibling;
                        // Skipping a run of adjacent comments anchors them all to the same
                        // element. They are visited in document order and each is inserted
                        // directly before that element, so the run keeps its original order.
                        while (nextNonCommentNode != null && nextNonCommentNode.NodeType == XmlNodeType.Comment)
                        {
                            nextNonCommentNode = nextNonCommentNode.NextSibling;
                        }
                        if (nextNonCommentNode == null)
                            continue;

                        // Find that node in the new document with XPath
                        string xpath = FindXPath(nextNonCommentNode);
                        if (!string.IsNullOrEmpty(xpath))
                        {
                            XmlNode node = xdocNew.SelectSingleNode(xpath);
                            if (node != null)
                            {
                                XmlComment comm = xdocNew.CreateComment(oldNode.Value);
                                node.ParentNode.InsertBefore(comm, node);
                            }
                        }
                    }
                    // The file is written twice: once by the serializer and again with the
                    // comments put back.
                    xdocNew.Save(path);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Find all comment nodes within the provided xml node.
        /// Returns a List of all found comment nodes.
        /// </summary>
        private static List<XmlNode> FindCommentNodes(XmlNode parentNode)
        {
            List<XmlNode> retVal = new List<XmlNode>();

            foreach (XmlNode node in parentNode.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    retVal.Add(node);
                }
                else
                {
                    retVal.AddRange(FindCommentNodes(node));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Determine and return XPath information for the node provided.
        /// Throws ArgumentException if the given node type isn't an XmlElement or XmlAttribute,
        /// if an Element or Attribute isn't within an XmlDocument, or
        /// if an Element isn't within a valid parent Element.
        /// </summary>
        private static string FindXPath(System.Xml.XmlNode node)
        {
            StringBuilder builder = new StringBuilder();

            while (node != null)
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Document:
                        return builder.ToString();
                    case XmlNodeType.Attribute:
                        builder.Insert(0, "/@" + node.Name);
                        node = ((XmlAttribute)node).OwnerElement;
                        break;
                    // The position is counted only among siblings with the same name, matching
                    // XPath's name[n] step.
                    case XmlNodeType.Element:
                        // Find out what index this element is (XPath indexes are 1-based)
                        int index = FindElementIndex((XmlElement)node);
                        builder.Insert(0, "/" + node.Name + "[" + index.ToString() + "]");
                        node = node.ParentNode;
                        break;
                    default:
                        throw new ArgumentException("Only elements and attributes are supported");
                }
            }

            // Reached when the parent chain ends before a document node, for example for a
            // detached node.
            throw new ArgumentException("Node was not in a document");
        }

        /// <summary>
        /// Determine sibling position within its parent XmlElement.
        /// Throws ArgumentException if the provided element was not
        /// a valid child of its parent.
        /// </summary>
        private static int FindElementIndex(System.Xml.XmlElement element)
        {
            XmlNode parentNode = element.ParentNode;

            if (parentNode is XmlDocument)
                return 1;

            XmlElement parent = (XmlElement)parentNode;
            int index = 1;
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement && node.Name == element.Name)
                {
                    if (node == element)
                        return index;
                    index++;
                }
            }

            throw new ArgumentException("Couldn't find element within parent");
        }


        /// <summary>
        /// Serialize the provided object to the Stream.
        /// </summary>
        public static void Serialize(Stream stream, object obj)
        {
            if (stream == null || obj == null)
                throw new ArgumentNullException();

            // Uses the runtime type, so derived types serialize with their own members.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());

            serializer.Serialize(stream, obj);
        }

    }
}
