/*
 * Binds one room summary card: title, subtitle, the room's required power and the radiators chosen
 * for it. It has delete, select and open-collection commands, and each reports only the room id to
 * its handler. PowerNeeded subtracts the summed radiator power from the required power.
 * SelectionText turns that result into either a two-span "not covered" message with the missing
 * watts or a single "covered" message. The layout properties return fixed values, and
 * UpdateDeleteMode only re-raises their notifications.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using IxdeNor.Helpers.CALVALIX;
using IxdeNor.Models.CALVALIX;
using IxdeNor.Resources.CALVALIX;
using Xamarin.Forms;

namespace IxdeNor.ViewModels.CALVALIX
{
	public class RoomSummaryViewModel : BaseViewModel
	{
		public event DeleteHandler OnDeleted;

		public event SelectHandler OnSelected;

		public event OpenCollectionsHandler OnOpenCollection;

		public RoomSummaryViewModel(int _roomId, string _title, string _subtitle, string _valueDescription, int _powerValue, DeleteHandler _onDelete = null, SelectHandler _onSelect = null, OpenCollectionsHandler _onOpenCollections = null, List<Radiator> _radiators = null)
		{
			// A null radiator list becomes an empty one, so PowerNeeded starts at the full
			// required power.
			if (_radiators == null)
			{
				_radiators = new List<Radiator>();
			}
			radiators = _radiators;
			powerValue = _powerValue;
			// ValueText is fixed here and does not follow later assignments to the public
			// powerValue field.
			valueText = _powerValue.ToString();
			roomId = _roomId;
			tapDelete = new Command(TappedDeleteButton);
			tapSelect = new Command(TappedSelectButton);
			tapOpenCollection = new Command(TappedOpenCollection);
			titleText = _title;
			subtitleText = _subtitle;
			valueDescription = _valueDescription;
			if (_onDelete != null)
			{
				OnDeleted += _onDelete;
			}
			if (_onSelect != null)
			{
				OnSelected += _onSelect;
			}
			if (_onOpenCollections != null)
			{
				OnOpenCollection = _onOpenCollections;
			}
		}

		public int PowerNeeded
		{
			get
			{
				if (radiators == null)
				{
					return 0;
				}
				int installedPower = 0;
				foreach (Radiator radiator in radiators)
				{
					installedPower += radiator.Power;
				}
				// For example a requirement of 1500 with radiators of 600 and 700 leaves 200
				// needed. The result is negative when the installed power exceeds the requirement.
				return powerValue - installedPower;
			}
		}

		public FormattedString SelectionText
		{
			get
			{
				int missingPower = PowerNeeded;
				// Zero or negative missing power counts as covered, so an exact match shows the
				// covered message.
				if (missingPower > 0)
				{
					// With 200 missing, the first span reads "200 ", then the watt label and a
					// space, in the power color. The not-covered text follows in the dark text
					// color.
					string text = missingPower.ToString() + " " + CALVALIXResources.Watt + " ";
					return new FormattedString
					{
						Spans = 
						{
							new Span
							{
								Text = text,
								FontSize = 16.0,
								ForegroundColor = IxdeNor.Helpers.CALVALIX.Colors.PowerColor,
								FontFamily = ContentValueFontFamily
							},
							new Span
							{
								Text = CALVALIXResources.HeatRequirementNotCovered,
								ForegroundColor = IxdeNor.Helpers.CALVALIX.Colors.DarkTextColor,
								FontSize = 16.0,
								FontFamily = ContentValueFontFamily
							}
						}
					};
				}
				return new FormattedString
				{
					Spans = 
					{
						new Span
						{
							Text = CALVALIXResources.HeatRequirementCovered,
							FontSize = 16.0,
							ForegroundColor = IxdeNor.Helpers.CALVALIX.Colors.DarkTextColor,
							FontFamily = ContentValueFontFamily
						}
					}
				};
			}
		}

		public string AddText
		{
			get
			{
				return CALVALIXResources.AddProduct;
			}
		}

		/// <summary>
		/// Raises notifications for the delete-mode layout properties. Their getters return fixed
		/// values, so bindings read the same values again.
		/// </summary>
		public void UpdateDeleteMode()
		{
			OnPropertyChanged("IsDeleteMode");
			OnPropertyChanged("LeftLabelColumn");
			OnPropertyChanged("LeftLabelColumnSpan");
		}

		public void UpdateCollections(List<string> _collections)
		{
		}

		public ICommand TapOpenCollection
		{
			get
			{
				return tapOpenCollection;
			}
		}

		public ICommand TapDelete
		{
			get
			{
				return tapDelete;
			}
		}

		public ICommand TapSelect
		{
			get
			{
				return tapSelect;
			}
		}

		private void TappedOpenCollection()
		{
			OpenCollectionsHandler onOpenCollection = OnOpenCollection;
			if (onOpenCollection == null)
			{
				return;
			}
			onOpenCollection(roomId);
		}

		private void TappedDeleteButton()
		{
			// The handler is copied to a local before the null check, so the call uses the handler
			// that was present at the check.
			DeleteHandler onDeleted = OnDeleted;
			if (onDeleted == null)
			{
				return;
			}
			onDeleted(roomId);
		}

		private void TappedSelectButton()
		{
			SelectHandler onSelected = OnSelected;
			if (onSelected == null)
			{
				return;
			}
			onSelected(roomId);
		}

		public string TitleText
		{
			get
			{
				return titleText;
			}
		}

		public string SubtitleText
		{
			get
			{
				return subtitleText;
			}
		}

		public string ValueDescription
		{
			get
			{
				return valueDescription;
			}
		}

		public string ValueText
		{
			get
			{
				return valueText;
			}
		}

		public bool IsDeleteMode
		{
			get
			{
				return false;
			}
		}

		public int LeftLabelColumn
		{
			get
			{
				return 1;
			}
		}

		public int LeftLabelColumnSpan
		{
			get
			{
				return 2;
			}
		}

		public int CollectionColumn
		{
			get
			{
				return 1;
			}
		}

		public int CollectionColumnSpan
		{
			get
			{
				return 4;
			}
		}

		public string AddIcon
		{
			get
			{
				return Images.AddIcon;
			}
		}

		public List<Radiator> radiators;

		public int roomId;

		public int powerValue;

		private ICommand tapDelete;

		private ICommand tapSelect;

		private ICommand tapOpenCollection;

		private List<Models.CALVALIX.Collection> collections;

		private string titleText;

		private string subtitleText;

		private string valueDescription;

		private string valueText;

		public delegate void DeleteHandler(int roomId);

		public delegate void OpenCollectionsHandler(int roomId);

		public delegate void SelectHandler(int roomId);
	}
}
