using System.Windows;
using System.Windows.Media;

namespace frontend_wpf
{
    /// <summary>
    /// Draws one filled bar per value over a black background. Bars are spaced evenly by index
    /// across the width, whatever the x values are.
    /// </summary>
    public class BarGraph : FrameworkElement
    {
        private double[] xvals_;
        private double[] yvals_;
        private double minxval_;
        private double maxxval_;
        private double minyval_;
        private double maxyval_;
        private double xrange_;
        private double yrange_;
        private double normalizedBarsWidth_;    // relative width of the bars
        private double barsPaddingX_;           // left-right space between drawn bars
        private Brush barBrush_;
        /// <summary>
        /// These are reused for every bar instead of being allocated per bar. Point and Rect are
        /// structs, so DrawRectangle receives a copy.
        /// </summary>
        private Point pt_;
        private Rect rect_;

        public BarGraph()
        {
            barBrush_ = new SolidColorBrush(Color.FromArgb(0xff, 0x00, 0x80, 0x80));
            this.pt_ = new Point();
            this.rect_ = new Rect();
        }

        /// <summary>
        /// Copies both arrays and records their bounds. An empty array leaves the previous bounds
        /// in place, because the infinities are only stored once at least one value was seen.
        /// </summary>
        public void setData(double[] xvals, double[] yvals)
        {
            this.xvals_ = new double[xvals.Length];
            this.yvals_ = new double[yvals.Length];
            double xmin = double.PositiveInfinity;
            double ymin = double.PositiveInfinity;
            double xmax = double.NegativeInfinity;
            double ymax = double.NegativeInfinity;

            for (int i = 0; i < xvals.Length; ++i)
            {
                this.xvals_[i] = xvals[i];
                if (xvals[i] < xmin) xmin = xvals[i];
                if (xvals[i] > xmax) xmax = xvals[i];
            }
            for (int i = 0; i < yvals.Length; ++i)
            {
                this.yvals_[i] = yvals[i];
                if (yvals[i] < ymin) ymin = yvals[i];
                if (yvals[i] > ymax) ymax = yvals[i];
            }

            if (xmin != double.PositiveInfinity) this.minxval_ = xmin;
            if (xmax != double.NegativeInfinity) this.maxxval_ = xmax;
            if (ymin != double.PositiveInfinity) this.minyval_ = ymin;
            if (ymax != double.NegativeInfinity) this.maxyval_ = ymax;

            // Some ranges needed for transforming useer space into screen space.

            this.xrange_ = this.maxxval_ - this.minxval_;
            this.yrange_ = this.maxyval_ - this.minyval_;
            // If all y values are equal, the range would be 0 and the transform would divide by
            // zero. A range of 1 keeps it finite, and every bar lands on the bottom row with zero
            // height.
            if (this.yrange_ == 0) this.yrange_ = 1;

            // Determine width of bars in range (0, 1).

            this.normalizedBarsWidth_ = 0.08;
        }

        private void transformPointFromUserToScreenSpace(ref Point pt, double w, double h)
        {
            // Transforms a point of the users coordinate space into a point of the
            // screens coordinate space. It can be assumed, that (w, h) is equal to 
            // (this.Width, this.Height).

            pt.X = (pt.X - this.minxval_) / this.xrange_ * (w - 1);
            // Y is flipped so that minyval_ lands on the bottom row h - 1 and maxyval_ on row 0.
            // For example, range 0..10 with h = 101 and y = 5 gives 50.
            pt.Y = (1.0 - (pt.Y - this.minyval_) / this.yrange_) * (h - 1);
        }

        private void transformPointFromUnitSquareToScreenSpace(ref Point pt, double w, double h)
        {
            // Transforms a point of the unit square into a point in screen space. It 
            // can be assumed, that (w, h) is equal to (this.Width, this.Height).

            pt.X = pt.X - (w - 1);
            // Y is flipped the same way, so 1 maps to row 0 and 0 maps to row h - 1.
            pt.Y = (1.0 - pt.Y) * (h - 1);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Width and Height are the explicitly set values, which are NaN when unset, not the
            // laid-out size. This element therefore needs a fixed size to draw.
            double w = this.Width;
            double h = this.Height;

            dc.DrawRectangle(Brushes.Black, null, new Rect(0, 0, w, h));

            // Compute a pixel ratio for each vertical and horizontal user space 
            // dimension.

            double xratio = this.Width / this.xrange_;
            double yratio = this.Height / this.yrange_;

            // Find out how much space a single bar is going to take up (width wise).

            double singleBarWidth = 1.0 / this.xvals_.Length;

            // Calculate bar padding and final bar width (excluding padding).

            double barpadding = 0.1 * singleBarWidth;
            // Each slot keeps 10% padding on both sides and leaves 80% for the bar. With 4 values
            // a slot is 0.25, the padding 0.025 and the bar 0.2 of the width.
            double finalbarwidth = singleBarWidth - 2 * barpadding;

            // Now transform all of these variables into the screens coordinate 
            // space, so we can draw onto the screen.

            double normalizedwidth = finalbarwidth * (w - 1);

            double position = 0;

            for (int i = 0; i < this.xvals_.Length; ++i, position += singleBarWidth)
            {
                this.pt_.X = position + barpadding;
                this.pt_.Y = this.yvals_[i];

                transformPointFromUserToScreenSpace(ref this.pt_, w, h);

                // this.pt_ now contains the upper left end coordinate of the bar on
                // screen. Proceed with filling the rectangle data structure.

                this.rect_.X = (position + barpadding) * (w - 1);
                this.rect_.Y = pt_.Y;
                this.rect_.Width =  normalizedwidth;
                // Bars grow from the bottom row h - 1 up to the transformed value, so a value at
                // minyval_ yields zero height.
                this.rect_.Height = (h - 1) - this.pt_.Y;

                // this.rect_ now contains the correct upper left end coordinate of the
                // bar on screen, the correct width and the correct height.
                // Enqueue this.rect_ for drawing.

                dc.DrawRectangle(barBrush_, null, this.rect_);
            }
        }
    }
}
