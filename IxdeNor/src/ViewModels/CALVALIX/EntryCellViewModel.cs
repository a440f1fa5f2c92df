/*
 * Holds the texts and one or two entry values for a form cell, plus a per-value error flag that
 * switches the matching label colour. The constructor sets everything once; title, descriptions
 * and placeholder are read-only afterwards, while Value1, Value2, Keyboard and the error flags
 * stay settable. IsSingleEntryCell is derived from Description2, and setting an error flag raises
 * PropertyChanged for its colour property so bound labels read the new colour.
 */
using System;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
    public class EntryCellViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Every argument but the title is optional; a null argument overwrites the field's
        /// empty-string default, so Description2 stays null unless passed and the cell then counts
        /// as single.
        /// </summary>
        public EntryCellViewModel(string _titleText, string _description1 = null, string _description2 = null, bool _numberKeyboard = false, string _placeHolderText = null, string _prefilledValue1 = null, string _prefilledValue2 = null) : base()
        {
            hasErrorValue1 = false;
            hasErrorValue2 = false;
            placeHolderText = _placeHolderText;
            Keyboard = _numberKeyboard ? Keyboard.Numeric : Keyboard.Default;
            titleText = _titleText;
            description1 = _description1;
            description2 = _description2;
            value1 = _prefilledValue1;
            value2 = _prefilledValue2;
        }

        /// <summary>
        /// True when Description2 is null or empty, e.g. a cell built with just a title and one
        /// description.
        /// </summary>
        public bool IsSingleEntryCell
        {
            get
            {
                return String.IsNullOrEmpty(Description2);
            }
        }

        //titletext
        private string titleText = "";
        public string TitleText
        {
            get
            {
                return titleText;
            }
        }
        //description1 text
        private string description1 = "";
        public string Description1
        {
            get
            {
                return description1;
            }
        }

        //entry textvalue 1
        private string value1;
        /// <summary>
        /// Value1 and Value2 store the value without raising PropertyChanged.
        /// </summary>
        public string Value1
        {
            get
            {
                return value1;
            }
            set
            {
                value1 = value;
            }
        }

        //description2 text
        private string description2 = "";
        public string Description2
        {
            get
            {
                return description2;
            }
        }

        //entry textvalue 2
        private string value2;
        public string Value2
        {
            get
            {
                return value2;
            }
            set
            {
                value2 = value;
            }
        }

        //input type numeric or not
        public Keyboard Keyboard { get; set; }

        //placeholder of entry
        private string placeHolderText;
        public string PlaceHolderText
        {
            get
            {
                return placeHolderText;
            }
        }

            private bool hasErrorValue1;
            private bool hasErrorValue2;

            /// <summary>
            /// The setter announces LabelTextColor1, not HasErrorValue1, so only the colour binding
            /// is refreshed.
            /// </summary>
            public bool HasErrorValue1
            {
                get => hasErrorValue1;
                set
                {
                    hasErrorValue1 = value;
                    OnPropertyChanged("LabelTextColor1");
                }
            }


            public bool HasErrorValue2
            {
                get => hasErrorValue2;
                set
                {
                    hasErrorValue2 = value;
                    OnPropertyChanged("LabelTextColor2");
                }
            }

        /// <summary>
        /// Error colour while HasErrorValue1 is true, the normal content colour otherwise;
        /// LabelTextColor2 applies the same rule to HasErrorValue2.
        /// </summary>
        public Color LabelTextColor1
        {
            get
            {
            if (HasErrorValue1)
            {
                return ContentErrorColor;
            }

                return ContentTextColor;
            }
        }

        public Color LabelTextColor2
        {
            get
            {
                if(HasErrorValue2)
                {
                    return ContentErrorColor;
                }

                return ContentTextColor;
            }
        }

        #endregion
    }
}
