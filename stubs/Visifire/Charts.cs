// Stands in for the Visifire WPF charting library (assembly WPFVisifire.Charts), which no package
// registry serves. It holds only the members PCAnalyzerUI uses and draws nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Visifire.Charts
{
    public enum RenderAs { Column, Area, Line }

    public class Chart : Control
    {
        public Chart()
        {
            Series = new ObservableCollection<DataSeries>();
            Series.CollectionChanged += Series_CollectionChanged;
            AxesY = new ObservableCollection<Axis>();
        }

        public ObservableCollection<DataSeries> Series { get; }
        public ObservableCollection<Axis> AxesY { get; }
        public ColorSets ColorSets { get; set; }
        public string ColorSet { get; set; }

        // Series are logical children, so they inherit the chart's DataContext.
        void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (DataSeries s in e.OldItems) RemoveLogicalChild(s);
            if (e.NewItems != null)
                foreach (DataSeries s in e.NewItems) AddLogicalChild(s);
        }

        protected override System.Collections.IEnumerator LogicalChildren
        {
            get { return Series.GetEnumerator(); }
        }
    }

    public class DataSeries : FrameworkElement
    {
        public static readonly DependencyProperty DataPointsProperty = DependencyProperty.Register("DataPoints", typeof(DataPointCollection), typeof(DataSeries),
            new PropertyMetadata(null, null, (d, v) => v ?? new DataPointCollection()));

        public DataSeries()
        {
            CoerceValue(DataPointsProperty);
        }

        public DataPointCollection DataPoints
        {
            get { return (DataPointCollection)GetValue(DataPointsProperty); }
            set { SetValue(DataPointsProperty, value); }
        }

        public RenderAs RenderAs { get; set; }
        public string LegendText { get; set; }
    }

    public class DataPoint : FrameworkElement
    {
        public double YValue { get; set; }
    }

    public class DataPointCollection : ObservableCollection<DataPoint>
    {
    }

    public class ColorSet
    {
        public ColorSet()
        {
            Brushes = new List<Brush>();
        }

        public string Id { get; set; }
        public List<Brush> Brushes { get; set; }
    }

    public class ColorSets : ObservableCollection<ColorSet>
    {
    }

    public class Axis
    {
        public double? AxisMinimum { get; set; }
        public double? AxisMaximum { get; set; }
        public double? Interval { get; set; }
        public bool? StartFromZero { get; set; }
    }
}
