/*
 * Builds a closed, filled StreamGeometry that outlines a rectangle with separately rounded
 * corners, inset by half of each border thickness. It sizes one ellipse box per corner and shrinks
 * boxes that overlap so neighbouring corners share the side between them. It then traces the
 * outline clockwise from the top-left, through the four arcs and the straight edges that join
 * them.
 */
namespace BraveNor.Utilities.CustomControls {
    using System;
    using System.Windows;
    using System.Windows.Media;
    
    
    
    public static class GeometryHelper {
         

        public static Geometry GetRoundRectangle( Rect baseRect,Thickness thickness, CornerRadius cornerRadius)
        {
            // Radii below double.Epsilon, including negative ones, become zero, so no corner box
            // gets a negative size.
            if( cornerRadius.TopLeft < double.Epsilon )
            {
                cornerRadius.TopLeft = 0;
            }
            if( cornerRadius.TopRight < double.Epsilon )
            {
                cornerRadius.TopRight = 0;
            }
            if( cornerRadius.BottomLeft < double.Epsilon )
            {
                cornerRadius.BottomLeft = 0;
            }
            if( cornerRadius.BottomRight < double.Epsilon )
            {
                cornerRadius.BottomRight = 0;
            }

            // Half of each border side is taken off the radii so the curve follows the middle of
            // the stroke: a 2-wide left border and a TopLeft radius of 10 give a top-left box 9
            // wide. Negative thickness counts as zero.
            double adjTL = thickness.Left * 0.5;
            if (adjTL < double.Epsilon)
                adjTL = 0;
            double adjTT = thickness.Top * 0.5;
            if (adjTT < double.Epsilon)
                adjTT = 0;
            double adjTR = thickness.Right * 0.5;
            if (adjTR < double.Epsilon)
                adjTR = 0;
            double adjTB = thickness.Bottom * 0.5;
            if (adjTB < double.Epsilon)
                adjTB = 0;

            // Ratio of the shorter side to the longer, between 0 and 1 for positive sizes, so a
            // 100 by 50 rectangle gives 0.5. Every corner box is pushed outward by this amount.
            var baseRectRatio = baseRect.Height < baseRect.Width ? baseRect.Height / baseRect.Width : baseRect.Width / baseRect.Height;
            
            var arcTL = new Rect(baseRect.Location.X-baseRectRatio, baseRect.Location.Y-baseRectRatio, 
                Math.Max(0,cornerRadius.TopLeft - adjTL), //width
                Math.Max(0,cornerRadius.TopLeft - adjTT)); //height
            
            // X is chosen so that the box's right edge lands at baseRect.Right plus the ratio: X +
            // Width − r + adj + ratio, plus the box width r − adj.
            var arcTR = new Rect(baseRect.Location.X + baseRect.Width - cornerRadius.TopRight + adjTR + baseRectRatio  , baseRect.Location.Y-baseRectRatio, 
                Math.Max(0,cornerRadius.TopRight - adjTR), //width
                Math.Max(0,cornerRadius.TopRight - adjTT)); //height
            
            var arcBR = new Rect(baseRect.Location.X + baseRect.Width - cornerRadius.BottomRight + adjTR + baseRectRatio, 
                baseRect.Location.Y + baseRect.Height - cornerRadius.BottomRight + adjTB + baseRectRatio,
                Math.Max(0,cornerRadius.BottomRight - adjTR), //width
                Math.Max(0,cornerRadius.BottomRight - adjTB));  //height
            
            var arcBL = new Rect(baseRect.Location.X-baseRectRatio, baseRect.Location.Y + baseRect.Height - cornerRadius.BottomLeft + adjTB+ baseRectRatio, 
                Math.Max(0,cornerRadius.BottomLeft - adjTL), //width
                Math.Max(0,cornerRadius.BottomLeft - adjTB)); //height

            // heuristic clip
            if (arcTL.Right > arcTR.Left)
            {
                // Overlapping top boxes are resized in proportion to their widths to fill the base
                // width. With widths 60 and 60 on a 100-wide rectangle, each gets 50 and the right
                // box starts at Left + 50.
                double split = arcTL.Width / (arcTL.Width+arcTR.Width) * baseRect.Width;
                
                arcTL = new Rect(arcTL.Location.X, arcTL.Location.Y, split, arcTL.Height);
                arcTR = new Rect(baseRect.Left + split, arcTR.Location.Y, Math.Max(0, baseRect.Width - split), arcTR.Height);
            }
            // The same proportional split is then applied vertically on the right, horizontally on
            // the bottom and vertically on the left, in that order, so a box already cut by one
            // check can be cut again by a later one.
            if (arcTR.Bottom > arcBR.Top)
            {
                double split = arcTR.Height / (arcTR.Height+arcBR.Height) * baseRect.Height;

                arcTR = new Rect(arcTR.Location.X, arcTR.Location.Y, arcTR.Width, split);
                arcBR = new Rect(arcBR.Location.X, baseRect.Top + split, arcBR.Width, Math.Max(0, baseRect.Height - split));
            }
            if (arcBR.Left < arcBL.Right)
            {
                double split = arcBL.Width / (arcBL.Width + arcBR.Width) * baseRect.Width;

                arcBL = new Rect(arcBL.Location.X, arcBL.Location.Y, split, arcBL.Height);
                arcBR = new Rect(baseRect.Left + split, arcBR.Location.Y, Math.Max(0, baseRect.Width - split), arcBR.Height);
            }
            if (arcBL.Top < arcTL.Bottom)
            {
                double split = arcTL.Height / (arcTL.Height + arcBL.Height) * baseRect.Height;

                arcTL = new Rect(arcTL.Location.X, arcTL.Location.Y, arcTL.Width, split);
                arcBL = new Rect(arcBL.Location.X, baseRect.Top + split, arcBL.Width, Math.Max(0, baseRect.Height - split));
            }

            var pathGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = pathGeometry.Open())
            {
                // The figure starts at the lower-left point of the top-left box. Each ArcTo ends
                // at the opposite corner of its box, uses that box's size as radii, and draws the
                // small arc clockwise.
                ctx.BeginFigure(arcTL.BottomLeft, true, true);
                ctx.ArcTo(arcTL.TopRight, arcTL.Size, 0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(arcTR.TopLeft, true, true );
                ctx.ArcTo(arcTR.BottomRight, arcTR.Size, 0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(arcBR.TopRight, true, true);
                ctx.ArcTo(arcBR.BottomLeft, arcBR.Size, 0, false, SweepDirection.Clockwise, true, true);
                ctx.LineTo(arcBL.BottomRight, true, true);
                ctx.ArcTo(arcBL.TopLeft, arcBL.Size, 0, false, SweepDirection.Clockwise, true, true);
                ctx.Close(); // Implicit close line back to the start point
            }

            return pathGeometry;
        }
    }
}
