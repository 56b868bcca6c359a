/*
 * Builds the service request detail page in code: a navigation bar, a tab row, and a scrolling
 * area holding the Details sections, the Rating tab and the workflow buttons, with a busy
 * indicator on top. Every control binds by property name to the CaseDetailViewModel made in the
 * constructor, which holds the case, the current tab, the editability flags and all commands. The
 * two tabs are not separate pages: both stacks stay in the layout, and each is visible only while
 * CurrentTab equals its name, "Details" or "Rating". The view model also handles the hardware back
 * button.
 */
using DralaTec.UIComponents;
using DralaTec.Models;
using DralaTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Xamarin.Forms.Internals;
using DralaTec.Converters;
using DralaTec.Resources;
using ImageCircle.Forms.Plugin.Abstractions;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class CaseDetailPage : BaseContentPage
    {
        /// <summary>
        /// Kept in a field so OnBackButtonPressed can reach the view model without casting
        /// BindingContext.
        /// </summary>
        CaseDetailViewModel caseDetailViewModel;
        public CaseDetailPage(OMCase _case)
        {
            InitializeComponent();

            // BindingContext is set after InitializeComponent has built every control, so all
            // bindings made there resolve against this view model. The view model also receives
            // the page itself.
            this.BindingContext = caseDetailViewModel = new CaseDetailViewModel(this, _case);
        }

        /// <summary>
        /// With no case given, a new case is created and shown.
        /// </summary>
        public CaseDetailPage() : this(OMCase.CreateNewCase()) { }

        /// <summary>
        /// Hardware back goes through the view model rather than popping the page directly.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            caseDetailViewModel.ExecuteBackCommand();

            // Returning true marks the back press as handled, so the page stays open unless the
            // view model's back command closes it.
            return true;
        }

        /// <summary>
        /// The busy indicator is added last in row 2, so it draws on top of the scrolling content.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("caseDetailPage", this);
            if (StyleId == null)
                StyleId = "caseDetailPage";

            // Page resources
            var fontAwesomeFontFamily = new OnPlatform<string>();
            fontAwesomeFontFamily.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "Font Awesome 5 Free" });
            fontAwesomeFontFamily.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "fontawesome5.ttf#Font Awesome 5 Free Solid" });
            fontAwesomeFontFamily.Platforms.Add(new On { Platform = new List<string> { "WinPhone" }, Value = "Assets/fontawesome5.ttf#Font Awesome 5 Free" });
            Resources.Add("FontAwesomeFontFamily", fontAwesomeFontFamily);

            var workflowButtonStyle = new Style(typeof(Button));
            workflowButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            workflowButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 5 });
            Resources.Add("WorkflowButton", workflowButtonStyle);

            var ratingButtonStyle = new Style(typeof(Button));
            ratingButtonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = (string)fontAwesomeFontFamily });
            ratingButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            ratingButtonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
            ratingButtonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            Resources.Add("RatingButton", ratingButtonStyle);

            // Root grid
            var mainGrid = new Grid { RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var navigationBar = new NavigationBar();
            Grid.SetRow(navigationBar, 0);
            navigationBar.SetBinding(NavigationBar.TitleTextProperty, new Binding("Title"));
            navigationBar.SetBinding(NavigationBar.BackCommandProperty, new Binding("BackCommand"));
            mainGrid.Children.Add(navigationBar);

            // Tabs
            var tabScrollView = new ScrollView { Orientation = ScrollOrientation.Horizontal };
            Grid.SetRow(tabScrollView, 1);
            tabScrollView.SetBinding(VisualElement.IsVisibleProperty, new Binding("RatingIsVisible"));

            var tabStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10),
                Spacing = 20
            };

            var detailsTabButton = new Button { Text = "Details" };
            detailsTabButton.SetBinding(Button.CommandProperty, new Binding("SetCurrentTabCommand"));
            detailsTabButton.CommandParameter = "Details";
            detailsTabButton.BackgroundColor = Color.Transparent;
            detailsTabButton.SetBinding(Button.TextColorProperty, new Binding("CurrentTab", converter: WorkDetailSelectedTabFontColorConverter.Instance, converterParameter: "Details"));
            detailsTabButton.SetBinding(Button.FontAttributesProperty, new Binding("CurrentTab", converter: WorkDetailSelectedTabFontAttributeConverter.Instance, converterParameter: "Details"));
            tabStack.Children.Add(detailsTabButton);

            var ratingTabButton = new Button { Text = "Rating" };
            ratingTabButton.SetBinding(Button.CommandProperty, new Binding("SetCurrentTabCommand"));
            ratingTabButton.CommandParameter = "Rating";
            ratingTabButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResolutionDetailsApplicable"));
            ratingTabButton.BackgroundColor = Color.Transparent;
            ratingTabButton.SetBinding(Button.TextColorProperty, new Binding("CurrentTab", converter: WorkDetailSelectedTabFontColorConverter.Instance, converterParameter: "Rating"));
            ratingTabButton.SetBinding(Button.FontAttributesProperty, new Binding("CurrentTab", converter: WorkDetailSelectedTabFontAttributeConverter.Instance, converterParameter: "Rating"));
            tabStack.Children.Add(ratingTabButton);

            tabScrollView.Content = tabStack;
            mainGrid.Children.Add(tabScrollView);

            // Content
            var contentScrollView = new ScrollView();
            Grid.SetRow(contentScrollView, 2);

            var contentStack = new StackLayout { Padding = new Thickness(10) };

            // Details tab
            var detailsStack = new StackLayout();
            detailsStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentTab", converter: StringEqualityConverter.Instance, converterParameter: "Details"));

            // Attachments
            var attachmentsFrame = CreateSectionFrame();
            var attachmentsAccordion = new Accordion();
            attachmentsAccordion.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasWorkAccess"));
            attachmentsAccordion.SetValue(Accordion.HeaderColorProperty, Color.LightGray);
            attachmentsAccordion.HeaderStack = CreateSectionHeader("Attachments");

            var attachmentsStack = new StackLayout();
            var attachmentGallery = new ImageGallery();
            attachmentGallery.SetBinding(ImageGallery.ItemsSourceProperty, new Binding("Case.Attachments"));
            attachmentGallery.SetBinding(ImageGallery.AddCommandProperty, new Binding("AddPhotoCommand"));
            attachmentGallery.ItemTemplate = CreateAttachmentTemplate();
            attachmentsStack.Children.Add(attachmentGallery);
            attachmentsAccordion.DetailFrame = attachmentsStack;

            attachmentsFrame.Content = attachmentsAccordion;
            detailsStack.Children.Add(attachmentsFrame);

            // Service request details
            var requestFrame = CreateSectionFrame();
            var requestAccordion = CreateExpandedAccordion();
            requestAccordion.HeaderStack = CreateSectionHeader("Service Request Details");

            var requestStack = new StackLayout();
            requestStack.SetBinding(VisualElement.OpacityProperty, new Binding("ProblemDetailsIsEditable", converter: PageIsEditableToOpacityConverter.Instance, converterParameter: "0.5"));

            var requestNumberLabel = new IconCaptionLabel { CaptionText = "Service Request Number" };
            requestNumberLabel.SetBinding(IconCaptionLabel.TextProperty, new Binding("Case.ObjectNumber"));
            requestNumberLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            requestStack.Children.Add(requestNumberLabel);

            var statusLabel = new IconCaptionLabel { CaptionText = "Status" };
            statusLabel.SetBinding(IconCaptionLabel.TextProperty, new Binding("Case.CurrentActivityName", converter: WorkflowStatesConverter.Instance));
            statusLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            requestStack.Children.Add(statusLabel);

            requestAccordion.DetailFrame = requestStack;
            requestFrame.Content = requestAccordion;
            detailsStack.Children.Add(requestFrame);

            // Location and equipment
            var locationFrame = CreateSectionFrame();
            var locationAccordion = CreateExpandedAccordion();
            locationAccordion.HeaderStack = CreateSectionHeader("Location and Equipment");

            var locationStack = new StackLayout();
            locationStack.SetBinding(VisualElement.OpacityProperty, new Binding("LocationAndEquipmentIsEditable", converter: PageIsEditableToOpacityConverter.Instance, converterParameter: "0.5"));

            var reportedDatePicker = new IconCaptionDatePicker { CaptionText = "Reported Date Time" };
            reportedDatePicker.SetValue(IconCaptionUIBase.IsMandatoryProperty, true);
            reportedDatePicker.IconText = FontAwesomeConstants.FACalendar;
            reportedDatePicker.SetBinding(IconCaptionDatePicker.DateTimeProperty, new Binding("Case.ReportedDateTime"));
            reportedDatePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("ReportedDateTimeEditable"));
            locationStack.Children.Add(reportedDatePicker);

            var locationPicker = new IconCaptionPicker { CaptionText = "Location" };
            locationPicker.SetValue(IconCaptionUIBase.IsMandatoryProperty, true);
            locationPicker.IconText = FontAwesomeConstants.FAMapMarker;
            locationPicker.Placeholder = "Tap to select a location";
            locationPicker.SetBinding(IconCaptionPicker.ItemSourceProperty, new Binding("Case.Location"));
            locationPicker.DisplayablePropertyName = "FullPath";
            locationPicker.SetBinding(IconCaptionPicker.TapCommandProperty, new Binding("SelectLocationCommand"));
            locationPicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            locationStack.Children.Add(locationPicker);

            var equipmentPicker = new IconCaptionPicker { CaptionText = "Equipment" };
            equipmentPicker.IconText = FontAwesomeConstants.FABriefcase;
            equipmentPicker.Placeholder = "Tap to select an equipment";
            equipmentPicker.SetBinding(IconCaptionPicker.ItemSourceProperty, new Binding("Case.Equipment"));
            equipmentPicker.DisplayablePropertyName = "FullPath";
            equipmentPicker.SetBinding(IconCaptionPicker.TapCommandProperty, new Binding("SelectEquipmentCommand"));
            equipmentPicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            locationStack.Children.Add(equipmentPicker);

            locationAccordion.DetailFrame = locationStack;
            locationFrame.Content = locationAccordion;
            detailsStack.Children.Add(locationFrame);

            // Problem
            var problemFrame = CreateSectionFrame();
            var problemAccordion = CreateExpandedAccordion();
            problemAccordion.HeaderStack = CreateSectionHeader("Problem");

            var problemOuterStack = new StackLayout();
            var problemStack = new StackLayout();
            problemStack.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            problemStack.SetBinding(VisualElement.OpacityProperty, new Binding("ProblemDetailsIsEditable", converter: PageIsEditableToOpacityConverter.Instance, converterParameter: "0.5"));

            var priorityPicker = new IconCaptionPicker { CaptionText = "Priority" };
            priorityPicker.SetValue(IconCaptionUIBase.IsMandatoryProperty, true);
            priorityPicker.IconText = FontAwesomeConstants.FAListOl;
            priorityPicker.Placeholder = "Tap to select priority";
            priorityPicker.SetBinding(IconCaptionPicker.ItemSourceProperty, new Binding("Case.PriorityText"));
            priorityPicker.SetBinding(IconCaptionPicker.TapCommandProperty, new Binding("SelectPriorityCommand"));
            priorityPicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            priorityPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("PriorityVisible"));
            problemStack.Children.Add(priorityPicker);

            var problemDescriptionEditor = new IconCaptionEditor { CaptionText = "Problem Description" };
            problemDescriptionEditor.SetValue(IconCaptionUIBase.IsMandatoryProperty, true);
            problemDescriptionEditor.IconText = FontAwesomeConstants.FAComments;
            problemDescriptionEditor.SetBinding(IconCaptionEditor.TextProperty, new Binding("Case.ProblemDescription", BindingMode.TwoWay));
            problemDescriptionEditor.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            problemDescriptionEditor.IsSeperatorVisible = false;
            problemStack.Children.Add(problemDescriptionEditor);

            problemOuterStack.Children.Add(problemStack);
            problemAccordion.DetailFrame = problemOuterStack;
            problemFrame.Content = problemAccordion;
            detailsStack.Children.Add(problemFrame);

            // Resolution
            var resolutionFrame = CreateSectionFrame();
            resolutionFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResolutionIsVisible"));
            var resolutionAccordion = CreateExpandedAccordion();
            resolutionAccordion.HeaderStack = CreateSectionHeader("Resolution");

            var resolutionOuterStack = new StackLayout();
            var resolutionStack = new StackLayout();
            resolutionStack.SetBinding(VisualElement.OpacityProperty, new Binding("IsEditable", converter: PageIsEditableToOpacityConverter.Instance, converterParameter: "0.5"));

            var resolutionDescriptionEditor = new IconCaptionEditor { CaptionText = "Resolution Description" };
            resolutionDescriptionEditor.IconText = FontAwesomeConstants.FAComments;
            resolutionDescriptionEditor.SetBinding(IconCaptionEditor.TextProperty, new Binding("Case.ResolutionDescription", BindingMode.TwoWay));
            resolutionDescriptionEditor.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEditable"));
            resolutionDescriptionEditor.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResolutionIsVisible"));
            resolutionDescriptionEditor.IsSeperatorVisible = false;
            resolutionStack.Children.Add(resolutionDescriptionEditor);

            resolutionOuterStack.Children.Add(resolutionStack);
            resolutionAccordion.DetailFrame = resolutionOuterStack;
            resolutionFrame.Content = resolutionAccordion;
            detailsStack.Children.Add(resolutionFrame);

            // Requestor
            var requestorFrame = CreateSectionFrame();
            var requestorAccordion = CreateExpandedAccordion();
            requestorAccordion.HeaderStack = CreateSectionHeader("Requestor");

            var requestorOuterStack = new StackLayout();
            var requestorStack = new StackLayout();
            requestorStack.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            requestorStack.SetBinding(VisualElement.OpacityProperty, new Binding("ProblemDetailsIsEditable", converter: PageIsEditableToOpacityConverter.Instance, converterParameter: "0.5"));

            var requestorNameEntry = new IconCaptionEntry { CaptionText = "Requestor Name" };
            requestorNameEntry.SetValue(IconCaptionUIBase.IsMandatoryProperty, true);
            requestorNameEntry.IconText = FontAwesomeConstants.FAUser;
            requestorNameEntry.SetBinding(IconCaptionEntry.TextProperty, new Binding("Case.RequestorName", BindingMode.TwoWay));
            requestorNameEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            requestorNameEntry.IsSeperatorVisible = false;
            requestorStack.Children.Add(requestorNameEntry);

            var requestorEmailEntry = new IconCaptionEntry { CaptionText = "Requestor Email" };
            requestorEmailEntry.IconText = FontAwesomeConstants.FAEnvelope;
            requestorEmailEntry.SetBinding(IconCaptionEntry.TextProperty, new Binding("Case.RequestorEmail", BindingMode.TwoWay));
            requestorEmailEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            requestorEmailEntry.IsSeperatorVisible = false;
            requestorStack.Children.Add(requestorEmailEntry);

            var requestorCellPhoneEntry = new IconCaptionEntry { CaptionText = "Requestor CellPhone" };
            requestorCellPhoneEntry.IconText = FontAwesomeConstants.FAMobile;
            requestorCellPhoneEntry.SetBinding(IconCaptionEntry.TextProperty, new Binding("Case.RequestorCellPhone", BindingMode.TwoWay));
            requestorCellPhoneEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("ProblemDetailsIsEditable"));
            requestorCellPhoneEntry.IsSeperatorVisible = false;
            requestorStack.Children.Add(requestorCellPhoneEntry);

            requestorOuterStack.Children.Add(requestorStack);
            requestorAccordion.DetailFrame = requestorOuterStack;
            requestorFrame.Content = requestorAccordion;
            detailsStack.Children.Add(requestorFrame);

            contentStack.Children.Add(detailsStack);

            // Rating tab
            var ratingStack = new StackLayout();
            ratingStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentTab", converter: StringEqualityConverter.Instance, converterParameter: "Rating"));

            var ratingGrid = new Grid();
            ratingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ratingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ratingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < 7; i++)
                ratingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var ratingTitleLabel = new Label { Text = "Rating", FontSize = 10 };
            Grid.SetRow(ratingTitleLabel, 0);
            Grid.SetColumn(ratingTitleLabel, 0);
            Grid.SetColumnSpan(ratingTitleLabel, 7);
            ratingGrid.Children.Add(ratingTitleLabel);

            ratingGrid.Children.Add(CreateRatingButton(1, "RatingVeryPoorColor", "1", ratingButtonStyle));
            ratingGrid.Children.Add(CreateRatingButton(2, "RatingPoorColor", "2", ratingButtonStyle));
            ratingGrid.Children.Add(CreateRatingButton(3, "RatingSatisfactoryColor", "3", ratingButtonStyle));
            ratingGrid.Children.Add(CreateRatingButton(4, "RatingGoodColor", "4", ratingButtonStyle));
            ratingGrid.Children.Add(CreateRatingButton(5, "RatingExcellentColor", "5", ratingButtonStyle));

            var ratingTextLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetRow(ratingTextLabel, 2);
            Grid.SetColumn(ratingTextLabel, 0);
            Grid.SetColumnSpan(ratingTextLabel, 7);
            ratingTextLabel.SetBinding(Label.TextProperty, new Binding("Case.Rating", BindingMode.OneWay, CaseRatingTextConverter.Instance));
            ratingGrid.Children.Add(ratingTextLabel);

            ratingStack.Children.Add(ratingGrid);

            var remarksEditor = new IconCaptionEditor { CaptionText = "Remarks" };
            remarksEditor.SetBinding(IconCaptionEditor.TextProperty, new Binding("Case.RatingRemarks", BindingMode.TwoWay));
            remarksEditor.IsSeperatorVisible = false;
            ratingStack.Children.Add(remarksEditor);

            contentStack.Children.Add(ratingStack);

            // Workflow actions
            var workflowGrid = new Grid();
            for (int i = 0; i < 4; i++)
                workflowGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            workflowGrid.Children.Add(CreateWorkflowButton(0, WorkflowEvent.Save, "Save", Color.FromRgb(0, 61, 124), "SaveApplicable", workflowButtonStyle));
            workflowGrid.Children.Add(CreateWorkflowButton(1, WorkflowEvent.SubmitToHelpdesk, "SubmitToHelpdesk", Color.FromRgb(0, 124, 0), "SubmitToHelpdeskApplicable", workflowButtonStyle));
            workflowGrid.Children.Add(CreateWorkflowButton(2, WorkflowEvent.Close, "Close", Color.FromRgb(0, 124, 0), "CloseApplicable", workflowButtonStyle));
            workflowGrid.Children.Add(CreateWorkflowButton(3, WorkflowEvent.SubmitRating, "SubmitRating", Color.FromRgb(0, 124, 0), "SubmitRatingApplicable", workflowButtonStyle));

            contentStack.Children.Add(workflowGrid);

            contentScrollView.Content = contentStack;
            mainGrid.Children.Add(contentScrollView);

            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            busyIndicator.HorizontalOptions = LayoutOptions.Center;
            busyIndicator.VerticalOptions = LayoutOptions.Center;
            Grid.SetRow(busyIndicator, 2);
            mainGrid.Children.Add(busyIndicator);

            Content = mainGrid;
        }

        private static UIFrame CreateSectionFrame()
        {
            return new UIFrame
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                HasShadow = false
            };
        }

        private static Accordion CreateExpandedAccordion()
        {
            var accordion = new Accordion();
            // Sections built here start open; the attachments accordion is built separately and is
            // not expanded.
            accordion.SetValue(Accordion.IsExpandedProperty, true);
            accordion.SetValue(Accordion.HeaderColorProperty, Color.LightGray);
            return accordion;
        }

        /// <summary>
        /// Header text for each accordion, sized against the header label itself.
        /// </summary>
        private static DescriptionLabel CreateSectionHeader(string text)
        {
            var header = new DescriptionLabel { Text = text };
            header.FontSize = Device.GetNamedSize(NamedSize.Medium, header);
            header.TextColor = Color.Black;
            return header;
        }

        /// <summary>
        /// Stars go in columns 1 to 5 of the seven-column rating grid, so columns 0 and 6 stay
        /// empty and centre the five stars. Row 1 sits between the title label and the rating text
        /// label.
        /// </summary>
        private static Button CreateRatingButton(int column, string colorPath, string rating, Style style)
        {
            var button = new Button();
            Grid.SetRow(button, 1);
            Grid.SetColumn(button, column);
            // The size is taken for the Button type, so all five stars share one size.
            button.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            button.Text = FontAwesomeConstants.FAStar;
            // The colour comes from the given binding-context property, so each star can change
            // colour apart from the others.
            button.SetBinding(Button.TextColorProperty, new Binding(colorPath));
            button.Style = style;
            button.SetBinding(Button.CommandProperty, new Binding("SelectRatingCommand"));
            // SelectRatingCommand receives the rating as a string, "1" to "5", not as an int.
            button.CommandParameter = rating;
            return button;
        }

        /// <summary>
        /// Each button gets its own grid row, so a hidden button leaves an empty auto-sized row and
        /// the buttons below it do not move.
        /// </summary>
        private static Button CreateWorkflowButton(int row, string text, string action, Color background, string visiblePath, Style style)
        {
            var button = new Button();
            Grid.SetRow(button, row);
            button.Text = text;
            // All four workflow buttons share a single command. The CommandParameter tells the
            // view model which action to run, for example "SubmitToHelpdesk", while Text is only
            // the shown label.
            button.SetBinding(Button.CommandProperty, new Binding("WorkflowActionCommand"));
            button.CommandParameter = action;
            button.Style = style;
            button.BackgroundColor = background;
            // Visibility comes from a separate flag per action, such as "CloseApplicable", so the
            // view model can show any mix of buttons.
            button.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
            return button;
        }

        /// <summary>
        /// Builds one round thumbnail per attachment; each item's binding context is the
        /// attachment, so the command binding must reach back to the page.
        /// </summary>
        private DataTemplate CreateAttachmentTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new CircleImage();
                // Relative to each attachment item, so every thumbnail shows that attachment's
                // TempImagePath.
                image.SetBinding(Image.SourceProperty, "TempImagePath");
                image.Margin = new Thickness(10);
                image.HeightRequest = 60;
                // Width follows the rendered Height, not HeightRequest, so the circle stays square
                // after layout.
                image.SetBinding(VisualElement.WidthRequestProperty, new Binding("Height", source: image));
                image.BorderThickness = 0.1f;
                image.BorderColor = Color.DimGray;
                image.Aspect = Aspect.AspectFill;

                var tap = new TapGestureRecognizer();
                // Source is the page, so the command resolves on the page's view model rather than
                // the attachment.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAttachmentCommand", source: this));
                // "." passes the tapped attachment itself as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                // Tapping the thumbnail, not a button, opens the attachment.
                image.GestureRecognizers.Add(tap);

                return image;
            });
        }
    }
}
