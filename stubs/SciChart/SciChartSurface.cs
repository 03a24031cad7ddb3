// Stand-in for the SciChart WPF library (not available here): only the members this program calls.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Abt.Controls.SciChart.Model.DataSeries;

namespace Abt.Controls.SciChart.Visuals
{
    /// <summary>A plain chart: fills the background and draws the series as one polyline scaled to fit.</summary>
    public class SciChartSurface : FrameworkElement
    {
        public static readonly DependencyProperty DataSeriesProperty = DependencyProperty.Register(
            nameof(DataSeries), typeof(IDataSeries), typeof(SciChartSurface),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnDataSeriesChanged));

        public static readonly DependencyProperty ViewportManagerProperty = DependencyProperty.Register(
            nameof(ViewportManager), typeof(IViewportManager), typeof(SciChartSurface),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnViewportManagerChanged));

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            nameof(Background), typeof(Brush), typeof(SciChartSurface),
            new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SeriesColorProperty = DependencyProperty.Register(
            nameof(SeriesColor), typeof(Brush), typeof(SciChartSurface),
            new FrameworkPropertyMetadata(Brushes.Green, FrameworkPropertyMetadataOptions.AffectsRender));

        private const double StrokeThickness = 1.0;

        private int _redrawPending;

        public IDataSeries DataSeries
        {
            get { return (IDataSeries)GetValue(DataSeriesProperty); }
            set { SetValue(DataSeriesProperty, value); }
        }

        public IViewportManager ViewportManager
        {
            get { return (IViewportManager)GetValue(ViewportManagerProperty); }
            set { SetValue(ViewportManagerProperty, value); }
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public Brush SeriesColor
        {
            get { return (Brush)GetValue(SeriesColorProperty); }
            set { SetValue(SeriesColorProperty, value); }
        }

        private static void OnDataSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surface = (SciChartSurface)d;
            var oldSeries = e.OldValue as IDataSeries;
            var newSeries = e.NewValue as IDataSeries;
            if (oldSeries != null)
                oldSeries.DataSeriesChanged -= surface.OnRedrawRequested;
            if (newSeries != null)
                newSeries.DataSeriesChanged += surface.OnRedrawRequested;
        }

        private static void OnViewportManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surface = (SciChartSurface)d;
            var oldManager = e.OldValue as IViewportManager;
            var newManager = e.NewValue as IViewportManager;
            if (oldManager != null)
                oldManager.UpdatesResumed -= surface.OnRedrawRequested;
            if (newManager != null)
                newManager.UpdatesResumed += surface.OnRedrawRequested;
        }

        // May run on any thread: only schedules one redraw on the surface's dispatcher.
        private void OnRedrawRequested(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _redrawPending, 1) == 1)
                return;
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                Interlocked.Exchange(ref _redrawPending, 0);
                IViewportManager manager = ViewportManager;
                if (manager != null && manager.IsSuspended)
                    return; // the manager's UpdatesResumed event requests the redraw later
                InvalidateVisual();
            }));
        }

        /// <summary>
        /// Unlike SciChart's surface, which renders its series against axes with their own visible
        /// ranges, this stub has no axes: it fills Background and fits one polyline through the
        /// finite points to the control, with 5% room above and below.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var bounds = new Rect(0, 0, ActualWidth, ActualHeight);
            if (Background != null)
                drawingContext.DrawRectangle(Background, null, bounds);

            IDataSeries series = DataSeries;
            Brush stroke = SeriesColor;
            if (series == null || stroke == null || bounds.Width <= 0 || bounds.Height <= 0)
                return;
            Point[] points = series.GetPoints();
            if (points.Length < 2)
                return;

            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            int finiteCount = 0;
            foreach (Point p in points)
            {
                if (!IsFinite(p))
                    continue;
                finiteCount++;
                minX = Math.Min(minX, p.X);
                maxX = Math.Max(maxX, p.X);
                minY = Math.Min(minY, p.Y);
                maxY = Math.Max(maxY, p.Y);
            }
            if (finiteCount < 2)
                return;
            if (maxX <= minX)
            {
                minX -= 0.5;
                maxX += 0.5;
            }
            if (maxY <= minY)
            {
                minY -= 0.5;
                maxY += 0.5;
            }
            double padY = (maxY - minY) * 0.05; // a little room above and below the curve
            minY -= padY;
            maxY += padY;

            double margin = 2 + StrokeThickness;
            double width = Math.Max(1, bounds.Width - 2 * margin);
            double height = Math.Max(1, bounds.Height - 2 * margin);
            double scaleX = width / (maxX - minX);
            double scaleY = height / (maxY - minY);

            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                bool started = false;
                foreach (Point p in points)
                {
                    if (!IsFinite(p))
                        continue;
                    var screen = new Point(margin + (p.X - minX) * scaleX, margin + (maxY - p.Y) * scaleY);
                    if (started)
                    {
                        context.LineTo(screen, true, false);
                    }
                    else
                    {
                        context.BeginFigure(screen, false, false);
                        started = true;
                    }
                }
            }
            geometry.Freeze();

            var pen = new Pen(stroke, StrokeThickness);
            if (pen.CanFreeze)
                pen.Freeze();
            drawingContext.PushClip(new RectangleGeometry(bounds));
            drawingContext.DrawGeometry(null, pen, geometry);
            drawingContext.Pop();
        }

        private static bool IsFinite(Point p)
        {
            return !double.IsNaN(p.X) && !double.IsInfinity(p.X) && !double.IsNaN(p.Y) && !double.IsInfinity(p.Y);
        }
    }
}
