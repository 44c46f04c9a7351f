/*
 * Ties a relation between two components to named connection points at each end, and resolves
 * those names to points on a chosen model. The main constructor checks that each name exists on
 * its component's model. The copy constructor used by Clone takes the names as they are.
 */
using System;
using System.Linq;
using Autodesk.ProcessPower.Iso.Data;
using QuickGraph;

namespace Autodesk.ProcessPower.PCFIn
{
	/// <summary>
	/// Represents a connection between two well-known connection points on
	/// two separate components. A connection point can represent a start/end
	/// location, or a branch point.  
	/// </summary>
	public class PCFConnection<T> : Relation<T> where T : PCFComponent
	{
	    public PCFConnection(T source, T target, string sourcePointName, string targetPointName, RelationType reltype)
			: base(source, target, reltype)
		{
			if (string.IsNullOrEmpty(sourcePointName))
			{
				throw new ArgumentNullException("sourcePointName", "The source connection point name cannot be empty or null.");
			}

			if (string.IsNullOrEmpty(targetPointName))
			{
				throw new ArgumentNullException("targetPointName", "The target connection point name cannot be empty or null.");
			}

			// Runs after the base constructor, so Source and Target are already set; the name
			// match is exact and case-sensitive.
			if (!PCFConnection<T>.IsConnectionPointValid(sourcePointName, this.Source))
			{
				throw new ArgumentException("Invalid connection point name.", "sourcePointName");
			}

			if (!PCFConnection<T>.IsConnectionPointValid(targetPointName, this.Target))
			{
				throw new ArgumentException("Invalid connection point name.", "targetPointName");
			}

			this.SourcePointName = sourcePointName;
			this.TargetPointName = targetPointName;
			this.BeHandled = false;
		}

		/// <summary>
		/// Skips name validation and does not copy BeHandled, so a clone starts with BeHandled
		/// false.
		/// </summary>
		public PCFConnection(PCFConnection<T> obj)
			: base(obj.Source, obj.Target, obj.Type)
		{
			this.SourcePointName = obj.SourcePointName;
			this.TargetPointName = obj.TargetPointName;
		}
		public string SourcePointName { get; set; }
		public string TargetPointName { get; set; }
		public bool BeHandled { get; set; }
		public static bool IsConnectionPointValid(string name, PCFComponent component)
		{
			if (component == null)
			{
				throw new ArgumentNullException();
			}

			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException();
			}

			// True when at least one connection point of the component's Model has exactly this
			// name.
			return component.Model.ConnectionPoints.Where(p => p.Name == name).Count() > 0;
		}

		public IsoPoint3d? GetSourcePoint(ModelType type)
		{
			if (this.Source == null)
			{
				throw new InvalidOperationException();
			}

			// Names were checked against Model, but this looks in the model picked by type; First
			// throws InvalidOperationException when that model has no point with the name.
			return this.Source[type].ConnectionPoints.Where(p => p.Name == this.SourcePointName).First();
		}

		public IsoPoint3d? GetTargetPoint(ModelType type)
		{
			if (this.Target == null)
			{
				throw new InvalidOperationException();
			}

			return this.Target[type].ConnectionPoints.Where(p => p.Name == this.TargetPointName).First();
		}

		public override Relation<T> Clone()
		{
			return new PCFConnection<T>(this);
		}
	}
}
