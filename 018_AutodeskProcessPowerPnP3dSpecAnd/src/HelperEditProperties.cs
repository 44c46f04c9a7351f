using System;
using System.Windows.Forms;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public static class HelperEditProperties
    {
        //Given a partsrepository file, adds or removes the properties from the Database
        //returns true if there were changes saved
        public static bool SaveFileChanges(PartsRepository.PartsRepository PR, PropertyManager PropertyManager)
        {
            // Only PR is checked for null. PropertyManager is used as given.
            if (PR == null)
            {
                throw new NullReferenceException("Cannot save to null file object.");
            }

            // AutoAccept is switched off for the whole batch and the caller's value is restored
            // afterwards.
            bool AutoAccept = PR.AutoAccept;
            PR.AutoAccept = false;
            // Becomes true once any add or remove call returns without throwing.
            bool hasPermission = false;

            //loop through all the updated properties and if add then add, else remove
            foreach (AddedProperty addedProperty in PropertyManager.UpdatedProperties)
            {
                //loop through all the tables in addedproperty class and add for all of them
                foreach (string tablename in addedProperty.Tables)
                {
                    // Each table is tried on its own, so one failing table does not stop the rest.
                    try
                    {
                        if (addedProperty.AddRemove == EditProperties.eAddRemove.eAddProperty)
                        {
                            PR.AddPartProperty(tablename, addedProperty.PartProperty);
                            hasPermission = true;
                        }
                        else if (addedProperty.AddRemove == EditProperties.eAddRemove.eRemoveProperty && addedProperty.InDB)
                        {
                            PR.RemovePartProperty(tablename, addedProperty.PartProperty.Name);

                            //clear the cached data
                            PR.ClearPartPropertyCache(tablename);
                            // The caches are cleared only after a removal, not after an add.
                            PR.ClearFilterCache(tablename);
                            hasPermission = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // The error is reported and the loop continues. That table counts as
                        // unchanged.
                        HelperUtils.PrintException(e, true);
                    }
                }
            }

            PR.AutoAccept = AutoAccept;
            return hasPermission;
        }
    }
}
