// Stands in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity (LoadApplication and the
// app's lifecycle), the platform's page bookkeeping (renderer-ready elements, Appearing and
// Disappearing, the back key), the alerts and action sheets it shows (PopupManager), and the
// renderer base classes. Nothing is drawn and no renderer is made here.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;
using ABundle = global::Android.OS.Bundle;
using AContext = global::Android.Content.Context;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Derives from Activity here; the Xamarin.Forms class derives from the AndroidX
    /// AppCompatActivity.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        AppPlatform platform;
        bool started;
        bool paused;

        protected override void OnCreate(ABundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>Makes the application the current one and shows its main page.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            platform = new AppPlatform(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application?.SendStart();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (paused)
            {
                paused = false;
                application?.SendResume();
            }
        }

        /// <summary>The app goes to sleep, which saves Application.Properties.</summary>
        protected override void OnPause()
        {
            base.OnPause();
            paused = true;
            application?.SendSleep();
        }

        /// <summary>The page on top gets the back key first; if neither it nor a modal pop uses it the activity finishes.</summary>
        public override void OnBackPressed()
        {
            if (PopupManager.CancelTop())
                return;
            if (platform != null && platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }

    /// <summary>
    /// What the platform does for the pages: each element in the app's tree is made ready as a
    /// renderer would make it (IsPlatformEnabled), and whenever the main thread falls idle the pages
    /// now on screen get Appearing and those gone get Disappearing.
    /// </summary>
    sealed class AppPlatform
    {
        readonly Application application;
        List<Page> shown = new List<Page>();

        public AppPlatform(Application application)
        {
            this.application = application;
            application.DescendantAdded += (s, e) => Enable(e.Element);
            foreach (var element in Tree(application))
                Enable(element);
            global::Android.OS.Looper.MainLooper.AddIdleHandler(UpdateShownPages);
        }

        static void Enable(Element element)
        {
            if (element is VisualElement ve && !ve.IsPlatformEnabled)
                ve.IsPlatformEnabled = true;
        }

        static IEnumerable<Element> Tree(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
                foreach (var e in Tree(child))
                    yield return e;
        }

        Page TopPage
        {
            get
            {
                var modals = application.NavigationProxy.ModalStack;
                return modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;
            }
        }

        /// <summary>The top page and, through the containers, the pages it shows.</summary>
        static List<Page> Shown(Page top)
        {
            var pages = new List<Page>();
            var queue = new Queue<Page>();
            if (top != null) queue.Enqueue(top);
            while (queue.Count > 0)
            {
                var page = queue.Dequeue();
                if (page == null || pages.Contains(page)) continue;
                pages.Add(page);
                if (page is FlyoutPage flyout)
                {
                    queue.Enqueue(flyout.Flyout);
                    queue.Enqueue(flyout.Detail);
                }
                else if (page is IPageContainer<Page> container)
                {
                    queue.Enqueue(container.CurrentPage);
                }
            }
            return pages;
        }

        bool UpdateShownPages()
        {
            if (Application.Current != application)
                return false;
            var now = Shown(TopPage);
            if (now.SequenceEqual(shown))
                return false;
            var gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
            var come = now.Where(p => !shown.Contains(p)).ToList();
            shown = now;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in come)
            {
                foreach (var element in Tree(page))
                    Enable(element);
                page.SendAppearing();
            }
            return gone.Count + come.Count > 0;
        }

        /// <summary>The top page gets the back key; a modal page that does not use it is popped.</summary>
        public bool SendBackButtonPressed()
        {
            if (TopPage?.SendBackButtonPressed() ?? false)
                return true;
            if (application.NavigationProxy.ModalStack.Count == 0)
                return false;
            application.NavigationProxy.PopModalAsync();
            return true;
        }
    }

    /// <summary>
    /// The dialogs the platform shows for Page.DisplayAlert and Page.DisplayActionSheet, newest
    /// last. Answering one completes the page's task, as a tap on the dialog's button does.
    /// </summary>
    public static class PopupManager
    {
        public sealed class Popup
        {
            readonly AlertArguments alert;
            readonly ActionSheetArguments sheet;

            internal Popup(AlertArguments alert)
            {
                this.alert = alert;
                Title = alert.Title;
                Message = alert.Message;
                var buttons = new List<string>();
                if (alert.Cancel != null) buttons.Add(alert.Cancel);
                if (alert.Accept != null) buttons.Add(alert.Accept);
                Buttons = buttons;
            }

            internal Popup(ActionSheetArguments sheet)
            {
                this.sheet = sheet;
                Title = sheet.Title;
                var buttons = new List<string>();
                if (sheet.Buttons != null) buttons.AddRange(sheet.Buttons.Where(b => b != null));
                if (sheet.Destruction != null) buttons.Add(sheet.Destruction);
                if (sheet.Cancel != null) buttons.Add(sheet.Cancel);
                Buttons = buttons;
            }

            public bool IsActionSheet => sheet != null;

            public string Title { get; }

            public string Message { get; }

            public IReadOnlyList<string> Buttons { get; }

            /// <summary>Taps the button with this text (exact text first, then ignoring case).</summary>
            public void Answer(string button)
            {
                var chosen = Buttons.FirstOrDefault(b => b == button)
                    ?? Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
                if (chosen == null)
                    throw new ArgumentException("The dialog has no button \"" + button + "\".", nameof(button));
                Dismiss();
                if (alert != null)
                    alert.SetResult(alert.Accept != null && chosen == alert.Accept);
                else
                    sheet.SetResult(chosen);
            }

            /// <summary>The back key on the dialog: an alert answers false, an action sheet null.</summary>
            public void Cancel()
            {
                Dismiss();
                if (alert != null)
                    alert.SetResult(false);
                else
                    sheet.SetResult(null);
            }

            void Dismiss() => shown.Remove(this);
        }

        static readonly List<Popup> shown = new List<Popup>();
        static object subscriber;

        public static IReadOnlyList<Popup> Shown => shown.ToArray();

        internal static void Subscribe(AContext activity)
        {
            if (subscriber != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            }
            shown.Clear();
            subscriber = activity;
            // Each request is only recorded in Shown, where it waits for Answer or Cancel;
            // Xamarin.Forms builds and shows an Android alert dialog for it instead.
            MessagingCenter.Subscribe<Page, AlertArguments>(activity, Page.AlertSignalName, (page, args) => shown.Add(new Popup(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName, (page, args) => shown.Add(new Popup(args)));
        }

        internal static bool CancelTop()
        {
            if (shown.Count == 0) return false;
            shown[shown.Count - 1].Cancel();
            return true;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }

        public TElement OldElement { get; }
    }

    /// <summary>
    /// Derives from a plain View here; the Xamarin.Forms renderer is a view group (FormsViewGroup)
    /// that holds the native control as a child.
    /// </summary>
    public abstract class VisualElementRenderer<TElement> : global::Android.Views.View where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(TElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, e);
        }
    }

    /// <summary>A renderer with a native control, made when the first element arrives.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(AContext context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// Abstract here, so every renderer must make a control; in Xamarin.Forms this method is
        /// virtual and returns null unless overridden.
        /// </summary>
        protected abstract TNativeView CreateNativeControl();

        protected void SetNativeControl(TNativeView control)
        {
            // Only stores the control; Xamarin.Forms also adds it as a child view of the renderer.
            Control = control;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // This base class makes the control as soon as an element arrives. In Xamarin.Forms
            // the base does not, and each renderer's own OnElementChanged calls
            // CreateNativeControl and SetNativeControl.
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
            base.OnElementChanged(e);
        }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(AContext context) : base(context)
        {
        }
    }

    /// <summary>
    /// Derives straight from ViewRenderer here; in Xamarin.Forms it goes through
    /// EditorRendererBase.
    /// </summary>
    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(AContext context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    /// <summary>
    /// Derives straight from ViewRenderer here; in Xamarin.Forms it goes through EntryRendererBase.
    /// </summary>
    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(AContext context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(AContext context) : base(context)
        {
        }

        protected override global::Android.Widget.TextView CreateNativeControl() => new global::Android.Widget.TextView(Context);
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(AContext context) : base(context)
        {
        }

        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
    }

    public class NavigationRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationRenderer(AContext context) : base(context)
        {
        }
    }
}
