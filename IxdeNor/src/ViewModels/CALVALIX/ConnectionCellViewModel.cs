/*
 * Backs one tile in a two-column grid of connection options, showing the option's image and
 * marking selection with a black or white background. Selection lives in isSelected and changes
 * only through SetSelected, which raises the BackgroundColor notification. A tap only reports the
 * option to the handler given at construction. Tile width follows the screen like the collection
 * tiles, and the height keeps a fixed ratio to it.
 */
using Acr.UserDialogs;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class ConnectionCellViewModel : BaseViewModel
    {
        bool isLeft;
        bool isSelected;
        ICommand tappedCommand;
        public ConnectionOption Connection;

        Thickness notSelectedPadding = new Thickness(0, 0, 0, 0);
        Thickness selectedPadding = new Thickness(3, 3, 3, 3);

        public delegate void ConnectionSelectHandler(ConnectionOption connection);
        public event ConnectionSelectHandler OnSelectedConnection;

        public ConnectionCellViewModel(ConnectionOption _connection, bool _isLeft, bool _isSelected, ConnectionSelectHandler _onSelectedConnection = null)
        {
            isSelected = _isSelected;
            isLeft = _isLeft;
            // Assigned, not added, so the given handler replaces any earlier one.
            OnSelectedConnection = _onSelectedConnection;
            Connection = _connection;
            tappedCommand = new Command(OnTapped);

            UpdateConnectionsSelection();
        }

        public ICommand TappedCommand
        { get { return tappedCommand; } }

        private async void OnTapped()
        {
            // A tap does not change isSelected itself; only SetSelected does.
            if (Connection != null)
            {
                OnSelectedConnection?.Invoke(Connection);
            }
        }

        public string ImageURL
        {
            get
            {
                if (Connection == null)
                {
                    return "";
                }
                return Connection.ImagePath;
            }
        }

        public string NoImageText
        { get { return CALVALIXResources.NoImageText; } }

        public Thickness MarginThickness
        {
            get
            {
                if (isLeft)
                {
                    return new Thickness(14, 5, 7, 5);
                }
                else
                {
                    return new Thickness(7, 5, 14, 5);
                }
            }
        }

        public float WidthCell
        {
            // Same width as a collection tile: on a 360-wide screen, (360 - 42) / 2 = 159.
            get { return ((float)(App.DeviceDimensions.ScreenWidth - 42) / 2.0f); }
        }

        public float HeightCell
        {
            // Keeps a 137:180 width-to-height ratio, so a width of 159 gives a height of about
            // 208.9.
            get { return WidthCell * 180 / 137; }
        }

        public float HeightImage
        {
            get { return HeightCell; }
        }

        public void UpdateConnectionsSelection()
        {
        }

        public void SetSelected(bool _selected)
        {
            isSelected = _selected;
            OnPropertyChanged("BackgroundColor");
        }

        public Thickness Padding
        { get { return new Thickness(3,3,3,3); } }

        public Color BackgroundColor
        {
            get { if (isSelected)
                { return Color.Black; }
                else { return Color.White; }
            }
        }
    }
}
