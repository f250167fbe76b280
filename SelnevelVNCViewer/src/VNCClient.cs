using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Security.Cryptography;

using Selnevel.VNCViewer;


namespace Selnevel.VNCViewer
{
	/// <summary>
	/// VNCClient class.
	/// Use these class in order to VNC Client function.
	/// </summary>
	public class VNCClient
	{
		#region struct

		/// <summary>
		/// Pixel format struct.
		/// </summary>
		public struct PixelFormatInfo
		{
			/// <summary>
			/// Bites per pixel.
			/// </summary>
			public int bitsPerPixel;

			/// <summary>
			/// Depth.
			/// </summary>
			public int depth;

			/// <summary>
			/// Value is TRUE if pixel data is big endian.
			/// </summary>
			public int bigEndianFlag;

			/// <summary>
			/// Value is TRUE if use full rgb data.
			/// </summary>
			public int trueColorFrag;

			/// <summary>
			/// Maximum value of red.
			/// </summary>
			public int redMax;

			/// <summary>
			/// Maximum value of green.
			/// </summary>
			public int greenMax;

			/// <summary>
			/// Maximum value of blue.
			/// </summary>
			public int blueMax;

			/// <summary>
			/// Shift value of red.
			/// </summary>
			public int redShift;

			/// <summary>
			/// Shift value of green.
			/// </summary>
			public int greenShift;

			/// <summary>
			/// Shift value of Blue.
			/// </summary>
			public int blueShift;
		};

		/// <summary>
		/// Server data struct.
		/// </summary>
		public struct ServerInitInfo
		{
			/// <summary>
			/// Frame buffer width.
			/// </summary>
			public int frameBufferWidth;

			/// <summary>
			/// Frame buffer height.
			/// </summary>
			public int frameBufferHeight;

			/// <summary>
			/// Pixel format.
			/// </summary>
			public PixelFormatInfo pixelFomat;

			/// <summary>
			/// Server name.
			/// </summary>
			public string name;
		}

		/// <summary>
		/// Color Map struct.
		/// </summary>
		public struct ColorMapEntries
		{
			/// <summary>
			/// First color.
			/// </summary>
			public int firstColor;

			/// <summary>
			/// The number of colors.
			/// </summary>
			public int colorLength;

			/// <summary>
			/// Color array.eg. r = colorsArray[0][l], g = colorsArray[1][l], b = colorsArray[2][l]
			/// </summary>
			public int[][] colorsArray;

		}

		#endregion

		#region ConnectionStatus

		/// <summary>
		/// Connection status.
		/// </summary>
		public enum ConnectionStatus
		{
			Disconnected = 0,
			BeforeSecurityTypeCheck,
			WaitPassword,
			BeforeExchangeInitInfo,
			AfterHandShake
		};

		#endregion

		private TcpClient serverTcp;

		private ClientConnector connector;

		private ServerInitInfo serverInfo;

		private uint hardKeyValue;

		private bool dragEvent;

		private Timer timer;

		private ManualResetEvent threadWaitingEvent;

		#region Protocol Version

		private const string PROTOCOL_CORRECT_VERSION_33 = "RFB 003.003\n";
		private const string PROTOCOL_CORRECT_VERSION_37 = "RFB 003.007\n";
		private const string PROTOCOL_CORRECT_VERSION_38 = "RFB 003.008\n";
		private const string PROTOCOL_VERSION_CRO_33 = "CRO 003.003\n";
		#endregion

		#region HardKeyData

		/// <summary>
		/// The top bit of the 4-byte hard-key word received after ClientInit. It is tested on the
		/// signed value, so the cast must stay unchecked.
		/// </summary>
		private const int HARD_KEY_DRAG_EVENT = unchecked((int)0x80000000);
		#endregion

		#region Byte sizes

		private const int BYTE_SIZE_PROTOCOL_VERSION = 12;
		private const int BYTE_SIZE_SECURITY_TYPE = 4;
		private const int SECURITY_TYPE_NONE = 1;
		private const int SECURITY_TYPE_VNC_AUTH = 2;
		private const int BYTE_SIZE_SECURITY_RESULT = 4;
		private const int BYTE_SIZE_CHALLENGE = 16;
		private const int BYTE_SIZE_HARD_KEY = 4;
		private const int BYTE_SIZE_SERVER_INIT_WIDTH = 2;
		private const int BYTE_SIZE_SERVER_INIT_HEIGHT = 2;
		private const int BYTE_SIZE_SERVER_INIT_PIXEL_FORMAT = 16;
		private const int BYTE_SIZE_SERVER_INIT_NAME_LENGTH = 4;
		private const int BYTE_SIZE_SERVER_INIT_NAME_CHUNK = 256;
		private const int BYTE_SIZE_PIXEL_FORMAT_BITS_PER_PIXEL = 1;
		private const int BYTE_SIZE_PIXEL_FORMAT_DEPTH = 1;
		private const int BYTE_SIZE_PIXEL_FORMAT_BIG_ENDIAN_FLAG = 1;
		private const int BYTE_SIZE_PIXEL_FORMAT_TRUE_COLOR_FLAG = 1;
		private const int BYTE_SIZE_PIXEL_FORMAT_RED_MAX = 2;
		private const int BYTE_SIZE_PIXEL_FORMAT_GREEN_MAX = 2;
		private const int BYTE_SIZE_PIXEL_FORMAT_BLUE_MAX = 2;
		private const int BYTE_SIZE_PIXEL_FORMAT_RED_SHIFT = 1;
		private const int BYTE_SIZE_PIXEL_FORMAT_GREEN_SHIFT = 1;
		private const int BYTE_SIZE_PIXEL_FORMAT_BLUE_SHIFT = 1;
		private const int BYTE_SIZE_PIXEL_FORMAT_PADDING = 3;
		private const int BYTE_SIZE_CLIENT_MESSAGE_TYPE = 1;
		private const int CLIENT_MESSAGE_TYPE_SET_ENCODINGS = 2;
		private const int CLIENT_MESSAGE_TYPE_FRAMEBUFFER_UPDATE_REQUEST = 3;
		private const int CLIENT_MESSAGE_TYPE_KEY_EVENT = 4;
		private const int CLIENT_MESSAGE_TYPE_POINTER_EVENT = 5;
		private const int BYTE_SIZE_SET_ENCODINGS_PADDING = 1;
		private const int BYTE_SIZE_SET_ENCODINGS_NUM = 2;
		private const int BYTE_SIZE_SET_ENCODINGS_TYPE = 4;
		private const int BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_INCREMENTAL = 1;
		private const int BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_X_POSITION = 2;
		private const int BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_Y_POSITION = 2;
		private const int BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_WIDTH = 2;
		private const int BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_HEIGHT = 2;
		private const int BYTE_SIZE_KEY_EVENT_DOWN_FLAG = 1;
		private const int BYTE_SIZE_KEY_EVENT_PADDING = 2;
		private const int BYTE_SIZE_KEY_EVENT_KEY = 4;
		private const int BYTE_SIZE_POINTER_EVENT_BUTTON_MASK = 1;
		private const int BYTE_SIZE_POINTER_EVENT_X_POSITION = 2;
		private const int BYTE_SIZE_POINTER_EVENT_Y_POSITION = 2;
		/// <summary>
		/// The SetEncodings message is 12 bytes: type, padding, count, and room for exactly two
		/// 4-byte encoding entries.
		/// </summary>
		private const int BYTE_SIZE_SET_ENCODINGS = BYTE_SIZE_CLIENT_MESSAGE_TYPE + BYTE_SIZE_SET_ENCODINGS_PADDING + BYTE_SIZE_SET_ENCODINGS_NUM + BYTE_SIZE_SET_ENCODINGS_TYPE * 2;
		/// <summary>
		/// 1 + 1 + 2 + 2 + 2 + 2 = 10 bytes.
		/// </summary>
		private const int BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST = BYTE_SIZE_CLIENT_MESSAGE_TYPE + BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_INCREMENTAL + BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_X_POSITION + BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_Y_POSITION + BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_WIDTH + BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_HEIGHT;
		/// <summary>
		/// 1 + 1 + 2 + 4 = 8 bytes.
		/// </summary>
		private const int BYTE_SIZE_KEY_EVENT = BYTE_SIZE_CLIENT_MESSAGE_TYPE + BYTE_SIZE_KEY_EVENT_DOWN_FLAG + BYTE_SIZE_KEY_EVENT_PADDING + BYTE_SIZE_KEY_EVENT_KEY;
		/// <summary>
		/// 1 + 1 + 2 + 2 = 6 bytes.
		/// </summary>
		private const int BYTE_SIZE_POINTER_EVENT = BYTE_SIZE_CLIENT_MESSAGE_TYPE + BYTE_SIZE_POINTER_EVENT_BUTTON_MASK + BYTE_SIZE_POINTER_EVENT_X_POSITION + BYTE_SIZE_POINTER_EVENT_Y_POSITION;
		#endregion

		#region Status

		/// <summary>
		/// Connection status.
		/// </summary>
		public ConnectionStatus Status
		{
			get;
			private set;
		}
		#endregion

		#region ServerInitInfo

		/// <summary>
		/// Server data.
		/// </summary>
		public ServerInitInfo ServerInfo
		{
			get
			{
				// Throws until the handshake has finished, because serverInfo is only filled in
				// during ExchangeInitInfo.
				if (Status != ConnectionStatus.AfterHandShake)
				{
					this.ErrorCode = 100;
					throw new InvalidOperationException("ServerInfo status error.");
				}
				return serverInfo;
			}
		}

		#endregion

		#region TestBit

		/// <summary>
		/// Verify whether the button was pressed.
		/// </summary>
		/// <param name="bit">Value of hardkey</param>
		public bool TestButton(HardKeyBit bit)
		{
			if (Status != ConnectionStatus.AfterHandShake)
			{
				this.ErrorCode = 100;
				throw new InvalidOperationException("Status error.(" + Enum.GetName(typeof(HardKeyBit), bit) + ")");
			}
			// True if any bit of the given value is set in the hard-key word received at
			// handshake.
			return (hardKeyValue & (uint)bit) != 0;
		}

		/// <summary>
		/// Hardkey drag event flag.
		/// </summary>
		public bool DragEventFlag
		{
			get
			{
				if (Status != ConnectionStatus.AfterHandShake)
				{
					this.ErrorCode = 100;
					throw new InvalidOperationException("DragEventFlag status error.");
				}
				return dragEvent;
			}
			private set
			{
				dragEvent = value;
			}
		}

		/// <summary>
		/// Error code.
		/// </summary>
		public int ErrorCode
		{
			get;
			private set;
		}
		#endregion

		/// <summary>
		/// Connection timeout.
		/// </summary>
		public int ReceiveTimeout
		{
			get;
			set;
		}

		/// <summary>
		/// Buffer size of receive.
		/// </summary>
		public int ReceiveBufferSize
		{
			get;
			set;
		}

		/// <summary>
		/// Waiting time of receive.
		/// </summary>
		public int ReceiveWaitTime
		{
			get;
			set;
		}

		/// <summary>
		/// Polling interval time of request.
		/// </summary>
		public int PollingTime
		{
			get;
			set;
		}

		/// <summary>
		/// Whether the server reports the cursor hard key bit.
		/// </summary>
		public bool IsSFPDevice
		{
			get
			{
				// Throws before the handshake, like TestButton.
				return TestButton(HardKeyBit.CURSOR);
			}
		}

		/// <summary>
		/// For default value.
		/// </summary>
		public VNCClient()
		{
			threadWaitingEvent = new ManualResetEvent(false);

			this.ErrorCode = 0;
			this.Status = ConnectionStatus.Disconnected;
			this.PollingTime = 2000;
			this.ReceiveTimeout = 10000;
			this.timer = null;
		}

		/// <summary>
		/// Connect to the VNC server.
		/// </summary>
		/// <param name="ipAddress">IP address of VNC server.</param>
		/// <param name="port">Port number of VNC server.</param>
		/// <returns>Return true if it connected.</returns>
		public bool TryConnect(string ipAddress, int port)
		{
			bool result = false;
			this.ErrorCode = 0;
			if (Status == ConnectionStatus.Disconnected)
			{
				try
				{
					// Name resolution is done first so that an unknown host can be reported as
					// ErrorCode 22 without an exception. Other DNS socket errors are rethrown.
					IPAddress[] addresses = Dns.GetHostAddresses(ipAddress);
				}
				catch (SocketException se)
				{
					if (se.SocketErrorCode == SocketError.HostNotFound)
					{
						this.ErrorCode = 22;
					}
					else
					{
						this.ErrorCode = 23;
						throw se;
					}

					Logging.Warn(se.Message, System.Reflection.MethodBase.GetCurrentMethod().Name);
					return result;
				}

				try
				{
					this.serverTcp = new TcpClient(ipAddress, port);

					this.connector = new ClientConnector(this.serverTcp);
					this.connector.Timeout = this.ReceiveTimeout;
					this.connector.ReceiveBufferSize = this.ReceiveBufferSize;
					this.connector.ReceiveWaitTime = this.ReceiveWaitTime;

					// The status advances before the version check, so even if the check fails,
					// the client is no longer Disconnected and cannot TryConnect again without a
					// new instance.
					Status = ConnectionStatus.BeforeSecurityTypeCheck;
					if (IsValidProtocolVersion())
					{
						result = true;
					}
				}
				catch (SocketException se)
				{
					this.ErrorCode = 23;
					Logging.ErrorFormat("{0}(SocketError:{1})", System.Reflection.MethodBase.GetCurrentMethod().Name,
						se.Message, se.SocketErrorCode);
				}
			}
			else
			{
				this.ErrorCode = 100;
			}

			return result;
		}

		/// <summary>
		/// Confirm whether the VNC server for password authentication.
		/// </summary>
		/// <returns>Returns true if need to password authentication.</returns>
		public bool IsRequiredPassword()
		{
			bool result = false;
			if (Status == ConnectionStatus.BeforeSecurityTypeCheck)
			{
				int securityType = -1;
				// If no data arrives, securityType stays at -1 and falls into the invalid branch
				// with ErrorCode 12.
				byte[] securityResult = this.connector.Receive(BYTE_SIZE_SECURITY_TYPE);
				if (securityResult != null)
				{
					securityType = Utility.ConvertToInt(securityResult);
				}

				switch (securityType)
				{
					case SECURITY_TYPE_NONE:
						result = false;
						Status = ConnectionStatus.BeforeExchangeInitInfo;
						break;

					case SECURITY_TYPE_VNC_AUTH:
						result = true;
						Status = ConnectionStatus.WaitPassword;
						break;

					default:
						this.ErrorCode = 12;
						Logging.WarnFormat("Security Type is invalid.({0})", System.Reflection.MethodBase.GetCurrentMethod().Name,
							securityType);
						break;
				}
			}
			else
			{
				this.ErrorCode = 100;
			}

			return result;
		}

		/// <summary>
		/// Attestation with password.
		/// </summary>
		/// <param name="password">Password.</param>
		/// <returns>TRUE if matching.</returns>
		public bool IsCorrectPassword(string password)
		{
			bool result = false;
			// ErrorCode starts at 20 so that every failure path after the status check reports it
			// without setting it again.
			this.ErrorCode = 20;

			if (Status == ConnectionStatus.WaitPassword)
			{
				byte[] challenge = this.connector.Receive(BYTE_SIZE_CHALLENGE);

				DESCryptoServiceProvider key = new DESCryptoServiceProvider();
				byte[] passwordByte = new byte[8];

				// Only the first 8 characters are used. A shorter password leaves the rest of the
				// 8 bytes at zero. Each character's low byte is bit-reversed, as the VNC DES key
				// scheme requires. For example, 'a' is 0x61 (01100001), which becomes 0x86
				// (10000110).
				for (int i = 0; i < 8 && i < password.Length; i++)
				{
					int ascii = password[i];
					ascii = ((ascii >> 4) & 0x0f) | ((ascii & 0x0f) << 4);
					ascii = ((ascii >> 2) & 0x33) | ((ascii & 0x33) << 2);
					ascii = ((ascii >> 1) & 0x55) | ((ascii & 0x55) << 1);
					passwordByte[i] = (byte)ascii;
				}

				// The DES key is 8 bytes, so the buffer is copied as is. ECB with no padding works
				// because the 16-byte challenge is exactly two DES blocks and the reply must also
				// be 16 bytes.
				key.Key = ResizeBytesArray(passwordByte, key.Key.Length);
				key.Mode = CipherMode.ECB;
				key.Padding = PaddingMode.None;

				byte[] dst = this.Encrypt(challenge, key);
				this.connector.Send(dst);

				// A result of zero is the only value taken as success. Any other value, or no
				// data, leaves ErrorCode at 20 and the status at WaitPassword.
				byte[] securityResult = this.connector.Receive(BYTE_SIZE_SECURITY_RESULT);
				if (securityResult != null)
				{
					int sr = Utility.ConvertToInt(securityResult);
					if (sr == 0)
					{
						result = true;
						this.ErrorCode = 0;
						Status = ConnectionStatus.BeforeExchangeInitInfo;
					}
				}
			}
			else
			{
				this.ErrorCode = 100;
			}

			return result;
		}

		/// <summary>
		/// Set the VNC server's basic information.
		/// </summary>
		/// <param name="updateRequest">Value of update request purpose.</param>
		public void ExchangeInitInfo(string updateRequest)
		{
			if (Status == ConnectionStatus.BeforeExchangeInitInfo)
			{
				// The order follows the byte stream from the server: ClientInit out, then the
				// hard-key word, then the ServerInit fields. Reading them in another order would
				// misparse every later field.
				this.SendClientInitInfo();
				this.SetHardKeyData();
				this.SetServerInitInfo();
				// The connector must have the pixel format before receiving starts, because it
				// decodes the framebuffer data.
				this.connector.PixelFormatInfo = this.serverInfo.pixelFomat;
				this.StartReceiveServerMessage(updateRequest);
				// The status changes only after every step has succeeded. If any step throws, the
				// client stays in BeforeExchangeInitInfo.
				Status = ConnectionStatus.AfterHandShake;
			}
			else
			{
				this.ErrorCode = 100;
			}
		}

		/// <summary>
		/// Set the VNC server's basic information with Encoding.
		/// </summary>
		/// <param name="num">bit value</param>
		/// <param name="zlib">zlib value</param>
		/// <param name="raw">raw value</param>
		/// <param name="updateRequest">for Update Request func</param>
		public void ExchangeInitInfoWithEncoding(int num, long zlib, long raw, string updateRequest)
		{
			if (Status == ConnectionStatus.BeforeExchangeInitInfo)
			{
				this.SendClientInitInfo();
				this.SetHardKeyData();
				this.SetServerInitInfo();
				this.connector.PixelFormatInfo = this.serverInfo.pixelFomat;
				// The encodings are sent after ServerInit has been read and before any update
				// request.
				this.SetEncodings(num, zlib, raw);
				this.StartReceiveServerMessage(updateRequest);
				Status = ConnectionStatus.AfterHandShake;
			}
			else
			{
				this.ErrorCode = 100;
			}
		}

		/// <summary>
		/// Obtains the image data from the queue.
		/// </summary>
		/// <returns></returns>
		public FramebufferData DequeueImage()
		{
			FramebufferData data = null;
			if (Status == ConnectionStatus.AfterHandShake)
			{
				if (this.connector != null)
				{
					data = this.connector.Dequeue();
				}
			}
			else
			{
				this.ErrorCode = 100;
			}

			return data;
		}

		/// <summary>
		/// Sends a packet.
		/// encodings protol:bit value=2, zlib value:6, rawvalue=0
		/// </summary>
		public void SetEncodings(int num, long zlib, long raw)
		{
			// The count is written as given, but only the two values zlib and raw are ever
			// appended. Each is converted to uint, so a negative or oversized long throws
			// OverflowException before anything is sent.
			byte[] buf = JoinByteArray(BYTE_SIZE_SET_ENCODINGS,
				new byte[][]{
					CreateResizedByteArray(VNCClient.BYTE_SIZE_CLIENT_MESSAGE_TYPE, BitConverter.GetBytes(CLIENT_MESSAGE_TYPE_SET_ENCODINGS)),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_SET_ENCODINGS_PADDING, new byte[BYTE_SIZE_SET_ENCODINGS_PADDING]),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_SET_ENCODINGS_NUM, BitConverter.GetBytes(num)),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_SET_ENCODINGS_TYPE, BitConverter.GetBytes(Convert.ToUInt32(zlib))),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_SET_ENCODINGS_TYPE, BitConverter.GetBytes(Convert.ToUInt32(raw)))
			});

			this.connector.Send(buf);
			Logging.DebugFormat("SetEncodings:num({0}) zlib({1}) raw({2})",System.Reflection.MethodBase.GetCurrentMethod().Name, num, zlib, raw);
		}

		/// <summary>
		/// Sends a packet. (Framebuffer update request)
		/// </summary>
		/// <param name="x">Request area's point.X</param>
		/// <param name="y">Request area's point.Y</param>
		/// <param name="width">Request area's width.</param>
		/// <param name="height">Request area's height.</param>
		/// <param name="hasRectData">Accept rectangle data.</param>
		public void FramebufferUpdateRequest(int x, int y, int width, int height, bool hasRectData)
		{
			bool setting = hasRectData;
			byte[] buf = JoinByteArray(BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST,
				new byte[][]{
					CreateResizedByteArray(VNCClient.BYTE_SIZE_CLIENT_MESSAGE_TYPE,BitConverter.GetBytes(CLIENT_MESSAGE_TYPE_FRAMEBUFFER_UPDATE_REQUEST)),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_INCREMENTAL,BitConverter.GetBytes(setting)),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_X_POSITION,BitConverter.GetBytes(x)),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_Y_POSITION,BitConverter.GetBytes(y)),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_WIDTH,BitConverter.GetBytes(width)),
			        CreateResizedByteArray(VNCClient.BYTE_SIZE_FRAMEBUFFER_UPDATE_REQUEST_HEIGHT,BitConverter.GetBytes(height))
				});

			this.connector.Send(buf);
			Logging.DebugFormat("FramebufferUpdateRequest:({0},{1}) {2} * {3} ({4})",System.Reflection.MethodBase.GetCurrentMethod().Name, x, y, width, height, hasRectData);
		}

		/// <summary>
		/// Sends a packet. (Key event)
		/// </summary>
		/// <param name="eventFlg">Whether pushed. True:Pushed. False:Released.</param>
		public void SendKeyEvent(bool eventFlg, long keyValue)
		{
			byte[] buf = JoinByteArray(BYTE_SIZE_KEY_EVENT,
				new byte[][]{
					CreateResizedByteArray(VNCClient.BYTE_SIZE_CLIENT_MESSAGE_TYPE, BitConverter.GetBytes(CLIENT_MESSAGE_TYPE_KEY_EVENT)),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_KEY_EVENT_DOWN_FLAG, BitConverter.GetBytes(eventFlg)),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_KEY_EVENT_PADDING, new byte[BYTE_SIZE_KEY_EVENT_PADDING]),
					CreateResizedByteArray(VNCClient.BYTE_SIZE_KEY_EVENT_KEY, BitConverter.GetBytes(Convert.ToUInt32(keyValue)))
				});

			this.connector.Send(buf);
			Logging.DebugFormat("Key Event:flag({0}) key({1})",System.Reflection.MethodBase.GetCurrentMethod().Name, eventFlg, keyValue);
		}

		/// <summary>
		/// Sends a packet. (Pointer event)
		/// </summary>
		/// <param name="buttonMask"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public void SendPointerEvent(int buttonMask, int x, int y)
		{
			byte[] buf = JoinByteArray(BYTE_SIZE_POINTER_EVENT,
				new byte[][]{
					CreateResizedByteArray(BYTE_SIZE_CLIENT_MESSAGE_TYPE, BitConverter.GetBytes(CLIENT_MESSAGE_TYPE_POINTER_EVENT)),
					CreateResizedByteArray(BYTE_SIZE_POINTER_EVENT_BUTTON_MASK, BitConverter.GetBytes(buttonMask)),
					CreateResizedByteArray(BYTE_SIZE_POINTER_EVENT_X_POSITION, BitConverter.GetBytes(x)),
					CreateResizedByteArray(BYTE_SIZE_POINTER_EVENT_Y_POSITION, BitConverter.GetBytes(y))
				});

			this.connector.Send(buf);
			Logging.DebugFormat("Pointer Event:mask({0}) ({1}, {2})",System.Reflection.MethodBase.GetCurrentMethod().Name, buttonMask, x, y);
		}

		/// <summary>
		/// Change whether show interlace.
		/// </summary>
		/// <param name="showInterlace"></param>
		public void ChangeInterlace(bool showInterlace)
		{
			this.connector.ShowInterlace = showInterlace;
			Logging.DebugFormat("Interlace:{0}",System.Reflection.MethodBase.GetCurrentMethod().Name, showInterlace);
		}

		/// <summary>
		/// Close the connection.
		/// </summary>
		public void Close()
		{
			// Stop the timer and wait for Dispose to signal before the connector is released. This
			// way no polling callback can still be sending on a connector that is closed or null.
			if (timer != null)
			{
				timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
				timer.Dispose(threadWaitingEvent);
				threadWaitingEvent.WaitOne();
				timer = null;
			}

			if ( this.connector != null )
			{
				this.connector.Close();
				this.connector = null;
			}

			if (this.serverTcp != null)
			{
				this.serverTcp.Close();
				this.serverTcp = null;
			}
		}

		/// <summary>
		/// Confirm whether the valid protocol version.
		/// </summary>
		/// <returns></returns>
		private bool IsValidProtocolVersion()
		{
			bool result = false;

			byte[] version = this.connector.Receive(BYTE_SIZE_PROTOCOL_VERSION);

			// Only a server that announces exactly this version string is accepted. Any other 12
			// bytes sets ErrorCode 12, and the socket stays open until Close.
			if (Encoding.ASCII.GetString(version) == PROTOCOL_CORRECT_VERSION_33)
			{
				// The reply is a different fixed 12-byte string, not an echo of the one received.
				byte[] sendVersion = Encoding.ASCII.GetBytes(PROTOCOL_VERSION_CRO_33);

				this.connector.Send(sendVersion);
				result = true;
			}
			else
			{
				this.ErrorCode = 12;
			}

			return result;
		}

		/// <summary>
		/// To send ClientInit message.
		/// </summary>
		private void SendClientInitInfo()
		{
			// A single zero byte is the ClientInit shared flag.
			byte[] buf = new byte[1];
			this.connector.Send(buf);
		}

		/// <summary>
		/// Set hard key data of head message.
		/// </summary>
		private void SetHardKeyData()
		{
			int hardKeyData = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_HARD_KEY));

			this.hardKeyValue = (uint)hardKeyData;
			this.DragEventFlag = ((hardKeyData & HARD_KEY_DRAG_EVENT) != 0);
			Logging.DebugFormat("Exists DragEvent:{0}",System.Reflection.MethodBase.GetCurrentMethod().Name, dragEvent);
		}

		/// <summary>
		/// Obtain the head information server.
		/// </summary>
		private void SetServerInitInfo()
		{
			this.serverInfo = new ServerInitInfo();
			this.serverInfo.pixelFomat = new PixelFormatInfo();

			this.serverInfo.frameBufferWidth  = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_SERVER_INIT_WIDTH));

			this.serverInfo.frameBufferHeight = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_SERVER_INIT_HEIGHT));

			this.serverInfo.pixelFomat.bitsPerPixel   = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_BITS_PER_PIXEL));
			this.serverInfo.pixelFomat.depth          = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_DEPTH));
			this.serverInfo.pixelFomat.bigEndianFlag  = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_BIG_ENDIAN_FLAG));
			this.serverInfo.pixelFomat.trueColorFrag  = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_TRUE_COLOR_FLAG));
			this.serverInfo.pixelFomat.redMax         = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_RED_MAX));
			this.serverInfo.pixelFomat.greenMax       = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_GREEN_MAX));
			this.serverInfo.pixelFomat.blueMax        = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_BLUE_MAX));
			this.serverInfo.pixelFomat.redShift       = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_RED_SHIFT));
			this.serverInfo.pixelFomat.greenShift     = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_GREEN_SHIFT));
			this.serverInfo.pixelFomat.blueShift      = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_BLUE_SHIFT));

			// The three padding bytes after the shift values are read and discarded so that the
			// next read lands on the four-byte name length.
			this.connector.Receive(BYTE_SIZE_PIXEL_FORMAT_PADDING);

			int length = Utility.ConvertToInt(this.connector.Receive(BYTE_SIZE_SERVER_INIT_NAME_LENGTH));

			// A negative value means the length field came in with its top bit set. It is rejected
			// here because the read loop below would otherwise take nothing and silently leave an
			// empty name.
			if (length < 0)
			{
				this.ErrorCode = 12;
				throw new InvalidDataException("Server name length is invalid.(" + length + ")");
			}

			// The name is read in pieces of at most 256 bytes. For example, a length of 600 is
			// read as 256, 256 and 88. If a read returns zero bytes the loop stops, so a short
			// stream gives a truncated name rather than an endless loop.
			using (MemoryStream nameStream = new MemoryStream())
			{
				int remaining = length;
				while (remaining > 0)
				{
					byte[] chunk = this.connector.Receive(Math.Min(remaining, BYTE_SIZE_SERVER_INIT_NAME_CHUNK));
					nameStream.Write(chunk, 0, chunk.Length);
					remaining -= chunk.Length;
					if (chunk.Length == 0)
					{
						break;
					}
				}
				this.serverInfo.name = Encoding.ASCII.GetString(nameStream.ToArray());
			}
			
		}

		/// <summary>
		/// Start to receive message from server.
		/// In Polling mode, this method requests general Framebuffer Update.
		/// </summary>
		/// <param name="updateRequest">Value of update request purpose.</param>
		private void StartReceiveServerMessage( string updateRequest )
		{
			this.connector.StartReceiveServerData();
			// With "off", a single incremental full-screen request is sent and no timer is
			// created. Any other value starts polling.
			if ( updateRequest != string.Empty && updateRequest == "off" )
			{
				this.FramebufferUpdateRequest(0, 0, 
					serverInfo.frameBufferWidth, serverInfo.frameBufferHeight, true);
				return;
			}
			TimerCallback timerCallback = new TimerCallback(FramebufferUpdateRequestPolling);
			// A due time of 0 makes the first request go out at once, then every PollingTime ms
			// (2000 by default).
			timer = new Timer(timerCallback, null, 0, this.PollingTime);

        }

		/// <summary>
		/// Regularly.
		/// Requests General Framebuffer update of whole screen data.
		/// </summary>
		/// <param name="obj"></param>
		private void FramebufferUpdateRequestPolling(Object obj)
		{
			try
			{
				this.FramebufferUpdateRequest(0, 0,
				serverInfo.frameBufferWidth, serverInfo.frameBufferHeight, true);
			}
			catch (Exception exp)
			{
				try
				{
					this.timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
					Logging.Exception(exp, System.Reflection.MethodBase.GetCurrentMethod().Name);
				}
				finally
				{
					// Setting the event here also releases a Close that is waiting on it.
					threadWaitingEvent.Set();
				}

				// Only the first failure across all clients sharing Utility's flag is rethrown. An
				// exception escaping a timer callback ends the process under .NET 4, while later
				// failures are only logged.
				lock (Utility.LockObject)
				{
					if (Utility.IsExceptoinRaised == false)
					{
						Utility.IsExceptoinRaised = true;
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Encrypts the specified bytes.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		private byte[] Encrypt(byte[] bytes, SymmetricAlgorithm key)
		{
			byte[] encText;
			using (MemoryStream stream = new MemoryStream())
			{
				using (CryptoStream crypStream = new CryptoStream(stream, key.CreateEncryptor(), CryptoStreamMode.Write))
				{
					crypStream.Write(bytes, 0, bytes.Length);
					crypStream.FlushFinalBlock();
					encText = stream.ToArray();

					crypStream.Close();
				}
				stream.Close();
			}

			return encText;
		}

		/// <summary>
		/// Creates a byte array newly.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		/// <param name="newSize">Byte array size to create newly.</param>
		/// <returns></returns>
		private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
		{
			byte[] newBytesArray = new byte[newSize];
			int newBytesArrayIndex;

			if (bytes.Length <= newSize)
			{
				for (int i = 0; i < bytes.Length; i++)
				{
					newBytesArray[i] = bytes[i];
				}
			}
			else
			{
				// An input longer than the target is folded in with XOR. For example, 10 bytes
				// into 8 puts bytes 8 and 9 into positions 0 and 1 by XOR, so no input byte is
				// dropped.
				newBytesArrayIndex = 0;
				for (int i = 0; i < bytes.Length; i++)
				{
					newBytesArray[newBytesArrayIndex++] ^= bytes[i];
					if (newBytesArrayIndex >= newBytesArray.Length)
					{
						newBytesArrayIndex = 0;
					}
				}
			}

			return newBytesArray;
		}

		/// <summary>
		/// Returns the subordinate of the byte array.
		/// </summary>
		/// <param name="fullBytes">The byte array.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		private byte[] GetSubBytes(byte[] fullBytes, int startIndex, int length)
		{
			byte[] subBytes = new byte[length];
			Buffer.BlockCopy(fullBytes, startIndex, subBytes, 0, length);
			return subBytes;
		}

		#region only this class

		// byte[] -> byte[]
		private static byte[] CreateResizedByteArray(int size, byte[] bytes)
		{
			byte[] newBytes = new byte[size];
			byte[] tempBytes = new byte[bytes.Length];
			Buffer.BlockCopy(bytes, 0, tempBytes, 0, bytes.Length);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(tempBytes);
			}
			Buffer.BlockCopy(tempBytes, tempBytes.Length - size, newBytes, 0, size);
			return newBytes;
		}
		// byte[][] -> byte[]
		private static byte[] JoinByteArray(int totalSize, params byte[][] byteArrays)
		{
			byte[] joinedByteArray = new byte[totalSize];
			int srcSize, srcBeginIndex = 0;
			foreach (byte[] src in byteArrays)
			{
				srcSize = src.Length;
				if (srcBeginIndex + srcSize > totalSize)
				{
					break;
				}
				Buffer.BlockCopy(src, 0, joinedByteArray, srcBeginIndex, srcSize);
				srcBeginIndex += srcSize;
			}
			return joinedByteArray;
		}
		#endregion
	}

}
