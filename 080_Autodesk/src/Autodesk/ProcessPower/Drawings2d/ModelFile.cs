using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>A model drawing a view's query reads: its file, its transform into the view's model,
	/// whether it is referenced (an xref) and its project guid.</summary>
	public class ModelFile : System.IComparable<ModelFile>
	{
		/// <summary>A model drawing outside the project (not referenced, no guid).</summary>
		public ModelFile(string modelFileName, Matrix3d xform) : this(modelFileName, xform, false, string.Empty)
		{
		}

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

		/// <summary>Orders by file name (ignoring case), then guid; 0 for the same model file.</summary>
		public int CompareTo(ModelFile other)
		{
			if (other == null)
				return 1;
			int result = string.Compare(ModelFileName ?? string.Empty, other.ModelFileName ?? string.Empty, System.StringComparison.OrdinalIgnoreCase);
			return result != 0 ? result : string.Compare(ModelFileGuid ?? string.Empty, other.ModelFileGuid ?? string.Empty, System.StringComparison.OrdinalIgnoreCase);
		}
	}
}
