namespace IxdeNor.Views.CALVALIX
{
	using System.Runtime.CompilerServices;
	using global::Xamarin.Forms;
	using global::Xamarin.Forms.Xaml;
	using System.ComponentModel;

	/// <summary>
	/// Description="This component will allow end user to enter 2 values to 2 attributes respectively."
	/// Used for: Readings such as power, gas and Water
	/// This consists of 1 x title, 2 x attribute labels and 2 x numeric value entries.
	/// </summary>
	public partial class DoubleEntryCell : StackLayout
	{
		/// <summary>
		/// Sets no BindingContext; all texts, colours and both values bind to the inherited one.
		/// </summary>
		public DoubleEntryCell()
		{
			// Without this the XAML grid is never built.
			InitializeComponent();
		}
	}
}
