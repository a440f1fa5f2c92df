/*
 * A code-entry popup that keeps one text entry's keyboard focus in step with its view model.
 * Binding the view model subscribes the page to its two focus events and triggers a one-time focus
 * request. Typed text is passed on to the view model. RemoveEvents, which runs on a non-Android
 * background tap, detaches both handlers. On Android background taps are ignored.
 */
using IxdeNor.ViewModels.CALVALIX;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views.CALVALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodePopup : PopupPage
    {
        /// <summary>
        /// Limits the binding-time focus request to once per popup instance, even if the binding
        /// context is set again.
        /// </summary>
        bool didSetFocusOnBind;

        public CodePopup()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android)
            {
                CloseWhenBackgroundIsClicked = false;
            }
            else
            {
                CloseWhenBackgroundIsClicked = true;
            }

            // Focus is also requested in OnAppearing and on first bind, since this call runs
            // before the page is shown.
            CodeEntry.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (CodeEntry != null)
            {
                CodeEntry.Focus();
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // On Android the popup stays open and keeps its handlers; elsewhere a background tap
            // closes it, so they are detached.
            if (Device.RuntimePlatform == Device.Android)
            {
                return false;
            }
            RemoveEvents();
            return base.OnBackgroundClicked();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                // The cast throws if a different type of object is bound.
                EnterCodeViewModel vm = (EnterCodeViewModel)BindingContext;

                // Removing before adding leaves exactly one subscription when the same view model
                // is bound again.
                vm.OnChangeFocus -= ChangeFocusEntry;
                vm.OnChangeFocus += ChangeFocusEntry;

                vm.OnSwitchFocus -= SwitchFocus;
                vm.OnSwitchFocus += SwitchFocus;

                if (!didSetFocusOnBind)
                {
                    didSetFocusOnBind = true;
                    CodeEntry.Focus();
                }
            }

        }

        /// <summary>
        /// The view model's events keep references to this page's handlers until they are removed
        /// here.
        /// </summary>
        public void RemoveEvents()
        {
            if (BindingContext != null)
            {
                EnterCodeViewModel vm = (EnterCodeViewModel)BindingContext;
                vm.OnChangeFocus -= ChangeFocusEntry;
                vm.OnSwitchFocus -= SwitchFocus;
            }
        }

        void SwitchFocus()
        {
            if (CodeEntry != null)
            {
                // Toggles the entry: an unfocused entry gains focus, a focused one loses it.
                if (!CodeEntry.IsFocused)
                {
                    CodeEntry.Focus();
                }
                else
                {
                    CodeEntry.Unfocus();
                }
            }
        }

        void Handle_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Text typed before a view model is bound is not forwarded.
            if (BindingContext != null)
            {
                ((EnterCodeViewModel)BindingContext).TextChanged(sender, e);
            }
        }

        void ChangeFocusEntry(bool focussed)
        {
            // A request for the state the entry already has does nothing.
            if (CodeEntry.IsFocused != focussed)
            {
                if (focussed)
                {
                    CodeEntry.Focus();
                }
                else
                {
                    CodeEntry.Unfocus();
                }
            }
        }
    }
}
