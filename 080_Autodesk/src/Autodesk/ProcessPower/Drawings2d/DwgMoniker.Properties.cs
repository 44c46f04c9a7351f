using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>The other half of DwgMoniker: the model file's transform, xref flag and guid columns.</summary>
	internal partial class DwgMoniker
	{
		public virtual Matrix3d Xform
		{
			set { SetMatrix3dProperty(m_XformCOLNAME, ref value); }
			get
			{
				Matrix3d xform = Matrix3d.Identity;
				GetMatrix3dProperty(m_XformCOLNAME, ref xform);
				return xform;
			}
		}

		public virtual bool IsReferencedDwg
		{
			set { SetBooleanProperty(m_DwgReferenceCOLNAME, value); }
			get { return GetBooleanProperty(m_DwgReferenceCOLNAME); }
		}

		/// <summary>The model drawing's project guid; null is stored as an empty string.</summary>
		public virtual string Guid
		{
			set { SetStringProperty(m_GuidCOLNAME, value ?? string.Empty); }
			get { return GetStringProperty(m_GuidCOLNAME); }
		}
	}
}
