/*
 * Declares the delegate signatures and nested enums of MainWindow in one partial-class section. It
 * holds no logic, so any method passed as one of these delegates must match its signature exactly.
 */
namespace Viewer
{
	using System;
	using System.Collections.ObjectModel;
	using System.Windows;

	public sealed partial class MainWindow : Window, IDisposable
	{
		#region "Delegates"

		private delegate void DispConnectToSSGDelegate(Collection<SSC.SSC_UseGroupHistory> useGroupHistory);

		public delegate int GetMainWindowCountCallback();

		public delegate void GetOwnedWindows(MainWindow mw);

		private enum HistoryAction
		{
			Back,
			Forward
		}

		public delegate void JoystickErrorStatusCallback();

		/// <summary>
		/// Carries the three axis readings as separate ints and the button states as a collection
		/// of ints.
		/// </summary>
		public delegate void JoystickStatusCallback(int xAxis, int yAxis, int zAxis,
			Collection<int> buttonCollection);

		/// <summary>
		/// Public, unlike HistoryAction, so code outside MainWindow can refer to these values.
		/// </summary>
		public enum LayoutType
		{
			Layout,

			Sequence,

			Dynamic
		}

		private delegate void OpenLayoutClickDelegateHandler(MainWindow mw);

		private delegate void PerfPostDisconnectionActDelegate();

		public delegate void SetAcknowledgeEventStateDelegate(EventItem item);

		private delegate void SetCursorDelegate();

		public delegate void TimeLineLoadedDelegate(MainWindow mainWindow);

		private delegate void UpdateAudioUiDelegateHandler();

		public delegate void UpdateForSSLiteConnetionDelegate();

		#endregion
	}
}
