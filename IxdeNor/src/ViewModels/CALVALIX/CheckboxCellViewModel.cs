/*
 * Backs one tappable checkbox row for a KeyValueModel. Tapping flips IsChecked, which refreshes
 * the image and colour bindings and reports the model and its new state to the single handler
 * passed in. A parent group can instead call SetIsCheckedWithoutCallingOnCheckChanged to bring
 * sibling rows in line without raising that handler, so a group update does not feed back into
 * itself.
 */
using System.Windows.Input;
using IxdeNor.Models.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class CheckboxCellViewModel : BaseViewModel
    {
        KeyValueModel model;

        public delegate void CheckboxHandler(KeyValueModel model, bool on);
        public event CheckboxHandler OnCheckChanged;

        public CheckboxCellViewModel(KeyValueModel _model, bool _isChecked = false, CheckboxHandler _onCheckChanged = null)
        {
            model = _model;

            // Plain assignment, not +=, so the constructor's handler (or null) replaces any
            // earlier subscriber.
            OnCheckChanged = _onCheckChanged;

            // The title is copied once from the model's Value, so later changes to the model do
            // not show here.
            titleText = _model.Value;

            isChecked = _isChecked;

            tapCommand = new Command(TappedCell);
        }

        ICommand tapCommand;
        public ICommand TapCommand
        { get { return tapCommand; } }

        private void TappedCell(object o)
        {
            IsChecked = !isChecked;
        }

        string titleText;
        public string TitleText
        { get { return titleText; } }

        /// <summary>
        /// Checked rows use the helper button colour with white text (see ContentTextColor);
        /// unchecked rows fall back to the base colours.
        /// </summary>
        public override Color ContentBackgroundColor
        {
            get
            {
                if (IsChecked)
                {
                    return Helpers.CALVALIX.Colors.ButtonColor;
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
                if (IsChecked)
                {
                    return Color.White;
                }
                else
                {
                    return base.ContentTextColor;
                }
            }
        }

        /// <summary>
        /// Always raises the three notifications, even when the value is unchanged, but never calls
        /// OnCheckChanged, so the state can be set from outside without a callback loop.
        /// </summary>
        public void SetIsCheckedWithoutCallingOnCheckChanged(bool isOn)
        {
            isChecked = isOn;
            OnPropertyChanged("CheckboxImage");
            OnPropertyChanged("ContentTextColor");
            OnPropertyChanged("ContentBackgroundColor");
        }

        bool isChecked;
        public bool IsChecked
        {
            set
            {
                // Setting the same value does nothing at all: no notifications and no callback, so
                // repeated sets are harmless.
                if (value != isChecked)
                {
                    isChecked = value;
                    OnPropertyChanged("CheckboxImage");
                    OnPropertyChanged("ContentTextColor");
                    OnPropertyChanged("ContentBackgroundColor");

                    if (OnCheckChanged != null)
                    {
                        OnCheckChanged(model, isChecked);
                    }
                }
            }
            get
            {
                return isChecked;
            }
        }

        public string CheckboxImage
        {
            get
            {
                if (isChecked)
                {
                    return Helpers.CALVALIX.Images.CheckboxOn;
                }
                else
                {
                    return Helpers.CALVALIX.Images.CheckboxOff;
                }
            }
        }
    }
}
