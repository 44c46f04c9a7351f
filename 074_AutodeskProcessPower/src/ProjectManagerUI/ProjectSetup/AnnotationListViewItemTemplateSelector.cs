/*
 * Picks the look of each annotation list view entry by its DisplayName: a non-empty name gets the
 * "isoListViewStyle_common" template and the "itemCanSelect" container style, while a null or
 * empty name gets the separator template and "itemCannotSelect". Both selectors find these
 * resources from the container element.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
  using System.Windows;
  using System.Windows.Controls;

  //Create a custom template selector 

  public class AnnotationListViewItemTemplateSelector : DataTemplateSelector
  {
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // Both casts assume the item is an IsoListItem and the container a FrameworkElement.
      var isoListItem = item as IsoListItem;
      FrameworkElement element = container as FrameworkElement;
      // FindResource searches up from the container, so these keys must be defined in scope.
      DataTemplate normalTemplate = element.FindResource("isoListViewStyle_seperator") as DataTemplate;
      DataTemplate favoriteTemplate = element.FindResource("isoListViewStyle_common") as DataTemplate;

      if (!string.IsNullOrEmpty(isoListItem.DisplayName))
      {
        return favoriteTemplate;
      }

      return normalTemplate;
    }
  }


    public class AnnotationListViewItemContainerStyleSelector : StyleSelector
    {
      public override Style SelectStyle(object item, DependencyObject container)
      {
        var isoListItem = item as IsoListItem;
        FrameworkElement element = container as FrameworkElement;
        Style normalTemplate = element.FindResource("itemCannotSelect") as Style;
        Style favoriteTemplate = element.FindResource("itemCanSelect") as Style;

        // Uses the same test as the template selector, so an entry's template and its
        // selectability agree.
        if (!string.IsNullOrEmpty(isoListItem.DisplayName))
        {
          return favoriteTemplate;
        }

        return normalTemplate;
      }
    }
}
