/*
 * Shows a popup asking the user to confirm, with its title, message and button captions read from
 * and written to labels declared in XAML. Confirming raises Confirmed and then closes the popup;
 * dismissing only closes it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Enums;
using IxdeNor.Helpers;
using IxdeNor.Controls;

namespace IxdeNor.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmDialog : PopupPage
    {
        public event EventHandler Confirmed;

        /// <summary>
        /// Each text property stores nothing itself, so the label is the only copy of the value.
        /// </summary>
        public string Title { get { return TitleLabel.Text; } set { TitleLabel.Text = value; } }
        public string Message { get { return MessageLabel.Text; } set { MessageLabel.Text = value; } }
        public string ConfirmText { get { return ConfirmLabel.Text; } set { ConfirmLabel.Text = value; } }
        public string DismissText { get { return DismissLabel.Text; } set { DismissLabel.Text = value; } }

        public ConfirmDialog()
        {
            InitializeComponent();
        }


        void Dismiss_Clicked(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync();
        }

        void Confirm_Clicked(object sender, EventArgs e)
        {
            // Subscribers run before the popup closes; with none subscribed, the popup still
            // closes.
            Confirmed?.Invoke(this, EventArgs.Empty);
            Navigation.PopPopupAsync();
        }
    }
}
