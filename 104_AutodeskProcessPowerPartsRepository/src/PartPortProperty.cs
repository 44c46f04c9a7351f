using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// A part or port property as the spec and catalog editor edits it: the property's description (name, type,
    /// display name, flags) with a value, the port it belongs to and whether the value was changed.
    /// </summary>
    public class PartPortProperty
    {
        private object m_value;

        public PartPortProperty(PartProperty desc)
        {
            Name = desc.Name;
            Type = desc.Type;
            DisplayName = desc.DisplayName;
            IsHidden = desc.IsHidden;
            IsReadOnly = desc.IsQueryOnly || desc.IsExpression;
        }

        /// <summary>A property the caller describes: added by a user or not, hidden, read-only.</summary>
        public PartPortProperty(string name, Type type, bool isAdded, bool isHidden, bool isReadOnly, string displayName)
            : this(name, type, false, isReadOnly, isHidden, displayName, string.Empty)
        {
            IsAdded = isAdded;
        }

        /// <summary>A copy of the property (its description, flags and value).</summary>
        public PartPortProperty(PartPortProperty other)
            : this(other.Name, other.Type, other.IsRequired, other.IsReadOnly, other.IsHidden, other.DisplayName, other.PortName, other.PropertyValue)
        {
            IsAdded = other.IsAdded;
            IsFamilyProperty = other.IsFamilyProperty;
            IsPartParameter = other.IsPartParameter;
            IsUnitProperty = other.IsUnitProperty;
        }

        public PartPortProperty(string name, Type type, bool isRequired, bool isReadOnly, bool isHidden, string displayName, string portName)
        {
            Name = name;
            Type = type;
            IsRequired = isRequired;
            IsReadOnly = isReadOnly;
            IsHidden = isHidden;
            DisplayName = displayName;
            PortName = portName;
        }

        public PartPortProperty(string name, Type type, bool isRequired, bool isReadOnly, bool isHidden, string displayName, string portName, object value)
            : this(name, type, isRequired, isReadOnly, isHidden, displayName, portName)
        {
            m_value = value;
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Type Type { get; set; }
        public string PortName { get; set; }
        public bool IsRequired { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsHidden { get; set; }
        public bool IsAdded { get; set; }
        public bool IsFamilyProperty { get; set; }
        public bool IsPartParameter { get; set; }
        public bool IsUnitProperty { get; set; }
        public bool IsModified { get; set; }

        /// <summary>The value; setting a different one marks the property modified.</summary>
        public object PropertyValue
        {
            get { return m_value; }
            set
            {
                if (!Equals(m_value, value))
                    IsModified = true;
                m_value = value;
            }
        }
    }
}

namespace Autodesk.ProcessPower
{
    /// <summary>
    /// Values kept under keys in the order they were added, reachable by key and by position.
    /// </summary>
    public class OrderedKeyValueCollection<TKey, TValue> : IEnumerable<TValue>
    {
        private readonly List<TKey> m_keys = new List<TKey>();
        private readonly List<TValue> m_values = new List<TValue>();

        public int Count => m_keys.Count;
        public List<TKey> Keys => m_keys;
        public List<TValue> Values => m_values;

        public TValue this[int index]
        {
            get { return m_values[index]; }
            set { m_values[index] = value; }
        }

        public TValue this[TKey key]
        {
            get { return m_values[GetIndex(key)]; }
            set
            {
                int index = GetIndex(key);
                if (index < 0)
                    Add(key, value);
                else
                    m_values[index] = value;
            }
        }

        public bool Contains(TKey key) => m_keys.Contains(key);

        public int GetIndex(TKey key) => m_keys.IndexOf(key);

        public void Add(TKey key, TValue value)
        {
            if (Contains(key))
                throw new ArgumentException("An item with the same key has already been added: " + key);
            m_keys.Add(key);
            m_values.Add(value);
        }

        /// <summary>Adds the other collection's entries whose keys this one does not hold yet.</summary>
        public void Append(OrderedKeyValueCollection<TKey, TValue> other)
        {
            if (other == null)
                return;
            for (int i = 0; i < other.Count; i++)
                if (!Contains(other.m_keys[i]))
                    Add(other.m_keys[i], other.m_values[i]);
        }

        public bool Remove(TKey key)
        {
            int index = GetIndex(key);
            if (index < 0)
                return false;
            m_keys.RemoveAt(index);
            m_values.RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            m_keys.Clear();
            m_values.Clear();
        }

        public IEnumerator<TValue> GetEnumerator() => m_values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
