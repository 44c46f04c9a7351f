using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>A model drawing a view's query reads: its file, its transform into the view's model,
	/// whether it is referenced (an xref) and its project guid.</summary>
	public class ModelFile
	{
		public ModelFile(string modelFileName, Matrix3d xform, bool isReferencedDwg, string modelFileGuid)
		{
			ModelFileName = modelFileName;
			Xform = xform;
			IsReferencedDwg = isReferencedDwg;
			ModelFileGuid = modelFileGuid;
		}

		public string ModelFileName { get; set; }

		public Matrix3d Xform { get; set; }

		public bool IsReferencedDwg { get; set; }

		public string ModelFileGuid { get; set; }
	}
}
