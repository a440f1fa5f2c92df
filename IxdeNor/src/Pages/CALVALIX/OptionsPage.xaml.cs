/*
 * Builds the options screen for picking a colour and a connection. UpdateOptions reads the
 * OptionsViewModel set as BindingContext and appends three things to ContentLayout: a seven-column
 * grid of ColorView items, rows of connection cells two to a row, and a submit button. Each view
 * gets a tap callback. ClickedColor and ClickedConnection pass the pick to the view model, then
 * walk the lists kept from the last build to mark the matching Id as selected. UpdateOptions does
 * nothing unless a BindingContext and ContentLayout exist and both option lists have items.
 */
using IxdeNor.Helpers.CALVALIX;
using System.Collections.Generic;
using IxdeNor.Views.CALVALIX;
using IxdeNor.ViewModels.CALVALIX;
using IxdeNor.Models.CALVALIX;
using System;
using Xamarin.Forms;

namespace IxdeNor.Pages.CALVALIX
{
    public partial class OptionsPage : ContentPage
    {
        #region Variables

        /// <summary>
        /// Views from the latest UpdateOptions call; ClickedColor walks this list to move the
        /// selection mark, so views not in it are never updated.
        /// </summary>
        List<ColorView> colorViews = new List<ColorView>();
        /// <summary>
        /// Every cell from the latest build, left, right and lone alike, in option order;
        /// ClickedConnection updates their view models through it.
        /// </summary>
        List<ConnectionCell> connectionCells = new List<ConnectionCell>();

        #endregion

        #region Constructor

        public OptionsPage()
        {
            // Hide navigation bar
            NavigationPage.SetHasNavigationBar(this, false);
            // Must run before SetViewPositions, which sets a height on StatusBarBoxView, an
            // element created by InitializeComponent.
            InitializeComponent();

            SetViewPositions();
        }

        #endregion

        #region Lifecycle Events

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Re-applied on every appearance so the spacer follows
            // App.DeviceDimensions.StatusBarHeight each time the page is shown.
            SetViewPositions();
        }

        #endregion

        #region Public Functions

        //only accepts null or valid codes
        public void UpdateOptions(string colorCode = null, string connectionCode = null)
        {
            // Without a view model or a layout to add to, the call returns silently; the cast
            // below throws if BindingContext is some other type.
            if (BindingContext != null && ContentLayout != null)
            {
                OptionsViewModel viewModel = (OptionsViewModel)BindingContext;
                //no data, no updates
                if (viewModel.Colors == null || viewModel.Colors.Count == 0 || viewModel.Connections == null || viewModel.Connections.Count == 0)
                {
                    return;
                }

                //screen width
                double widthScreen = App.DeviceDimensions.ScreenWidth;

                // Seven columns whatever the screen width; the width of each follows from it.
                int colorsPerRow = 7;
                // As many rows as the colours fill: 7 colours give 1 + 0 = 1 row, 8 give 1 + 1 = 2.
                int rows = viewModel.Colors.Count / colorsPerRow + (viewModel.Colors.Count % colorsPerRow > 0 ? 1 : 0);
                float padding = 14;
                // The grid's 14-unit side margins match this padding, so the seven fixed columns
                // span the screen: a 392-wide screen gives (392 - 28) / 7 = 52 per colour and a
                // row height of 52 + 24 = 76.
                double colorWidth = (widthScreen - (padding * 2)) / colorsPerRow;
                double rowHeight = colorWidth + 24;

                //color grid
                Grid gridColor = new Grid()
                {
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(14, 20, 14, 0),
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                };
                //grid properties
                gridColor.ColumnDefinitions = new ColumnDefinitionCollection();
                // Rows and columns use absolute sizes, so the grid is rows times rowHeight tall,
                // e.g. 2 rows of 76 give 152.
                gridColor.RowDefinitions = new RowDefinitionCollection();
                for (int i = 0; i < rows; i++)
                {
                    gridColor.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = new GridLength(rowHeight, GridUnitType.Absolute)
                    });
                }
                for (int i = 0; i < colorsPerRow; i++)
                {
                    gridColor.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(colorWidth, GridUnitType.Absolute)
                    });
                }
                //add color views to grid
                colorViews = new List<ColorView>();
                // Replacing the list means only the views of this build react to later taps.
                for (int i = 0; i < viewModel.Colors.Count; i++)
                {
                    bool selected = false;
                    ColorOption element = viewModel.Colors[i];
                    // A colour starts selected only when colorCode is given and equals its
                    // ColorCode exactly; with no match, none is marked.
                    if (colorCode != null && element.ColorCode.Equals(colorCode))
                    {
                        selected = true;
                    }
                    ColorView colorView = new ColorView(viewModel.Colors[i], ClickedColor, selected)
                    {
                        HeightRequest = rowHeight
                    };
                    // Column is the index mod 7 and row the index divided by 7, filling left to
                    // right: index 9 goes to column 2 of row 1.
                    gridColor.Children.Add(colorView, i % colorsPerRow, i / colorsPerRow);
                    colorViews.Add(colorView);
                }
                // Appended after any children ContentLayout already holds; nothing here removes
                // earlier content.
                ContentLayout.Children.Add(gridColor);

                //connection views
                bool skipLast = (viewModel.Connections.Count % 2 == 1);
                // An odd count adds one row for the last option alone. Five options give 5 / 2 = 2
                // rows plus 1: pairs (0,1) and (2,3), then index 4 alone.
                int connectionRows = viewModel.Connections.Count / 2;
                if (skipLast)
                {
                    connectionRows = connectionRows + 1;
                }
                connectionCells = new List<ConnectionCell>();
                for (int i = 0; i < connectionRows; i++)
                {
                    //handle skip last
                    if (skipLast && i == (connectionRows - 1))
                    {
                        ConnectionOption option = viewModel.Connections[i * 2];
                        bool selected = false;
                        // A selected connection in the view model wins by Id match; only when
                        // there is none is the radiator's ConnectionCode compared. With neither,
                        // the cell starts unselected.
                        if (viewModel.SelectedConnection != null)
                        {
                            if (viewModel.SelectedConnection.Id == option.Id)
                            {
                                selected = true;
                            }
                        }
                        else if(viewModel.radiator!=null)
                        {
                            // Requires the radiator's ConnectionCode to be non-null, since Equals
                            // is called on it.
                            selected = viewModel.radiator.ConnectionCode.Equals(option.ConnectionCode);
                        }
                        ConnectionCell connectionCell = new ConnectionCell();
                        // The second argument is true for a lone or left cell; the right cell
                        // below passes false.
                        ConnectionCellViewModel connectionViewModel = new ConnectionCellViewModel(option, true, selected, ClickedConnection);
                        connectionCell.BindingContext = connectionViewModel;
                        ContentLayout.Children.Add(connectionCell);
                        connectionCells.Add(connectionCell);
                    }
                    else //regular two
                    {
                        ConnectionOption optionLeft = viewModel.Connections[i * 2];
                        // (i * 2) + 1 stays in range because an odd last row goes to the
                        // lone-option branch instead.
                        ConnectionOption optionRight = viewModel.Connections[(i * 2) + 1];

                        // Same precedence as the lone cell: Id match on SelectedConnection first,
                        // the radiator's ConnectionCode otherwise.
                        bool selectedLeft = false;
                        if (viewModel.SelectedConnection != null)
                        {
                            if (viewModel.SelectedConnection.Id == optionLeft.Id)
                            {
                                selectedLeft = true;
                            }
                        }
                        else if(viewModel.radiator!=null)
                        {
                            selectedLeft = viewModel.radiator.ConnectionCode.Equals(optionLeft.ConnectionCode);
                        }

                        bool selectedRight = false;
                        if (viewModel.SelectedConnection != null)
                        {
                            if (viewModel.SelectedConnection.Id == optionRight.Id)
                            {
                                selectedRight = true;
                            }
                        }
                        else if (viewModel.radiator != null)
                        {
                            selectedRight = viewModel.radiator.ConnectionCode.Equals(optionRight.ConnectionCode);
                        }

                        //view
                        ConnectionCell connectionCellLeft = new ConnectionCell();
                        ConnectionCellViewModel connectionViewModelLeft = new ConnectionCellViewModel(optionLeft, true, selectedLeft, ClickedConnection);
                        connectionCellLeft.BindingContext = connectionViewModelLeft;
                        ConnectionCell connectionCellRight = new ConnectionCell();
                        ConnectionCellViewModel connectionViewModelRight = new ConnectionCellViewModel(optionRight, false, selectedRight, ClickedConnection);
                        connectionCellRight.BindingContext = connectionViewModelRight;
                        // A horizontal stack filling the width holds the pair side by side; only
                        // the cells, not the stack, go into connectionCells.
                        StackLayout connectionStack = new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            Padding = new Thickness(0),
                            Margin = new Thickness(0),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };
                        connectionStack.Children.Add(connectionCellLeft);
                        connectionStack.Children.Add(connectionCellRight);
                        ContentLayout.Children.Add(connectionStack);
                        connectionCells.Add(connectionCellLeft);
                        connectionCells.Add(connectionCellRight);
                    }
                }

                //add button
                SubmitButton submitButton = new SubmitButton()
                {
                    HeightRequest = 60,
                    Text = viewModel.ButtonText,
                    Command = viewModel.TappedAddButton,
                    Margin = new Thickness(14, 16, 14, 16),
                };
                // Added last, so the button sits below the connections; its Text and Command come
                // from the view model.
                ContentLayout.Children.Add(submitButton);
            }
        }

        #endregion

        #region Tap Handlers

        /// <summary>
        /// Tap callback given to each ColorView; a null colour is ignored, otherwise the view model
        /// records it before the views are updated.
        /// </summary>
        private void ClickedColor(ColorOption color)
        {
            if (color == null)
            {
                return;
            }

            //update view model
            if (BindingContext != null)
            {
                OptionsViewModel viewModel = (OptionsViewModel)BindingContext;
                viewModel.DidSelectColor(color);
            }

            //update color views
            if (colorViews != null && colorViews.Count > 0)
            {
                foreach (ColorView element in colorViews)
                {
                    if (element.Color != null)
                    {
                        // Marks each view whose colour Id equals the tapped one and clears the
                        // rest; views without a colour are left as they are.
                        element.SetSelected(element.Color.Id == color.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Tap callback given to every ConnectionCellViewModel; like ClickedColor, it tells
        /// OptionsViewModel first and then updates the cells.
        /// </summary>
        private void ClickedConnection(ConnectionOption connection)
        {
            if (connection == null)
            {
                return;
            }

            //update view model
            if (BindingContext != null)
            {
                OptionsViewModel viewModel = (OptionsViewModel)BindingContext;
                viewModel.DidSelectConnection(connection);
            }

            //update connection view
            if (connectionCells != null && connectionCells.Count > 0)
            {
                foreach (ConnectionCell element in connectionCells)
                {
                    if (element.BindingContext != null)
                    {
                        ConnectionCellViewModel viewModel = (ConnectionCellViewModel)element.BindingContext;
                        // Selection is set on each cell's view model rather than the cell; a cell
                        // with no Connection is cleared.
                        viewModel.SetSelected(viewModel.Connection != null && viewModel.Connection.Id == connection.Id);
                    }
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Sizes the StatusBarBoxView spacer to the device's status bar height; called from the
        /// constructor and from OnAppearing.
        /// </summary>
        private void SetViewPositions()
        {
            //sizes
            StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
        }

        #endregion
    }
}
