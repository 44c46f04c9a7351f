/*
 * Provides one lazily created DwgReactor, reached through Instance, since the private constructor
 * prevents construction elsewhere.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;


internal class DwgReactor
{
	private DwgReactor()
	{
	}


	public void AttachToPlantProject()
	{
	}


	public void DetachFromPlantProject()
	{
	}


	public void AttachTo(Database dwgDb)
	{
	}


	public void DetachFrom(Database dwgDb)
	{
	}


	private void OnObjectAppended(object sender, ObjectEventArgs eventArg)
	{
	}


	private void OnObjectModified(object sender, ObjectEventArgs eventArg)
	{
	}


	private void OnObjectErased(object sender, ObjectErasedEventArgs eventArg)
	{
	}


	private static void OnDatabaseToBeDestroyed(object sender, EventArgs eventArg)
	{
		// Reading Instance here creates the shared reactor if none exists yet.
		DwgReactor unused = DwgReactor.Instance;
	}


	/// <summary>
	/// Creates the instance on the first read and returns that same object on later reads.
	/// </summary>
	public static DwgReactor Instance
	{
		get
		{
			if ( DwgReactor.m_TheInstance == null )
			{
				DwgReactor.m_TheInstance = new DwgReactor();
			}


			return ( DwgReactor.m_TheInstance );
		}
	}


	private static DwgReactor m_TheInstance = null;
}
