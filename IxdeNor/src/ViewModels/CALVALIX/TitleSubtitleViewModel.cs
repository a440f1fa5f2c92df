/*
 * Backs a cell that shows a title and a value; the value falls back to placeholder text when
 * unset, and a tap runs a supplied action. Taps are throttled, so the action fires only when 1.5
 * seconds have passed since the last accepted tap. The setters and Set methods raise
 * property-changed for the property the view reads.
 */
using System;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class TitleSubtitleViewModel : BaseViewModel
    {
        public TitleSubtitleViewModel()
        {
        }

        /// <summary>
        /// The show argument sets the initial visibility. The title, placeholder, value and tap
        /// action are stored as given, and only this constructor builds the tap command.
        /// </summary>
        public TitleSubtitleViewModel(string _title, string _valuePlaceHolderText, string _valueText = null, Action _tapped = null, bool show = true)
        {
            showMe = show;
            titleText = _title;
            tapped = _tapped;
            valuePlaceHolderText = _valuePlaceHolderText;
            valueText = _valueText;
            tapCommand = new Command(OnTapped);
        }

        private string valueText;
        private string valuePlaceHolderText;
        private string titleText;
        private bool showMe;
        private Command tapCommand;
        private Action tapped;

        public bool ShowMe
        {
            get
            {
                return showMe;
            }

            set
            {
                showMe = value;
                OnPropertyChanged("ShowMe");
            }
        }

        public ICommand TapCommand
        {
            get
            {
                return tapCommand;
            }
        }


        public void SetTitleText(string text)
        {
            titleText = text;
            OnPropertyChanged("TitleText");
        }

        public void SetValuePlaceHolderText(string text)
        {
            valuePlaceHolderText = text;
            if (valuePlaceHolderText == null)
            {
                valuePlaceHolderText = "";
            }
            // Raises ValueText because the placeholder is shown through ValueText whenever no
            // value is set.
            OnPropertyChanged("ValueText");
        }

        private DateTime lastTimePressed;

        private async void OnTapped()
        {
            // A tap counts only if no tap was accepted before, or more than 1.5 seconds have
            // passed since the last accepted one. For example, after a tap accepted at 0 s, a tap
            // at 1.0 s is ignored and one at 1.6 s runs. Ignored taps do not reset the timer.
            if (lastTimePressed == DateTime.MinValue || (DateTime.Now - lastTimePressed).TotalSeconds > 1.5)
            {
                lastTimePressed = DateTime.Now;
                if (tapped != null) tapped();
            }
        }

        public Color LabelTextColor
        {
            get
            {
                return ContentTextColor;
            }
        }

        public string TitleText
        {
            get
            {
                return titleText;
            }
            set
            {
                titleText = value;
                OnPropertyChanged("TitleText");
            }
        }


        public bool ShowCell
        {
            get
            {
                return true;
            }
            set
            {
                showCell = value;
            }
        }


        public string ValueText
        {
            get
            {
                // A null value shows the placeholder; an empty string counts as set and shows as
                // empty.
                if (valueText == null)
                {
                    return valuePlaceHolderText;
                }
                return valueText;
            }
            set
            {
                valueText = value;
                OnPropertyChanged("ValueText");
            }
        }

        private bool showCell = true;

        public Color ValueTextColor
        {
            get
            {
                // Cells that have a title show their value in the lighter content color.
                if (titleText != null)
                {
                    return ContentLightTextColor;
                }
                return ContentTextColor;
            }
        }

        private void regionChanged(int regionIndex)
        {
        }
    }
}
