// Stand-in for Acr.UserDialogs (not served by the registry here): only the loading
// indicator that the app calls. The state is kept so that the stand-in screen can show it.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        /// <summary>True while a loading indicator is shown.</summary>
        public bool IsLoading { get; private set; }

        /// <summary>The title of the loading indicator shown, or null.</summary>
        public string LoadingTitle { get; private set; }

        /// <summary>Raised whenever the indicator is shown or hidden.</summary>
        public event EventHandler LoadingChanged;

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            IsLoading = true;
            LoadingTitle = title;
            LoadingChanged?.Invoke(this, EventArgs.Empty);
        }

        public void HideLoading()
        {
            IsLoading = false;
            LoadingTitle = null;
            LoadingChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
