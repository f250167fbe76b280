/*
 * Finds devices through a native discovery library, probes each one with a TCP connect on the
 * configured port, and lets the user pick one reachable address. Discovery runs when the form
 * loads and again on Retry. DiscoveryDevice resets state and shows a processing dialog, and
 * RunDiscovery walks the native device list, starting one asynchronous ConnectDevice probe per
 * entry and then waiting for all of them. Successful probes append to the shared deviceIPList
 * under a lock, and the form lists the addresses, sorted numerically, once every probe is done.
 * The shared isCanceled flag stops both the list walk and any probe not yet started.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Selnevel.VNCViewer.Properties;

namespace Selnevel.VNCViewer
{
    public partial class DiscoveryForm : Form
    {
        /// <summary>
        /// Filled concurrently by probe threads, so every write takes a lock on the list itself;
        /// the UI reads it only after all probes have finished.
        /// </summary>
        private List<string> deviceIPList;
        private Semaphore connectSemaphore;
        /// <summary>
        /// Invoked with BeginInvoke so each probe runs on a thread-pool thread; ConnectCallback
        /// uses this same instance for EndInvoke.
        /// </summary>
        private ConnectDeviceDelegate threadConnectDevice;
        /// <summary>
        /// Set by the processing dialog's cancel event or by a failed probe, and cleared at the
        /// start of each discovery run.
        /// </summary>
        private bool isCanceled;
        /// <summary>
        /// The selected device address.
        /// </summary>
        public string SelectedDeviceIP
        {
            // Stays null unless the user confirms a row with OK or a double-click.
            get;
            private set;
        }

        public DiscoveryForm()
        {
            InitializeComponent();

            // Closing the form any other way reports Cancel; only SetSelectedDevice switches this
            // to OK.
            DialogResult = DialogResult.Cancel;
            deviceIPList = new List<string>();
            SelectedDeviceIP = null;
            buttonOK.Enabled = false;
            connectSemaphore = new Semaphore(0, int.MaxValue);
            threadConnectDevice = new ConnectDeviceDelegate(ConnectDevice);
        }

        private void DiscoveryForm_Load(object sender, EventArgs e)
        {
            DiscoveryDevice();
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            SetSelectedDevice();
        }

        private void ButtonRetry_Click(object sender, EventArgs e)
        {
            DiscoveryDevice();
        }

        private void ListViewInfo_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Follows the selected state reported for the item, so OK is usable only while a row
            // is selected, which SetSelectedDevice relies on when it reads SelectedItems[0].
            buttonOK.Enabled = e.IsSelected;
        }

        private void ListViewInfo_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The count check keeps SetSelectedDevice from indexing an empty selection when the
            // double-click lands outside any row.
            if ((e.Button == MouseButtons.Left) && (0 < listViewInfo.SelectedItems.Count))
            {
                SetSelectedDevice();
            }
        }

        /// <summary>
        /// Native calls are nested: socket startup, then open, configure and discover. Once startup
        /// succeeds, the finally block reads the last error and releases resources whatever
        /// happened inside.
        /// </summary>
        private void RunDiscovery()
        {
            int result = DiscoveryExcute.WSAStartupInit();
            if (0 != result)
            {
                Logging.WarnFormat("WSAStartupInit failed. Result:{0}", MethodBase.GetCurrentMethod().Name, result);
            }
            else
            {
                int fh = 0;
                try
                {
                    fh = DiscoveryExcute.devconfig_open();
                    // A zero handle marks a failed open.
                    if (0 == fh)
                    {
                        Logging.WarnFormat("devconfig_open failed. Handle:{0}", MethodBase.GetCurrentMethod().Name, fh);
                        MessageManager.ShowMessageDialog(MessageDialogKind.e_DeviceOpenFailed);
                    }
                    else
                    {
                        result = DiscoveryExcute.devconfig_config_discover(fh, 3, 4, Encoding.ASCII.GetBytes("public"));
                        if (0 != result)
                        {
                            Logging.WarnFormat("devconfig_open failed. ErrorCode:{0}", MethodBase.GetCurrentMethod().Name, result);
                            MessageManager.ShowMessageDialog(MessageDialogKind.e_DeviceOpenFailed);
                        }
                        else
                        {
                            // The result is the head of a linked list of native DeviceInfo
                            // entries, followed through each entry's next pointer until it is
                            // zero.
                            IntPtr ptr = DiscoveryExcute.devconfig_discover(fh);
                            if (ptr != IntPtr.Zero)
                            {
                                List<IAsyncResult> handles = new List<IAsyncResult>();
                                while ((ptr != IntPtr.Zero) && !isCanceled)
                                {
                                    DiscoveryExcute.DeviceInfo info = (DiscoveryExcute.DeviceInfo)Marshal.PtrToStructure(ptr, typeof(DiscoveryExcute.DeviceInfo));
                                    // Together these conditions pass every status except 2;
                                    // entries with status 2 are only logged and get no probe.
                                    if ((info.status == 0) || (info.status != 2))
                                    {
                                        // Probes start without waiting, so several devices are
                                        // contacted at once.
                                        handles.Add(threadConnectDevice.BeginInvoke(info.ipAddress, new AsyncCallback(ConnectCallback), null));
                                    }
                                    else
                                    {
                                        Logging.DebugFormat("Device is not configured.:{0}", MethodBase.GetCurrentMethod().Name, new IPAddress((long)info.ipAddress).ToString());
                                    }
                                    ptr = info.next;
                                }
                                // Cancelling stops the walk, but probes already started are still
                                // awaited here, so the list is complete before the UI reads it.
                                foreach (IAsyncResult handle in handles)
                                {
                                    handle.AsyncWaitHandle.WaitOne();
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // discovery last error.
                    result = DiscoveryExcute.devconfig_geterror(fh);
                    if (0 != result)
                    {
                        // discovery error
                        Logging.WarnFormat("discovery last error code:{0}", MethodBase.GetCurrentMethod().Name, result);
                    }
                    // After a successful startup, cleanup runs even if open or discover failed.
                    result = DiscoveryExcute.WSACleanupRun();
                    if (0 != result)
                    {
                        Logging.WarnFormat("WSACleanupRun failed. Result:{0}", MethodBase.GetCurrentMethod().Name, result);
                    }
                    result = DiscoveryExcute.devconfig_close(fh);
                    if (0 != result)
                    {
                        Logging.WarnFormat("devconfig_close failed. ErrorCode:{0}", MethodBase.GetCurrentMethod().Name, result);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. An address counts as found only when a TCP connect to the
        /// configured port succeeds, with 5900 used if none is configured, and the connection is
        /// closed right away.
        /// </summary>
        private void ConnectDevice(long ip)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            // Lets probes that are still queued exit after a cancel without opening a socket.
            if (isCanceled)
            {
                // do nothing.
                return;
            }
            TcpClient tcpClient = new TcpClient();
            tcpClient.ReceiveTimeout = 100;
            try
            {
                // The long is read as an address in network byte order, so a value of 0x0100007F
                // becomes 127.0.0.1.
                IPAddress address = new IPAddress(ip);
                tcpClient.Connect(address, ConnectForm.GetConfigValue("port", 5900));
                lock (deviceIPList)
                {
                    deviceIPList.Add(address.ToString());
                }
                Logging.InfoFormat("IPAddress:{0}", MethodName, address.ToString());
            }
            catch (ArgumentException ex)
            {
                // Argument, socket and IO failures just leave the device off the list; any other
                // exception reaches EndInvoke in ConnectCallback.
                Logging.Info(ex.Message, MethodName);
            }
            catch (SocketException ex)
            {
                Logging.Info(ex.Message, MethodName);
            }
            catch (System.IO.IOException ex)
            {
                Logging.Info(ex.Message, MethodName);
            }
            finally
            {
                if (tcpClient != null)
                {
                    tcpClient.Close();
                    tcpClient = null;
                }
            }
        }

        /// <summary>
        /// Runs on the probe's thread. EndInvoke rethrows any exception ConnectDevice let through.
        /// The flag then stops the remaining probes, and the exception is passed to the UI thread,
        /// where RethrowApplicationException throws it wrapped.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                threadConnectDevice.EndInvoke(ar);
            }
            catch (Exception e)
            {
                isCanceled = true;
                this.BeginInvoke(
                    new RethrowApplicationExceptionDelegate(RethrowApplicationException), new object[] { e }).AsyncWaitHandle.WaitOne();
            }
        }

        /// <summary>
        /// OK is left disabled in both states because the list is about to be cleared or refilled;
        /// selecting a row enables it again.
        /// </summary>
        private void SetEnabled(bool enabled)
        {
            listViewInfo.Enabled = enabled;
            buttonCancel.Enabled = enabled;
            buttonRetry.Enabled = enabled;
            buttonOK.Enabled = false;
        }

        private void SetDeviceInfo()
        {
            // An empty list shows the not-found message, and the count label still shows 0.
            if (deviceIPList.Count == 0)
            {
                // Never discovery device.
                MessageManager.ShowMessageDialog(MessageDialogKind.e_DeviceOpenNotFound);
                
            }
            else
            {
                // Sorting a copy leaves deviceIPList in the order the probes completed.
                string[] orderIpList = deviceIPList.ToArray();
                IPAddressComparer comparer = new IPAddressComparer();
                Array.Sort(orderIpList, comparer);
                foreach (string ip in orderIpList)
                {
                    listViewInfo.Items.Add(ip);
                }
            }
            labelDeviceCount.Text = deviceIPList.Count.ToString();
        }

        private void DiscoveryDevice()
        {
            // Reset before each run so a previous cancel or earlier results do not carry over.
            isCanceled = false;
            deviceIPList.Clear();
            listViewInfo.Items.Clear();
            SetEnabled(false);

            ProcessingDialog processingDialog = new ProcessingDialog();
            processingDialog.ProcessCanceled += new ProcessingDialog.ProcessCancelEventHandler(DiscoveryForm_ProcessCanceled);
            processingDialog.Title = Resources.WINDOW_TITLE_PROCESSING_DISCOVERYING;
            processingDialog.Description = Resources.DESCRIPT_PROCESSING_DISCOVERYING;
            // RunDiscovery is called on this same thread, so these steps run in order and the list
            // is filled only after every probe has been waited for.
            processingDialog.Show(this, true);
            RunDiscovery();
            processingDialog.Close();
            SetEnabled(true);
            SetDeviceInfo();
        }

        private void DiscoveryForm_ProcessCanceled()
        {
            isCanceled = true;
        }

        private void SetSelectedDevice()
        {
            // Takes the text of the first selected row; setting DialogResult to OK closes the form
            // when it is shown modally.
            SelectedDeviceIP = listViewInfo.SelectedItems[0].SubItems[0].Text;
            this.DialogResult = DialogResult.OK;
        }

        private void RethrowApplicationException(Exception exc)
        {
            throw new ApplicationException("Device connect delegate exception.", exc);
        }

        private delegate void ConnectDeviceDelegate(long ip);
        private delegate void RethrowApplicationExceptionDelegate(Exception exc);

        private class IPAddressComparer : System.Collections.IComparer
        {
            public int Compare(Object ipValue1, Object ipValue2)
            {
               if ((ipValue1 != null && ipValue1 is String)
                   && (ipValue2 != null && ipValue2 is String))
                {
                    string[] ipValue1s = ((String)ipValue1).Split('.');
                    string[] ipValue2s = ((String)ipValue2).Split('.');
                    // Both strings are expected to have the same number of parts, since the loop
                    // length comes from the first one.
                    for (int i = 0; i < ipValue1s.Length; i++)
                    {
                        int value1 = int.Parse(ipValue1s[i]);
                        int value2 = int.Parse(ipValue2s[i]);
                        if (value1 < value2)
                        {
                            return -1;
                        }
                        if (value2 < value1)
                        {
                            return 1;
                        }
                    }
                    return 0;
                }
                // Null or non-string arguments are rejected.
                throw new InvalidOperationException("Compare value is invalid.");
            }
        }
    }
}
