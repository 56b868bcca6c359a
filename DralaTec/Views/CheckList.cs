/*
 * A Xamarin.Forms StackLayout that builds an editable checklist from two bindable inputs: a list
 * of task checklist items and the checklist they belong to. Setting either input clears the
 * children, and once both are non-null, Render rebuilds everything. It first adds a progress
 * label, then one view per item whose ChecklistID matches the checklist, ordered by StepNumber,
 * either flat or nested under section headers. Answer controls write back into the
 * OMTaskChecklistItem objects and call UpdateChecklistCompletion, which recounts answered
 * mandatory items and updates the label through its binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DralaTec.Models;
using DralaTec.UIComponents;
using Xamarin.Forms;

namespace DralaTec.Views
{
    public class CheckList : StackLayout
    {
        /// <summary>
        /// Backing field for CheckListCompletedCount; written only through that setter so the
        /// progress label is notified.
        /// </summary>
        private int checklistCompletedCount;
        /// <summary>
        /// Backing field for MandatoryItemCount, set once per Render.
        /// </summary>
        private int mandatoryItemCount;

        /// <summary>
        /// Changing this property or ChecklistProperty runs the same handler, so either one
        /// triggers a full clear and rebuild.
        /// </summary>
        public static readonly BindableProperty TaskCheckListItemsProperty =
            BindableProperty.Create("TaskCheckListItems", typeof(IList<OMTaskChecklistItem>), typeof(CheckList), null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // When both properties are set one after the other, the first change only
                    // clears, because Render returns while the other is still null. The second
                    // change builds the view.
                    HandleChecklistChanged(bindable, oldValue, newValue);
                });

        public static readonly BindableProperty ChecklistProperty =
            BindableProperty.Create("Checklist", typeof(OMChecklist), typeof(CheckList), null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    HandleChecklistChanged(bindable, oldValue, newValue);
                });

        public CheckList()
        {
            // Sets the vertical gap between the progress label and each item row.
            Spacing = 10;
        }

        public IList<OMTaskChecklistItem> TaskCheckListItems
        {
            get { return (IList<OMTaskChecklistItem>)GetValue(TaskCheckListItemsProperty); }
            set { SetValue(TaskCheckListItemsProperty, value); }
        }

        public OMChecklist Checklist
        {
            get { return (OMChecklist)GetValue(ChecklistProperty); }
            set { SetValue(ChecklistProperty, value); }
        }

        /// <summary>
        /// Clears the children on every change, so setting either property to null leaves the
        /// control empty. Render itself checks that both inputs are non-null.
        /// </summary>
        private static void HandleChecklistChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkListControl = (CheckList)bindable;
            checkListControl.Children.Clear();

            if (newValue == null)
            {
                return;
            }

            checkListControl.Render();
        }
        
        /// <summary>
        /// Precondition: Checklist and TaskCheckListItems are both non-null, otherwise nothing is
        /// added. Render does not clear the children itself, so calling it directly, outside
        /// HandleChecklistChanged, appends a second copy of the views.
        /// </summary>
        public void Render()
        {
            if (Checklist == null || TaskCheckListItems == null)
            {
                return;
            }

            // The colour comes from the application resource keyed BaseColor and is parsed as a
            // hex string.
            Color BaseColor = Color.FromHex(Application.Current.Resources["BaseColor"].ToString());
            Label CheckListText = new Label() { TextColor = BaseColor, FontSize = 20 };
            // Counts items of this checklist that are mandatory (IsMandatoryField == 1) and are
            // not section headers (type 5). Example: four items, three mandatory, one of those a
            // header gives 2.
            MandatoryItemCount = this.TaskCheckListItems.Where(x => x.ChecklistID == Checklist.ObjectID && x.ChecklistItem.IsMandatoryField == 1 && x.ChecklistItem.ChecklistType != 5).Count();
            // The total is baked into the format string once per render. Only the completed count
            // is bound, so a change to MandatoryItemCount alone does not refresh the label.
            CheckListText.SetBinding(Label.TextProperty, new Binding("CheckListCompletedCount", BindingMode.OneWay, null, null, "{0} out of " + this.MandatoryItemCount.ToString() + " mandatory item(s) completed", null));
            // With this control as the binding context, the label reads CheckListCompletedCount;
            // with 2 mandatory items and 1 answered it shows "1 out of 2 mandatory item(s)
            // completed".
            CheckListText.BindingContext = this;
            Children.Add(CheckListText);

            // Only IsCollapsible == 1 groups items under headers; any other value gives the flat
            // layout.
            if (Checklist.IsCollapsible == 1)
            {
                this.RenderChecklistCollapsible();
            }
            else
            {
                this.RenderChecklist();
            }
            // Recounts after building so the label reflects answers already stored on the items.
            UpdateChecklistCompletion();
        }
        public int CheckListCompletedCount
        {
            get { return checklistCompletedCount; }
            // Raises PropertyChanged on every assignment, even when the value is the same.
            set
            {
                checklistCompletedCount = value;
                OnPropertyChanged("CheckListCompletedCount");
            }
        }

        /// <summary>
        /// Raises no change notification.
        /// </summary>
        public int MandatoryItemCount
        {
            get { return mandatoryItemCount; }
            set { mandatoryItemCount = value; }
        }

        /// <summary>
        /// An item counts as done if any answer form is present: Checked == 1, a single response,
        /// non-blank Remarks (the entry's text), or at least one multi response. Description is
        /// not checked: it starts as the checklist item's own description.
        /// </summary>
        private void UpdateChecklistCompletion()
        {
            var completedCount = 0;
            // Uses the same checklist, mandatory and non-header filters as MandatoryItemCount, so
            // the completed count never exceeds the total shown.
            foreach (var checklistItem in this.TaskCheckListItems.Where(x => x.ChecklistID == Checklist.ObjectID))
            {
                if (checklistItem.ChecklistItem.IsMandatoryField != 1 ||
                    checklistItem.ChecklistItem.ChecklistType == 5)
                {
                    continue;
                }
                // Skipped only when all four answer forms are empty. Example: Checked 0, no
                // SelectedResponseID, Remarks of only spaces and an empty SelectedResponsesIDs
                // list means not done.
                if (checklistItem.Checked != 1 &&
                    !checklistItem.SelectedResponseID.HasValue &&
                    string.IsNullOrWhiteSpace(checklistItem.Remarks) &&
                    (checklistItem.SelectedResponsesIDs == null || checklistItem.SelectedResponsesIDs.Count <= 0))
                {
                    continue;
                }
                completedCount += 1;
            }

            // The count is captured in a local before posting, so the main-thread update assigns
            // the value computed here.
            Device.BeginInvokeOnMainThread(() =>
            {
                CheckListCompletedCount = completedCount;
            });
        }

        #region Collapsible Checklist
        /// <summary>
        /// Walks the items in step order. A type 5 item starts a new header, and the items that
        /// follow go into that header's ContentStack until the next header. Items before the first
        /// header are added to this layout directly. Example: steps 1 item, 2 header, 3 item, 4
        /// item puts step 1 at top level and steps 3 and 4 inside the step 2 header.
        /// </summary>
        public void RenderChecklistCollapsible()
        {
            CollapsibleChecklistSectionHeader collapsibleChecklistSectionHeader = null;
            foreach (var taskChecklistItem in this.TaskCheckListItems.Where(tcli => tcli.ChecklistID == Checklist.ObjectID).OrderBy(x => x.ChecklistItem.StepNumber))
            {
                if (taskChecklistItem.ChecklistItem.ChecklistType == 5)
                {
                    var checklistSectionHeader = new CollapsibleChecklistSectionHeader(taskChecklistItem);

                    Children.Add(checklistSectionHeader);
                    collapsibleChecklistSectionHeader = checklistSectionHeader;
                }
                else if (collapsibleChecklistSectionHeader != null)
                {
                    // Headers are built by CollapsibleChecklistSectionHeader, not by
                    // RenderChecklistItemView.
                    collapsibleChecklistSectionHeader.ContentStack.Children.Add(RenderChecklistItemView(taskChecklistItem));
                }
                else
                {
                    Children.Add(RenderChecklistItemView(taskChecklistItem));
                }
            }
        }
        #endregion

        #region Normal Checklist
        /// <summary>
        /// Every matching item, including type 5 headers, becomes a row. RenderChecklistItemView
        /// styles headers as a coloured banner instead of nesting items under them.
        /// </summary>
        public void RenderChecklist()
        {
            foreach (var taskChecklistItem in this.TaskCheckListItems
                .Where(tcli => tcli.ChecklistID == Checklist.ObjectID)
                .OrderBy(x => x.ChecklistItem.StepNumber))
            {
                Children.Add(RenderChecklistItemView(taskChecklistItem));
            }
        }

        /// <summary>
        /// Builds a caption row and attaches an answer control chosen by ChecklistType. A null type
        /// or an unlisted value gives a row with the caption only.
        /// </summary>
        private View RenderChecklistItemView(OMTaskChecklistItem taskChecklistItem)
        {
            Color BaseColor = Color.FromHex(Application.Current.Resources["BaseColor"].ToString());
            var checklistItemView = new IconCaptionView();
            checklistItemView.CaptionText = taskChecklistItem?.ChecklistItem?.Description ?? "";
            // Uses the same mandatory rule as the counts: mandatory and not a section header.
            checklistItemView.IsMandatory = taskChecklistItem?.ChecklistItem?.IsMandatoryField == 1 &&
                                            taskChecklistItem?.ChecklistItem?.ChecklistType != 5;
            checklistItemView.CaptionFontSize = checklistItemView.FontSize = 14;
            checklistItemView.CaptionColor = Color.FromHex("#0e1111");
            checklistItemView.IsSeperatorVisible = false;

            if (taskChecklistItem.ChecklistItem.ChecklistType != null)
            {
                switch (taskChecklistItem.ChecklistItem.ChecklistType)
                {
                    // A header gets the base colour background and white caption, with no input
                    // control.
                    case 5:// Section Header
                        checklistItemView.BackgroundColor = BaseColor;
                        checklistItemView.CaptionColor = Color.White;
                        break;

                    // Types 1 and 0 both render a single-choice group of response items.
                    case 1: //RadioButton
                    case 0:
                        var listLayout = new FlexLayout()
                        {
                            Wrap = FlexWrap.Wrap,
                            JustifyContent = FlexJustify.Start,
                            AlignContent = FlexAlignContent.Start,
                            AlignItems = FlexAlignItems.Start
                        };

                        if (taskChecklistItem.ChecklistItem.ChecklistResponseSet != null)
                        {
                            foreach (var item in taskChecklistItem.ChecklistItem.ChecklistResponseSet.ChecklistResponses)
                            {
                                var responseItem = new UISelectableItem();
                                responseItem.Text = item.ObjectName;
                                // IsSelected is derived from SelectedResponseID through
                                // StringEqualityConverter, with this response's ObjectID as the
                                // parameter. The binding is one-way, so a tap is stored only by
                                // the handler below.
                                var binding = new Binding("SelectedResponseID", 
                                    BindingMode.OneWay, DralaTec.Converters.StringEqualityConverter.Instance, item.ObjectID);
                                responseItem.SetBinding(UISelectableItem.IsSelectedProperty, binding);
                                responseItem.BindingContext = taskChecklistItem;
                                responseItem.IsSelectedChanged += (object s, ToggledEventArgs e) =>
                                {
                                    // Deferred to the main thread. Clearing siblings sets their
                                    // IsSelected in code, which raises no IsSelectedChanged (only
                                    // a tap does), so the new value stays stored.
                                    Device.BeginInvokeOnMainThread(() => 
                                    {
	                                    // Selecting stores this response's ID. Deselecting the
	                                    // selected response clears the answer entirely.
	                                    if (e.Value)
	                                    {
		                                    taskChecklistItem.SelectedResponseID = item.ObjectID;
	                                    }
	                                    else
	                                    {
		                                    taskChecklistItem.SelectedResponseID = null;
	                                    }

	                                    // Every child of listLayout is a UISelectableItem, since
	                                    // only those are added, so the cast holds. All siblings
	                                    // except the tapped one are cleared.
	                                    foreach (var view in listLayout.Children)
	                                    {
		                                    if (view != ((UISelectableItem) s))
		                                    {
			                                    ((UISelectableItem) view).IsSelected = false;
		                                    }
	                                    }
	                                    UpdateChecklistCompletion();
                                    });
                                };
                                listLayout.Children.Add(responseItem);
                            }
                        }
                        checklistItemView.view = listLayout;
                        break;

                    // Multi-choice: the initial selection is read from the stored ID list rather
                    // than bound, and taps edit that list in place.
                    case 2://checkboxes
                        var flexLayout = new FlexLayout()
                        {
                            Wrap = FlexWrap.Wrap,
                            JustifyContent = FlexJustify.Start,
                            AlignContent = FlexAlignContent.Start,
                            AlignItems = FlexAlignItems.Start
                        };


                        // A new item has no answer list yet; it gets an empty one to hold the
                        // answers.
                        if (taskChecklistItem.SelectedResponsesIDs == null)
                            taskChecklistItem.SelectedResponsesIDs = new List<Guid>();
                        if (taskChecklistItem.ChecklistItem.ChecklistResponseSet != null)
                        {
                            foreach (var item in taskChecklistItem.ChecklistItem.ChecklistResponseSet.ChecklistResponses)
                            {
                                var responseItem = new UISelectableItem(FontAwesomeConstants.FACheckSquareO,FontAwesomeConstants.FASquareO);
                                responseItem.Text = item.ObjectName;
                                // Every response needs an ObjectID, because .Value throws on
                                // null.
                                responseItem.IsSelected = taskChecklistItem.SelectedResponsesIDs.Contains(item.ObjectID.Value);
                                // Runs immediately, unlike the single-choice handler. The Contains
                                // checks keep the list free of duplicates and skip removing an ID
                                // that is absent. Example: ticking A then B gives [A, B], and
                                // unticking A gives [B].
                                responseItem.IsSelectedChanged += (object s, ToggledEventArgs e) =>
                                {
                                    if (e.Value)
                                    {
                                        if (!taskChecklistItem.SelectedResponsesIDs.Contains(item.ObjectID.Value))
                                        {
                                            taskChecklistItem.SelectedResponsesIDs.Add(item.ObjectID.Value);
                                        }
                                    }
                                    else
                                    {
                                        if (taskChecklistItem.SelectedResponsesIDs.Contains(item.ObjectID.Value))
                                        {
                                            taskChecklistItem.SelectedResponsesIDs.Remove(item.ObjectID.Value);
                                        }
                                    }
                                    // Recounts after each toggle; the item counts as done while
                                    // the list holds at least one ID.
                                    UpdateChecklistCompletion();
                                };
                                flexLayout.Children.Add(responseItem);
                            }
                        }

                        checklistItemView.view = flexLayout;
                        break;

                    case 3://Text box
                        var entryControl = new Entry();
                        // The single-line entry writes to Remarks, which the completion count
                        // reads. Completion is recomputed only on unfocus, not on each
                        // keystroke.
                        entryControl.SetBinding(Entry.TextProperty, "Remarks", BindingMode.TwoWay);
                        entryControl.BindingContext = taskChecklistItem;
                        // Recounts when focus leaves the entry, after the two-way binding has
                        // copied the typed text into Remarks.
                        entryControl.Unfocused += (object s, FocusEventArgs e) =>
                        {
                            UpdateChecklistCompletion();
                        };
                        checklistItemView.view = entryControl;
                        break;

                    case 4:// large Text box
                        var editorControl = new AutoExpandingEditor();
                        // The large text box writes to Description, which the completion count
                        // does not read. It is recomputed when focus leaves.
                        editorControl.SetBinding(Editor.TextProperty, "Description", BindingMode.TwoWay);
                        editorControl.BindingContext = taskChecklistItem;
                        editorControl.Unfocused += (object s, FocusEventArgs e) =>
                        {
                            UpdateChecklistCompletion();
                        };
                        checklistItemView.view = editorControl;
                        break;
                    // Any other type keeps the caption without an input control.
                    default:
                        break;
                }
            }
            
            // The returned row is added either to this layout or to a section header's
            // ContentStack by the caller.
            return checklistItemView;
        }

        
        #endregion
    }
}
