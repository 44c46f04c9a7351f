using System;
using System.Threading;
using System.Xml.Serialization;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A vertex of an iso model: the component as read (Model) and the symbol drawn for it
    /// (Representation), with an Id unique in the process.
    /// </summary>
    public partial class IsoComponent
    {
        private static long s_currentId;

        public IsoComponent()
        {
        }

        public IsoComponent(Component model)
        {
            // A component made in the drawing (dimension, annotation, table) is its own drawn copy.
            Model = Representation = model ?? throw new ArgumentNullException(nameof(model));
            Id = Interlocked.Increment(ref s_currentId);
        }

        [XmlAttribute]
        public long Id { get; set; }

        public Component Model { get; set; }

        public Component Representation { get; set; }

        /// <summary>
        /// The theme settings the component is drawn with: the default theme merged with the
        /// themes that choose it.
        /// </summary>
        [XmlIgnore]
        public IsoConfig Config { get; set; }

        /// <summary>
        /// The settings from before a fitting-to-fitting theme took the component.
        /// </summary>
        [XmlIgnore]
        public IsoConfig AlternativeConfig { get; set; }

        [XmlIgnore]
        public Component this[ModelType type]
        {
            get => type == ModelType.Model ? Model : Representation;
            set
            {
                if (type == ModelType.Model)
                    Model = value;
                else
                    Representation = value;
            }
        }

        /// <summary>
        /// A copy with the same Id and copies of its models.
        /// </summary>
        public IsoComponent Clone()
        {
            return new IsoComponent { Id = Id, Model = Model?.Clone(), Representation = Representation?.Clone(), Config = Config, AlternativeConfig = AlternativeConfig };
        }

        public override string ToString() => $"Id = {Id} [{Model?.GetType().Name}]";
    }
}
