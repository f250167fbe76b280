using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Selnevel.VNCViewer.Controls
{
    /// <summary>
    /// A PictureBox with a frame of BorderWidth pixels in BorderColor along its edges. With
    /// IsAntiAiliasDisabled a stretched image is scaled nearest-neighbour, so each source pixel
    /// stays a sharp block.
    /// </summary>
    public class FramedPictureBox : PictureBox
    {
        private Color borderColor = Color.Transparent;
        private int borderWidth;
        private bool isAntiAiliasDisabled;

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; Invalidate(); }
        }

        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; Invalidate(); }
        }

        public bool IsAntiAiliasDisabled
        {
            get { return isAntiAiliasDisabled; }
            set { isAntiAiliasDisabled = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (isAntiAiliasDisabled)
            {
                pe.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                pe.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
            }
            base.OnPaint(pe);
            if (borderWidth > 0)
            {
                ControlPaint.DrawBorder(pe.Graphics, ClientRectangle, borderColor, borderWidth, ButtonBorderStyle.Solid,
                    borderColor, borderWidth, ButtonBorderStyle.Solid, borderColor, borderWidth, ButtonBorderStyle.Solid,
                    borderColor, borderWidth, ButtonBorderStyle.Solid);
            }
        }
    }
}
