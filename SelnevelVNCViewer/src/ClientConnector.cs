/*
 * Reads RFB server messages from a TCP stream on a background worker and turns framebuffer updates
 * into FramebufferData items for a consumer thread. Receive and ReceiveLine start a BeginRead and
 * wait on receiveWaitingEvent, which the read callback sets. They then collect the bytes with
 * EndRead into receiveBufferList and return exact counts from its front. ReceiveFramebufferThread
 * loops ReceiveFramebuffer, which enqueues rectangles into imgDataQueue and releases
 * receiveSemaphore once per item for Dequeue. PixelFormatInfo must be set before
 * StartReceiveServerData, because the worker reads it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using VitZlib;

namespace Selnevel.VNCViewer
{
	/// <summary>
	/// Receiving message by wrong size may allways occures communication error.
	/// </summary>
	[Serializable()]
	class CommunicationEndException : Exception
	{
		public CommunicationEndException() : base() { }
	}

	/// <summary>
	/// Receive the data or send the date to client
	/// </summary>
	class ClientConnector
	{
		#region Fields

		TcpClient tcpClient;
		NetworkStream receiveStream;
		NetworkStream sendStream;
		/// <summary>
		/// Counts items in imgDataQueue: each enqueue is followed by one Release and each Dequeue
		/// takes one count, so Dequeue blocks while nothing is queued.
		/// </summary>
		Semaphore receiveSemaphore;
		Queue sendDataQueue;
		Queue imgDataQueue;
		BackgroundWorker receiveWorker;
		/// <summary>
		/// Set when the worker body exits by any path; Close waits on it so the streams are closed
		/// only after the worker has left its read loop.
		/// </summary>
		ManualResetEvent threadWaitingEvent;
		byte[] receiveBufferBytes;
		/// <summary>
		/// Bytes read from the network but not yet returned; both receive methods take from its
		/// front, so surplus from one read serves later calls in arrival order.
		/// </summary>
		List<byte> receiveBufferList;
		AutoResetEvent receiveWaitingEvent;
		VitZlibClass vitzlib;
		Z_stream z_stream;
		/// <summary>
		/// False until the first zlib rectangle initialises the inflate state in z_stream; later
		/// zlib rectangles reuse that state, which is reset after each one.
		/// </summary>
		bool decompStreamInited;
		byte[] rfbzlibheaderBytes;

		#region constants

		const int BYTE_SIZE_CLIENT_INIT_SHARED_FLAG = 1;
		const int BYTE_SIZE_SERVER_MESSAGE_TYPE = 1;

		/* server message type */
		const int SERVER_MESSAGE_TYPE_FRAMEBUFFER_UPDATE = 0;
		const int SERVER_MESSAGE_TYPE_SET_COLOR_MAP_ENTRIES = 1;
		const int SERVER_MESSAGE_TYPE_BELL = 2;
		const int SERVER_MESSAGE_TYPE_SERVER_CUT_TEXT = 3;

		const int BYTE_SIZE_FRAMEBUFFER_UPDATE_PADDING = 1;
		const int BYTE_SIZE_FRAMEBUFFER_UPDATE_NUMBER_OF_RECT = 2;
		const int BYTE_SIZE_FRAMEBUFFER_UPDATE_X_POSITION = 2;
		const int BYTE_SIZE_FRAMEBUFFER_UPDATE_Y_POSITION = 2;
		const int BYTE_SIZE_FRAMEBUFFER_UPDATE_WIDTH = 2;
		const int BYTE_SIZE_FRAMEBUFFER_UPDATE_HEIGHT = 2;
		const int BYTE_SIZE_FRAMEBUFFER_UPDATE_ENCODING_TYPE = 4;

		const int BYTE_SIZE_SET_COLOR_MAP_ENTRIES_PADDING = 1;
		const int BYTE_SIZE_SET_COLOR_MAP_ENTRIES_FIRST_COLOR = 2;
		const int BYTE_SIZE_SET_COLOR_MAP_ENTRIES_NUMBER_OF_COLOR = 2;
		const int BYTE_SIZE_SET_COLOR_MAP_ENTRIES_RED = 2;
		const int BYTE_SIZE_SET_COLOR_MAP_ENTRIES_GREEN = 2;
		const int BYTE_SIZE_SET_COLOR_MAP_ENTRIES_BLUE = 2;

		const int BYTE_SIZE_SERVER_CUT_TEXT_PADDING = 3;
		const int BYTE_SIZE_SERVER_CUT_TEXT_LENGTH = 4;

		/* encoding id */
		const int ENCODE_RAW = 0;
		const int ENCODE_ZLIB = 6;

		/* zlib */
		const int BYTE_SIZE_RFB_ZLIB_HEADER = 4;

		/* definitions by zlib(FYI:zlib.h) */
		const int Z_BINARY = 0;
		const int Z_SYNC_FLUSH = 2;
		const int Z_OK = 0;
		const int Z_STREAM_END = 1;
		#endregion

		#endregion

		#region Property

		internal bool ShowInterlace { get; set; }
		internal int Timeout { get; set; }
		internal int ReceiveBufferSize
		{
			set
			{
				receiveBufferBytes = new byte[value];
			}
			get
			{
				return receiveBufferBytes.Length;
			}
		}
		internal int ReceiveWaitTime { get; set; }
		internal VNCClient.PixelFormatInfo PixelFormatInfo { get; set; }

		#endregion

		#region methods

		internal ClientConnector(TcpClient tcp)
		{
			this.threadWaitingEvent = new ManualResetEvent(false); 
			this.tcpClient = tcp;
			this.receiveStream = tcp.GetStream();
			
			// prepare receive worker
			this.receiveWorker = new BackgroundWorker();
			this.receiveWorker.WorkerSupportsCancellation = true;
			this.receiveWorker.DoWork += new DoWorkEventHandler(this.ReceiveFramebufferThread);
			this.receiveWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.receiveWorker_RunWorkerCompleted);

			this.receiveSemaphore = new Semaphore(0, int.MaxValue);
			this.sendDataQueue = Queue.Synchronized(new Queue());
			this.sendStream = tcp.GetStream();
			this.imgDataQueue = Queue.Synchronized(new Queue());

			this.receiveBufferBytes = new byte[Utility.DEFAULT_RECEIVE_BUFFER_SIZE];
			receiveBufferList = new List<byte>();
			receiveWaitingEvent = new AutoResetEvent(false);
			ShowInterlace = false;
			Timeout = Utility.DEFAULT_RECEIVE_TIMEOUT;

			vitzlib = new VitZlibClass();
			z_stream = new Z_stream();
			rfbzlibheaderBytes = new byte[BYTE_SIZE_RFB_ZLIB_HEADER];
		}

		/// <summary>
		/// Enqueues the bytes, then dequeues and writes at most one array synchronously on the
		/// caller's thread before returning.
		/// </summary>
		internal void Send(byte[] sendBytes)
		{
			this.sendDataQueue.Enqueue(sendBytes);
			SendInternal();
		}

		internal byte[] Receive(int count)
		{
			return Receive(count, Timeout); 
		}

		/// <summary>
		/// Returns exactly count bytes, reading more chunks until the buffered list holds enough.
		/// timeout is in milliseconds for the whole call, measured from entry, and Timeout.Infinite
		/// disables it. Throws ApplicationException on timeout and CommunicationEndException once
		/// the worker is cancelled, so a returned array is never null.
		/// </summary>
		internal byte[] Receive(int count, int timeout)
		{
			bool isTimeout = false;
			byte[] retBytes = null;
			// measure the time to check timeout
			int startTime = Environment.TickCount;
			while (!receiveWorker.CancellationPending)
			{
				if (count <= receiveBufferList.Count)
				{
					retBytes = new byte[count];
					receiveBufferList.CopyTo(0, retBytes, 0, count);
					receiveBufferList.RemoveRange(0, count);
					break;
				}

				// The budget shrinks across iterations: with a 10000 ms timeout and 7000 ms
				// already spent, the next wait is limited to 3000 ms.
				int leaveTime = timeout - (Environment.TickCount - startTime);
				if ((timeout != System.Threading.Timeout.Infinite) && (leaveTime <= 0))
				{
					isTimeout = true;
					break;
				}

				// The callback only sets receiveWaitingEvent; the bytes are collected by EndRead
				// inside AddReceiveBuffer on this thread.
				IAsyncResult iAsyncResult = receiveStream.BeginRead(receiveBufferBytes, 0, receiveBufferBytes.Length, ReceiveStreamReadCallBack, null);
				if (timeout == System.Threading.Timeout.Infinite)
				{
					receiveWaitingEvent.WaitOne();
				}
				else
				{
					if (!receiveWaitingEvent.WaitOne(leaveTime, false))
					{
						Logging.DebugFormat("Timeout occurred by WaitOne({0}).", MethodBase.GetCurrentMethod().Name, leaveTime);
						isTimeout = true;
						break;
					}
				}
				// Close sets receiveWaitingEvent after requesting cancellation, so this wake may
				// carry no data; leaving here skips EndRead on that read.
				if (receiveWorker.CancellationPending)
				{
					Logging.Debug("ReceiveWorker was canceled.", MethodBase.GetCurrentMethod().Name);
					break;
				}
				AddReceiveBuffer(iAsyncResult);
				Thread.Sleep(ReceiveWaitTime);
			}
			if (isTimeout)
			{
				Logging.DebugFormat("Client Connected:{0}", System.Reflection.MethodBase.GetCurrentMethod().Name, tcpClient.Connected);
				throw new ApplicationException("Timeout occurred.");
			}
			if (receiveWorker.CancellationPending)
			{
				throw new CommunicationEndException();
			}
			return retBytes;
		}

		/// <summary>
		/// Returns whole lines: at least lineCount bytes, rounded down to a multiple of lineCount
		/// and capped at maxCount. It waits without any timeout and throws
		/// CommunicationEndException once the worker is cancelled.
		/// </summary>
		internal byte[] ReceiveLine(int lineCount, int maxCount)
		{
			byte[] retBytes = null;
			while (!receiveWorker.CancellationPending)
			{
				int retBytesLen = receiveBufferList.Count;
				if (lineCount <= retBytesLen)
				{
					if (maxCount <= retBytesLen)
					{
						retBytesLen = maxCount;
					}
					else
					{
						// With lineCount 400, maxCount 20000 and 1000 bytes buffered, this yields
						// 800 bytes and leaves 200 in the list for the next call.
						retBytesLen = (retBytesLen / lineCount) * lineCount;
					}
					retBytes = new byte[retBytesLen];
					receiveBufferList.CopyTo(0, retBytes, 0, retBytesLen);
					receiveBufferList.RemoveRange(0, retBytesLen);
					break;
				}
				IAsyncResult iAsyncResult = receiveStream.BeginRead(receiveBufferBytes, 0, receiveBufferBytes.Length, ReceiveStreamReadCallBack, null);
				receiveWaitingEvent.WaitOne();
				if (receiveWorker.CancellationPending)
				{
					Logging.Debug("ReceiveWorker was canceled.", MethodBase.GetCurrentMethod().Name);
					break;
				}
				AddReceiveBuffer(iAsyncResult);
				Thread.Sleep(ReceiveWaitTime);
			}
			if (receiveWorker.CancellationPending)
			{
				throw new CommunicationEndException();
			}
			return retBytes;
		}

		internal void StartReceiveServerData()
		{
			if (receiveWorker != null)
			{
				receiveWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Blocks until a count is released; returns null when the release came from Close with
		/// nothing queued.
		/// </summary>
		internal FramebufferData Dequeue()
		{
			FramebufferData retFbData = null;
			receiveSemaphore.WaitOne();
			if (0 < imgDataQueue.Count)
			{
				retFbData = imgDataQueue.Dequeue() as FramebufferData;
			}
			return retFbData;
		}

		/// <summary>
		/// Cancellation is requested first and the read wait is signalled so a blocked Receive or
		/// ReceiveLine notices it; the worker's exit is then awaited before the streams close. The
		/// extra Release wakes a consumer blocked in Dequeue.
		/// </summary>
		internal void Close()
		{
			if (receiveWorker.IsBusy)
			{
				receiveWorker.CancelAsync();
				receiveWaitingEvent.Set();
				threadWaitingEvent.WaitOne();
			}
			receiveSemaphore.Release();
			receiveStream.Close();
			sendStream.Close();
			receiveSemaphore.Close();
		}

		private void SendInternal()
		{
			if (0 < sendDataQueue.Count)
			{
				byte[] sendBytes = sendDataQueue.Dequeue() as byte[];
				if (sendBytes != null)
				{
					sendStream.Write(sendBytes, 0, sendBytes.Length);
				}
			}
		}

		private void ReceiveStreamReadCallBack(IAsyncResult ar)
		{
			receiveWaitingEvent.Set();
		}

		/// <summary>
		/// Finishes the pending read and appends only the bytes actually received; a zero-length
		/// read means the peer closed the connection and ends the worker through
		/// CommunicationEndException.
		/// </summary>
		private void AddReceiveBuffer(IAsyncResult ar)
		{
			int receiveLength = receiveStream.EndRead(ar);
			if (receiveLength == 0)
			{
				throw new CommunicationEndException();
			}
			byte[] receiveBytes = new byte[receiveLength];
			Buffer.BlockCopy(receiveBufferBytes, 0, receiveBytes, 0, receiveLength);
			receiveBufferList.AddRange(receiveBytes);
		}

		private void ReceiveFramebufferThread(object sender, DoWorkEventArgs e)
		{
			try
			{
				// Bytes per pixel from the negotiated format, e.g. 32 bits gives 4; this value
				// sizes every raw and zlib rectangle below.
				int pixelFomatBytePerPixel = PixelFormatInfo.bitsPerPixel / Utility.PIXEL_FORMAT_BITS_PER_PIXEL_8;
				Logging.DebugFormat("Pixel Formt:{0} byte/pixel", System.Reflection.MethodBase.GetCurrentMethod().Name, pixelFomatBytePerPixel);
				while (!receiveWorker.CancellationPending)
				{
					ReceiveFramebuffer(pixelFomatBytePerPixel);
				}
			}
			catch (CommunicationEndException)
			{
				Logging.Debug("Thread Terminating", MethodBase.GetCurrentMethod().Name);
			}
			catch (Exception ex)
			{
				// Requests cancellation so nothing keeps reading, then rethrows so
				// RunWorkerCompleted receives the exception in e.Error.
				receiveWorker.CancelAsync();
				Logging.Exception(ex, MethodBase.GetCurrentMethod().Name);
				throw;
			}
			finally
			{
				threadWaitingEvent.Set();
			}
		}

		/// <summary>
		/// Rethrows a worker error only while Utility.IsExceptoinRaised is false, setting it under
		/// Utility.LockObject first, so only the first such error is raised from here.
		/// </summary>
		private void receiveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				lock (Utility.LockObject)
				{
					if (!Utility.IsExceptoinRaised)
					{
						Utility.IsExceptoinRaised = true;
						throw e.Error;
					}
				}
			}
		}

		private void ReceiveFramebuffer(int bytePerPixel)
		{
			// The message type waits with no timeout because the server may send nothing for a
			// while; every later field uses the Timeout property.
			int messageType = Utility.ConvertToInt(Receive(BYTE_SIZE_SERVER_MESSAGE_TYPE, System.Threading.Timeout.Infinite));
			switch (messageType)
			{
				case SERVER_MESSAGE_TYPE_FRAMEBUFFER_UPDATE:
					Receive(BYTE_SIZE_FRAMEBUFFER_UPDATE_PADDING);
					byte[] bytes = Receive(BYTE_SIZE_FRAMEBUFFER_UPDATE_NUMBER_OF_RECT);
					int numberOfRect = Utility.ConvertToInt(bytes);
					// Entries for encodings other than raw and zlib stay an empty Rectangle, whose
					// zero width makes the second loop skip them.
					Rectangle[] rectangles = new Rectangle[numberOfRect];
					int x, y, width, height;
					int[] encodeIds = new int[numberOfRect];
					for (int i = 0; i < numberOfRect; i++)
					{
						bytes = Receive(BYTE_SIZE_FRAMEBUFFER_UPDATE_X_POSITION);
						x = Utility.ConvertToInt(bytes);
						bytes = Receive(BYTE_SIZE_FRAMEBUFFER_UPDATE_Y_POSITION);
						y = Utility.ConvertToInt(bytes);
						bytes = Receive(BYTE_SIZE_FRAMEBUFFER_UPDATE_WIDTH);
						width = Utility.ConvertToInt(bytes);
						bytes = Receive(BYTE_SIZE_FRAMEBUFFER_UPDATE_HEIGHT);
						height = Utility.ConvertToInt(bytes);
						bytes = Receive(BYTE_SIZE_FRAMEBUFFER_UPDATE_ENCODING_TYPE);
						encodeIds[i] = Utility.ConvertToInt(bytes);
						if ((encodeIds[i] == ENCODE_RAW) || (encodeIds[i] == ENCODE_ZLIB))
						{
							rectangles[i] = new Rectangle(x, y, width, height);
						}
					}

					byte[] imgBuffer = null;
					for (int i = 0; i < rectangles.Length; i++)
					{
						if (0 < rectangles[i].Width)
						{
							if (0 < rectangles[i].Height)
							{
								/* overdraw partial */
								if (ShowInterlace && encodeIds[i] == ENCODE_RAW)
								{
									/* interlace mode */
									/* receive as line */
									int lineBytesCount = rectangles[i].Width * bytePerPixel;
									int size = lineBytesCount * rectangles[i].Height;
									int receivedHeight = 0;
									while (receivedHeight < rectangles[i].Height)
									{
										// The second argument is the bytes still missing for this
										// rectangle: for width 100, 4 bytes per pixel and height
										// 50, lineBytesCount is 400 and size 20000, so after 30
										// rows the cap is 8000 bytes, or 20 rows.
										imgBuffer = ReceiveLine(lineBytesCount, size - (rectangles[i].Width * receivedHeight * bytePerPixel));
										int receiveLines = imgBuffer.Length / lineBytesCount;
										// Each chunk becomes its own item whose Y is offset by the
										// rows already delivered, so the consumer can draw a
										// rectangle in parts as they arrive.
										FramebufferData lineImgData = new FramebufferData(new Rectangle(rectangles[i].X, rectangles[i].Y + receivedHeight, rectangles[i].Width, receiveLines), imgBuffer);
										receivedHeight += receiveLines;
										imgDataQueue.Enqueue(lineImgData);
										receiveSemaphore.Release();
									}
									Logging.DebugFormat("Receive Image:{0} * {1} (interlace)", MethodBase.GetCurrentMethod().Name, rectangles[i].Width, rectangles[i].Height);
								}
								else
								{
									/* non-interlace mode */
									int size = rectangles[i].Width * rectangles[i].Height * bytePerPixel;
									if (encodeIds[i] == ENCODE_RAW)
									{
										imgBuffer = Receive(size);
									}
									else if (encodeIds[i] == ENCODE_ZLIB)
									{
										// A zlib rectangle carries a four-byte big-endian length,
										// then that many compressed bytes.
										rfbzlibheaderBytes = Receive(BYTE_SIZE_RFB_ZLIB_HEADER);
										int compData_length = Utility.ConvertToInt(rfbzlibheaderBytes);
										byte[] compBytes = Receive(compData_length);
										byte[] decompBytes = new byte[size];
										z_stream.next_in = compBytes;
										z_stream.avail_in = (uint)compData_length;
										z_stream.next_out = decompBytes;
										z_stream.avail_out = (uint)size;
										z_stream.data_type = Z_BINARY;
										if (!decompStreamInited)
										{
											z_stream.total_in = 0;
											z_stream.total_out = 0;
											int result = vitzlib.unLZCzipInit_CS(ref z_stream);
											if (result != Z_OK)
											{
												Logging.DebugFormat("zlib inflateInit error:{0}", MethodBase.GetCurrentMethod().Name, result);
												throw new ApplicationException(string.Format("zlib inflateInit error.({0})", result));
											}
											decompStreamInited = true;
										}
										// Inflates with Z_SYNC_FLUSH; both Z_OK and Z_STREAM_END
										// are accepted, and any other result ends the worker
										// through the thrown exception.
										int res = vitzlib.unLZCzip_CS(ref z_stream, Z_SYNC_FLUSH);
										if ((res != Z_OK) && (res != Z_STREAM_END))
										{
											Logging.DebugFormat("zlib inflate error:{0}", MethodBase.GetCurrentMethod().Name, res);
											throw new ApplicationException(string.Format("zlib inflate error.({0})", res));
										}
										imgBuffer = z_stream.next_out;
										// The stream state is reset after every zlib rectangle; a
										// reset failure is only logged, and the rectangle is still
										// queued.
										res = vitzlib.unLZCzipReset_CS(ref z_stream);
										if (res != Z_OK)
										{
											Logging.DebugFormat("zlib inflateReset error:{0}", MethodBase.GetCurrentMethod().Name, res);
										}
									}
									Logging.DebugFormat("Receive Image:{0} * {1} (non-interlace)", MethodBase.GetCurrentMethod().Name, rectangles[i].Width, rectangles[i].Height);

									FramebufferData imgData = new FramebufferData(rectangles[i], imgBuffer);
									imgDataQueue.Enqueue(imgData);
									receiveSemaphore.Release();
								}
							}
						}
					}
					break;

				// Colour map entries are read field by field, six bytes per colour, so the stream
				// stays aligned on the next message; the values are then discarded.
				case SERVER_MESSAGE_TYPE_SET_COLOR_MAP_ENTRIES:

					VNCClient.ColorMapEntries colorMapEntries = new VNCClient.ColorMapEntries();
					Receive(BYTE_SIZE_SET_COLOR_MAP_ENTRIES_PADDING);
					colorMapEntries.firstColor = Utility.ConvertToInt(Receive(BYTE_SIZE_SET_COLOR_MAP_ENTRIES_FIRST_COLOR));
					colorMapEntries.colorLength = Utility.ConvertToInt(Receive(BYTE_SIZE_SET_COLOR_MAP_ENTRIES_NUMBER_OF_COLOR));
					List<int[]> rgbColorArray = new List<int[]>(colorMapEntries.colorLength);

					for (int i = 0; i < colorMapEntries.colorLength; i++)
					{
						int[] iArray = new int[3];
						iArray[0] = Utility.ConvertToInt(Receive(BYTE_SIZE_SET_COLOR_MAP_ENTRIES_RED));
						iArray[1] = Utility.ConvertToInt(Receive(BYTE_SIZE_SET_COLOR_MAP_ENTRIES_GREEN));
						iArray[2] = Utility.ConvertToInt(Receive(BYTE_SIZE_SET_COLOR_MAP_ENTRIES_BLUE));
						rgbColorArray.Add(iArray);
					}

					// we don't use these data
					break;

				case SERVER_MESSAGE_TYPE_BELL:
					// do nothing for now
					break;

				case SERVER_MESSAGE_TYPE_SERVER_CUT_TEXT:
					// Cut text is read only to move past it: padding, a length, then that many
					// bytes.
					Receive(BYTE_SIZE_SERVER_CUT_TEXT_PADDING);
					int textLength = Utility.ConvertToInt(Receive(BYTE_SIZE_SERVER_CUT_TEXT_LENGTH));
					Receive(textLength);
					break;

				default:
					// An unknown type throws, and the general catch in ReceiveFramebufferThread
					// logs it and cancels the worker.
					throw new ArgumentException(string.Format("Message type is invalid.({0})", messageType));
			}

		}

		#endregion
	}
}
