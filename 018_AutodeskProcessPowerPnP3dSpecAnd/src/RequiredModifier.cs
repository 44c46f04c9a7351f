using System;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Attached properties of a required input field: the type its text must convert to, whether it must be
    /// filled, and the message shown when it is not valid (read by the "TextBoxRequiredField" style where an
    /// application defines one).
    /// </summary>
    public static class RequiredModifier
    {
        public static readonly DependencyProperty FieldTypeProperty =
            DependencyProperty.RegisterAttached("FieldType", typeof(Type), typeof(RequiredModifier), new PropertyMetadata(typeof(string)));

        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.RegisterAttached("IsRequired", typeof(bool), typeof(RequiredModifier), new PropertyMetadata(false));

        public static readonly DependencyProperty RequiredFieldMessageProperty =
            DependencyProperty.RegisterAttached("RequiredFieldMessage", typeof(string), typeof(RequiredModifier), new PropertyMetadata(string.Empty));

        public static Type GetFieldType(DependencyObject element) => (Type)element.GetValue(FieldTypeProperty);
        public static void SetFieldType(DependencyObject element, Type value) => element.SetValue(FieldTypeProperty, value);

        public static bool GetIsRequired(DependencyObject element) => (bool)element.GetValue(IsRequiredProperty);
        public static void SetIsRequired(DependencyObject element, bool value) => element.SetValue(IsRequiredProperty, value);

        public static string GetRequiredFieldMessage(DependencyObject element) => (string)element.GetValue(RequiredFieldMessageProperty);
        public static void SetRequiredFieldMessage(DependencyObject element, string value) => element.SetValue(RequiredFieldMessageProperty, value);
    }
}
