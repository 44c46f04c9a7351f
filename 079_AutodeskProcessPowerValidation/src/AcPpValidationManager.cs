/*
 * Runs validation over a set of drawings and reports each step through events. A run starts with
 * the project rules, then visits each drawing: first its drawing rules, then each layout sheet
 * with its sheet rules, then each entity with the entity rules. Every rule kind is picked from the
 * one Rules collection by the interface it implements. A rule evaluates only when its Guid is in
 * Settings.EnabledRuleGuids, though project and drawing rules still get their begin and end
 * events. The manager also keeps each rule's OwnerManager current as rules join or leave, and
 * re-raises the error collection's changes as its own events.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Reflection;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.Validation
{
	public sealed class AcPpValidationManager
	{
		AcPpValidationErrorCollection errors;
		AcPpValidationGuidCollection<AcPpValidationRule> rules;
		AcPpValidationSettings settings;

		/// <summary>
		/// The constructor is public, so managers other than Instance can exist, and each one wires
		/// its own collections. Error events are re-raised with this manager as sender, and rule
		/// events point OwnerManager at the manager that holds the rule.
		/// </summary>
		public AcPpValidationManager()
		{
			errors = new AcPpValidationErrorCollection();
			errors.OnAdded += delegate(Object sender, AcPpValidationGuidCollectionEventArgs<IAcPpValidationError> e) { ErrorNotify(OnErrorAdded, e.Item); };
			errors.OnCleared += delegate(Object sender, EventArgs e) { if (OnErrorsCleared != null) { OnErrorsCleared(this, EventArgs.Empty); } };
			errors.OnRemoved += delegate(Object sender, AcPpValidationGuidCollectionEventArgs<IAcPpValidationError> e) { ErrorNotify(OnErrorRemoved, e.Item); };

			rules = new AcPpValidationGuidCollection<AcPpValidationRule>();
			rules.OnAdded += delegate(Object sender, AcPpValidationGuidCollectionEventArgs<AcPpValidationRule> e) { e.Item.OwnerManager = this; };
			// OnClear fires before the list is emptied, so every rule can still be reached here
			// and detached.
			rules.OnClear += delegate(Object sender, EventArgs e) { foreach (AcPpValidationRule rule in rules) { rule.OwnerManager = null; } };
			rules.OnRemoved += delegate(Object sender, AcPpValidationGuidCollectionEventArgs<AcPpValidationRule> e) { e.Item.OwnerManager = null; };

			settings = new AcPpValidationSettings();

		}

		public AcPpValidationErrorCollection Errors
		{
			get { return errors; }

		}

		public static AcPpValidationManager Instance
		{
			get { return Nested.instance; }

		}

		public event EventHandler<AcPpValidationManagerDrawingEventArgs> OnBeginDrawing;

		public event EventHandler<AcPpValidationManagerDrawingEventArgs> OnEndDrawing;

		public event EventHandler<AcPpValidationManagerDrawingRuleEventArgs> OnBeginDrawingRule;

		public event EventHandler<AcPpValidationManagerDrawingRuleEventArgs> OnEndDrawingRule;

		public event EventHandler<AcPpValidationManagerDrawingRuleItemEventArgs> OnDrawingRuleItem;

		public event EventHandler<AcPpValidationManagerEntityEventArgs> OnBeginEntity;

		public event EventHandler<AcPpValidationManagerEntityEventArgs> OnEndEntity;

		public event EventHandler<AcPpValidationManagerProjectEventArgs> OnBeginProject;

		public event EventHandler<AcPpValidationManagerProjectEventArgs> OnEndProject;

		public event EventHandler<AcPpValidationManagerProjectRuleEventArgs> OnBeginProjectRule;

		public event EventHandler<AcPpValidationManagerProjectRuleEventArgs> OnEndProjectRule;

		public event EventHandler<AcPpValidationManagerProjectRuleItemEventArgs> OnProjectRuleItem;

		public event EventHandler<AcPpValidationManagerSheetEventArgs> OnBeginSheet;

		public event EventHandler<AcPpValidationManagerSheetEventArgs> OnEndSheet;

		public event EventHandler<AcPpValidationManagerProjectEventArgs> OnBeginValidation;

		public event EventHandler<AcPpValidationManagerProjectEventArgs> OnEndValidation;

		public event EventHandler<AcPpValidationManagerErrorEventArgs> OnErrorAdded;

		public event EventHandler<EventArgs> OnErrorsCleared;

		public event EventHandler<AcPpValidationManagerErrorEventArgs> OnErrorRemoved;

		public AcPpValidationGuidCollection<AcPpValidationRule> Rules
		{
			get { return rules; }

		}

		public AcPpValidationSettings Settings
		{
			get { return settings; }

		}

		/// <summary>
		/// Raises OnDrawingRuleItem with the given rule and text; when no handler is attached it
		/// does nothing.
		/// </summary>
		public void DrawingRuleItemNotify(Database drawing, IAcPpDrawingValidationRule rule, String text)
		{
			if (OnDrawingRuleItem != null)
			{
				OnDrawingRuleItem(this, new AcPpValidationManagerDrawingRuleItemEventArgs()
					{ Drawing = drawing, Manager = this, Rule = rule, Text = text });
			}

		}

		public void ProjectRuleItemNotify(IAcPpValidationDrawingManager drawings, IAcPpProjectValidationRule rule, String text)
		{
			if (OnProjectRuleItem != null)
			{
				OnProjectRuleItem(this, new AcPpValidationManagerProjectRuleItemEventArgs()
					{ Drawings = drawings, Manager = this, Rule = rule, Text = text });
			}

		}

		/// <summary>
		/// Project rules get the drawing set itself here, whereas ValidateProject passes them null;
		/// otherwise the two methods raise the same events in the same order and run the same
		/// drawing pass.
		/// </summary>
		public void ValidateDrawings(IAcPpValidationDrawingManager drawings)
		{
			StringCollection enabledGuids = Settings.EnabledRuleGuids;

			ProjectNotify(OnBeginValidation, drawings);
			ProjectNotify(OnBeginProject, drawings);

			foreach (IAcPpProjectValidationRule rule in GetRules<IAcPpProjectValidationRule>())
			{
				ProjectRuleNotify(OnBeginProjectRule, drawings, rule);

				// StringCollection.Contains compares exactly, including case; a disabled rule
				// skips only Evaluate, not its events.
				if (enabledGuids.Contains(rule.Guid))
				{
					rule.Evaluate(drawings);

				}

				ProjectRuleNotify(OnEndProjectRule, drawings, rule);

			}

			ValidateDrawingsImp(drawings);

			ProjectNotify(OnEndProject, drawings);
			ProjectNotify(OnEndValidation, drawings);

		}

		public void ValidateProject(IAcPpValidationDrawingManager drawings)
		{
			StringCollection enabledGuids = Settings.EnabledRuleGuids;

			ProjectNotify(OnBeginValidation, drawings);
			ProjectNotify(OnBeginProject, drawings);

			foreach (IAcPpProjectValidationRule rule in GetRules<IAcPpProjectValidationRule>())
			{
				ProjectRuleNotify(OnBeginProjectRule, drawings, rule);

				if (enabledGuids.Contains(rule.Guid))
				{
					// Project rules receive null here, so they must handle a null argument when
					// called through ValidateProject.
					rule.Evaluate(null);

				}

				ProjectRuleNotify(OnEndProjectRule, drawings, rule);

			}

			ValidateDrawingsImp(drawings);

			ProjectNotify(OnEndProject, drawings);
			ProjectNotify(OnEndValidation, drawings);

		}

		void DrawingNotify(EventHandler<AcPpValidationManagerDrawingEventArgs> handler, Database drawing, PnPProjectDrawing projectDrawing)
		{
			if (handler != null)
			{
				handler(this, new AcPpValidationManagerDrawingEventArgs()
					{ Drawing = drawing, Manager = this, ProjectDrawing = projectDrawing });
			}

		}

		void DrawingRuleNotify(EventHandler<AcPpValidationManagerDrawingRuleEventArgs> handler, Database drawing, IAcPpDrawingValidationRule rule, PnPProjectDrawing projectDrawing)
		{
			if (handler != null)
			{
				handler(this, new AcPpValidationManagerDrawingRuleEventArgs()
					{ Drawing = drawing, Manager = this, Rule = rule, ProjectDrawing = projectDrawing  });
			}

		}

		void EntityNotify(EventHandler<AcPpValidationManagerEntityEventArgs> handler, Entity entity)
		{
			if (handler != null)
			{
				handler(this, new AcPpValidationManagerEntityEventArgs() { Entity = entity, Manager = this });
			}

		}

		void ErrorNotify(EventHandler<AcPpValidationManagerErrorEventArgs> handler, IAcPpValidationError error)
		{
			if (handler != null)
			{
				handler(this, new AcPpValidationManagerErrorEventArgs() { Error = error, Manager = this });
			}

		}

		/// <summary>
		/// Builds a new collection on each call, in Rules order, of the rules that implement
		/// T_RULETYPE. A rule that implements several rule interfaces appears in each matching
		/// result. Add cannot meet a duplicate Guid here, because Rules already rejects duplicates
		/// under the same exact match.
		/// </summary>
		AcPpValidationGuidCollection<T_RULETYPE> GetRules<T_RULETYPE>()
			where T_RULETYPE : class, IAcPpValidationGuidItem
		{
			AcPpValidationGuidCollection<T_RULETYPE> typedRules = new AcPpValidationGuidCollection<T_RULETYPE>();

			foreach (AcPpValidationRule rule in Rules)
			{
				T_RULETYPE typedRule = rule as T_RULETYPE;

				if (typedRule != null)
				{
					typedRules.Add(typedRule);

				}

			}

			return typedRules;

		}

		void ProjectNotify(EventHandler<AcPpValidationManagerProjectEventArgs> handler, IAcPpValidationDrawingManager drawings)
		{
			if (handler != null)
			{
				handler(this, new AcPpValidationManagerProjectEventArgs() { Drawings = drawings, Manager = this });
			}

		}

		void ProjectRuleNotify(EventHandler<AcPpValidationManagerProjectRuleEventArgs> handler, IAcPpValidationDrawingManager drawings, IAcPpProjectValidationRule rule)
		{
			if (handler != null)
			{
				handler(this, new AcPpValidationManagerProjectRuleEventArgs() { Drawings = drawings, Manager = this, Rule = rule  });
			}

		}

		void SheetNotify(EventHandler<AcPpValidationManagerSheetEventArgs> handler, BlockTableRecord sheet)
		{
			if (handler != null)
			{
				handler(this, new AcPpValidationManagerSheetEventArgs() { Manager = this, Sheet = sheet });
			}

		}

		/// <summary>
		/// Decides once, from the enabled drawing rules only, how each drawing is obtained, then
		/// runs each drawing through its drawing rules and ValidateSheets.
		/// </summary>
		void ValidateDrawingsImp(IAcPpValidationDrawingManager drawings)
		{
			String methodName = MethodBase.GetCurrentMethod().Name;

			StringCollection enabledGuids = Settings.EnabledRuleGuids;

			// This local holds only drawing rules and hides the field of the same name.
			AcPpValidationGuidCollection<IAcPpDrawingValidationRule> rules = GetRules<IAcPpDrawingValidationRule>();

			Boolean requeriesOpenDrawing = false;
			Boolean requeriesLoadDrawing = false;

			// Open outranks load, and the first enabled rule that needs an open drawing ends the
			// scan. For example, if enabled A needs load and enabled B needs open, every drawing
			// is acquired; with only A, each drawing is loaded; with neither, dwg stays null and
			// drawing rules evaluate against null.
			foreach (IAcPpDrawingValidationRule rule in rules)
			{
				if (enabledGuids.Contains(rule.Guid) == true)
				{
					if (rule.RequeriesOpenDrawing == true)
					{
						requeriesOpenDrawing = true;

						break;

					}
					else if (rule.RequeriesLoadDatabase == true)
					{
						requeriesLoadDrawing = true;

					}

				}

			}

			Int32 drawingCount = drawings.Count;

			for (Int32 index = 0; index < drawingCount; index++)
			{
				Database dwg = null;

				// If the acquire or load throws or returns null, the drawing is skipped with no
				// drawing events and no release call.
				if (requeriesOpenDrawing || requeriesLoadDrawing)
				{
					try
					{
						if (requeriesOpenDrawing == true)
						{
							dwg = drawings.AcquireDrawingAction(index);

						}
						else
						{
							dwg = drawings.LoadDatabaseAction(index);

						}

					}
					catch (Exception)
					{
					}

					if (dwg == null)
					{
						continue;

					}

				}

				// Every exception, a cancel included, propagates once the finally block has
				// released the drawing; the remaining drawings, OnEndProject and OnEndValidation
				// are then skipped.
				try
				{
					// ProjectDrawings is read at the same position as the converters, so it must
					// hold at least Count entries.
					PnPProjectDrawing projectDrawing = drawings.ProjectDrawings[index];

					DrawingNotify(OnBeginDrawing, dwg, projectDrawing);

					foreach (IAcPpDrawingValidationRule rule in rules)
					{
						DrawingRuleNotify(OnBeginDrawingRule, dwg, rule, projectDrawing);

						if (enabledGuids.Contains(rule.Guid))
						{
							rule.Evaluate(dwg);

						}

						DrawingRuleNotify(OnEndDrawingRule, dwg, rule, projectDrawing);

					}

					// When dwg is null, ValidateSheets returns at once, so sheet and entity rules
					// never run for that drawing.
					ValidateSheets(dwg);

					DrawingNotify(OnEndDrawing, dwg, projectDrawing);

				}
                catch (PnIDProgressCancelException)
                {
                    throw;
                }
                catch (Exception ex)
				{
					throw;
				}
				finally
				{
					// Only a drawing that was actually obtained is released; runs that needed
					// neither open nor load never call ReleaseDrawingAction.
					if (dwg != null)
					{
						drawings.ReleaseDrawingAction(index);

					}

				}

			}

		}

		/// <summary>
		/// Skips objects that are not entities. Every id is read before any rule runs; then each
		/// entity gets OnBeginEntity, the enabled entity rules and OnEndEntity. Entity rules have
		/// no begin or end events of their own.
		/// </summary>
		void ValidateEntities(BlockTableRecord sheet)
		{
			StringCollection enabledGuids = Settings.EnabledRuleGuids;

			AcPpValidationGuidCollection<IAcPpEntityValidationRule> rules = GetRules<IAcPpEntityValidationRule>();

			// The sheet's entities, opened in the transaction ValidateSheets holds.
			List<Entity> entities = new List<Entity>();

			foreach (ObjectId id in sheet)
			{
				Entity ent = id.GetObject(OpenMode.ForRead) as Entity;

				if (ent != null)
				{
					entities.Add(ent);

				}

			}

			foreach (Entity entity in entities)
			{
				EntityNotify(OnBeginEntity, entity);

				foreach (IAcPpEntityValidationRule rule in rules)
				{
					if (enabledGuids.Contains(rule.Guid))
					{
						rule.Evaluate(entity);

					}

				}

				EntityNotify(OnEndEntity, entity);

			}

		}

		void ValidateSheets(Database dwg)
		{
			StringCollection enabledGuids = Settings.EnabledRuleGuids;

			AcPpValidationGuidCollection<IAcPpSheetValidationRule> rules = GetRules<IAcPpSheetValidationRule>();

			// The sheets are the drawing's layouts (model space and the paper spaces); a drawing no
			// enabled rule obtained is null and has none.
			if (dwg == null)
			{
				return;

			}

			// Commit runs only after every sheet is done; if a rule throws, the using block
			// disposes the transaction without committing it.
			using (Transaction tr = dwg.TransactionManager.StartTransaction())
			{
				List<BlockTableRecord> sheets = new List<BlockTableRecord>();
				BlockTable blocks = (BlockTable)tr.GetObject(dwg.BlockTableId, OpenMode.ForRead);

				foreach (ObjectId id in blocks)
				{
					BlockTableRecord block = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);

					if (block.IsLayout)
					{
						sheets.Add(block);

					}

				}

				// Each sheet gets OnBeginSheet, the enabled sheet rules, then its entities, then
				// OnEndSheet.
				foreach (BlockTableRecord sheet in sheets)
				{
					SheetNotify(OnBeginSheet, sheet);

					foreach (IAcPpSheetValidationRule rule in rules)
					{
						if (enabledGuids.Contains(rule.Guid))
						{
							rule.Evaluate(sheet);

						}

					}

					ValidateEntities(sheet);

					SheetNotify(OnEndSheet, sheet);

				}

				tr.Commit();

			}

		}

		/// <summary>
		/// Holds the single shared instance; the runtime runs the static constructor once, on first
		/// access to instance.
		/// </summary>
		class Nested
		{
			static internal readonly AcPpValidationManager instance;

			static Nested()
			{
				instance = new AcPpValidationManager();

			}

		}

	}

	/// <summary>
	/// These event argument types only carry values; each notify helper sets Manager to the raising
	/// manager and fills in the drawing, rule, sheet, entity, error or text for that step.
	/// </summary>
	public sealed class AcPpValidationManagerDrawingEventArgs : EventArgs
	{
		public Database Drawing { get; set; }

		public AcPpValidationManager Manager { get; set; }

		public PnPProjectDrawing ProjectDrawing { get; set; }

	}

	public sealed class AcPpValidationManagerDrawingRuleEventArgs : EventArgs
	{
		public Database Drawing { get; set; }

		public AcPpValidationManager Manager { get; set; }

		public IAcPpDrawingValidationRule Rule { get; set; }

		public PnPProjectDrawing ProjectDrawing { get; set; }

    }

	/// <summary>
	/// Text and Drawing are whatever the caller passed to DrawingRuleItemNotify.
	/// </summary>
	public sealed class AcPpValidationManagerDrawingRuleItemEventArgs : EventArgs
	{
		public Database Drawing { get; set; }

		public AcPpValidationManager Manager { get; set; }

		public IAcPpDrawingValidationRule Rule { get; set; }

		public String Text { get; set; }

	}

	public sealed class AcPpValidationManagerEntityEventArgs : EventArgs
	{
		public Entity Entity { get; set; }

		public AcPpValidationManager Manager { get; set; }

	}

	public sealed class AcPpValidationManagerErrorEventArgs : EventArgs
	{
		public IAcPpValidationError Error { get; set; }

		public AcPpValidationManager Manager { get; set; }

	}

	/// <summary>
	/// Serves both the project events and the whole-validation events; Drawings is the set passed
	/// to ValidateDrawings or ValidateProject.
	/// </summary>
	public sealed class AcPpValidationManagerProjectEventArgs : EventArgs
	{
		public IAcPpValidationDrawingManager Drawings { get; set; }

		public AcPpValidationManager Manager { get; set; }

	}

	public sealed class AcPpValidationManagerProjectRuleEventArgs : EventArgs
	{
		public IAcPpValidationDrawingManager Drawings { get; set; }

		public AcPpValidationManager Manager { get; set; }

		public IAcPpProjectValidationRule Rule { get; set; }

	}

	public sealed class AcPpValidationManagerProjectRuleItemEventArgs : EventArgs
	{
		public IAcPpValidationDrawingManager Drawings { get; set; }

		public AcPpValidationManager Manager { get; set; }

		public IAcPpProjectValidationRule Rule { get; set; }

		public String Text { get; set; }

	}

	public sealed class AcPpValidationManagerSheetEventArgs : EventArgs
	{
		public AcPpValidationManager Manager { get; set; }

		public BlockTableRecord Sheet { get; set; }

	}

}
