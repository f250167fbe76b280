/*
 * Holds one shared set of checks that return true, or a nonzero code, when a viewer request must
 * be refused. The reasons are a layout item type that does not fit, a missing group or camera
 * permission, an open modal dialog, too many video windows, and an unknown main window or tab id.
 * Permissions come from VCM_ConfigMngr and windows from InternalHandler, both fetched once in the
 * constructor.
 */
using System;

namespace Viewer
{
	public class ErrorHandler
	{
		#region Private Members
		/// <summary>
		/// Created on the first GetInstance call. After ReleaseInstance clears it, the next
		/// GetInstance builds a new one.
		/// </summary>
		private static ErrorHandler m_self;
		private InternalHandler m_InternalHandler;
		private VCM.VCM_ConfigMngr m_vcmConfigMngr;
		public const string Personal = "Personal";

		#endregion Private Members

		#region Constructor
		protected ErrorHandler()
		{
			m_InternalHandler = InternalHandler.GetInstance();
			m_vcmConfigMngr = VCM.VCM_ConfigMngr.GetInstance();
		}
		#endregion Constructor

		#region Public Methods
		public static ErrorHandler GetInstance()
		{
			if (m_self == null) m_self = new ErrorHandler();
			return m_self;
		}

		public void ReleaseInstance()
		{
			if (m_self != null) m_self = null;
		}

		/// <summary>
		/// Type 1 passes at once. Type 2 pauses the layout sequence and passes, resuming it, only
		/// when the sequence's current layout is 1. Any other result returns false without a resume
		/// here.
		/// </summary>
		public bool DynamicLayoutErrorChecker(LayoutUIMngr lytUIMngr)
		{
			if (lytUIMngr.GetCurItemType() == 1) return true; //VW
			if (lytUIMngr.GetCurItemType() == 2)
			{
				lytUIMngr.PauseCurrentLytSeq();
				if (lytUIMngr.CurrentLayoutOfLayoutSeq == 1)
				{
					lytUIMngr.ResumeCurrentLytSeq();
					return true;
				}
			}
			return false;
		}

		public bool HasPermissionError(string storageServerGroupId, VCM.VCM_PermissionType permissionType, string layoutLogicalPath)
		{
			bool isPersonal = false;
			if (!string.IsNullOrEmpty(layoutLogicalPath))
			{
				// A layout path under the "Personal" root skips the group permission check.
				if (layoutLogicalPath.Split('/')[0] == Personal) isPersonal = true;
			}

			if (!isPersonal)
			{
				string connectedGroupId = m_vcmConfigMngr.GetConnectedGrpId(storageServerGroupId);
				// When no connected group is found for the storage server group, no permission
				// error is reported.
				if (!string.IsNullOrEmpty(connectedGroupId))
				{
					if (!m_vcmConfigMngr.HasPermissionForGroup(storageServerGroupId, connectedGroupId, permissionType))
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool HasPermissionErrorForCamera(string storageServerGroupId, string camId, VCM.VCM_PermissionType permissionType)
		{
			if (!m_vcmConfigMngr.HasPermissionForCamera(storageServerGroupId, camId, permissionType))
			{
				return true;
			}
			return false;
		}

		public bool HasModalDialogError()
		{
			bool isModal = System.Windows.Interop.ComponentDispatcher.IsThreadModal;
			if (isModal)
				return true;

			return false;
		}


		public bool HasVideoWindowLicenseError(int videoWindowCount)
		{
			// A count of 32 or more is an error, so a count of 31 still passes.
			if (videoWindowCount >= 32) return true;
			
			return false;
		}

		/// <summary>
		/// On success both ref arguments are filled. lytUIMngr is set before the tab check, so it
		/// is filled even when -6 is returned.
		/// </summary>
		public int HasMainWindowAndTabIdError(string mainWindowId, int tabId, ref MainWindow mainWindow, ref LayoutUIMngr lytUIMngr)
		{
			if (HasMainWindowIdError(mainWindowId, ref mainWindow))
			{
				return -5;
			}

			lytUIMngr = mainWindow.LytUIMngr;
			if (HasTabIdError(tabId, lytUIMngr))
			{
				return -6;
			}
			return 0;
		}

		public bool HasMainWindowIdError(string mainWindowId, ref MainWindow mainWindow)
		{
			if (string.IsNullOrEmpty(mainWindowId)) return true;
			mainWindow = m_InternalHandler.GetMainWindow(mainWindowId);
			if (mainWindow == null) return true;

			return false;
		}

		public bool HasTabIdError(int tabId, LayoutUIMngr lytUIMngr)
		{
			System.Windows.Controls.TabControl tabControl = lytUIMngr.TabControl;
			if (tabControl != null)
			{
				// With a tab control, tabId must index an item, e.g. 3 tabs allow 0 to 2. Without
				// one, only tab 0 is valid.
				if (tabId < 0 || tabId >= tabControl.Items.Count) return true;
			}
			else
			{
				if (tabId != 0) return true;
			}
			return false;
		}
		#endregion
	}
}
