using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace frontend_wpf
{
	/// <summary>
	/// Pie chart drawn from frozen per-slice geometries that are built lazily and rebuilt on
	/// resize. Slices and labels start at the positive x axis and run counterclockwise.
	/// </summary>
	public class PieChart : FrameworkElement
	{
		public PieChart()
		{
		}

		public void setData(double[] vals)
		{
			// Null or empty input is ignored and the previous data stays in effect.
			if ((null == vals) || (0 == vals.Length)) return;
			vals_ = new double[vals.Length];
			double minval = Double.PositiveInfinity, maxval = Double.NegativeInfinity;
			valsSum_ = 0.0;
			for(int i = 0; i < vals.Length; i++)
			{
				vals_[i] = vals[i];
				valsSum_ += vals[i];
				if (vals[i] < minval) minval = vals[i];
				if (vals[i] > maxval) maxval = vals[i];
			}

			if (minval != Double.PositiveInfinity) minval_ = minval;
			if (maxval != Double.NegativeInfinity) maxval_ = maxval;

			// create default brushes if none (or not one per value) were allocated
			if ((null == piecesBrushes_) || (piecesBrushes_.Length != vals_.Length))
			{
				createDefaultPiecesBrushes();
			}
			// Labels set for a different piece count no longer match and are dropped, so setLabels
			// has to be called after setData.
			if ((null != labels_) && (labels_.Length != vals_.Length))
			{
				labels_ = null;
			}
			// Dropping the geometries makes the next OnRender rebuild them from the new values.
			if (null != diagramGeometries_)
			{
				diagramGeometries_ = null;
			}
		}

		/// <summary>
		/// Ignored unless there is exactly one label per value, so it must follow setData. The
		/// array is stored by reference, not copied.
		/// </summary>
		public void setLabels(string[] labels)
		{
			if ((null == labels) || (0 == labels.Length)) return;
			if ((null == vals_) || (labels.Length != vals_.Length)) return;
			labels_ = labels;
		}

		private void createDefaultPiecesBrushes()
		{
			if (null == vals_) return;
			int piecesCount = vals_.Length;
			piecesBrushes_ = new SolidColorBrush[piecesCount];
			byte graylevel = 51;
			// Grays start at 51 and rise in equal steps of 221 / count, so 4 pieces give 51, 106,
			// 161 and 216. With more than 110 pieces the step is 1, and from the 206th piece on
			// the byte wraps round to 0.
			byte graylevelDelta = (byte)(221 / piecesCount);
			if (0 == graylevelDelta) graylevelDelta = 1;
			for (int i = 0; i < piecesCount; i++, graylevel += graylevelDelta)
			{
				piecesBrushes_[i] = new SolidColorBrush(Color.FromArgb(255, graylevel, graylevel, graylevel));
			}
		}

		/// <summary>
		/// Ignored unless data is set and there is exactly one color per value. The given colors
		/// replace the default grays.
		/// </summary>
		public void setPiecesColors(Color[] colors)
		{
			if ((null == vals_) || (0 == vals_.Length)) return;
			if ((null == colors) || (colors.Length != vals_.Length)) return;
			int piecesCount = vals_.Length;
			piecesBrushes_ = new SolidColorBrush[piecesCount];
			for (int i = 0; i < piecesCount; i++)
			{
				piecesBrushes_[i] = new SolidColorBrush(colors[i]);
			}
			if (null != diagramGeometries_)
			{
				diagramGeometries_ = null;
			}
		}

		// Creating or updating the diagram drawing or its parts given the width and
		// the height of the control, the pie center coordinates, the pie radius
		// and the percentage values.
		private void renderGeometryAndFreeze()
		{
			Debug.WriteLine("PieChart.renderGeometryAndFreeze()");

			// cache some values to avoid calling property getter methods too often
			double canvasWidth = this.RenderSize.Width, canvasHeight = this.RenderSize.Height;
			Debug.WriteLine("PieChart.renderGeometryAndFreeze(): w=" + canvasWidth + ", h=" + canvasHeight);

			double pieCenterX = 0.5 * canvasWidth, pieCenterY = 0.5 * canvasHeight;
			// Leaves a 20-pixel margin on each side, then takes a quarter of the smaller side. For
			// example, 440 x 340 gives min(400, 300) / 4 = 75.
			pieRadius_ = 0.25 * Math.Min(canvasWidth - 40, canvasHeight - 40);
			Debug.WriteLine("PieChart.renderGeometryAndFreeze(): pieRadius_=" + pieRadius_);

			// create and fill new geometries for every piece
			int piecesCount = vals_.Length;
			Debug.WriteLine("PieChart.renderGeometryAndFreeze(): piecesCount=" + piecesCount);
			diagramGeometries_ = new StreamGeometry[piecesCount];
			double valsPartialSum = 0.0;
			Size refSize = new Size(pieRadius_, pieRadius_);
			for (int i = 0; i < piecesCount; i++)
			{
				StreamGeometry geom = new StreamGeometry();
				geom.FillRule = FillRule.EvenOdd;
				using (StreamGeometryContext ctx = geom.Open())
				{
					ctx.BeginFigure(new Point(pieCenterX, pieCenterY), true, true);
					// Angles are cumulative fractions of valsSum_, measured counterclockwise from
					// the positive x axis. Y is subtracted because screen Y grows downward.
					double angle = 2 * Math.PI * valsPartialSum / valsSum_;
					double arcBeginX = pieCenterX + pieRadius_ * Math.Cos(angle);
					double arcBeginY = pieCenterY - pieRadius_ * Math.Sin(angle);
					ctx.LineTo(new Point(arcBeginX, arcBeginY), false, false);
					valsPartialSum += vals_[i];
					angle = 2 * Math.PI * valsPartialSum / valsSum_;
					double arcEndX = pieCenterX + pieRadius_ * Math.Cos(angle);
					double arcEndY = pieCenterY - pieRadius_ * Math.Sin(angle);
					// The large-arc flag is set once a slice covers more than half the pie.
					// Without it the shorter arc between the same end points would be drawn.
					ctx.ArcTo(new Point(arcEndX, arcEndY), refSize, 45.0, (vals_[i] > 0.5 * valsSum_), SweepDirection.Counterclockwise, false, false);
				}
				// Frozen geometries are immutable and are reused by every OnRender until the size
				// or the data changes.
				geom.Freeze();
				diagramGeometries_[i] = geom;
			}
		}

		// Our custom immediate mode rendering of the control
		protected override void OnRender(DrawingContext dc)
		{
			Debug.WriteLine("PieChart.OnRender(): entry");
			if ((null == vals_) || (0 == vals_.Length)) return;
			// Built here after setData or setPiecesColors dropped the geometries.
			if (null == diagramGeometries_)
			{
				Debug.WriteLine("PieChart.OnRender(): rendering and freezing geoms...");
				renderGeometryAndFreeze();
			}
			Debug.WriteLine("PieChart.OnRender(): after sanity checks");

			// cache some values to avoid calling property getter methods too often
			double canvasWidth = this.RenderSize.Width, canvasHeight = this.RenderSize.Height;
			Debug.WriteLine("PieChart.OnRender(): w=" + canvasWidth + ", h=" + canvasHeight);

			double pieCenterX = 0.5 * canvasWidth, pieCenterY = 0.5 * canvasHeight;

			// Iterate through diagram's pieces filling them and drawing their labels that
			// we assume to specify percentages. We ignore pieces with empty labels
			int piecesCount = vals_.Length;
			double nextPieceStartval = 0.0;
			// pieceEndval is the running sum up to and including piece i; for values 1 and 3 it is
			// 1, then 4. This places each label at the middle angle of its own slice.
			double pieceEndval = vals_[0];
			for (int i = 0; i < piecesCount; i++)
			{
				Debug.WriteLine("PieChart.OnRender(): using brush: " + piecesBrushes_[i].Color);
				GeometryDrawing drawing = new GeometryDrawing();
				drawing.Brush = piecesBrushes_[i];
				drawing.Geometry = diagramGeometries_[i];
				dc.DrawDrawing(drawing);
				if (null != labels_ && labels_[i].Length > 0)
				{
					// text coordinates are a little bit complicated
					double startAngle = 2.0 * Math.PI * nextPieceStartval / valsSum_;
					double endAngle = 2.0 * Math.PI * pieceEndval / valsSum_;
					double centerAngle = startAngle + 0.5 * (endAngle - startAngle);
					// Labels sit 10% outside the pie radius.
					double textPosX = pieCenterX + pieRadius_ * 1.1 * Math.Cos(centerAngle);
					double textPosY = pieCenterY - pieRadius_ * 1.1 * Math.Sin(centerAngle);
					// work around bad positioning of right-justified text
					FormattedText fText = new FormattedText(labels_[i], System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface_, SystemFonts.SmallCaptionFontSize, brushText_);
					// if text is on the left side of the pie then it must be right-justified
					if (textPosX < pieCenterX)
					{
						textPosX -= fText.Width;
					}
					dc.DrawText(fText, new Point(textPosX, textPosY));
				}
				nextPieceStartval += vals_[i];
				// After the last piece nothing follows, so 0 is added.
				pieceEndval = nextPieceStartval + (i + 1 < piecesCount ? vals_[i + 1] : 0.0);
			}
		}

		// Re-creating geometry data if the size of the control changed
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			if ((null == vals_) || (0 == vals_.Length)) return;
			// Center and radius depend on RenderSize, so every size change rebuilds all slices.
			renderGeometryAndFreeze();
		}

		// data source values
		private double[] vals_ = null;
		private double minval_;
		private double maxval_;
		private double valsSum_;
		private string[] labels_ = null;
		// current rendering parameters 
		private double pieRadius_ = 0.0;
		// immediate mode drawing objects
		private SolidColorBrush[] piecesBrushes_ = null;
		private SolidColorBrush brushText_ = new SolidColorBrush(Colors.Black);
		private Typeface typeface_ = new Typeface(SystemFonts.SmallCaptionFontFamily, SystemFonts.SmallCaptionFontStyle, SystemFonts.SmallCaptionFontWeight, FontStretches.Normal);
		// retained mode drawing objects
		private StreamGeometry[] diagramGeometries_;
	}
}
