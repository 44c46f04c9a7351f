using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>The model object's drawing, found through the current plant project's part (PrjName) or its file.</summary>
	public partial struct MdObjectId
	{
		/// <summary>The object as the part's links name it (drawing id, handle, sub-entity).</summary>
		public PpObjectId PrjObjectId
		{
			get { return new PpObjectId(DbId, DbHandle, SubIndex); }
		}

		/// <summary>The file of a model drawing outside the project.</summary>
		public string NonPrjDrawing
		{
			get { return NonPrjDwg; }
		}

		/// <summary>The project part the model drawing belongs to; null for a drawing outside the project.</summary>
		public Project GetProject()
		{
			if (string.IsNullOrEmpty(PrjName) || PlantApplication.CurrentProject == null)
				return null;
			return PlantApplication.CurrentProject.ProjectParts[PrjName];
		}

		/// <summary>The guid of the project drawing; empty for a drawing outside the project.</summary>
		public string DwgGUID
		{
			get
			{
				Project project = GetProject();
				if (project == null || project.DataLinksManager == null || DbId <= 0)
					return string.Empty;
				return project.DataLinksManager.GetDrawingGuid(DbId) ?? string.Empty;
			}
		}

		/// <summary>
		/// The model drawing's database: that of its open document (dbClose false) or read from its file
		/// (dbClose true: the caller disposes it); null when the file is not there.
		/// </summary>
		public Database GetDatabase(bool readOnly, ref bool dbClose)
		{
			dbClose = false;
			string fileName = NonPrjDwg;
			Project project = GetProject();
			if (project != null)
			{
				PnPProjectDrawing dwg = project.GetDwgFile(DbId);
				fileName = dwg == null ? null : dwg.AbsoluteFileName;
			}
			if (string.IsNullOrEmpty(fileName))
				return null;
			foreach (Document doc in Application.DocumentManager)
			{
				if (string.Equals(Path.GetFullPath(doc.Name), Path.GetFullPath(fileName), System.StringComparison.OrdinalIgnoreCase))
					return doc.Database;
			}
			if (!File.Exists(fileName))
				return null;
			Database db = new Database(false, true);
			db.ReadDwgFile(fileName, readOnly ? FileShare.Read : FileShare.ReadWrite, true, null);
			dbClose = true;
			return db;
		}
	}
}
