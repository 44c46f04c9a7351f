namespace Autodesk.ProcessPower.ACPUtils
{
    /// <summary>A named part property: its value and the default it is reset to, as text.</summary>
    public class PropertyInfo : ICloneable
    {
        public PropertyInfo() { }

        public PropertyInfo(string name, string value)
        {
            Name = name;
            Value = DefaultValue = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Name + "=" + Value;
        }
    }

    /// <summary>Properties in order, looked up by name (ignoring case); a name not held gives null.</summary>
    public class PropertyList : List<PropertyInfo>
    {
        public PropertyInfo this[string name]
        {
            get { return Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>The value of the named property, added when the list doesn't hold it.</summary>
        public void Set(string name, string value)
        {
            PropertyInfo pi = this[name];
            if (pi == null)
                Add(new PropertyInfo(name, value));
            else
                pi.Value = value;
        }

        public PropertyList Copy()
        {
            PropertyList copy = new PropertyList();
            foreach (PropertyInfo pi in this)
                copy.Add((PropertyInfo)pi.Clone());
            return copy;
        }
    }
}
