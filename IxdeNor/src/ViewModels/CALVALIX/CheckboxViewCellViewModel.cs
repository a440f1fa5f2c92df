/*
 * Holds a checkbox row whose title, id and selected flag are fixed at construction. A tap only
 * passes the id to the optional callback, and any change of selection is left to whoever handles
 * it.
 */
using System.Windows.Input;
using Xamarin.Forms;
using IxdeNor.Helpers.CALVALIX;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class CheckboxViewCellViewModel: BaseViewModel
    {
        string title;
        int id;
        bool isSelected;
        Command tappedCommand;

        event CheckBoxViewCellSelected onCheckBoxViewCellSelected;

        public delegate void CheckBoxViewCellSelected(int index);
        public CheckboxViewCellViewModel(string _title, int _id, bool _isSelected, CheckBoxViewCellSelected _onCheckBoxViewCellSelected = null)
        {
            title = _title;
            id = _id;
            isSelected = _isSelected;
            this.onCheckBoxViewCellSelected = _onCheckBoxViewCellSelected;

            tappedCommand = new Command(OnTapped);
        }

        public ICommand TappedCommand
        {
            get { return tappedCommand; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
        }

        public string TitleText
        {
            get { return title; }
        }

        private void OnTapped()
        {
            // With no callback the tap is ignored; isSelected is never changed after construction,
            // so CheckboxImage keeps the image it started with.
            onCheckBoxViewCellSelected?.Invoke(id);
        }

        public string CheckboxImage
        {
            get
            {
                if (isSelected)
                {
                    return Images.CheckboxOn;
                }
                else
                {
                    return Images.CheckboxOff;
                }
            }
        }
    }
}
