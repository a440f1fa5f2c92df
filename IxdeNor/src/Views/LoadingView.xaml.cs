/*
 * Runs a Xamarin.Forms loading overlay that shows an uppercase title, an optional subtitle, an
 * icon and a progress bar. The bar is two star-sized grid columns sized p and 1 − p, and every
 * progress change, animated or direct, ends in UpdateProgress(double). StartLoading moves the bar
 * to 0.8 over LoadingDuration and then creeps it to 1. FinishLoading or a new Progress value
 * aborts the running animation, since all of them share one handle name, and animates onward from
 * the current column width.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IxdeNor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeNor.Views
{
	public partial class LoadingView : AbsoluteLayout
	{
        public static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(LoadingView));
        public static BindableProperty SubTitleProperty = BindableProperty.Create(nameof(SubTitle), typeof(string), typeof(LoadingView));
        public static BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(LoadingView));
        public static BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(LoadingView), 0d);

        /// <summary>
        /// No bindable property backs this; it reads and writes ProgressGrid's visibility directly,
        /// and while it is false StartLoading and FinishLoading do nothing.
        /// </summary>
        public bool ShowProgress { get => ProgressGrid.IsVisible; set => ProgressGrid.IsVisible = value; }
        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set
            {
                // Only 0 to 1 inclusive is accepted; NaN passes both comparisons but is later
                // ignored when drawing.
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException();

                SetValue(ProgressProperty, value);
            }
        }

        /// <summary>
        /// Milliseconds for the first stage to reach 0.8; LoadingTimeout is the total time to reach
        /// 1, so the creep stage lasts their difference.
        /// </summary>
        public uint LoadingDuration { get; set; }
        public uint LoadingTimeout { get; set; }

		public LoadingView()
		{
			InitializeComponent ();

            // OnPropertyChanged only reacts to later changes, so the labels, icon and margin are
            // synced once here.
            UpdateIcon();
            UpdateTitle();
            UpdateSubTitle();
            UpdateNavigationBarMargin();
		}

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public string SubTitle { get => (string)GetValue(SubTitleProperty); set => SetValue(SubTitleProperty, value); }
        public ImageSource IconSource { get => (ImageSource)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }


        /// <summary>
        /// Routes each bindable property change to its view update; other names fall through
        /// untouched.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(Title):
                    UpdateTitle();
                    break;
                case nameof(SubTitle):
                    UpdateSubTitle();
                    break;
                case nameof(IconSource):
                    UpdateIcon();
                    break;
                case nameof(Progress):
                    UpdateProgress();
                    break;
            }
        }

        public void StartLoading()
        {
            if (!ShowProgress)
                return;

            this.AbortAnimation(nameof(UpdateProgress));
            
            // Frames every 16 ms with SinOut easing, so most of the movement happens early in the
            // first stage.
            new Animation(v => UpdateProgress(v), 0, 0.8).Commit(this, nameof(UpdateProgress), 16, LoadingDuration, Easing.SinOut, (_, cancelled) =>
            {
                // cancelled is true when the first stage was aborted, for example by FinishLoading,
                // so the creep stage must not start.
                if (cancelled)
                    return;

                new Animation(v => UpdateProgress(v), 0.8, 1).Commit(this, nameof(UpdateProgress), 16, LoadingTimeout - LoadingDuration);
            });
        }

        public async Task FinishLoading()
        {
            if (!ShowProgress)
                return;

            this.AbortAnimation(nameof(UpdateProgress));

            // Uses the rate of covering 80 points in LoadingDuration, e.g. 2000 ms gives 2000 / 80
            // = 25 ms per point, and 0.4 remaining gives 25 × 40 = 1000 ms; the division is
            // integer, so durations under 80 give 0.
            uint finishDuration = (uint)((LoadingDuration / 80) * (ProgressColumnDefinition2.Width.Value * 100));

            new Animation(v => UpdateProgress(v), ProgressColumnDefinition1.Width.Value, 1).Commit(this, nameof(UpdateProgress), 16, finishDuration);
            // Callers awaiting this resume roughly when the bar has reached the end.
            await Task.Delay((int)finishDuration);
        }

        public void UpdateNavigationBarMargin()
        {
            // Lifts the bar above the device navigation bar.
            ProgressGrid.Margin = new Thickness(0, 0, 0, App.DeviceDimensions.NavigationBarHeight);
        }

        void UpdateTitle()
        {
            TitleLabel.Text = Title?.ToUpper();
        }

        void UpdateSubTitle()
        {
            SubTitleLabel.Text = SubTitle;
            SubTitleLabel.IsVisible = !string.IsNullOrWhiteSpace(SubTitle);
        }

        void UpdateIcon()
        {
            IconImage.Source = IconSource;
        }

        void UpdateProgress()
        {
            // With the bar hidden, the width is set at once instead of animated.
            if (!ShowProgress)
            {
                UpdateProgress(Progress);
                return;
            }

            this.AbortAnimation(nameof(UpdateProgress));
            // Animates from the current column width to the new value over 250 ms.
            new Animation(v => UpdateProgress(v), ProgressColumnDefinition1.Width.Value, Progress).Commit(this, nameof(UpdateProgress), 16, 250);
        }

        void UpdateProgress(double progress)
        {
            if (double.IsNaN(progress) || double.IsInfinity(progress))
                return;

            ProgressColumnDefinition1.Width = new GridLength(progress, GridUnitType.Star);
            // The two star widths always sum to 1, e.g. 0.3 gives 0.3* and 0.7*.
            ProgressColumnDefinition2.Width = new GridLength(1 - progress, GridUnitType.Star);
        }
    }
}
