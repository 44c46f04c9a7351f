namespace Autodesk.ProcessPower.PnPUtilMgd
{
    using System;

    /// <summary>
    /// This class is a simple name/displayname container.
    /// </summary>
    public class PnPNamePair : System.IComparable
    {
        /// <summary>
        /// Name is the identity used by Equals and CompareTo; displayname is only what ToString
        /// shows.
        /// </summary>
        private string name;
        private string displayname;

        /// <summary>
        /// Constructor
        /// </summary>
        public PnPNamePair()
        {
            // Null from the default constructor is avoided: name and display name both start as
            // the empty string.
            SetNamePair("");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PnPNamePair(string sName)
        {
            SetNamePair(sName);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PnPNamePair(string sName, string sDisplayName)
        {
            SetNamePair(sName, sDisplayName);
        }

        /// <summary>
        /// Set the namepair.  The name is used to
        /// set the displayname.
        /// </summary>
        public void SetNamePair(string sName)
        {
            name = sName;
            // Virtual call, so a subclass can derive the display name from the name; the base
            // returns the name unchanged.
            displayname = GetDisplayName(sName);
        }

        /// <summary>
        /// Set the namepair, explicitly setting the
        /// name and the displayname.
        /// </summary>
        public void SetNamePair(string sName, string sDisplayName)
        {
            name = sName;
            displayname = sDisplayName;
        }

        /// <summary>
        /// This virtual function is called in SetNamePair()
        /// which takes one string argument.
        /// 
        /// By default, it returns the string argument and performs
        /// no other operations.
        /// </summary>
        protected virtual string GetDisplayName(string sName)
        {
            return sName;
        }

        public override string ToString()
        {
            return displayname;
        }

        public override bool Equals(object obj)
        {
            // Equality looks only at Name and ignores case, so "Pipe" and "PIPE" are equal even
            // with different display names.
            return (obj is PnPNamePair && String.Compare((obj as PnPNamePair).Name, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(name);
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayname;
            }
        }

        public int CompareTo(object obj)
        {
            PnPNamePair pnp = obj as PnPNamePair;

            // Null or a non-PnPNamePair object always compares as 1.
            if (pnp == null)
            {
                return 1;
            }

            // Case-sensitive ordinal comparison of this Name against the argument's Name, so "a"
            // and "A" are not 0 here though Equals holds.
            return String.Compare(name, pnp.Name, StringComparison.Ordinal);
        }
    }

}
