/*
 * Draws a line chart on a black background, with axes, five labelled horizontal grid lines and
 * line segments joining consecutive data points. setData copies the series and caches the min/max
 * and ranges of each axis. OnRender maps every point through transformPointFromUserToScreenSpace
 * using those cached values, so setData must be called before the element renders, because
 * OnRender loops over xvals_.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace frontend_wpf
{
    public class LineGraph : FrameworkElement
    {
        private double[] xvals_;
        private double[] yvals_;

        private double minxval_;
        private double maxxval_;
        private double minyval_;
        private double maxyval_;

        private double xrange_;
        private double yrange_;

        private Pen linePen_;
        private Point pt0_;
        private Point pt1_;

        private Brush axisLabelsBrush_;
        private Pen axisPen_;

        public LineGraph()
            : base()
        {
            linePen_ = new Pen(new SolidColorBrush(Color.FromArgb(255, 0, 128, 128)), 3.0);
            pt0_ = new Point();
            pt1_ = new Point();

            axisLabelsBrush_ = new SolidColorBrush(Color.FromArgb(255, 170, 170, 170));
            axisPen_ = new Pen(axisLabelsBrush_, 1.0);
        }

        /// <summary>
        /// Copies both arrays, so later changes to the caller's arrays do not alter the graph. An
        /// empty array leaves the infinity sentinels untouched, so the previous min/max for that
        /// axis are kept. A zero range is replaced by 1 so the transform never divides by zero; for
        /// example, if every y is 5, yrange_ becomes 1 and every point maps to the bottom of the
        /// graph.
        /// </summary>
        public void setData(double[] xvals, double[] yvals)
        {
            xvals_ = new double[xvals.Length];
            yvals_ = new double[yvals.Length];

            double minx = double.PositiveInfinity;
            double miny = double.PositiveInfinity;
            double maxx = double.NegativeInfinity;
            double maxy = double.NegativeInfinity;

            for (int i = 0; i < xvals.Length; i++)
            {
                xvals_[i] = xvals[i];

                if (xvals[i] < minx) minx = xvals[i];
                if (xvals[i] > maxx) maxx = xvals[i];
            }

            for (int i = 0; i < yvals.Length; i++)
            {
                yvals_[i] = yvals[i];

                if (yvals[i] < miny) miny = yvals[i];
                if (yvals[i] > maxy) maxy = yvals[i];
            }

            if (minx != double.PositiveInfinity) minxval_ = minx;
            if (maxx != double.NegativeInfinity) maxxval_ = maxx;

            if (miny != double.PositiveInfinity) minyval_ = miny;
            if (maxy != double.NegativeInfinity) maxyval_ = maxy;

            xrange_ = maxxval_ - minxval_;
            yrange_ = maxyval_ - minyval_;

            if (xrange_ == 0) xrange_ = 1;
            if (yrange_ == 0) yrange_ = 1;
        }

        /// <summary>
        /// Scales x linearly so minxval_ lands on 0 and maxxval_ on w-1, and flips y so minyval_
        /// lands on h-1 (the bottom) and maxyval_ on 0. For example, with minx 0, xrange 10 and w
        /// 101, x = 5 maps to 50. The result is relative to the graph area, not to the whole
        /// element.
        /// </summary>
        private void transformPointFromUserToScreenSpace(ref Point pt, double w, double h)
        {
            pt.X = (pt.X - minxval_) / xrange_ *  (w - 1);
            pt.Y = (1.0f - ((pt.Y - minyval_) / yrange_)) * (h-1);
        }

        private const double yAxisNormalizedPos = 0.1;
        private const double xAxisNormalizedPos = 0.1;

        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            double w = Width;
            double h = Height;

            // The graph uses 90% of the width; the left 10% holds the y labels. For example, w =
            // 200 gives graphw 180 and yAxisPosX 20.
            double graphw = 0.9 * Width;
            double yAxisPosX = w - graphw;

            double graphh = 0.9 * Height;
            // Reduces to graphh - 1, so for h = 100 the x axis sits at y = 89, leaving the bottom
            // 10% empty.
            double xAxisPosY = h - 1 - (h - graphh);

            dc.DrawRectangle(Brushes.Black, null, new Rect(0,0,w,h));

            pt0_.X = yAxisPosX;
            pt0_.Y = 0;
            pt1_.X = yAxisPosX;
            pt1_.Y = xAxisPosY;
            dc.DrawLine(axisPen_, pt0_, pt1_);

            pt0_.X = yAxisPosX;
            pt0_.Y = xAxisPosY;
            pt1_.X = w-1;
            pt1_.Y = xAxisPosY;
            dc.DrawLine(axisPen_, pt0_, pt1_);

            var typeface = new Typeface("Arial");

            // Draw some horizontal axis lines

            int axisLineCount = 5;
            // Lines start at minyval_ and step up by a fifth of the range, so the top line is at
            // min + 4/5 of the range and no line is drawn at the maximum itself.
            double axisLineSpacing = yrange_ / axisLineCount;

            double yval = minyval_;
            for (int i=0; i < axisLineCount; ++i, yval += axisLineSpacing)
            {
                pt0_.X = 0;
                pt0_.Y = yval;
                transformPointFromUserToScreenSpace(ref pt0_, graphw, graphh);
                // Only the transformed Y is kept; the line is redrawn from the y axis to the right
                // edge.
                pt0_.X = yAxisPosX;
                pt1_.X = w-1;
                pt1_.Y = pt0_.Y;
                dc.DrawLine(axisPen_, pt0_, pt1_);

                var text = String.Format("{0}", yval);
                var formattedText = new FormattedText(text, System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                    System.Windows.FlowDirection.LeftToRight, typeface, 12, axisLabelsBrush_);
                // The label is drawn at the left margin, with its top at the grid line's height.
                pt0_.X = 0;
                dc.DrawText(formattedText, pt0_);
            }

            // Joins point i to point i+1, so fewer than two points draws nothing. yvals_ is
            // indexed with the same bound as xvals_.
            for (int i=0; i < xvals_.Length - 1; i++)
            {
                pt0_.X = xvals_[i];
                pt0_.Y = yvals_[i];

                transformPointFromUserToScreenSpace(ref pt0_, graphw, graphh);

                pt1_.X = xvals_[i + 1];
                pt1_.Y = yvals_[i + 1];

                transformPointFromUserToScreenSpace(ref pt1_, graphw, graphh);

                // Shifts both ends right by the label margin, because the transform gives
                // coordinates relative to the graph area.
                pt0_.X += yAxisPosX;
                pt1_.X += yAxisPosX;

                dc.DrawLine(linePen_, pt0_, pt1_);
            }
        }

    }
}
