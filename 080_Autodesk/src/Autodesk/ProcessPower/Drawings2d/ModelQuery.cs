using System;
using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>
	/// Runs a query over the model drawings of a view: opens each model file, walks its model space
	/// (skipping entities on frozen or off layers) and hands each entity, with the file it came from,
	/// to the query's own test.
	/// </summary>
	internal abstract class ModelQuery : IDisposable
	{
		protected ModelFile[] m_modelFiles;

		protected ModelQuery(ModelFile[] modelFiles)
		{
			m_modelFiles = modelFiles ?? new ModelFile[0];
		}

		/// <summary>Names of the layers frozen in the view; their entities are not selected.</summary>
		public StringCollection FrozenLayers { get; set; }

		/// <summary>Names of the layers turned off in the view; their entities are not selected.</summary>
		public StringCollection OffLayers { get; set; }

		public void QueryModel()
		{
			foreach (ModelFile modelFile in m_modelFiles)
			{
				using (Database modelDb = new Database(false, true))
				{
					modelDb.ReadDwgFile(modelFile.ModelFileName, FileShare.Read, true, null);
					using (Transaction transaction = modelDb.TransactionManager.StartTransaction())
					{
						BlockTable blockTable = (BlockTable)transaction.GetObject(modelDb.BlockTableId, OpenMode.ForRead);
						BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
						foreach (ObjectId id in modelSpace)
						{
							Entity entity = transaction.GetObject(id, OpenMode.ForRead) as Entity;
							if (entity == null || IsHidden(FrozenLayers, entity.Layer) || IsHidden(OffLayers, entity.Layer))
								continue;
							QueryEntity(entity, modelFile);
						}
						transaction.Commit();
					}
				}
			}
		}

		/// <summary>Tests one model entity (in its model file's coordinates) and records it when selected.</summary>
		protected abstract void QueryEntity(Entity entity, ModelFile modelFile);

		private static bool IsHidden(StringCollection layers, string layer)
		{
			if (layers == null)
				return false;
			foreach (string name in layers)
			{
				if (string.Equals(name, layer, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
