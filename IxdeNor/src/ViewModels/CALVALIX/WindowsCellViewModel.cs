/*
 * Holds the texts for one window entry cell: a number label, a units label and an editable value
 * that can start prefilled.
 */
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class WindowsCellViewModel : BaseViewModel
    {
        private string numberText;
        private string unitsText;
        private string value1;

        public WindowsCellViewModel(string _numberText, string _unitsText, string prefilledValue = null)
        {
            numberText = _numberText;
            unitsText = _unitsText;
            value1 = prefilledValue;
        }

        public string NumberText
        {
            get
            {
                return numberText;
            }
        }

        public string UnitText
        {
            get
            {
                return unitsText;
            }
        }

        public string Value1
        {
            get
            {
                return value1;
            }
            set
            {
                // Assigning the value raises no property change, so a bound view sees values set
                // from code only when it reads the property again.
                value1 = value;
            }
        }
    }
}
