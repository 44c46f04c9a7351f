/*
 * Code-behind for a titled property panel whose title, description, extra title content and footer
 * visibility are dependency properties. Each property's change callback copies the new value onto
 * a named element of the control's markup, so setting or binding a property updates that element.
 * Callers fill PropertiesContainer and FootContainer directly, and CleanCommonProperties empties
 * the container again.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System.Windows.Markup;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public partial class CommonPropertiesGrid
    {
        /// <summary>
        /// The static callbacks receive the owning control as source and forward to its instance
        /// methods of the same name.
        /// </summary>
        static void ChangeTitle(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as CommonPropertiesGrid).UpdateTitle(e.NewValue.ToString());
        }

        private void UpdateTitle(string title)
        {
            CommonPropertiesTitleTextBlock.Text = title;
        }

        static void ChangeDescription(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as CommonPropertiesGrid).ChangeDescription(e.NewValue);
        }

        /// <summary>
        /// The description border collapses when the value is null or its text is empty, so it
        /// takes no space. The content is assigned in both cases.
        /// </summary>
        private void ChangeDescription(Object description)
        {
            if( description == null || description.ToString() == string.Empty)
            {
                CommonPropritesDescriptionBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                CommonPropritesDescriptionBorder.Visibility = Visibility.Visible;
            }
            CommonPropritesDescription.Content = description;
        }

        static void ChangeTitleAddtion(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as CommonPropertiesGrid).ChangeTitleAddtion(e.NewValue as UIElement);
        }

        private void ChangeTitleAddtion(UIElement titleAddition)
        {
            CommonPropertiesTitleAddtion.Child = titleAddition;
        }

        static void ChangeFootContainerVisibility(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as CommonPropertiesGrid).ChangeFootContainerVisibility((Visibility)e.NewValue);
        }

        private void ChangeFootContainerVisibility(Visibility visibility)
        {
            CommonPropertiesFootBorder.Visibility = visibility;
        }

        /// <summary>
        /// WPF runs a change callback only when the value changes, so until Title is set the text
        /// block keeps whatever the markup gives it.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
           DependencyProperty.Register("Title", typeof(string),
           typeof(CommonPropertiesGrid), new FrameworkPropertyMetadata(ChangeTitle));

        public static readonly DependencyProperty DescriptionProperty =
           DependencyProperty.Register("Description", typeof(Object),
           typeof(CommonPropertiesGrid), new FrameworkPropertyMetadata(ChangeDescription));

        public static readonly DependencyProperty TitleAddtionProperty =
           DependencyProperty.Register("TitleAddtion", typeof(UIElement),
           typeof(CommonPropertiesGrid), new FrameworkPropertyMetadata(ChangeTitleAddtion));

        /// <summary>
        /// Defaults to Hidden. Because the callback runs only on a change, the footer border keeps
        /// its markup visibility until another value is set.
        /// </summary>
        public static readonly DependencyProperty FootContainerVisibilityProperty =
           DependencyProperty.Register("FootContainerVisibility", typeof(Visibility),
           typeof(CommonPropertiesGrid), new FrameworkPropertyMetadata(Visibility.Hidden, ChangeFootContainerVisibility));

        public CommonPropertiesGrid()
        {
            this.InitializeComponent();
        }

        public string Title
        {
            get { return (string)base.GetValue(TitleProperty); }
            set { base.SetValue(TitleProperty, value); }
        }

        public Object Description
        {
            get 
            {
                return base.GetValue(DescriptionProperty); 
            }
            set 
            {
                base.SetValue(DescriptionProperty, value); 
            }
        }

        public UIElement TitleAddtion
        {
            get
            {
                return (UIElement)base.GetValue(TitleAddtionProperty);
            }
            set
            {
                base.SetValue(TitleAddtionProperty, value);
            }
        }

        /// <summary>
        /// Exposes the markup's stack panel so callers can add property rows, which
        /// CleanCommonProperties later removes.
        /// </summary>
        public StackPanel PropertiesContainer
        {
            get { return CommonPropertiesGridContainer; }
        }


        public Border FootContainer
        {
            get { return CommonPropertiesFootBorder; }
        }

        public Visibility FootContainerVisibility
        {
            get
            {
                return (Visibility)base.GetValue(FootContainerVisibilityProperty);
            }
            set
            {
                base.SetValue(FootContainerVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Empties the Children of each Grid row before removing the rows, so the elements inside
        /// those grids no longer have them as parent. Children of other types are only removed from
        /// the container.
        /// </summary>
        public void CleanCommonProperties()
        {
            foreach(object obj in CommonPropertiesGridContainer.Children)
            {
                if(obj is Grid)
                {
                    (obj as Grid).Children.Clear();
                }
            }
            CommonPropertiesGridContainer.Children.Clear();
        }
    }
}
