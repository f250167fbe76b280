/*
 * Holds shared constants, a process-wide error flag with its lock, and the pixel conversion used
 * to paint received rectangles. OverDrawBitmap and OverDrawBitmapByColorMap lock the target
 * rectangle of a 32-bit ARGB bitmap and assemble each source pixel from its bytes. They then turn
 * it into three 8-bit channels, write them and unlock; the first scales channels by shift and max,
 * the second looks them up in a colour map. ConvertToInt reads big-endian fields of up to four
 * bytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Selnevel.VNCViewer
{
	/// <summary>
	/// utility class.
	/// </summary>
	public static class Utility
	{
		#region Constans

		//For system
		public const int MESSAGE_CODE_NO_ERROR = 0;
		public const int MESSAGE_CODE_ERROR_APPLICATION_ERROR = 10;
		public const int MESSAGE_CODE_ERROR_CONNECT_LOST = 11;
		public const int MESSAGE_CODE_ERROR_INIT_ERROR = 12;
		public const int MESSAGE_CODE_WARN_AUTH_FAILED = 20;
		public const int MESSAGE_CODE_WARN_DEVICE_NOT_FOUND = 21;
		public const int MESSAGE_CODE_WARN_ADDRESS_INCORRECT = 22;
		public const int MESSAGE_CODE_WARN_CONNECT_FAILED = 23;
		public const int MESSAGE_CODE_WARN_IPV4_NOT_FOUND = 24;
		public const int MESSAGE_CODE_WARN_DISCOVERY_FAILED = 25;

		public const int ERROR_CODE_INVALID_STATUS = 100;
		public const int ERROR_CODE_INVALID_PIXEL_FORMAT = 101;

		public const PixelFormat PIXEL_FORMAT_32 = PixelFormat.Format32bppArgb;
		public const int PIXEL_FORMAT_BITS_PER_PIXEL_8 = 8;
		public const int PIXEL_FORMAT_BITS_PER_PIXEL_32 = 32;
		public const int DEFAULT_PORT = 5900;
		public const int DEFAULT_RECEIVE_TIMEOUT = 10000; //milliseconds
		/// <summary>
		/// This many bytes is the size of the read buffer that each BeginRead fills in
		/// ClientConnector.
		/// </summary>
		public const int DEFAULT_RECEIVE_BUFFER_SIZE = 131072; // 1024 * 128
		public const int DEFAULT_RECEIVE_WAIT_TIME = 1;
		public const int DEFAULT_POLLING_TIME = 2000;

		/* keysym value */
		public const long KEYSYM_VALUE_DELETE = 0xffff;
		public const long KEYSYM_VALUE_BACKSPACE = 0xFF08;
		public const long KEYSYM_VALUE_ENTER = 0xFF0D;
		public const long KEYSYM_VALUE_ESCAPE = 0xFF1B;
		public const long KEYSYM_VALUE_LEFT = 0xFF51;
		public const long KEYSYM_VALUE_UP = 0xFF52;
		public const long KEYSYM_VALUE_RIGHT = 0xFF53;
		public const long KEYSYM_VALUE_DOWN = 0xFF54;

		#endregion

		#region Fields

		private static readonly object lockObject = new object();
		private static bool isExceptoinRaised = false;

		#endregion

		#region Property

		public static object LockObject { get { return lockObject; } }
		/// <summary>
		/// Set by ClientConnector when it rethrows a worker error so that later errors are not
		/// rethrown; nothing in this class clears it.
		/// </summary>
		public static bool IsExceptoinRaised { set { isExceptoinRaised = value; } get { return isExceptoinRaised; } }

		#endregion

		#region methods

		/// <summary>
		/// over draw the bitmap by update
		/// </summary>
		public static void OverDrawBitmap(ref Bitmap srcBitmap, byte[] dstBytes, Rectangle dstRect, VNCClient.PixelFormatInfo pixelFormatInfo)
		{
			// Locking dstRect makes Scan0 point at the rectangle's top-left pixel, with Stride as
			// the byte distance between its rows.
			BitmapData srcBitmapData = srcBitmap.LockBits(dstRect, ImageLockMode.WriteOnly, PIXEL_FORMAT_32);
			int srcPixelDepth = pixelFormatInfo.bitsPerPixel / PIXEL_FORMAT_BITS_PER_PIXEL_8;
			int dstPixelDepth = System.Drawing.Image.GetPixelFormatSize(PIXEL_FORMAT_32) / PIXEL_FORMAT_BITS_PER_PIXEL_8;
			int[] shift = new int[] { pixelFormatInfo.redShift, pixelFormatInfo.greenShift, pixelFormatInfo.blueShift };
			int[] max = new int[] { pixelFormatInfo.redMax, pixelFormatInfo.greenMax, pixelFormatInfo.blueMax };

			unsafe
			{
				byte* pos;
				int posBitmapData, offset0, offset1;
				if (BitConverter.IsLittleEndian)
				{
					offset0 = 0;
					offset1 = 2;
				}
				else
				{
					offset0 = 2;
					offset1 = 0;
				}
				int[] colors = new int[3];
				int colorInt = 0;
				for (int iH = 0; iH < dstRect.Height; iH++)
				{
					for (int iW = 0; iW < dstRect.Width; iW++)
					{
						pos = (byte*)srcBitmapData.Scan0;
						// Four bytes per pixel across and Stride per row: for iW 3 and iH 2 with a
						// stride of 4000, the offset is 12 + 8000 = 8012.
						posBitmapData = (iW * dstPixelDepth) + srcBitmapData.Stride * iH;
						colorInt = 0;
						for (int iSrcP = 0; iSrcP < srcPixelDepth; iSrcP++)
						{
							// Source bytes are packed row by row with no padding, and byte k of a
							// pixel is shifted by 8k, so bytes 0x1F, 0x00 assemble to 0x001F.
							colorInt = colorInt | (dstBytes[(iW * srcPixelDepth) + (iH * dstRect.Width * srcPixelDepth) + iSrcP] << (8 * iSrcP));
						}
						// Each channel is shifted down, masked by its max and scaled to 0..255
						// with rounding: with max 31, a raw 16 gives 16*255/31 = 131.6, rounded to
						// 132, and 31 gives 255.
						for (int iColor = 0; iColor < colors.Length; iColor++)
						{
							colors[iColor] = colorInt >> shift[iColor];
							colors[iColor] = colors[iColor] & max[iColor];
							colors[iColor] = colors[iColor] * 255;
							colors[iColor] = (int)Math.Round((double)colors[iColor] / (double)max[iColor], 0);
						}

						// reverse from big endian to little endian
						if (Convert.ToBoolean(pixelFormatInfo.bigEndianFlag))
						{
							Array.Reverse(colors);
						}

						// Extends bits to 8bit to represent colors
						pos[posBitmapData + offset0] = (byte)colors[0];
						// colors[0] goes to byte offset0 and colors[2] to offset1, which are 0 and
						// 2 on little-endian hosts, while green always goes to byte 1; the fourth
						// byte of each pixel is not written.
						pos[posBitmapData + offset1] = (byte)colors[2];
						pos[posBitmapData + 1] = (byte)colors[1];
					}
				}
			}
			srcBitmap.UnlockBits(srcBitmapData);
		}

		/// <summary>
		/// over draw the bitmap by update
		/// </summary>
		public static void OverDrawBitmapByColorMap(
			ref Bitmap srcBitmap, byte[] dstBytes,
			Rectangle dstRect,
			VNCClient.PixelFormatInfo pixelFormatInfo,
			VNCClient.ColorMapEntries colorMap)
		{
			BitmapData srcBitmapData = srcBitmap.LockBits(dstRect, ImageLockMode.WriteOnly, PIXEL_FORMAT_32);
			int srcPixelDepth = pixelFormatInfo.bitsPerPixel / PIXEL_FORMAT_BITS_PER_PIXEL_8;
			int dstPixelDepth = System.Drawing.Image.GetPixelFormatSize(PIXEL_FORMAT_32) / PIXEL_FORMAT_BITS_PER_PIXEL_8;
			unsafe
			{
				byte* pos;
				int posBitmapData, offset0, offset1;
				if (BitConverter.IsLittleEndian)
				{
					offset0 = 0;
					offset1 = 2;
				}
				else
				{
					offset0 = 2;
					offset1 = 0;
				}
				int[] colors = new int[3];
				int colorInt = 0;
				for (int iH = 0; iH < dstRect.Height; iH++)
				{
					for (int iW = 0; iW < dstRect.Width; iW++)
					{
						pos = (byte*)srcBitmapData.Scan0;
						posBitmapData = (iW * dstPixelDepth) + srcBitmapData.Stride * iH;
						colorInt = 0;
						for (int iSrcP = 0; iSrcP < srcPixelDepth; iSrcP++)
						{
							colorInt = colorInt | (dstBytes[(iW * srcPixelDepth) + (iH * dstRect.Width * srcPixelDepth) + iSrcP] << (8 * iSrcP));
						}
						for (int iColor = 0; iColor < colors.Length; iColor++)
						{
							// The assembled pixel value indexes colorMap.colorsArray; a value past
							// its end leaves colors as they were for the previous pixel, or zero
							// for the first.
							if (colorInt < colorMap.colorsArray.Length)
							{
								colors[iColor] = colorMap.colorsArray[colorInt][iColor];
							}
						}

						// reverse from big endian to little endian
						if (Convert.ToBoolean(pixelFormatInfo.bigEndianFlag))
						{
							Array.Reverse(colors);
						}

						// Extends bits to 8bit to represent colors
						pos[posBitmapData + offset0] = (byte)colors[0];
						pos[posBitmapData + offset1] = (byte)colors[2];
						pos[posBitmapData + 1] = (byte)colors[1];
					}
				}
			}
			srcBitmap.UnlockBits(srcBitmapData);
		}

		/// <summary>
		/// Interprets up to four bytes as a big-endian signed integer: {0x01, 0x02} is
		/// right-aligned to {0, 0, 1, 2}, reversed on little-endian hosts and read as 258. A
		/// four-byte value with the top bit set comes out negative, and a longer array makes the
		/// copy offset negative so BlockCopy throws.
		/// </summary>
		internal static int ConvertToInt(byte[] bytes)
		{
			byte[] b = new byte[4];
			Buffer.BlockCopy(bytes, 0, b, 4 - bytes.Length, bytes.Length);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(b);
			}
			return BitConverter.ToInt32(b, 0);
		}

		#endregion
	}
}
