using System.Drawing;
using System.Windows.Forms;

namespace Selnevel.VNCViewer.HardKey.KeyBase
{
    /// <summary>
    /// One hard-key button of a panel: the device bit that tells whether the key exists, the key
    /// code sent to the device, the normal and pressed images, its picture box and its position.
    /// </summary>
    public class HardKeyButtonDesc
    {
        public HardKeyBit Bit { get; private set; }
        public long KeyCode { get; private set; }
        public Bitmap NormalImage { get; private set; }
        public Bitmap PressedImage { get; private set; }
        public PictureBox Box { get; private set; }
        public Point Location { get; private set; }

        public HardKeyButtonDesc(HardKeyBit bit, long keyCode, Bitmap normalImage, Bitmap pressedImage, PictureBox box, int x, int y)
        {
            Bit = bit;
            KeyCode = keyCode;
            NormalImage = normalImage;
            PressedImage = pressedImage;
            Box = box;
            Location = new Point(x, y);
        }
    }
}
