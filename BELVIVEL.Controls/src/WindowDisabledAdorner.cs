/*
 * Adorner that paints a translucent black layer over the element it adorns. The brush is parsed
 * once, from an ARGB string, and reused on every render.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace BELVIVEL.Controls
{
    public class WindowDisabledAdorner : Adorner
    {
        Brush m_oBrush;

        public WindowDisabledAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            m_oBrush = (Brush)new BrushConverter().ConvertFromString("#99000000");
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The rectangle starts at the adorner's origin and takes its DesiredSize, with a null
            // pen so it has no outline.
            drawingContext.DrawRectangle(m_oBrush, null, new Rect(new Point(0, 0), DesiredSize));

            base.OnRender(drawingContext);
        }
    }
}
