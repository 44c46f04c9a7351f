using System;
using System.Xml;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.DataObjects;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.ReportCreatorUtils.Project
{
	/// <summary>
	/// Represents a project drawings item holding child FileProjectItems and/or FolderProjectItems.
	/// </summary>
	public class DrawingsProjectItem : ProjectItem
	{                

		/// <summary>
		/// Column names and values for the PnPDrawings table; the SQL-quoted forms are built once
		/// at type load.
		/// </summary>
		private static string kDWG = @"DWG";
		private static string kPnPDrawingGuid = @"PnPDrawingGuid";
		private static string kDwgName = @"Dwg Name";
		private static string kPnPParentGuid = @"PnPParentGuid";
		private static string kPnPParentGuidIdent = PnPDatabase.ToSQLIdentifier(kPnPParentGuid);
		private static string kPath = @"Path";
		private static string kPnPRelativePath = @"PnPRelativePath";
		private static string kROOT = @"ROOT";
		private static string kTitle = @"Title";
		private static string kPnPType = @"PnPType";
		private static string kPnPTypeDwg = PnPDatabase.ToSQLLiteral(kDWG);		
		private static string kPnPTypeFolder = PnPDatabase.ToSQLLiteral(@"FOLDER");
		private static string kPnPTypeIdent = PnPDatabase.ToSQLIdentifier(kPnPType);
		private static string kPnPUnc = @"PnPUnc";
	
		/// <summary>
		/// Holds the file name of the root project file
		/// </summary>
		private string m_parentFilePath;

		private const string FileNodeName = "File";
		private const string FolderNodeName = "Folder";

	
		/// <summary>
		/// Holds a collection of child items of this parent
		/// </summary>
		private Collection<ProjectItem> m_childItems = new Collection<ProjectItem>();

		internal DrawingsProjectItem(XmlNode node, string parentFilePath) : base(node)
		{		
			m_parentFilePath = parentFilePath;
			
			// The node should be a valid Drawings node of a PlantProject (A node described in schema Drawings type)
			// Now iterate through the child nodes..
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == FileNodeName)
				{
					// This child node is indeed a FileProjectItemNode
					DrawingFileProjectItem fileItem = new DrawingFileProjectItem(childNode, m_parentFilePath);
					m_childItems.Add(fileItem);
				}
				else if (childNode.Name == FolderNodeName)
				{
					// This child node is indeed a FolderProjectItemNode
					FolderProjectItem folderItem = new FolderProjectItem(childNode, m_parentFilePath);
					m_childItems.Add(folderItem);
					// Recurses depth-first; nesting depth is bounded only by the stack.
					ExploreFolder(folderItem, childNode);
				}
			}							
		}
		/// <summary>
		/// Gets the child items.
		/// </summary>
		/// <value>The child items.</value>
		public Collection<ProjectItem> ChildItems
		{
			get { return m_childItems; }
		}
		/// <summary>
		/// Explores the folder and creates child items for this folder. 
		/// </summary>
		/// <param name="parentItem">The parent item.</param>
		/// <param name="node">The node.</param>
		private void ExploreFolder(FolderProjectItem parentItem, XmlNode node)
		{
			if (parentItem == null)
				throw new ArgumentNullException("parentItem");

			if (node == null)
				throw new ArgumentNullException("node");

			// Guard so that recursion only descends into Folder elements.
			if (node.Name != FolderNodeName)
				return;
		
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.Name == FileNodeName)
				{
					// This child node is indeed a FileProjectItemNode
					DrawingFileProjectItem fileItem = new DrawingFileProjectItem(childNode, m_parentFilePath);
					parentItem.AddProjectItem(fileItem);
				}
				else if (childNode.Name == FolderNodeName)
				{
					// This child node is indeed a FolderProjectItemNode
					FolderProjectItem folderItem = new FolderProjectItem(childNode, m_parentFilePath);
					parentItem.AddProjectItem(folderItem);
					ExploreFolder(folderItem, childNode);
				}
			}
	
		}


		public DrawingsProjectItem(PnPTable table, string parentFilePath)
            : base("DrawingsProjectItem")
		{
			Dictionary<string, Collection<ProjectItem>> children = new Dictionary<string,Collection<ProjectItem>>();
			List<FolderProjectItem> folders = new List<FolderProjectItem>();
			// Only drawing and folder rows take part; rows of any other PnPType are skipped.
			PnPRow[] rows = table.Select( string.Format("({0}={1}) or ({0}={2})",@kPnPTypeIdent, @kPnPTypeDwg, @kPnPTypeFolder));
			GetFoldersFromRows(ref children, ref folders, rows,parentFilePath);

			// Children are attached after every row is read, so row order does not matter; a
			// parent can appear after its children.
			foreach (FolderProjectItem folder in folders)
			{
				string folderId = folder.FolderId;
				if (children.ContainsKey(folderId))
				{
					folder.ChildItems = children[folderId];
				}
			}
			// With no root-level rows, ChildItems stays an empty collection.
			if (children.ContainsKey(kROOT))
				m_childItems = children[kROOT];


		}

		private static void GetFoldersFromRows(ref Dictionary<string, Collection<ProjectItem>> children, ref List<FolderProjectItem> folders, PnPRow[] rows,string parentFilePath)
		{
			foreach (PnPRow row in rows)
			{
				ProjectItem item = null;
				string id = row[kPnPDrawingGuid] as string;
				string dwgName = row[kDwgName] as string;
				string path = row[kPath] as string;
				string relPath = row[kPnPRelativePath] as string;
				string title = row[kTitle] as string;
                string uncPath = row[kPnPUnc] as string;
				// Any row that is not DWG, ignoring case, is treated as a folder; the query admits
				// only DWG and FOLDER.
				if (string.Compare(row[kPnPType] as string, kDWG, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					item = new DrawingFileProjectItem(id, dwgName, path, relPath, uncPath, title, parentFilePath);
				}
				else
				{
					FolderProjectItem folderItem = new FolderProjectItem(id, dwgName, path, relPath, uncPath, parentFilePath);
					folders.Add(folderItem);
					item = folderItem;
				}
				string parentId = row[kPnPParentGuid] as string;
				// A null or empty parent guid puts the item under the root key.
				if (parentId == null ||parentId.Length ==0)
				{
					// THis is a item under root
					parentId = kROOT;					
				}

				// An item whose parent id matches no folder is never reachable from the tree.
				if (!children.ContainsKey(parentId))
					children[parentId] = new Collection<ProjectItem>();


				children[parentId].Add(item);
			}
		}
	}

}
