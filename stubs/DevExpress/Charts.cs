// Stand-in for the DevExpress spreadsheet chart API (DevExpress.Spreadsheet.Charts), which no registry serves.
// Written from the callers in CyvaTra (its function library) only. Charts keep the values set on them and draw nothing.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Spreadsheet
{
    public interface ShapeTextFont
    {
        bool Bold { get; set; }
        double Size { get; set; }
    }

    public interface ShapeTextFormat
    {
        ShapeTextFont Font { get; }
        int TextRotation { get; set; }
    }
}

namespace DevExpress.Spreadsheet.Charts
{
    public enum AxisType { Category, Value, Series }
    public enum ChartType { ColumnClustered, ColumnStacked, BarStacked, Line, ScatterLine }

    public interface NumberFormatOptions
    {
        string FormatCode { get; set; }
    }

    public interface ChartText
    {
        void SetValue(string text);
    }

    public interface ChartTitle
    {
        void SetValue(string text);
        bool Visible { get; set; }
    }

    public interface Legend
    {
        bool Visible { get; set; }
    }

    public interface AxisScaling
    {
        bool AutoMax { get; set; }
        bool AutoMin { get; set; }
        double Max { get; set; }
        double Min { get; set; }
    }

    public interface Axis
    {
        AxisType AxisType { get; }
        double MajorUnit { get; set; }
        NumberFormatOptions NumberFormat { get; }
        AxisScaling Scaling { get; }
        ChartTitle Title { get; }
    }

    public interface AxisGroup : IEnumerable<Axis>
    {
    }

    public interface ShapeFormatFill
    {
        void SetNoFill();
        void SetSolidFill(Color color);
    }

    public interface ShapeOutline
    {
        void SetNoFill();
        void SetSolidFill(Color color);
    }

    public interface Series
    {
        ShapeFormatFill Fill { get; }
        ShapeOutline Outline { get; }
        ChartText SeriesName { get; }
    }

    public interface SeriesCollection
    {
        Series Add(CellRange arguments, CellRange values);
    }

    public interface ChartView
    {
        int GapWidth { get; set; }
        int Overlap { get; set; }
        bool VaryColors { get; set; }
    }

    public interface ChartViewCollection : IEnumerable<ChartView>
    {
    }

    public interface Chart : FloatingObject
    {
        Legend Legend { get; }
        AxisGroup PrimaryAxes { get; }
        SeriesCollection Series { get; }
        ChartTitle Title { get; }
        ChartViewCollection Views { get; }
    }

    public interface ChartCollection
    {
        Chart Add(ChartType type);
    }
}

namespace DevExpress.Spreadsheet.Charts
{
    internal sealed class TextFontImpl : ShapeTextFont
    {
        public bool Bold { get; set; }
        public double Size { get; set; } = 10;
    }

    internal sealed class ChartTitleImpl : ChartTitle, ChartText, ShapeTextFormat
    {
        internal string Text;
        public void SetValue(string text) { Text = text; Visible = true; }
        public bool Visible { get; set; }
        public ShapeTextFont Font { get; } = new TextFontImpl();
        public int TextRotation { get; set; }
    }

    internal sealed class LegendImpl : Legend
    {
        public bool Visible { get; set; } = true;
    }

    internal sealed class NumberFormatImpl : NumberFormatOptions
    {
        public string FormatCode { get; set; } = "General";
    }

    internal sealed class AxisScalingImpl : AxisScaling
    {
        public bool AutoMax { get; set; } = true;
        public bool AutoMin { get; set; } = true;
        public double Max { get; set; }
        public double Min { get; set; }
    }

    internal sealed class AxisImpl : Axis, ShapeTextFormat
    {
        public AxisImpl(AxisType type) { AxisType = type; }
        public AxisType AxisType { get; private set; }
        public double MajorUnit { get; set; }
        public NumberFormatOptions NumberFormat { get; } = new NumberFormatImpl();
        public AxisScaling Scaling { get; } = new AxisScalingImpl();
        public ChartTitle Title { get; } = new ChartTitleImpl();
        public ShapeTextFont Font { get; } = new TextFontImpl();
        public int TextRotation { get; set; }
    }

    internal sealed class AxisGroupImpl : AxisGroup
    {
        /// <summary>
        /// Every chart gets one Category axis and then one Value axis, whatever its ChartType, so a
        /// ScatterLine chart's horizontal axis reports AxisType.Category here; in Excel and
        /// DevExpress both axes of a scatter chart are value axes.
        /// </summary>
        private readonly List<Axis> axes = new List<Axis> { new AxisImpl(AxisType.Category), new AxisImpl(AxisType.Value) };
        public IEnumerator<Axis> GetEnumerator() { return axes.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal sealed class FillImpl : ShapeFormatFill, ShapeOutline
    {
        internal Color? Color;
        public void SetNoFill() { Color = null; }
        public void SetSolidFill(Color color) { Color = color; }
    }

    internal sealed class SeriesImpl : Series
    {
        public SeriesImpl(CellRange arguments, CellRange values) { Arguments = arguments; Values = values; }
        internal CellRange Arguments { get; private set; }
        internal CellRange Values { get; private set; }
        public ShapeFormatFill Fill { get; } = new FillImpl();
        public ShapeOutline Outline { get; } = new FillImpl();
        public ChartText SeriesName { get; } = new ChartTitleImpl();
    }

    internal sealed class SeriesCollectionImpl : SeriesCollection
    {
        internal readonly List<SeriesImpl> Items = new List<SeriesImpl>();
        public Series Add(CellRange arguments, CellRange values)
        {
            SeriesImpl series = new SeriesImpl(arguments, values);
            Items.Add(series);
            return series;
        }
    }

    internal sealed class ChartViewImpl : ChartView
    {
        public int GapWidth { get; set; } = 150;
        public int Overlap { get; set; }
        public bool VaryColors { get; set; }
    }

    internal sealed class ChartViewCollectionImpl : ChartViewCollection
    {
        private readonly List<ChartView> views = new List<ChartView> { new ChartViewImpl() };
        public IEnumerator<ChartView> GetEnumerator() { return views.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal sealed class ChartImpl : FloatingObjectImpl, Chart
    {
        public ChartImpl(ChartType type) { Type = type; }
        internal ChartType Type { get; private set; }
        public Legend Legend { get; } = new LegendImpl();
        public AxisGroup PrimaryAxes { get; } = new AxisGroupImpl();
        public SeriesCollection Series { get; } = new SeriesCollectionImpl();
        public ChartTitle Title { get; } = new ChartTitleImpl();
        public ChartViewCollection Views { get; } = new ChartViewCollectionImpl();
    }

    internal sealed class ChartCollectionImpl : ChartCollection
    {
        internal readonly List<ChartImpl> Items = new List<ChartImpl>();
        public Chart Add(ChartType type)
        {
            ChartImpl chart = new ChartImpl(type);
            Items.Add(chart);
            return chart;
        }
    }
}
