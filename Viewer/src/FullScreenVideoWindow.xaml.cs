using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;

namespace Viewer
{
	public sealed partial class FullScreenVideoWindow : Window
	{
		/// <summary>
		/// Tells RemoveMenu that its item argument is a zero-based position, not a command id.
		/// </summary>
		private const int MF_BYPOSITION = 0x400;

		private EVT.EventPriority m_currentEventPriority;
		private double m_screenWidth;			// 스크린 폭
		private double m_screenHeight;			// 스크린 높이
		private double m_screenInvAspectRatio;	// 스크린의 '높이/폭' 비
		private bool m_isPriorityBarVisible;	// 프라이어리티 바 가시성 정보

		private VideoWindowFrameworkElement m_videoWindow;

		public FullScreenVideoWindow(VideoWindowFrameworkElement videoWindow)
		{
			InitializeComponent();

			// 프라이어리티 바 초기화
			m_currentEventPriority = EVT.EventPriority.Invalid;
			EventPriorityBrushConverter converter = new EventPriorityBrushConverter();
			// The bar starts visible with the brush for EventPriority.Invalid, so the first
			// FlashEventPriority call hides it.
			Brush brush = converter.ConvertFrom(null, null, m_currentEventPriority) as System.Windows.Media.Brush;
			controlRectangleEventPriorityBar.Fill = brush;
			controlRectangleEventPriorityBar.Opacity = 1; //Just As Regular, EventPriority.Invalid
			m_isPriorityBarVisible = true;
			m_screenWidth = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point()).Width;
			m_screenHeight = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point()).Height;
			m_screenInvAspectRatio = m_screenHeight / m_screenWidth;
			// Rounded to five places so the equality test in UpdateImage can match, e.g. 1080/1920
			// = 0.5625.
			m_screenInvAspectRatio = System.Math.Round( m_screenInvAspectRatio, 5);

			m_videoWindow = videoWindow;

		}
		/// <summary>
		/// 좌클릭 메뉴 중 '전체 화면 모드 벗어나기' 항목 클릭시 처리자
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnReturnToNormalModeClick(object sender, RoutedEventArgs e)
		{
			m_videoWindow.CloseFullScreenVideoWindow();
		}

		/// <summary>
		/// 키 입력 처리자
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			switch (e.Key)
			{
				case System.Windows.Input.Key.Escape:
				case System.Windows.Input.Key.I:
					m_videoWindow.CloseFullScreenVideoWindow();
					break;	// '벗어나기'
				default:
					break;
			}
		}

		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			// The interop handle is nonzero only once the window's source exists, which is true by
			// Loaded.
			IntPtr windowHandle = new WindowInteropHelper(this).Handle;
			RemoveSystemMenu(windowHandle);
		}
		private void OnWindowDeactivated(object sender, System.EventArgs e)
		{
			ViewerUIUtilities.CancelPTZControlOfSelectedVW(ViewerUIUtilities.GetCurMainWindow());

		}

		private void RemoveSystemMenu(IntPtr window)
		{
			IntPtr systemMenu = NativeMethods.GetSystemMenu(window, false);
			System.IntPtr count = NativeMethods.GetMenuItemCount(systemMenu);
			// Removes positions from the last down to 0, so the positions not yet removed stay
			// valid. For example, 7 items are removed at positions 6, 5 and so on down to 0.
			for (int i = 1; i <= count.ToInt32(); i++)
			{
				NativeMethods.RemoveMenu(systemMenu, count.ToInt32() - i, MF_BYPOSITION);
			}
			NativeMethods.DrawMenuBar(window);
		}

		public void UpdateImage(ImageSource src)
		{
			controlImageVideo.Source = src;
		}

		/// <summary>
		/// Bar sizes are fractions of the image size. Image plus bars fill the screen along the
		/// tighter axis, the bars become margins, and the image shrinks by 1/(1 + both bars).
		/// </summary>
		public void UpdateImage(ImageSource src, double vwInvAspectRatio, UI.RelativeBlackBarDimension relativeBBDimension)
		{
			controlImageVideo.Source = src;
			double adjWidth = m_screenWidth;
			double adjHeight = m_screenHeight;
			double adjLeft = 0;
			double adjTop = 0;
			double adjRight = 0;
			double adjBottom = 0;
			double adjSumOfBBDimension = 1.0;//기본 Value of OpenGL Mode

			//blackBar 없는 각각의 VW의 invAspectRatio 보다 스크린의 invAspectRatio가 클수록 가로 꽉 채우고 세로로는 BB추가/ invAspectRatio가 작으면 세로로 채우고 가로로 BB추가			
			if (vwInvAspectRatio > m_screenInvAspectRatio)
			{
				//Adjust BlackBar
				adjSumOfBBDimension += (relativeBBDimension.Top + relativeBBDimension.Bottom);
				// Example: on a 1920x1080 screen (0.5625) with a ratio of 0.75 and top = bottom =
				// 0.1, the sum is 1.2 and the width is 1080/0.75 = 1440. The margins are 90 each
				// and the height is 900, so 90 + 900 + 90 = 1080.
				adjWidth = m_screenHeight / vwInvAspectRatio;

				adjTop = relativeBBDimension.Top / adjSumOfBBDimension * m_screenHeight;
				adjBottom = relativeBBDimension.Bottom / adjSumOfBBDimension * m_screenHeight;
				adjHeight *= (1.0 / adjSumOfBBDimension);
			}

			if (vwInvAspectRatio < m_screenInvAspectRatio)
			{
				//Adjust BlackBar
				adjSumOfBBDimension += (relativeBBDimension.Left + relativeBBDimension.Right);
				// For a relatively wider video the full width is used and Left and Right become
				// side margins. For example, a ratio of 0.5 with no bars gives 1920x960.
				adjHeight = m_screenWidth * vwInvAspectRatio;

				adjLeft = relativeBBDimension.Left / adjSumOfBBDimension * m_screenWidth;
				adjRight = relativeBBDimension.Right / adjSumOfBBDimension * m_screenWidth;
				adjWidth *= (1.0 / adjSumOfBBDimension);
			}

			// With equal ratios, side bars take precedence over top and bottom bars. With no bars
			// the image keeps the full screen size.
			if (vwInvAspectRatio == m_screenInvAspectRatio)
			{
				if (relativeBBDimension.Left > 0 || relativeBBDimension.Right > 0)
				{
					adjSumOfBBDimension += (relativeBBDimension.Left + relativeBBDimension.Right);
					adjHeight = m_screenWidth * vwInvAspectRatio;

					adjLeft = relativeBBDimension.Left / adjSumOfBBDimension * m_screenWidth;
					adjRight = relativeBBDimension.Right / adjSumOfBBDimension * m_screenWidth;
					adjWidth *= (1.0 / adjSumOfBBDimension);
				}
				else if (relativeBBDimension.Top > 0 || relativeBBDimension.Bottom > 0)
				{
					adjSumOfBBDimension += (relativeBBDimension.Top + relativeBBDimension.Bottom);
					adjWidth = m_screenHeight / vwInvAspectRatio;

					adjTop = relativeBBDimension.Top / adjSumOfBBDimension * m_screenHeight;
					adjBottom = relativeBBDimension.Bottom / adjSumOfBBDimension * m_screenHeight;
					adjHeight *= (1.0 / adjSumOfBBDimension);
				}
				else
				{
					//Already Fit to screen.
				}
			}
			// Margins are always rewritten, so bars from an earlier call do not linger. The
			// one-argument UpdateImage leaves margin and size unchanged.
			Thickness controlMargin = new Thickness(adjLeft, adjTop, adjRight, adjBottom);
			controlImageVideo.Margin = controlMargin;
			controlImageVideo.Width = adjWidth;
			controlImageVideo.Height = adjHeight;
		}

		/// <summary>
		/// Each call toggles the opacity between 1 and 0, so repeated calls make the bar blink. The
		/// brush is rebuilt only when the priority changes.
		/// </summary>
		public void FlashEventPriority(EVT.EventPriority priority)
		{
			if (priority != m_currentEventPriority)
			{
				m_currentEventPriority = priority;

				EventPriorityBrushConverter converter = new EventPriorityBrushConverter();
				Brush brush = converter.ConvertFrom(null, null, m_currentEventPriority) as System.Windows.Media.Brush;
				controlRectangleEventPriorityBar.Fill = brush;
			}

			if (!m_isPriorityBarVisible)
			{
				// 프라이어리티 바 가시화
				controlRectangleEventPriorityBar.Opacity = 1;
				m_isPriorityBarVisible = true;
			}
			else
			{
				// 프라이어리티 바 감춤
				controlRectangleEventPriorityBar.Opacity = 0;
				m_isPriorityBarVisible = false;
			}
		}

		/// <summary>
		/// Sets visibility directly, which also decides what the next FlashEventPriority toggles
		/// from.
		/// </summary>
		public void UpdateEventPriority(EVT.EventPriority priority, bool isOpaque)
		{
			if (priority != m_currentEventPriority)
			{
				m_currentEventPriority = priority;

				EventPriorityBrushConverter converter = new EventPriorityBrushConverter();
				Brush brush = converter.ConvertFrom(null, null, m_currentEventPriority) as System.Windows.Media.Brush;
				controlRectangleEventPriorityBar.Fill = brush;
			}

			m_isPriorityBarVisible = isOpaque;
			if (m_isPriorityBarVisible)
				controlRectangleEventPriorityBar.Opacity = 1;
			else
				controlRectangleEventPriorityBar.Opacity = 0;
		}

	}
}
