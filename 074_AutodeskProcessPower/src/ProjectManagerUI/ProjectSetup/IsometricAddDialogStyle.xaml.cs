/*
 * Code-behind that edits two token lists of the bound AddDialogData. The condition list joins
 * items with ConditionOperatorItem, and the end-type list joins them with OR OperatorItem. The add
 * and remove handlers keep each list alternating item and operator with no leading operator, show
 * a placeholder text block only while a list is empty, and call Refresh(true). Replacing
 * AddDataInfo re-runs the placeholder and description updates through the property-changed
 * callback. Most user actions also log a waypoint.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    // Interaction logic for IsometricAddDialogStyle.xaml
    public partial class IsometricAddDialogStyle : UserControl
    {
        public static readonly DependencyProperty AddDataInfoProperty =
            DependencyProperty.Register("AddDataInfo", typeof(AddDialogData), typeof(IsometricAddDialogStyle), new PropertyMetadata(null,
                new PropertyChangedCallback((obj, evg) =>
                {
                    // Runs whenever AddDataInfo changes, including to null; each helper it calls
                    // checks for null itself.
                    IsometricAddDialogStyle dialog = obj as IsometricAddDialogStyle;
                    dialog.UpdateConditionListTextBlockVisibility();
                    dialog.UpdateEndTypeListTextBlockVisibility();
                    dialog.UEndTypeDescription();
                })));

        public AddDialogData AddDataInfo
        {
            get { return (AddDialogData)GetValue(AddDataInfoProperty); }
            set { SetValue(AddDataInfoProperty, value); }
        }

        public IsometricAddDialogStyle()
        {
            InitializeComponent();
        }

        private void AddCondition_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<IAddDialogToken> conditionList = AddDataInfo.ConditionList;
            // An operator goes in front of the new condition only when the list is not empty, so
            // adding to [C1] gives [C1, Op, C2].
            if (conditionList.Count > 0)
                conditionList.Add(new ConditionOperatorItem());
            conditionList.Add(new Condition3ComboItem());

            UpdateConditionListTextBlockVisibility();
            AddDataInfo.Refresh(true);

            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "CONDITION")
                        .AddIsoAttribute(IsoWayPointOperation.ADD, true)
                        .LogIsoCIP();
        }

        private void RemoveCondition_Click(object sender, RoutedEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is not Condition3ComboItem propertyItem)
                return;

            ObservableCollection<IAddDialogToken> conditionList = AddDataInfo.ConditionList;
            if (conditionList.Contains(propertyItem))
            {
                int index = conditionList.IndexOf(propertyItem);
                // Removing a condition also removes the operator just before it, so [C1, Op, C2]
                // without C2 becomes [C1].
                if (index >= 1)
                {
                    var opItem = conditionList[index - 1];
                    if (opItem is ConditionOperatorItem)
                        conditionList.Remove(opItem);
                }
                conditionList.Remove(propertyItem);

                // Removing the first item leaves a leading operator, so [C1, Op, C2] without C1
                // becomes [Op, C2] and then [C2].
                if (conditionList.Count > 0 && conditionList[0] is ConditionOperatorItem)
                    conditionList.RemoveAt(0);

                UpdateConditionListTextBlockVisibility();
                AddDataInfo.Refresh(true);
            }
        }

        private void UpdateAddEndTypeBtnManipulation()
        {
            if (AddDataInfo != null)
                AddEndType.IsManipulationEnabled = (AddDataInfo.EndTypeList.Count >= (2 * StaticResource.EndTypeNames.Count - 1));
        }

        private void UpdateEndTypeListTextBlockVisibility()
        {
            if (AddDataInfo != null)
                EndTypeListTextBlock.Visibility = AddDataInfo.EndTypeList.Count > 0 ? Visibility.Hidden : Visibility.Visible;
        }

        private void UpdateConditionListTextBlockVisibility()
        {
            if (AddDataInfo != null)
                ConditionListTextBlock.Visibility = AddDataInfo.ConditionList.Count > 0 ? Visibility.Hidden : Visibility.Visible;
        }

        private void UEndTypeDescription()
        {
            if (AddDataInfo != null)
            {
                // The placeholder text is filled with the annotation or dimension wording,
                // depending on DialogType; the condition text is set even when AddDataInfo is
                // null.
                var description = (AddDataInfo.DialogType == DialogType.Annotation) ?
                    string.Format(Local_Resources.Isometric_AddDialog_EndType, Local_Resources.Isometric_AddDialog_EndType_Annotation) :
                    string.Format(Local_Resources.Isometric_AddDialog_EndType, Local_Resources.Isometric_AddDialog_EndType_Dimension);
                EndTypeListTextBlock.Text = description;
            }
            ConditionListTextBlock.Text = Local_Resources.Isometric_AddDialog_Conditions;
        }

        private void AddEndType_Click(object sender, RoutedEventArgs e)
        {
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "ENDTYPE")
                        .AddIsoAttribute(IsoWayPointOperation.ADD, true)
                        .LogIsoCIP();

            ObservableCollection<IAddDialogToken> endTypeList = AddDataInfo.EndTypeList;

            // A new end type is added only while the list is not full.
            if (!AddEndType.IsManipulationEnabled)
            {
                int i = 0;
                // For a non-empty list, OR is appended first. The new item then takes the index of
                // the first end-type name whose display name is not yet in the list, and 0 if
                // every name is present. An empty list starts at index 0.
                if (endTypeList.Count > 0)
                {
                    endTypeList.Add(new OperatorItem(OperatorItem.OR));
                    for (int x = 0; x < StaticResource.EndTypeNames.Count; x++)
                    {
                        var name = StaticResource.EndTypeDictionary[StaticResource.EndTypeNames[x]];
                        if (!IsNameinList(name, endTypeList))
                        {
                            i = x;
                            break;
                        }
                    }
                }
                endTypeList.Add(new EndTypeItem(i));
            }
            UpdateEndTypeListTextBlockVisibility();
            UpdateAddEndTypeBtnManipulation();
            AddDataInfo.Refresh(true);
        }

        private bool IsNameinList(string name, ObservableCollection<IAddDialogToken> list)
        {
            // Names are compared exactly, with case.
            if (list == null) return false;
            for (int i = 0; i < list.Count; i++)
                if (list[i].Name == name)
                    return true;
            return false;
        }

        private void RemoveEndType_Click(object sender, RoutedEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is not EndTypeItem endTypeItem)
                return;

            ObservableCollection<IAddDialogToken> endTypeList = AddDataInfo.EndTypeList;
            if (endTypeList.Contains(endTypeItem))
            {
                int index = endTypeList.IndexOf(endTypeItem);
                if (index >= 1)
                {
                    var opItem = endTypeList[index - 1];
                    if (opItem is OperatorItem)
                        endTypeList.Remove(opItem);
                }
                endTypeList.Remove(endTypeItem);

                // The same cleanup as for conditions keeps the end-type list from starting with an
                // operator.
                if (endTypeList.Count > 0 && endTypeList[0] is OperatorItem)
                    endTypeList.RemoveAt(0);

                UpdateEndTypeListTextBlockVisibility();
                UpdateAddEndTypeBtnManipulation();
            }
            // Unlike condition removal, Refresh runs even when the item was not in the list.
            AddDataInfo.Refresh(true);
        }

        private void EndTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Logs the newly selected item, or an empty string when nothing was added, then
            // refreshes.
            object selectedItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : string.Empty;
            IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "ENDTYPE")
                        .AddIsoAttribute(IsoWayPointOperation.SELECT, selectedItem)
                        .LogIsoCIP();
            AddDataInfo.Refresh(true);
        }

        private void PropertyListCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox)
            {
                // Reacts only when the source element's DataContext is a condition item; that item
                // then rebuilds its own pick list.
                if (e.Source is not FrameworkElement element || element.DataContext is not Condition3ComboItem conditionItem)
                    return;

                object selectedtem = e.AddedItems.Count > 0 ? e.AddedItems[0] : string.Empty;

                IsoWayPoint.CreateIsoWayPoint(IsoWayPointType.Annotation, "CONDITION")
                            .AddIsoAttribute(IsoWayPointOperation.SELECT, selectedtem)
                            .LogIsoCIP();
                conditionItem.UpdateComboItemPickList();
            }
        }
    }
}
