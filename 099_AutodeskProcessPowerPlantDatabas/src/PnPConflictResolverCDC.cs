using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Synchronization = Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
	/// <summary>
	/// Resolves replication conflicts between a master (server) and a client database. Tag registry
	/// conflicts go through ResolveTags, metadata conflicts through ResolveMetadata, and everything
	/// else through the base resolver via Resolve.
	/// </summary>
	public class PnPConflictResolverCDC : Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncDefaultConflictResolver
	{
		/// <summary>
		/// Buckets filled by GroupConflicts. They are never cleared here, so calling
		/// ResolveMetadata again on the same instance replays the conflicts grouped by earlier
		/// calls.
		/// </summary>
		GroupedConflicts m_serverConflicts = new GroupedConflicts();
		GroupedConflicts m_clientConflicts = new GroupedConflicts();

		public PnPConflictResolverCDC(Synchronization.PnPSyncDirection dir, Synchronization.PnPSyncConflictResolution res) : base(dir,res)
		{

		}

		// preloads the nozzle owner ids from the conflicts into the caches of their respective
		// providers so that the nozzle tags can be mapped during resolution.

		internal void PreloadNozzles(Synchronization.PnPSyncConflicts conflicts)
		{
			// iterate all the tags in the array of conflicts
			for(int ii = 0; ii < conflicts.Count; ii++)
			{
				// cache this off to shorten the code below
				Synchronization.PnPSyncConflict pc = conflicts[ii];

				// convenience pointer
				Synchronization.PnPSyncDbId sdbid = pc.ServerSyncId as Synchronization.PnPSyncDbId;

				// look at the client one too
				Synchronization.PnPSyncDbId cdbid = pc.ClientSyncId as Synchronization.PnPSyncDbId;

				// convenience pointers in case we need to cache any row in grids
				PnPSyncItemProviderCDC cprov = pc.ClientItemProvider as PnPSyncItemProviderCDC;
				// Either provider may be null, or not a PnPSyncItemProviderCDC. The nozzle test
				// below dereferences the provider on the side whose id is present, so that side's
				// provider must be set.
				PnPSyncItemProviderCDC sprov = pc.ServerItemProvider as PnPSyncItemProviderCDC;

				// only want the nozzle ones
				if((sdbid != null && sdbid.ObjectType == Synchronization.PnPSyncObjectType.Nozzle && sprov.IsNozzle(sdbid.TableName)) ||
					(cdbid != null && cdbid.ObjectType == Synchronization.PnPSyncObjectType.Nozzle && cprov.IsNozzle(cdbid.TableName)))
				{
					// For delete and update-versus-delete conflicts, both sides get an owner
					// mapping. Each side's row is looked up by guid in the opposite provider.
					if(pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkNoneServerPkDel ||
						pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkDelServerPkNone ||
						pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkUpdateServerPkDelete ||
						pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkDeleteServerPkUpdate)
					{
						if(sdbid != null)
						{
							// Owner ids come from the other provider, keyed by this side's row
							// guid, and are recorded against this side's row id. That lets later
							// tag mapping find the counterpart without reading the table.
							System.Tuple<int,int> dpbid = cprov.GetNozzleOwnerId(sdbid.RawGuid);
							sprov.AddNozzleIdWithOther(sdbid.RowId,dpbid);
						}
						if(cdbid != null)
						{
							System.Tuple<int,int> dpbid = sprov.GetNozzleOwnerId(cdbid.RawGuid);
							cprov.AddNozzleIdWithOther(cdbid.RowId,dpbid);
						}
					}
					else if(pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkInsertServerPkNone)
					{
						// Only the side that holds the row is mapped. Here it is the server side,
						// mapped into the client provider.
						if(sdbid != null)
						{
							System.Tuple<int,int> dpbid = cprov.GetNozzleOwnerId(sdbid.RawGuid);
							sprov.AddNozzleIdWithOther(sdbid.RowId,dpbid);
						}
					}
					else if(pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkNoneServerPkInsert)
					{
						if(cdbid != null)
						{
							System.Tuple<int,int> dpbid = sprov.GetNozzleOwnerId(cdbid.RawGuid);
							cprov.AddNozzleIdWithOther(cdbid.RowId,dpbid);
						}
					}
					else if(pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkUpdateServerPkNone)
					{
						if(sdbid != null)
						{
							System.Tuple<int,int> dpbid = cprov.GetNozzleOwnerId(sdbid.RawGuid);
							sprov.AddNozzleIdWithOther(sdbid.RowId,dpbid);
						}
					}
					else if(pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkNoneServerPkUpdate)
					{
						if(cdbid != null)
						{
							System.Tuple<int,int> dpbid = sprov.GetNozzleOwnerId(cdbid.RawGuid);
							cprov.AddNozzleIdWithOther(cdbid.RowId,dpbid);
						}
					}

				}
			}
		}

		/// <summary>
		/// Tag registry rows are skipped in both directions. Any other failure from the base
		/// resolver is recorded on the conflict through OnError instead of being thrown.
		/// </summary>
		public override void Resolve(Synchronization.PnPSyncConflict conflict)
		{
			// shortcut to make this easier to read
			Synchronization.PnPSyncDbId srvid = conflict.ServerSyncId as Synchronization.PnPSyncDbId;
			Synchronization.PnPSyncDbId cltid = conflict.ClientSyncId as Synchronization.PnPSyncDbId;

			// tag registry conflicts are not resolved here; they are handled by ResolveTags()
			if((srvid != null && String.Compare(srvid.TableName,"PnPTagRegistry",StringComparison.OrdinalIgnoreCase) == 0) ||
				(cltid != null && String.Compare(cltid.TableName,"PnPTagRegistry",StringComparison.OrdinalIgnoreCase)== 0))
			{
				// The conflict is left unresolved here, so it is still available to ResolveTags.
				return;
			}

            try
            {
                base.Resolve(conflict);
            }
            catch(Exception ex)
            {
                OnError(conflict, ex);
            }
        }

        // resolves the tag conflicts
		public void ResolveTags(List<Synchronization.PnPSyncConflict> conflicts)
		{
            // One failing conflict is recorded and the loop continues, so the remaining tags are
            // still processed.
            foreach (Synchronization.PnPSyncConflict pc in conflicts)
            {
                // don't allow errors to stop the iteration
                try
                {
                    // only these tags.
                    if (pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkInsertServerPkNone)
                    {
                        InsertTag(pc.ServerSyncId as PnPTagSyncId, pc.ServerItemProvider as PnPSyncItemProviderCDC, pc.ClientItemProvider as PnPSyncItemProviderCDC, true);
                        pc.Resolved = true;
                    }
                    // This is an "if", not an "else if". Only one insert type can match, so the
                    // delete and duplicate branches are still reached only when neither insert
                    // type matched.
                    if (pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkNoneServerPkInsert)
                    {
                        InsertTag(pc.ClientSyncId as PnPTagSyncId, pc.ClientItemProvider as PnPSyncItemProviderCDC, pc.ServerItemProvider as PnPSyncItemProviderCDC, false);
                        pc.Resolved = true;
                    }
                    // these tags are removed from master or deleted in client.  Same result
                    else if (pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkNoneServerPkDel)
                    {
                        DeleteTag(pc.ServerSyncId as PnPTagSyncId, pc.ServerItemProvider as PnPSyncItemProviderCDC, pc.ClientItemProvider as PnPSyncItemProviderCDC);
                        pc.Resolved = true;
                    }
                    else if (pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkDelServerPkNone)
                    {
                        DeleteTag(pc.ClientSyncId as PnPTagSyncId, pc.ClientItemProvider as PnPSyncItemProviderCDC, pc.ServerItemProvider as PnPSyncItemProviderCDC);
                        pc.Resolved = true;
                    }
                    else if (pc.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkInsertServerPkInsert)
                    {
                        ResolveDuplicateTag(pc.ServerSyncId as PnPTagSyncId, pc.ClientSyncId as PnPTagSyncId, pc.ServerItemProvider as PnPSyncItemProviderCDC, pc.ClientItemProvider as PnPSyncItemProviderCDC);
                        pc.Resolved = true;
                    }
                }
                catch (Exception ex)
                {
                    // log and record the error
                    OnError(pc, ex);
                }
            }
		}

		/// <summary>
		/// Insert-insert of the same tag is settled in master's favour. The client copy is
		/// invalidated and the master tag is re-inserted into the client.
		/// </summary>
		private void ResolveDuplicateTag(PnPTagSyncId srvtagid, PnPTagSyncId clntagid, PnPSyncItemProviderCDC srvprovider, PnPSyncItemProviderCDC cltprovider)
		{
			// we only care about tag domain stuff first
			if(srvtagid == null || clntagid == null || srvprovider == null || cltprovider == null)
			{
				// A missing id or provider silently leaves the conflict to be marked resolved by
				// the caller.
				return;
			}

			// check to see if the row guids of the two pnprows are the same.

			PnPRow srvrow = srvprovider.GetPnPRow(srvtagid.RefRowId);
			PnPRow cltrow = cltprovider.GetPnPRow(clntagid.RefRowId);

			// pathological
			if(srvrow != null && cltrow != null && srvrow.RowGuid == cltrow.RowGuid)
			{
				// Both tags point at the same row guid, so they are the same object and nothing is
				// changed.
				return;
			}

			// get rid of the tags in the client so that when we insert the one from master, we don't have
			// a guid, pair, pid conflict

			// invalidate in client
			cltprovider.InvalidateTag(clntagid.RefRowId);

			// invalidate in master
			int ii = srvprovider.CDCSyncProvider.GetMappedId(clntagid.RefRowId);
			// GetMappedId returns 0 or less when the client row has no counterpart in master. In
			// that case nothing is invalidated on the master side.
			if(ii > 0)
			{
				srvprovider.InvalidateTag(ii);
            }

            PnPDbReplicator.Log(LogLevel.Warn, string.Format("Duplicate tag '{0}' resolved in master favor", clntagid.Tag)); 

            // The master tag is deleted from the client first, then inserted, so the insert cannot
            // collide with an existing entry.
            DeleteTag(srvtagid, srvprovider, cltprovider);
			InsertTag(srvtagid, srvprovider, cltprovider, true);
		}

		/// <summary>
		/// Copies a tag from src to tgt. On a clash, bInSrcFavor decides which side loses the tag.
		/// src must be non-null, because only tagid and tgt are checked.
		/// </summary>
		private void InsertTag(PnPTagSyncId tagid, PnPSyncItemProviderCDC src, PnPSyncItemProviderCDC tgt, bool bInSrcFavor)
		{
			// just blow off any case where we don't have them both
			if(tagid == null || tgt == null)
			{
				return;
			}

			if(src.IsNozzleTag(tagid))
			{
                // Nozzle tags are re-keyed to the target's owner ids before lookup. Passing -1
                // leaves the owner to be resolved by the mapping itself.
                tagid = tgt.MakeMappedNozzleTag(tagid, -1);
			}

			// this is an insert only resolution event so first check to see if we have one.  If we don't
			// you can just insert it.
			PnPTagSyncId dup = tgt.GetItem(tagid, true) as PnPTagSyncId;
			// With no clash in the target, the tag is simply inserted, and no warning is logged.
			if(dup == null)
			{
				tgt.InsertTag(tagid);
				return;
			}

			// ok, at this point, we have a matching tag in the target.

			if(bInSrcFavor)
			{
				// first invalidate the dup in the target.
				tgt.InvalidateTag(dup.RefRowId);

				// delete it in target
				tgt.DeleteTag(dup);

				// now insert it
				tgt.InsertTag(tagid);
			}
			else
			{
				// first invalidate this tag in our source machine.  It's our fault, we changed it.
				src.InvalidateTag(tagid.RefRowId);

				// invalidate it in the dest too
				int rowid = tgt.CDCSyncProvider.GetMappedId(tagid.RefRowId);
				// Only a positive mapped id refers to an existing target row.
				if(rowid > 0)
				{
					tgt.InvalidateTag(rowid);
				}

				// delete this tag in the source machine
				src.DeleteTagById(tagid);
			}
            PnPDbReplicator.Log(LogLevel.Warn, string.Format("Duplicate tag '{0}' invalidated.", tagid.Tag));
        }

        /// <summary>
        /// Removes the tag from tgt if it exists there. For a nozzle tag, the owner mapping is
        /// taken from the cache, or otherwise built from src's row guid, so the target-side tag can
        /// be found.
        /// </summary>
        private void DeleteTag(PnPTagSyncId tagid, PnPSyncItemProviderCDC src, PnPSyncItemProviderCDC tgt)
        {
            // again, if either is null or we don't have a valid source and target, do nothing
            if (tagid == null || tgt == null)
             {
                return;
            }


            // we need to go look for the other one in the grid cache since it's not in the table
            // completely
            if (src.IsNozzleTag(tagid))
            {
                Tuple<int, int> tup = src.FindNozzleIdOther(tagid.RefRowId);
                if (tup == null)
                {
                    // get the pnprow from the local cached grid
                    PnPRow sr = src.GetPnPRow(tagid.RefRowId);
                    if (sr != null)
                    {
                        // find the row in the other grid
                        tup = tgt.GetNozzleOwnerId(sr.RowGuid);
                        // The result is cached even when it is null.
                        src.AddNozzleIdWithOther(sr.RowId, tup);

                        // fix the tagid if we found a mapping
                        if (tup != null)
                        {

                            // Without a mapping, the unmapped tagid is used for the lookup and may
                            // not be found.
                            tagid = tgt.MakeMappedNozzleTag(tagid, tup.Item2);
                        }
                    }
                }
                else
                {
                    tagid = tgt.MakeMappedNozzleTag(tagid, tup.Item2);
                }
            }

            // and see if we have it
            Synchronization.IPnPSyncItem olditem = tgt.GetItem(tagid, true);
            // Deleting a tag that is absent from the target is a no-op.
            if (olditem != null)
            {
                tgt.DeleteTag(tagid);
            }
        }

        // this one is generic since metadata conflicts (including column positions) require
        // reloading the client, unlike the other conflicts that allow you to handle on a
        // per item basis
        public virtual void ResolveMetadata(List<Synchronization.PnPSyncConflict> conflicts)
		{
			// nothing to resolve
			if(conflicts == null || conflicts.Count == 0)
			{
				return;
			}
			
			// group them
			GroupConflicts(conflicts);

			// iterate them, adding what we need
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.deltabs)
			{
				// Deletions run before additions. A clashing item in an insert-insert conflict
				// sits in both lists, so it is removed before it is re-added.
				ResolveDeletedServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.deltabs)
			{
				ResolveDeletedClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.delcols)
			{
				ResolveDeletedServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.delcols)
			{
				ResolveDeletedClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.newcols)
			{
				ResolveNewServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.newcols)
			{
				ResolveNewClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.newtabs)
			{
				ResolveNewServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.newtabs)
			{
				ResolveNewClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.deltabattrs)
			{
				ResolveDeletedServerMetadataItem(conflict);
			}

			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.deltabattrs)
			{
				ResolveDeletedClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.delcolattrs)
			{
				ResolveDeletedServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.delcolattrs)
			{
				ResolveDeletedClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.updtabattrs)
			{
				ResolveUpdatedServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.updtabattrs)
			{
				ResolveUpdatedClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.updcolattrs)
			{
				ResolveUpdatedServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.updcolattrs)
			{
				ResolveUpdatedClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.updtabs)
			{
				ResolveUpdatedServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.updtabs)
			{
				ResolveUpdatedClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.updcols)
			{
				ResolveUpdatedServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.updcols)
			{
				ResolveUpdatedClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.newtabattrs)
			{
				ResolveNewClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.newtabattrs)
			{
				ResolveNewServerMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_clientConflicts.newcolattrs)
			{
				ResolveNewClientMetadataItem(conflict);
			}
			foreach(Synchronization.PnPSyncConflict conflict in m_serverConflicts.newcolattrs)
			{
				ResolveNewServerMetadataItem(conflict);
			}
		}

		/// <summary>
		/// Routes by metadata table: PnPTables are tables, PnPProperties are columns, and the other
		/// two are attributes. The comparison is case-sensitive, and any other table name is
		/// dropped without a bucket. ssid must be non-null.
		/// </summary>
		private void AddInsertConflict(GroupedConflicts grp, PnPMetadataSyncId ssid, Synchronization.PnPSyncConflict c)
		{
			if(String.Compare("PnPTables",ssid.TableName) == 0)
			{
				grp.newtabs.Add(c);
			}
			else if(String.Compare("PnPProperties",ssid.TableName) == 0)
			{
				grp.newcols.Add(c);
			}
			else if(String.Compare("PnPTableAttributes",ssid.TableName) == 0)
			{
				grp.newtabattrs.Add(c);
			}
			else if(String.Compare("PnPColumnAttributes",ssid.TableName) == 0)
			{
				grp.newcolattrs.Add(c);
			}
		}

		private void AddDeleteConflict(GroupedConflicts grp, PnPMetadataSyncId ssid, Synchronization.PnPSyncConflict c)
		{
			if(String.Compare("PnPTables",ssid.TableName) == 0)
			{
				grp.deltabs.Add(c);
			}
			else if(String.Compare("PnPProperties",ssid.TableName) == 0)
			{
				grp.delcols.Add(c);
			}
			else if(String.Compare("PnPTableAttributes",ssid.TableName) == 0)
			{
				grp.deltabattrs.Add(c);
			}
			else if(String.Compare("PnPColumnAttributes",ssid.TableName) == 0)
			{
				grp.delcolattrs.Add(c);
			}
		}

		private void AddUpdateConflict(GroupedConflicts grp, PnPMetadataSyncId ssid, Synchronization.PnPSyncConflict c)
		{
			if(String.Compare("PnPTables",ssid.TableName) == 0)
			{
				grp.updtabs.Add(c);
			}
			else if(String.Compare("PnPProperties",ssid.TableName) == 0)
			{
				// Column updates land in updtabs.
				grp.updtabs.Add(c);
			}
			else if(String.Compare("PnPTableAttributes",ssid.TableName) == 0)
			{
				grp.updtabattrs.Add(c);
			}
			else if(String.Compare("PnPColumnAttributes",ssid.TableName) == 0)
			{
				grp.updcolattrs.Add(c);
			}
		}

		/// <summary>
		/// The clnt parameter is unused. The server side deletes its item and then re-adds it, with
		/// the same conflict in both lists.
		/// </summary>
		private void AddInsertInsertConflict(GroupedConflicts clnt, GroupedConflicts srv, PnPMetadataSyncId ssid, Synchronization.PnPSyncConflict c)
		{
			// Make the server fix this but add the thing
			if(String.Compare("PnPTables",ssid.TableName) == 0)
			{
				srv.deltabs.Add(c);
				srv.newtabs.Add(c);
			}
			else if(String.Compare("PnPProperties",ssid.TableName) == 0)
			{
				srv.delcols.Add(c);
				srv.newcols.Add(c);
			}
			else if(String.Compare("PnPTableAttributes",ssid.TableName) == 0)
			{
				srv.deltabattrs.Add(c);
				srv.newtabattrs.Add(c);
			}
			else if(String.Compare("PnPColumnAttributes",ssid.TableName) == 0)
			{
				srv.delcolattrs.Add(c);
				srv.newcolattrs.Add(c);
			}
		}

		private void AddUpdateUpdateConflict(GroupedConflicts clnt, GroupedConflicts srv, PnPMetadataSyncId ssid, Synchronization.PnPSyncConflict c)
		{
			if(String.Compare("PnPTables",ssid.TableName) == 0)
			{
				srv.updtabs.Add(c);
			}
			else if(String.Compare("PnPProperties",ssid.TableName) == 0)
			{
				srv.updcols.Add(c);
			}
			else if(String.Compare("PnPTableAttributes",ssid.TableName) == 0)
			{
				srv.updtabattrs.Add(c);
			}
			else if(String.Compare("PnPColumnAttributes",ssid.TableName) == 0)
			{
				srv.updcolattrs.Add(c);
			}
		}

		private void AddDeleteUpdateConflict(GroupedConflicts clnt, GroupedConflicts srv, PnPMetadataSyncId ssid, Synchronization.PnPSyncConflict c)
		{
			if(String.Compare("PnPTables",ssid.TableName) == 0)
			{
				srv.deltabs.Add(c);
			}
			else if(String.Compare("PnPProperties",ssid.TableName) == 0)
			{
				srv.delcols.Add(c);
			}
			else if(String.Compare("PnPTableAttributes",ssid.TableName) == 0)
			{
				srv.deltabattrs.Add(c);
			}
			else if(String.Compare("PnPColumnAttributes",ssid.TableName) == 0)
			{
				srv.delcolattrs.Add(c);
			}
		}

		/// <summary>
		/// An update against a delete is resolved by re-adding the item.
		/// </summary>
		private void AddUpdateDeleteConflict(GroupedConflicts clnt, GroupedConflicts srv, PnPMetadataSyncId ssid, Synchronization.PnPSyncConflict c)
		{
			if(String.Compare("PnPTables",ssid.TableName) == 0)
			{
				srv.newtabs.Add(c);
			}
			else if(String.Compare("PnPProperties",ssid.TableName) == 0)
			{
				srv.newcols.Add(c);
			}
			else if(String.Compare("PnPTableAttributes",ssid.TableName) == 0)
			{
				srv.newtabattrs.Add(c);
			}
			else if(String.Compare("PnPColumnAttributes",ssid.TableName) == 0)
			{
				srv.newcolattrs.Add(c);
			}
		}

		// this is an internal method
		internal void GroupConflicts(List<Synchronization.PnPSyncConflict> conflicts)
		{
			// Already resolved conflicts are skipped. The other types are bucketed by the side
			// that changed, and two-sided conflicts are bucketed server-side using the client id.
			foreach(Synchronization.PnPSyncConflict c in conflicts)
			{
				if(!c.Resolved)
				{
					// convenience variable
					PnPMetadataSyncId srvid = c.ServerSyncId as PnPMetadataSyncId;
					PnPMetadataSyncId cltid = c.ClientSyncId as PnPMetadataSyncId;

					// if inserted here, insert it on the client
					if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkInsertServerPkNone)
					{
						AddInsertConflict(m_serverConflicts,srvid,c);
					}
					// if inserted in the client, insert it on the server
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkNoneServerPkInsert)
					{
						AddInsertConflict(m_clientConflicts,cltid,c);
					}
					// if deleted here, delete it there
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkNoneServerPkDel)
					{
						AddDeleteConflict(m_serverConflicts,srvid,c);
					}
					// if deleted there, apply those changes here
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkDelServerPkNone)
					{
						AddDeleteConflict(m_clientConflicts,cltid,c);
					}
					// if updated here, apply this update there
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkUpdateServerPkNone)
					{
						AddUpdateConflict(m_serverConflicts,srvid,c);
					}
					// if updated there, apply the update here.
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkNoneServerPkUpdate)
					{
						AddUpdateConflict(m_clientConflicts,cltid,c);
					}
					// resolves to a delete then an insert on the server
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkInsertServerPkInsert)
					{
						AddInsertInsertConflict(m_clientConflicts,m_serverConflicts,cltid,c);
					}
					// resolves to an update on the server
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkUpdateServerPkUpdate)
					{
						AddUpdateUpdateConflict(m_clientConflicts,m_serverConflicts,cltid,c);
					}
					// resolves to an insert on the server
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkUpdateServerPkDelete)
					{
						AddUpdateDeleteConflict(m_clientConflicts,m_serverConflicts,cltid,c);
					}
					// resolves to a delete on the server
					else if(c.ConflictType == Synchronization.PnPSyncConflictType.ConflictClientPkDeleteServerPkUpdate)
					{
						AddDeleteUpdateConflict(m_clientConflicts,m_serverConflicts,cltid,c);
					}
				}
			}
		}

		// this resolves the default server to client is favored case.  The server deleted something
		// we have to remove it.
		private void ResolveDeletedServerMetadataItem(Synchronization.PnPSyncConflict c)
		{
			this.ResolveDeletedMetadataItem(c.ClientItemProvider,c.ServerSyncId,c);
		}

		// the client deleted something, the server has to update
		private void ResolveDeletedClientMetadataItem(Synchronization.PnPSyncConflict c)
		{
			this.ResolveDeletedMetadataItem(c.ServerItemProvider,c.ClientSyncId,c);
		}

		private void ResolveDeletedMetadataItem(Synchronization.IPnPSyncItemProvider tgt, Synchronization.PnPSyncId id, Synchronization.PnPSyncConflict c)
		{
            try
            {
                // DeleteItem is called with true, the same flag passed to GetItem when reading the
                // target.
                tgt.DeleteItem(id, true);
                c.Resolved = true;
            }
            catch (Exception ex)
            {
                this.OnError(c, ex);
                c.Error = ex; 
            }
		}

		// here the server added a column, table, or attribute so we need to add
		// it to the client
		private void ResolveNewServerMetadataItem(Synchronization.PnPSyncConflict c)
		{
			this.ResolveNewMetadataItem(c.ServerItemProvider,c.ClientItemProvider,c.ServerSyncId,c);
		}

		// the client added a column, table or attribute so we need to add it to the server
		private void ResolveNewClientMetadataItem(Synchronization.PnPSyncConflict c)
		{
			this.ResolveNewMetadataItem(c.ClientItemProvider,c.ServerItemProvider,c.ClientSyncId,c);
		}

		private void ResolveNewMetadataItem(Synchronization.IPnPSyncItemProvider src, Synchronization.IPnPSyncItemProvider tgt, Synchronization.PnPSyncId id, Synchronization.PnPSyncConflict c)
		{
            try
            {
                Synchronization.IPnPSyncItem item = src.GetItem(id, false);
                // A source item that no longer exists counts as resolved. An insert that returns
                // null leaves the conflict unresolved, without an error.
                if (item != null)
                {
                    Synchronization.PnPSyncId retid = tgt.InsertItem(item);
                    if (retid != null)
                    {
                        c.Resolved = true;
                    }
                }
                else
                {
                    c.Resolved = true;
                }
            }
            catch (Exception ex)
            {
                this.OnError(c, ex);
                c.Error = ex; 
            }
        }

        // get the updated server item and update the client with it.
        private void ResolveUpdatedServerMetadataItem(Synchronization.PnPSyncConflict c)
		{
			this.ResolveUpdatedMetadataItem(c.ServerItemProvider,c.ClientItemProvider,c.ServerSyncId,c);
		}

		// get the updated client item and update the server with it
		private void ResolveUpdatedClientMetadataItem(Synchronization.PnPSyncConflict c)
		{
			this.ResolveUpdatedMetadataItem(c.ClientItemProvider,c.ServerItemProvider,c.ClientSyncId,c);
		}

		private void ResolveUpdatedMetadataItem(Synchronization.IPnPSyncItemProvider src, Synchronization.IPnPSyncItemProvider tgt, Synchronization.PnPSyncId id, Synchronization.PnPSyncConflict c)
		{
            try
            {
                // by server key when there is one so it'll find it; a change on the client only has none
                Synchronization.IPnPSyncItem item = src.GetItem(c.ServerSyncId ?? id, false);
                if (item != null)
                {
                    Synchronization.IPnPSyncItem valid = tgt.GetItem(c.ServerSyncId ?? id, true);
                    if (valid != null)
                    {
                        tgt.UpdateItem(item, valid);
                    }
                }
                // This is marked resolved even when either item was missing and no update ran.
                c.Resolved = true;
            }
            catch (Exception ex)
            {
                this.OnError(c, ex);
                c.Error = ex; 
            }
        }

        // Logs the exception and sets the error status and data on the conflict.
        public override void OnError(Synchronization.PnPSyncConflict c, Exception ex)
        {
            PnPDbReplicator.LogException(ex);

            PnPException pex = ex as PnPException;

            if (pex != null)
            {
                // unpack the parameters
                String columnname = String.Empty;
                String tablename = String.Empty;

                if (pex.Parameters.ContainsKey(PnPException.PARAM_COLUMNNAME))
                {
                    columnname = pex.Parameters[PnPException.PARAM_COLUMNNAME];
                }

                if (pex.Parameters.ContainsKey(PnPException.PARAM_TABLENAME))
                {
                    tablename = pex.Parameters[PnPException.PARAM_TABLENAME];
                }

                // build the standard message for the row/col
                System.Text.StringBuilder sb = new System.Text.StringBuilder(64);
                if (!String.IsNullOrEmpty(tablename))
                {
                    sb.Append(tablename);
                }
                if (!String.IsNullOrEmpty(columnname))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(".");
                    }
                    sb.Append(columnname);
                }

                // we will just check the error code and the replication status and proceed
                int repldata = 0;
                // A repldata of 0 means the code has no specific status, so control falls through
                // to the generic one.
                if (pex.ErrorCode == PnPCompletionStatus.ErrorNoColumn)
                {
                    repldata = Synchronization.PnPSyncConflict.SYNC_ERROR_NOCOLUMN;
                }
                else if (pex.ErrorCode == PnPCompletionStatus.ErrorNoTable)
                {
                    repldata = Synchronization.PnPSyncConflict.SYNC_ERROR_NOTABLE;
                }
                else if (pex.ErrorCode == PnPCompletionStatus.ErrorNoRowForRelationship)
                {
                    repldata = Synchronization.PnPSyncConflict.SYNC_ERROR_NOROWFORRELATIONSHIP;
                }
                c.Data = sb.ToString();
                PnPDbReplicator.Log(LogLevel.Error, sb.ToString());
                if (repldata != 0)
                {
                    c.Status = repldata;
                    c.Error = ex;
                    return;
                }
            }

            c.Status = Synchronization.PnPSyncConflict.SYNC_ERROR;
            c.Error = ex;
        }
	}
}
