/*
 * Keeps running tallies of newly added 2D, 3D and general class names, three independent lists
 * with one counter each. Each add appends the name and bumps its counter, and each purge undoes
 * one matching add. The counters are static, so they are shared by every instance, while each
 * instance owns its own name lists.
 */
using System;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class AddedClassesCount
    {
        private static int New2DClassCount;
        private static int New3DClassCount;
        private static int NewClassCount;
        private StringCollection New2DClassNames;
        private StringCollection New3DClassNames;
        private StringCollection NewClassNames;
        public AddedClassesCount()
        {
            New2DClassNames = new StringCollection();
            New3DClassNames = new StringCollection();
            NewClassNames = new StringCollection();
        }

        /// <summary>
        /// StringCollection accepts duplicates, so adding the same name twice stores it twice and
        /// raises the count by two.
        /// </summary>
        public void add2DClass(string sname)
        {
            New2DClassNames.Add(sname);
            New2DClassCount++;
        }

        /// <summary>
        /// Only a name that is present is removed, so purging an unknown name leaves the count
        /// unchanged. Remove takes out one occurrence, matching a single decrement.
        /// </summary>
        public void purge2DClass(string sname)
        {
            if (New2DClassNames.Contains(sname))
            {
                New2DClassNames.Remove(sname);
                New2DClassCount--;
            }
        }


        public void add3DClass(string sname)
        {
            New3DClassNames.Add(sname);
            New3DClassCount++;
        }

        public void purge3DClass(string sname)
        {
            if (New3DClassNames.Contains(sname))
            {
                New3DClassNames.Remove(sname);
                New3DClassCount--;
            }
        }


        public void addClass(string sname)
        {
            NewClassNames.Add(sname);
            NewClassCount++;
        }

        public void purgeClass(string sname)
        {
            if (NewClassNames.Contains(sname))
            {
                NewClassNames.Remove(sname);
                NewClassCount--;
            }
        }

    }
}
