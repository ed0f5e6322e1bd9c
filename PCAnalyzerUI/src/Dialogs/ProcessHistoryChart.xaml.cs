/*
 * A window exposing a DataPoints dependency property that its chart markup can bind to, with a
 * button handler that closes it.
 */
using System.Windows.Controls;
using System.Windows;
using PCAnalyzerUI.Dialogs;
using Visifire.Charts;

namespace PCAnalyzerUI.Dialogs
{
	public partial class ProcessHistoryChart : System.Windows.Window
	{
		/// <summary>
		/// Default metadata makes DataPoints null until a caller sets it.
		/// </summary>
		private static DependencyProperty DataPointsProperty = DependencyProperty.Register("DataPoints", typeof(DataPointCollection), typeof(ProcessHistoryChart), new PropertyMetadata());
		public DataPointCollection DataPoints
		{
			get
			{
				return GetValue(ProcessHistoryChart.DataPointsProperty) as DataPointCollection;
			}
			set
			{
				SetValue(ProcessHistoryChart.DataPointsProperty, value);
			}
		}

		public ProcessHistoryChart()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
