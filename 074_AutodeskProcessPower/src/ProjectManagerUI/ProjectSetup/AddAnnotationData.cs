/*
 * Supplies the data object and a WPF converter for the add-annotation dialog. AddAnnotationData
 * carries the chosen annotation scheme type and turns the base dialog result into an
 * AddAnnotationItem that also records that type. The converter hides the advanced tab only for
 * property-change annotation data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public class AddAnnotationData : AddDialogData
    {
        public AnnotationSchemeType AnnotationSchemeType { get; set; }

        public override string DialogTreeTitle
        {
            get { return Local_Resources.Isometric_Annoation_AddDialog_Prompt; }
        }

        public AddAnnotationData(IEnumerable<string> names) : base(names) { }

        /// <summary>
        /// Copies the base result's name, filter name, filter, fields and existing flag into an
        /// AddAnnotationItem, so callers get the scheme type alongside them.
        /// </summary>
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

    public class ShowAdvancedTabValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var data = value as AddAnnotationData;
            // Any other value, including null or an AddComponentData, leaves the tab visible;
            // ConvertBack throws, so the converter only works one way.
            return data != null && data.AnnotationSchemeType == AnnotationSchemeType.PropertyChange ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
