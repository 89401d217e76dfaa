/*
 * A Border that clips its child to a rounded rectangle built from the border's own thickness and
 * corner radius, recomputed on every render so the clip follows the child's current size. When the
 * child is replaced, the outgoing child gets back the local clip it had before.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BraveNor.Utilities.CustomControls
{
    public class ClipBorder : Border
    {
        private Geometry clipRect = null;

        /// <summary>
        /// The child's local Clip value as read when it was attached; it may be unset.
        /// </summary>
        private object oldClip;


        protected override void OnRender(DrawingContext dc)
        {
            OnApplyChildClip();
            base.OnRender(dc);
        }

        public override UIElement Child
        {
            get
            {
                return base.Child;
            }
            set
            {
                // Only a real change swaps children: the old child's clip is restored before the
                // new child's is captured.
                if (this.Child != value)
                {
                    if (this.Child != null)
                    {
                        this.Child.SetValue(Border.ClipProperty, this.oldClip);
                    }
                    if (value != null)
                    {
                        this.oldClip = value.ReadLocalValue(Border.ClipProperty);
                    }
                    else
                    {
                        this.oldClip = null;
                    }
                    base.Child = value;
                }
            }
        }



        protected virtual void OnApplyChildClip()
        {
            UIElement child = this.Child;
            if (child != null)
            {
                // The geometry is sized from the child's rendered size, and a new one is made on
                // each render.
                this.clipRect = GeometryHelper.GetRoundRectangle(
                    new Rect(this.Child.RenderSize),
                    this.BorderThickness,
                    this.CornerRadius
                    );
                child.Clip = this.clipRect;
            }
        }

    }
}
