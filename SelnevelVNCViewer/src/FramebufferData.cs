/*
 * Holds one received rectangle's position and size together with its pixel bytes, as queued by the
 * receive worker and returned by Dequeue.
 */
using System.Drawing;

namespace Selnevel.VNCViewer
{
	/// <summary>
	/// For storing image data.
	/// </summary>
	public class FramebufferData
	{
		Rectangle imgRect;
		public Rectangle ImageRect
		{
			get
			{
				return imgRect;
			}
			set
			{
				imgRect = value;
			}
		}
		/// <summary>
		/// Rectangle is a struct, so these setters change the stored field directly; editing a copy
		/// obtained from ImageRect would not.
		/// </summary>
		public int ImageRectX
		{
			get
			{
				return imgRect.X;
			}
			set
			{
				imgRect.X = value;
			}
		}
		public int ImageRectY 
		{ 
			get
			{
				return imgRect.Y;
			}
			set
			{
				imgRect.Y = value;
			}
		}
		public int ImageRectWidth 
		{
			get
			{
				return imgRect.Width;
			}
			set
			{
				imgRect.Width = value;
			}
		}
		public int ImageRectHeight 
		{ 
			get
			{
				return imgRect.Height;
			}
			set
			{
				imgRect.Height = value;
			}
		}
		public byte[] ImageBuffer { get; set; }

		internal FramebufferData(Rectangle rect, byte[] imageBytes)
		{
			ImageRect = rect;
			ImageBuffer = imageBytes;
		}
	}
}
