 /*
  * A page with no navigation bar whose list never keeps a row selected, and whose top spacer is
  * sized to the device status bar height both when built and each time it appears.
  */
 using Xamarin.Forms;
 using Xamarin.Forms.Xaml;
 using IxdeNor.Helpers;
 using IxdeNor.Helpers.CALVALIX;
 
 namespace IxdeNor.Pages.CALVALIX
 {
     [XamlCompilation(XamlCompilationOptions.Compile)]
     public partial class DimensionsPage : ContentPage
     {
         public DimensionsPage()
         {
             NavigationPage.SetHasNavigationBar(this, false);
             InitializeComponent();
 
             // Clearing the selection at once leaves no row highlighted, so the same row can be
             // picked again.
             ListView.ItemSelected += (sender, e) =>
             {
                 ((ListView)sender).SelectedItem = null;
             };
             SetViewPositions();
         }
 
         protected override void OnAppearing()
         {
             base.OnAppearing();
             // Re-applied on every appearance, so the spacer follows the current StatusBarHeight
             // value.
             SetViewPositions();
         }
 
         void SetViewPositions()
         {
             StatusBarBoxView.HeightRequest = App.DeviceDimensions.StatusBarHeight;
         }
     }
 }
