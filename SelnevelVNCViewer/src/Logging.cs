using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Selnevel.VNCViewer
{
	/// <summary>
    /// For debug mode
    /// Default setting: DateTime format is "G".
	/// </summary>
	public static class Logging
	{
		#region Constants

		private const string DATE_FORMAT_DEFAULT = "G";

		#endregion

		#region Fields

		private static FileStream fStream;
		private static StreamWriter sWriter;
		private static TextWriter tWriter;
		private static string dateFormat;
		private static bool isInitialized;
		private static LogLevel logLevel;

		#endregion

		#region Property

		public static LogLevel Level
		{
			set 
			{
				logLevel = value;
			}
			get 
			{
				return logLevel;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize the logging.
		/// </summary>
		/// <param name="filePath">log file path.</param>
		public static void Init(string filePath)
		{
			Init(filePath, DATE_FORMAT_DEFAULT);
		}

		/// <summary>
		/// Initialize the logging.
		/// </summary>
		/// <param name="filePath">log file path.</param>
		/// <param name="format">format for DateTime.</param>
		public static void Init(string filePath, string format)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				// do nothing
				return;
			}
			logLevel = LogLevel.NONE;
			isInitialized = false;
			try
			{
				DateTime.Now.ToString(format);
				dateFormat = format;
			}
			catch (FormatException)
			{
				dateFormat = DATE_FORMAT_DEFAULT;
			}

			string absLogFilePath = null;
			if (Path.IsPathRooted(filePath))
			{
				absLogFilePath = filePath;
			}
			else
			{
				absLogFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
			}
			try
			{
				string absLogDirPath = Path.GetDirectoryName(absLogFilePath);
				if (!Directory.Exists(absLogDirPath))
				{
					Directory.CreateDirectory(absLogDirPath);
				}

				fStream = new FileStream(absLogFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
				sWriter = new StreamWriter(fStream);
				sWriter.AutoFlush = true;
				tWriter = TextWriter.Synchronized(sWriter);
				isInitialized = true;
			}
			catch
			{
				// do nothing
			}
		}

		/// <summary>
		/// Print the debug logging.
		/// </summary>
		/// <param name="value">log value</param>
		/// <param name="method">method name</param>
		public static void Debug(string value, string method)
		{
			WriteLog(LogLevel.DEBUG, method, value);
		}

		/// <summary>
		/// Overload method of Logging.Debug.
		/// </summary>
		/// <param name="format">log value with format</param>
		/// <param name="method">method name</param>
		/// <param name="arg">arguments</param>
		public static void DebugFormat(string format, string method, params object[] arg)
		{
			WriteLog(LogLevel.DEBUG, method, string.Format(format, arg));
		}

		/// <summary>
		/// Print the infomation logging.
		/// </summary>
		/// <param name="value">log value</param>
		/// <param name="method">method name</param>
		public static void Info(string value, string method)
		{
			WriteLog(LogLevel.INFO, method, value);
		}

		/// <summary>
		/// Overload method of Logging.Info.
		/// </summary>
		/// <param name="format">log value with format</param>
		/// <param name="method">method name</param>
		/// <param name="arg">arguments</param>
		public static void InfoFormat(string format, string method, params object[] arg)
		{
			WriteLog(LogLevel.INFO, method, string.Format(format, arg));
		}

		/// <summary>
		/// Print the warning logging.
		/// </summary>
		/// <param name="value">log value</param>
		/// <param name="method">method name</param>
		public static void Warn(string value, string method)
		{
			WriteLog(LogLevel.WARN, method, value);
		}

		/// <summary>
		/// Overload method of Logging.Warn.
		/// </summary>
		/// <param name="format">log value with format</param>
		/// <param name="method">method name</param>
		/// <param name="arg">arguments</param>
		public static void WarnFormat(string format, string method, params object[] arg)
		{
			WriteLog(LogLevel.WARN, method, string.Format(format, arg));
		}

		/// <summary>
		/// Print the error logging.
		/// </summary>
		/// <param name="value">log value</param>
		/// <param name="method">method name</param>
		public static void Error(string value, string method)
		{
			WriteLog(LogLevel.ERROR, method, value);
		}

		/// <summary>
		/// Overload method of Logging.Error.
		/// </summary>
		/// <param name="format">log value with format</param>
		/// <param name="method">method name</param>
		/// <param name="arg">arguments</param>
		public static void ErrorFormat(string format, string method, params object[] arg)
		{
			WriteLog(LogLevel.ERROR, method, string.Format(format, arg));
		}

		/// <summary>
		/// Dispose loging.
		/// </summary>
		public static void Dispose()
		{
			isInitialized = false;
			if (tWriter != null)
			{
				tWriter.Close();
			}
			if (sWriter != null)
			{
				sWriter.Close();
			}
			if (fStream != null)
			{
				fStream.Close();
			}
		}

        /// <summary>
        /// This method prints log about Exception recursively.
        /// </summary>
        /// <param name="exc">Log target exception</param>
        /// <param name="method">method name(can be specified with MethodBase#GetCurrentMethod)</param>
        public static void Exception(Exception exc, string method)
        {
            Logging.Error("--- START ---", MethodBase.GetCurrentMethod().Name);
            for (Exception e = exc; e != null; e = e.InnerException)
            {
                Logging.Error(e.Message, method);
                Logging.Error(e.StackTrace, method);
            }
            Logging.Error("--- END -----", MethodBase.GetCurrentMethod().Name);
        }

		/// <summary>
		/// Write the log message with log level.
		/// </summary>
		/// <param name="level">Log Level</param>
		/// <param name="methodName">method name</param>
		/// <param name="value">Log message</param>
		private static void WriteLog(LogLevel level, string methodName, string value)
		{
			if (!isInitialized)
			{
				return;
			}
			if (logLevel <= level)
			{
				string date = DateTime.Now.ToString(dateFormat);
				tWriter.WriteLine("{0}[{1}] {2} - {3}",
					 date, Thread.CurrentThread.ManagedThreadId, level.ToString(), methodName);
				tWriter.WriteLine(value);
			}
		}
		#endregion

		#region Enum
		/// <summary>
        /// Define the log level
		/// </summary>
		public enum LogLevel : int
		{
			/// <summary>
			/// Set all log
			/// </summary>
			All = 0,
			/// <summary>
			/// Debug Log
			/// </summary>
			DEBUG = 1,
			/// <summary>
			/// Info Log
			/// </summary>
			INFO = 2,
			/// <summary>
			/// Warn Log
			/// </summary>
			WARN = 3,
			/// <summary>
			/// Error Log
			/// </summary>
			ERROR = 4,
			/// <summary>
			/// No Log
			/// </summary>
			NONE = 5
		}
		#endregion
	}
}
