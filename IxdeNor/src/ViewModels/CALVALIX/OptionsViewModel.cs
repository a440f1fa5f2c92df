/*
 * Backs the screen where a radiator's colour and connection are chosen. The constructor sets one
 * of two modes: adding an article to a room, or editing an existing radiator, which can also be
 * deleted. Both constructors start FetchOptions, which loads the product family's options from the
 * API and fills Colors and Connections. It then raises OnUpdateOptions with the radiator's current
 * codes in edit mode, or nulls when adding, so the page can preselect. The page reports picks
 * through DidSelectColor and DidSelectConnection. TappedAddButtonPressed checks them when adding,
 * calls AddRadiatorToRoom or ChangeRadiator, and pops to the root on success. canBeDeleted doubles
 * as the edit-mode flag.
 */
using System;
using System.Collections.Generic;
using IxdeNor.Resources.CALVALIX;
using IxdeNor.Models.CALVALIX;
using Acr.UserDialogs;
using System.Threading.Tasks;
using IxdeNor.Helpers.CALVALIX;
using Xamarin.Forms;
using System.Windows.Input;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class OptionsViewModel : BaseViewModel
    {
        public delegate void UpdateOptionsHandler(string colorCode, string connectionCode);
        public event UpdateOptionsHandler OnUpdateOptions;

        Command tappedBack;
        Command tappedAdd;

        /// <summary>
        /// Start empty so Count checks made before the fetch returns see 0. FetchOptions replaces
        /// both lists.
        /// </summary>
        public List<ColorOption> Colors = new List<ColorOption>();
        public List<ConnectionOption> Connections = new List<ConnectionOption>();

        Collection collection;
        ProductFamily productFamily;

        int productFamilyId;
        RoomData room;
        int roomId;
        Article article;
        /// <summary>
        /// null means nothing has been picked. In edit mode the radiator's current code is used in
        /// its place.
        /// </summary>
        public ColorOption SelectedColor;
        public ConnectionOption SelectedConnection;
        bool canBeDeleted;
        public Radiator radiator;

        /// <summary>
        /// Add mode: productFamily supplies the id to fetch, and room and article supply what
        /// AddRadiatorToRoom needs.
        /// </summary>
        public OptionsViewModel(Collection _collection, ProductFamily _productFamily, RoomData _room, Article _article, ColorOption _selectedColor = null, ConnectionOption _selectedConnection = null)
        {
            //Modus van toevoegen
            collection = _collection;
            productFamily = _productFamily;
            room = _room;
            article = _article;
            SelectedColor = _selectedColor;
            SelectedConnection = _selectedConnection;

            tappedBack = new Command(TappedBackButton);
            tappedAdd = new Command(TappedAddButtonPressed);
            canBeDeleted = false;
            FetchOptions();
        }

        /// <summary>
        /// Edit mode: productFamily stays null, so FetchOptions uses productFamilyId. radiator
        /// supplies the current codes and the id for change and delete.
        /// </summary>
        public OptionsViewModel(int _roomId, int _productFamilyId, Radiator _radiator, bool _canBeDeleted = false)
        {
            //Modus van bewerken
            canBeDeleted = true;
            productFamilyId = _productFamilyId;
            roomId = _roomId;
            radiator = _radiator;

            tappedBack = new Command(TappedBackButton);
            tappedAdd = new Command(TappedAddButtonPressed);
            canBeDeleted = true;
            tappedDelete = new Command(TappedDeleteButton);


            FetchOptions(true);
        }

        public bool IsEditMode { get { return canBeDeleted; } }

        public string BackButton
        {
            get
            {
                return Images.LeftArrow;
            }
        }

        public ICommand TappedBack { get { return tappedBack; } }

        void TappedBackButton()
        {
            SaveAndPop();
        }

        ICommand tappedDelete;

        public bool ShowDeleteButton
        {
            get
            {
                return canBeDeleted;
            }
        }

        public ICommand TappedDelete { get { return tappedDelete; } }


        /// <summary>
        /// Deletes only after the user confirms. The loading overlay covers the API call. A failure
        /// shows an alert and keeps the page, and success pops it.
        /// </summary>
        async void TappedDeleteButton()
        {
            bool shouldContinue = await App.Current.MainPage.DisplayAlert(CALVALIXResources.DeleteRadiatorTitle, CALVALIXResources.DeleteRadiatorMessage, CALVALIXResources.OK, CALVALIXResources.Cancel);
            if (shouldContinue)
            {
                UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);
                var didDelete = await App.Current.CALVALIXApiService.DeleteRadiator(roomId, radiator.Id);
                UserDialogs.Instance.HideLoading();

                if (!didDelete)
                {
                    await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.Cancel);
                }
                else
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        await Task.Delay(300);
                    }
                    SaveAndPop();
                }
            }
        }



        public string TitleText
        {
            get
            {
                return CALVALIXResources.SelectOptions;
            }
        }

        async void FetchOptions(bool isEditMode = false)
        {
            UserDialogs.Instance.ShowLoading(CALVALIXResources.ConnectingToServer);
            // The page subscribes to OnUpdateOptions after the constructor returns, so the fetch
            // goes on after that, even when its answer would come back at once.
            await Task.Yield();

            // In edit mode productFamily is never assigned, so the stored id must be used here.
            var productFamId = isEditMode == true ? productFamilyId : productFamily.Id;
            OptionsResponse options = await App.Current.CALVALIXApiService.GetOptions(productFamId);
            UserDialogs.Instance.HideLoading();
            // A failed fetch shows an alert and leaves the page, and OnUpdateOptions is not
            // raised.
            if (options == null)
            {
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.OK);
                App.Current.CALVALIXNavigation.PopAsync();
                return;
            }

            // Null lists from the server become empty lists, so the Count checks in
            // TappedAddButtonPressed stay valid.
            if (options.Colors == null)
            {
                Colors = new List<ColorOption>();
            }
            else
            {
                Colors = options.Colors;
            }

            if (options.Connections == null)
            {
                Connections = new List<ConnectionOption>();
            }
            else
            {
                Connections = options.Connections;
            }

            if (isEditMode)
            {
                OnUpdateOptions?.Invoke(radiator.ColorCode, radiator.ConnectionCode);
            }
            else
            {
                OnUpdateOptions?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Only pops the current page. On Android it first waits 300 ms.
        /// </summary>
        public async void SaveAndPop(bool backButtonPressed = false)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                await Task.Delay(300);
            }

            App.Current.CALVALIXNavigation.PopAsync();
        }

        public void DidSelectColor(ColorOption color)
        {
            SelectedColor = color;
        }

        public void DidSelectConnection(ConnectionOption connection)
        {
            SelectedConnection = connection;
        }

        public string ButtonText
        {
            get
            {
                if (IsEditMode)
                {
                    return CALVALIXResources.ChangeProduct;
                }
                else
                {
                    return CALVALIXResources.AddProduct;
                }
            }
        }

        public ICommand TappedAddButton
        {
            get
            {
                return tappedAdd;
            }
        }

        /// <summary>
        /// Add mode checks in order. With no colour, no connection and connections available, the
        /// combined message is shown. With only the colour missing, the colour message is shown.
        /// With the connection missing while connections exist, the connection message is shown. If
        /// no connections exist, none is required. Edit mode skips these checks.
        /// </summary>
        public async void TappedAddButtonPressed()
        {
            if (!IsEditMode)
            {
                if (SelectedColor == null && SelectedConnection == null && Connections.Count > 0)
                {
                    await App.Current.MainPage.DisplayAlert(null, CALVALIXResources.SelectColorAndConnection, null, CALVALIXResources.OK);
                    return;
                }
                else if (SelectedColor == null)
                {
                    await App.Current.MainPage.DisplayAlert(null, CALVALIXResources.SelectColor, null, CALVALIXResources.OK);
                    return;
                }

                else if (SelectedConnection == null && Connections.Count > 0)
                {
                    await App.Current.MainPage.DisplayAlert(null, CALVALIXResources.SelectConnection, null, CALVALIXResources.OK);
                    return;
                }
            }

            UserDialogs.Instance.ShowLoading();

            bool result = false;
            if (IsEditMode)
            {
                // Anything not re-picked keeps the radiator's current code.
                result = await App.Current.CALVALIXApiService.ChangeRadiator(roomId, radiator.Id, SelectedColor == null ? radiator.ColorCode : SelectedColor.ColorCode, SelectedConnection == null ? radiator.ConnectionCode : SelectedConnection.ConnectionCode);
            }
            else
            {
                // A missing connection, or one without a code, is sent as a fixed default code.
                var connCode = "";
                if (SelectedConnection == null || SelectedConnection.ConnectionCode == null)
                {
                    connCode = "0000";
                }
                else
                {
                    connCode = SelectedConnection.ConnectionCode;
                }
                // SelectedColor cannot be null here, because the checks above return first.
                result = await App.Current.CALVALIXApiService.AddRadiatorToRoom(room.Id, article.Link, SelectedColor.ColorCode, connCode, article.Power);
            }
            UserDialogs.Instance.HideLoading();
            if (result)
            {
                // Success pops back to the navigation root, not just one page.
                App.Current.CALVALIXNavigation.PopToRootAsync();
            }
            else
            {
                await App.Current.MainPage.DisplayAlert(CALVALIXResources.ConnectingToServerFailedTitle, CALVALIXResources.ConnectingToServerFailedMessage, null, CALVALIXResources.OK);

            }

        }

        public string DeleteButton
        {
            get
            {
                return Images.RubbishIcon;
            }
        }


    }
}
