/*
 * Base class for factories that dispatch by component type. Subclasses register creator and
 * settings delegates in Init. Each call walks the matching list, reads the ComponentType attribute
 * on each delegate's method, and invokes the first whose type is assignable from the component's
 * runtime type. Terminate empties both lists. ApplyComponentSettings also sets FlipX and FlipY
 * dynamic block properties on orientable components.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using autocad= Autodesk.AutoCAD.DatabaseServices;

using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Properties;

namespace Autodesk.ProcessPower.Iso.Factory
{
	public abstract class DynamicEntityFactory : BaseEntityFactory
	{
		/// <summary>
		/// Only this class assigns these lists, and subclasses fill them in Init.
		/// </summary>
		public virtual List<CreateEntitiesDelegate> EntityCreators { get; private set; }
		public virtual List<ApplyEntitySettingsDelegate> EntitySettings { get; private set; }

		public DynamicEntityFactory(Controller controller) : base(controller)
		{
			EntityCreators = new List<CreateEntitiesDelegate>();
			EntitySettings = new List<ApplyEntitySettingsDelegate>();
		}
		public override void Terminate()
		{
			EntitySettings.Clear();
			EntityCreators.Clear();
			base.Terminate();
		}
        /// <summary>
        /// Any exception from a creator is logged and null is returned, which is the same result as
        /// when no creator matches.
        /// </summary>
        public override IEnumerable<DrawingEntity> AsEntities(Component component)
        {
            base.VerifyInitialized();
            if (component == null)
                throw new ArgumentNullException();

            Type compType = component.GetType();
            try
            {
                foreach (CreateEntitiesDelegate creator in EntityCreators)
                {
                    // A delegate whose method has no ComponentType attribute never matches.
                    ComponentTypeAttribute typeAttrib = (ComponentTypeAttribute)Attribute.GetCustomAttribute(creator.Method, typeof(ComponentTypeAttribute));
                    if (typeAttrib != null && typeAttrib.Type.IsAssignableFrom(compType))
                        return creator(component);
                }
            }
            catch (Exception ex)
            {
                _log.Message(LogLevel.Default, ex.Message);
                _log.Message(LogLevel.Debug, string.Format(Resources.FailedToCreateEntitiesForComponent, component, component.Start, component.End));
            }
            return null;
        }

        /// <summary>
        /// When no applier matches, nothing happens. The entities argument is passed on without a
        /// null check.
        /// </summary>
        public override void ApplyEntitySettings(Component component, IEnumerable<DrawingEntity> entities)
		{
			base.VerifyInitialized();
			if (component == null)
				throw new ArgumentNullException();

			Type compType = component.GetType();
			foreach (ApplyEntitySettingsDelegate settingsApply in EntitySettings)
			{
				ComponentTypeAttribute typeAttrib = (ComponentTypeAttribute)Attribute.GetCustomAttribute(settingsApply.Method, typeof(ComponentTypeAttribute));
				if (typeAttrib != null && typeAttrib.Type.IsAssignableFrom(compType))
				{
					settingsApply(component, entities);
					return;
				}
			}
		}

		/// <summary>
		/// Orientable components always qualify. Otherwise the check needs exact type equality, not
		/// assignability, so a subclass of a registered type returns false.
		/// </summary>
		protected bool IsSettingApplicable(Component component)
		{
			base.VerifyInitialized();
			if (component == null)
				throw new ArgumentNullException();

			if (component.Orientable)
				return true;

			foreach (ApplyEntitySettingsDelegate settingsApply in EntitySettings)
			{
				ComponentTypeAttribute typeAttrib = (ComponentTypeAttribute)Attribute.GetCustomAttribute(settingsApply.Method, typeof(ComponentTypeAttribute));
				if (typeAttrib != null && typeAttrib.Type.Equals(component.GetType()))
					return true;
			}
			return false;
		}

		public override void ApplyComponentSettings(Component component, IEnumerable<DrawingEntity> entities)
		{
			base.ApplyComponentSettings(component, entities);
			
			if(!component.Orientable)
				return;
				
			using (var t = Database.TransactionManager.StartTransaction())
			{
				foreach (var id in entities.Select(e => e.ObjectId))
				{
					var blkRef = t.GetObject(id, autocad.OpenMode.ForRead) as autocad.BlockReference;
					if (blkRef == null)
						continue;

					// Only dynamic blocks are changed. Property names are compared
					// case-insensitively after spaces are removed, so "Flip X" matches.
					if (blkRef.IsDynamicBlock)
					{
						using (var dynBlkRefPropCol = blkRef.DynamicBlockReferencePropertyCollection)
						{
                            foreach (autocad.DynamicBlockReferenceProperty dp in dynBlkRefPropCol)
							{
								var propName = dp.PropertyName.Replace(" ", string.Empty);
								if (component.FlipX && string.Compare("FlipX", propName, true) == 0)
								{
									// The reference is upgraded to write only when a flip is
									// actually applied. A false flag leaves the property
									// unchanged.
									if (!blkRef.IsWriteEnabled)
										blkRef.UpgradeOpen();
									dp.Value = ((short)1);
								}
								if (component.FlipY && string.Compare("FlipY", propName, true) == 0)
								{
									if (!blkRef.IsWriteEnabled)
										blkRef.UpgradeOpen();
									dp.Value = ((short)1);
								}
							}
						}
					}
				}
				t.Commit();
			}
		}
	}
}
