/*
 * Turns parsed PCF components into Part objects and adds them to the active document's database. A
 * single lazily created factory holds two ordered creator lists. Create takes the first general
 * creator whose IsForBlock accepts the component and falls back to UnknownCreator. CreateConnector
 * searches the connector list and has no fallback. Both return null when nothing matches or the
 * creator throws. Append adds a created part according to its runtime type, using the current
 * PCFSetting's LineGroupId, and returns ObjectId.Null when it cannot.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PCFIn;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using PCFIn.PartCreators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCFIn
{
    public class PartFactory
    {
        /// <summary>
        /// Order matters: the first creator that accepts a component wins, so a broad creator
        /// placed before a narrower one would hide it.
        /// </summary>
        private List<IPartCreator> CreatorContainer = new List<IPartCreator>();

        private List<IPartCreator> ConnectorCreatorCreatorContainer = new List<IPartCreator>();

        /// <summary>
        /// Kept outside CreatorContainer so it is tried only after every listed creator has
        /// declined.
        /// </summary>
        private UnknownCreator mUnknowCreator;

        private static PartFactory instance;

        
        private PartFactory()
        {
            Initialize();

            mUnknowCreator = new UnknownCreator();
        }

        /// <summary>
        /// Constructed on the first call; the creator lists are built once in the constructor and
        /// shared by later calls.
        /// </summary>
        public static PartFactory GetFactory()
        {
            if(instance == null)
            {
                instance = new PartFactory();
            }
            return instance;
        }

        public Part Create(PCFComponent pcfComp)
        {
            IPartCreator creator = GetCreator(pcfComp);
            if(creator == null)
            {
                return null;
            }

            Part part = null;
            try
            {
                // Any exception from a creator is swallowed and reported as a null part, the same
                // result as having no matching creator.
                part = creator.Create(pcfComp);
            }
            catch (Exception)
            {
                part = null;
            }
            return part;
        }

        public Part CreateConnector(PCFComponent connectorComp)
        {
            IPartCreator creator = GetConnectorCreator(connectorComp);
            if (creator == null)
            {
                return null;
            }

            Part part = null;
            try
            {
                part = creator.Create(connectorComp);
            }
            catch (Exception)
            {
                part = null;
            }
            return part;
        }

        public static ObjectId Append(Part part)
        {
            if(null == part)
            {
                return ObjectId.Null;
            }

            ObjectId result = ObjectId.Null;
            try
            {
                // Pipes, bends and elbows are appended through their own Append with the line
                // group. For a pipe, the first created id is returned, or the default ObjectId if
                // none was created.
                if (part is PipeWrapper)
                {
                    (part as PipeWrapper).Append(null, null, PCFSetting.CurrentPCFSetting.LineGroupId);
                    result = (part as PipeWrapper).CreatedIds.FirstOrDefault();
                }
                else if (part is BentPipe)
                {
                    result = (part as BentPipe).Append(PCFSetting.CurrentPCFSetting.LineGroupId);
                }
                else if (part is ElbowWrapper)
                {
                    result = (part as ElbowWrapper).Append(PCFSetting.CurrentPCFSetting.LineGroupId);
                }
                else if (part is PipeInlineAsset || part is Connector)
                {
                    // Inline assets and connectors already carry an ObjectId; an invalid one
                    // returns ObjectId.Null without opening a transaction.
                    ObjectId id = part.ObjectId;
                    if (!id.IsValid)
                    {
                        return result;
                    }
                    result = id;

                    // An open-close transaction registers the part as newly created and commits.
                    // If this throws, the catch still returns the id assigned just above.
                    using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        tr.AddNewlyCreatedDBObject(part, true);
                        tr.Commit();
                    }
                }

            }
            catch (System.Exception)
            {
            }

            return result;
        }

        private void Initialize()
        {
            // Clearing first lets Initialize rebuild the lists without duplicating creators.
            CreatorContainer.Clear();
            CreatorContainer.Add(new PipeCreator());
            CreatorContainer.Add(new ElbowCreator());
            CreatorContainer.Add(new OtherPipeInlineAssetCreator());
            CreatorContainer.Add(new BendCreator());
            CreatorContainer.Add(new ReducerCreator());
            CreatorContainer.Add(new OletCreator());
            CreatorContainer.Add(new HalfCouplingCreator());
            CreatorContainer.Add(new TeeCreator());
            CreatorContainer.Add(new StubEndCreator());


            ConnectorCreatorCreatorContainer.Clear();
            ConnectorCreatorCreatorContainer.Add(new WeldCategoryConnectorCreator());
            ConnectorCreatorCreatorContainer.Add(new FlangeConnectorCreator());
            ConnectorCreatorCreatorContainer.Add(new GrooveConnectorCreator());
            ConnectorCreatorCreatorContainer.Add(new GlandConnectorCreator());
        }

        private IPartCreator GetCreator(PCFComponent pcfComp)
        {
            foreach (IPartCreator creator in CreatorContainer)
            {
                if(creator.IsForBlock(pcfComp))
                {
                    return creator;
                }
            }

            // Even the fallback must accept the component; otherwise Create returns null to its
            // caller.
            if (mUnknowCreator != null && mUnknowCreator.IsForBlock(pcfComp))
            {
                return mUnknowCreator;
            }

            return null;
        }

        private IPartCreator GetConnectorCreator(PCFComponent connectorComp)
        {
            foreach (IPartCreator creator in ConnectorCreatorCreatorContainer)
            {
                if (creator.IsForBlock(connectorComp))
                {
                    return creator;
                }
            }

            return null;
        }
    }
}
