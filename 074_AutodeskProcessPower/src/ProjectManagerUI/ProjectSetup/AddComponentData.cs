/*
 * Component-picking data used by the grouped-annotation window, with its own tree title. Like
 * AddAnnotationData, it wraps the base result into an AddAnnotationItem carrying the scheme type.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class AddComponentData : AddDialogData
    {
        public AnnotationSchemeType AnnotationSchemeType { get; set; }

        public override string DialogTreeTitle
        {
            get { return Local_Resources.Isometric_Annoation_AddDialog_BOM; }
        }

        public AddComponentData(IEnumerable<string> names) : base(names) { }

        public override AddDialogItem Build()
        {
            var item = base.Build();
            return new AddAnnotationItem()
            {
                Name = item.Name,
                FilterName = item.FilterName,
                Filter = item.Filter,
                Fields = item.Fields,
                AnnotationType = this.AnnotationSchemeType,
                Existing = item.Existing,
            };
        }
    }
}
