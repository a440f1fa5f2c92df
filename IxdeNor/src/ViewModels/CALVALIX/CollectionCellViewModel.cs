/*
 * Backs one tile in a two-column grid of collections, showing the image, the name and a checkbox
 * icon. The icon's state comes from the Collection's own Selected flag, and the view model keeps
 * no selection of its own. After Selected changes elsewhere, UpdateCollectionSelection must be
 * called to refresh the bound icon and colours. A tap hands the collection to the handler given at
 * construction, and the size and margins are derived from the screen width so that a left tile and
 * a right tile fill one row.
 */
using Acr.UserDialogs;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class CollectionCellViewModel : BaseViewModel
    {
        bool isLeft;
        ICommand tappedCommand;
        public Collection collection;

        public delegate bool CollectionSelectHandler(Collection collection);
        public event CollectionSelectHandler OnSelectedCollection;
        
        public CollectionCellViewModel(Collection _collection, bool _isLeft, CollectionSelectHandler _onSelectedCollection = null)
        {
            isLeft = _isLeft;
            // Assigned, not added, so the handler passed in replaces any earlier one.
            OnSelectedCollection = _onSelectedCollection;
            collection = _collection;

            tappedCommand = new Command(OnTapped);

            UpdateCollectionSelection();
        }

        /// <summary>
        /// Call this after changing collection.Selected; the getters read that flag on each access,
        /// so these notifications are what make the tile repaint.
        /// </summary>
        public void UpdateCollectionSelection()
        {
            OnPropertyChanged("CheckboxIcon");
            OnPropertyChanged("ContentBackgroundColor");
            OnPropertyChanged("ContentTextColor");

            OnPropertyChanged("TitleTextColor");
        }

        public ICommand TappedCommand
        { get { return tappedCommand; } }

        private async void OnTapped()
        {
            // A tile without a collection ignores taps, and the handler's bool result is not used
            // here.
            if (collection != null)
            {
                OnSelectedCollection?.Invoke(collection);
            }
        }

        public string ImageURL
        {
            get
            {
                // A missing collection gives an empty image path instead of a null reference.
                if (collection == null)
                {
                    return "";
                }
                return collection.ImagePath;
            }
        }

        public string TitleText
        { get { return collection.Name; } }

        public string NoImageText
        { get { return CALVALIXResources.NoImageText; } }

        public string CheckboxIcon
        {
            get
            {
                if (collection == null)
                {
                    return "";
                }
                else
                {
                    if (!collection.Selected)
                    {
                        return Images.CheckboxOff;
                    }
                    else
                    {
                        return Images.CheckboxOn;
                    }
                }
            }
        }

        public override Color ContentBackgroundColor
        {
            get
            {
                if (collection == null)
                {
                    return base.ContentBackgroundColor;
                }
                // Selected tiles use ButtonColor with white text (see ContentTextColor).
                if (collection.Selected)
                {
                    return ButtonColor;
                }
                else
                {
                    return base.ContentBackgroundColor;
                }
            }
        }

        public override Color ContentTextColor
        {
            get
            {
                if (collection == null)
                {
                    return base.ContentTextColor;
                }
                if (collection.Selected)
                {
                    return Color.White;
                }
                else
                {
                    return base.ContentTextColor;
                }
            }
        }

        public float HeightCell
        {
            // Adds 58 below the square image, so a 159-high image gives a 217-high cell.
            get { return (HeightImage + 58); }
        }

        public float HeightImage
        {
            get { return WidthCell;  }
        }

        /// <summary>
        /// The 42 is the horizontal margin of one row: 14 + 7 on the left tile plus 7 + 14 on the
        /// right. On a 360-wide screen each tile is (360 - 42) / 2 = 159.
        /// </summary>
        public float WidthCell
        {
            get { return ((float)(App.DeviceDimensions.ScreenWidth - 42) / 2.0f); }
        }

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

        public Color TitleTextColor
        {
            get
            {
                if (collection == null)
                {
                    return base.ContentTextColor;
                }
                // The colours are swapped here: a selected tile draws its title in the base
                // background colour, and an unselected one uses the base text colour.
                if (collection.Selected)
                {
                    return base.ContentBackgroundColor;
                }
                else
                {
                    return base.ContentTextColor;
                }
            }
        }
    }
}
