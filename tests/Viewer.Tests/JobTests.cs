// One test per Viewer job whose code loads under Mono (no WPF type on its path), through the Viewer's own classes
// where they load, joined to the client libraries and the stand-in group as the program joins them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using ViewerComm.CMN;
using Xunit;

namespace Viewer.Tests
{
    public class JobTests
    {
        public JobTests() { TestEnv.Init(); }

        // StartPoint's own handling of the options cannot run under Mono: the StartPoint type does not load
        // (its field m_application is of the WPF type App). The groups named on the command line are connected as
        // App.StartConnectingToSSG connects them, and the Viewer's own InternalHandler finds the group by its name.
        [Fact]
        public void CommandLine_GroupNamedIsConnected_AndFoundByTheViewer()
        {
            VCM.VCM_ConfigMngr.GetInstance();   // App() builds the configuration manager before any connection
            SSC.SSC_ConnectionBridge.GetInstance().DisconnectAllSSGs(false);
            CMD.CMD_Interpreter.ReleaseInstance();
            CMD.CMD_Interpreter.GetInstance().InterpretCommandLineArgs(new[] { "-splash", "0", "admin:admin@localhost:18080" });
            SSC.SSC_ConnectionBridge.GetInstance().StartConnectingUsingCommandLineArgs();
            Assert.Equal(TestEnv.SsgId, InternalHandler.GetInstance().GetStorageServerGroupId(TestEnv.SsgName));
        }

        // The API's InternalHandler finds a connected group by name and a camera by its server's host and port.
        [Fact]
        public void Api_FindsConnectedGroupByName_AndCameraByAddress()
        {
            string ssgId = TestEnv.Connect("admin");
            InternalHandler handler = InternalHandler.GetInstance();
            Assert.Equal(ssgId, handler.GetStorageServerGroupId(TestEnv.SsgName));
            Assert.Equal("2.1", handler.GetCameraId("localhost", "8002"));
        }

        // A viewer setting saved is read back by the Viewer's caller after a restart (the layout save
        // prompt, MainWindowUtilities.CheckIfSavePromptDisabled).
        [Fact]
        public void ViewerSetting_SavedIsReadBackAfterRestart()
        {
            CMN_ViewerSettingsDataProvider settings = CMN_ViewerSettingsDataProvider.GetInstance();
            Assert.False(MainWindowUtilities.CheckIfSavePromptDisabled());
            XmlNode layoutWindow = settings.GetGroupSetting(keyWords.LayoutWindow).CloneNode(true);
            layoutWindow["PromptLayoutSaveChanges"].InnerText = false.ToString();
            settings.SetGroupSetting(keyWords.LayoutWindow, layoutWindow);
            settings.SaveSettings();

            TestEnv.ResetSingleton(typeof(CMN_ViewerSettingsDataProvider), "s_instance");
            Assert.NotSame(settings, CMN_ViewerSettingsDataProvider.GetInstance());
            Assert.True(MainWindowUtilities.CheckIfSavePromptDisabled());
        }

        // An NVR layout built by LayoutUtilities as CreateNVRLayout builds it, saved by the layout
        // manager, is loaded back the same by a new run.
        [Fact]
        public void NvrLayout_SavedIsLoadedBackTheSame()
        {
            LYT.LYT_LogicalPath path = new LYT.LYT_LogicalPath(new LYT.LYT_InvariantLogicalPathPart("Personal"));
            LYT.LYT_StaticLayout layout = LayoutUtilities.InitializeNVRLayout(path, "NVR layout");
            int cols = 0, rows = 0;
            LayoutUtilities.GetNVRLayoutPartition(2, ref cols, ref rows);
            string[] cameras = { "1.1", "2.1" };
            for (int i = 0; i < cameras.Length; i++)
            {
                Position pos = new Position(320 * (i % cols), 180 * (i / rows));
                LYT.LYT_VideoWindow vw = LayoutUtilities.SetUpVideoWindow(TestEnv.SsgId, cameras[i], pos,
                    new VwrSize { Width = 320, Height = 180 }, TestEnv.SsgName, TestEnv.Host, 18080);
                vw.Id = layout.GetUniqueId();
                layout.AddVW(vw);
            }
            Assert.True(NewLayoutMngr().SaveLayout(layout));

            LYT.LYT_StaticLayout loaded = NewLayoutMngr().GetLayoutInfo("NVR layout", path) as LYT.LYT_StaticLayout;
            Assert.NotNull(loaded);
            Assert.Equal(layout.PlaybackOption, loaded.PlaybackOption);
            Assert.Equal(layout.StartTimeForVideoWindows, loaded.StartTimeForVideoWindows);
            Func<LYT.LYT_VideoWindow, string> key = v => string.Join("|", v.Id, v.SsgID, v.CameraID, v.Position.X, v.Position.Y,
                v.VideoSize.Width, v.VideoSize.Height, v.Mode, v.Resolution, v.VideoFormat, v.SsgName, v.HostName, v.Port);
            Assert.Equal(layout.VideoWindowList.Select(key), loaded.VideoWindowList.Select(key));
        }

        private static LYT.LYT_ViewerLayoutMngr NewLayoutMngr()
        {
            VIO.VIO_DirectoryMngr dir = new VIO.VIO_DirectoryMngr();
            dir.AddServer("Personal");
            return new LYT.LYT_ViewerLayoutMngr(dir, new LYT.LYT_BackgroundMngr());
        }

        // The API host's sign-in accepts a user of ViewerApiSettings.xml and refuses a wrong password.
        [Fact]
        public void ApiSignIn_AcceptsConfiguredUser_RefusesWrongPassword()
        {
            RuleTests.WriteApiUsers(1);
            CustomUserNamePasswordValidator validator = new CustomUserNamePasswordValidator();
            validator.Validate("api1", "pw1");
            Assert.Throws<FaultException>(() => validator.Validate("api1", "wrong"));
        }

        // A shared layout needs the group right of the signed-in user; a personal one does not.
        [Fact]
        public void Api_SharedLayoutNeedsGroupRight_PersonalLayoutDoesNot()
        {
            string ssgId = TestEnv.Connect("operator");
            ErrorHandler errors = ErrorHandler.GetInstance();
            Assert.True(errors.HasPermissionError(ssgId, VCM.VCM_PermissionType.AddEditSharedLayouts, ssgId));
            Assert.False(errors.HasPermissionError(ssgId, VCM.VCM_PermissionType.AddEditSharedLayouts, "Personal/operator/" + ssgId));
            TestEnv.Connect("admin");
            Assert.False(errors.HasPermissionError(ssgId, VCM.VCM_PermissionType.AddEditSharedLayouts, ssgId));
        }

        // The timeline's zoom level turns a span into pixels and back.
        [Fact]
        public void Timeline_ZoomLevelConvertsBetweenTimeAndPixels()
        {
            TimelineCalculator calc = new TimelineCalculator();
            Assert.True(calc.IsMinimumZoomLevel());
            calc.SetZoomAndUnits(160);     // row 4: minutes, 5 per tick, 80 px per tick
            Assert.False(calc.IsMinimumZoomLevel());
            Assert.Equal(UnitType.Minute, calc.UnitType);
            Assert.Equal(160, calc.TimeToPixel(TimeSpan.FromMinutes(10)));
            Assert.Equal(TimeSpan.FromMinutes(10), calc.PixelToTime(160));
        }

        // Events are kept in time order and found by time (EventItemSortComparer, as the timeline lists use it).
        [Fact]
        public void Events_AreSortedAndFoundByTime()
        {
            DateTime t0 = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            List<EventItem> events = new List<EventItem> { Ev(t0.AddMinutes(5)), Ev(t0), Ev(t0.AddMinutes(2)) };
            events.Sort(new EventItemSortComparer());
            Assert.Equal(new[] { 0, 2, 5 }, events.Select(e => (e.UtcTimeStamp - t0).Minutes));
            Assert.Equal(1, events.BinarySearch(Ev(t0.AddMinutes(2)), new EventItemSortComparer()));
            Assert.True(events.BinarySearch(Ev(t0.AddMinutes(3)), new EventItemSortComparer()) < 0);
        }

        internal static EventItem Ev(DateTime utc) { return new EventItem(utc.ToLocalTime()) { UtcTimeStamp = utc }; }

        // The Camera Selector sorts the group's cameras by a numeric column (port) either way.
        [Fact]
        public void CameraSelector_SortsCamerasByPort()
        {
            string ssgId = TestEnv.Connect("admin");
            VCM.VCM_ConfigMngr config = VCM.VCM_ConfigMngr.GetInstance();
            ArrayList cameras = new ArrayList { config.GetCameraData(ssgId, "2.1"), config.GetCameraData(ssgId, "1.1") };
            cameras.Sort(new CustomColumnSort("Port", ListSortDirection.Ascending));
            Assert.Equal(new[] { "8001", "8002" }, cameras.Cast<VCM.VCM_CameraData>().Select(c => c.Port));
            cameras.Sort(new CustomColumnSort("Port", ListSortDirection.Descending));
            Assert.Equal(new[] { "8002", "8001" }, cameras.Cast<VCM.VCM_CameraData>().Select(c => c.Port));
        }

        // The timeline's search of a camera gets the group's recorded spans as Video events (start 1, end 0),
        // and the Viewer's timeline filter keeps them for the recorded-video strip.
        [Fact]
        public void Timeline_RecordedSpansReachTheStripAsVideoEvents()
        {
            string ssgId = TestEnv.Connect("admin");
            List<EVT.EventInfo> got = new List<EVT.EventInfo>();
            int client = 0;
            EVT.EVT_EventMngr.GetInstance().RegisterPastClient((g, c, events) => got.AddRange(events ?? new System.Collections.ObjectModel.Collection<EVT.EventInfo>()), ref client);
            EVT.EVT_EventMngr.GetInstance().GetEventsPerCamera(DateTime.UtcNow.AddHours(-4), DateTime.UtcNow, client, new EVT.GroupCameraIds(ssgId, "2.1"));
            EVT.EVT_EventMngr.GetInstance().DeregisterPastClient(client);
            List<EVT.EventInfo> video = got.Where(e => e.Type == EVT.EventType.Video).ToList();
            Assert.Equal(new[] { 1, 0, 1, 0 }, video.Select(e => e.State));
            Assert.Equal(new[] { 60, 42 }, new[] { video[1].UtcTimeStamp - video[0].UtcTimeStamp, video[3].UtcTimeStamp - video[2].UtcTimeStamp }.Select(d => (int)Math.Round(d.TotalMinutes)));
            Assert.True(ViewerUIUtilities.ShouldDisplayEventInTimeline(new Dictionary<keyWords, string>(), video[0].Priority, video[0].Type, video[0].State, video[0].EventSpecificData));
        }

        // The recording schedules' temporary configuration follows a group connecting and disconnecting.
        [Fact]
        public void RecordingSchedules_TempCacheFollowsGroupConnectAndDisconnect()
        {
            string ssgId = TestEnv.Connect("admin");
            VCM.VCM_ConfigMngr.GetInstance().GetSsgConfigNode(ssgId);
            XmlDocument clone = (XmlDocument)VCM.VCM_ConfigMngr.GetInstance().XmlConfigDOM.Clone();
            XmlDocument temp = new XmlDocument();
            temp.LoadXml("<ConfigManager/>");
            TempScheduleCacheMngr mngr = new TempScheduleCacheMngr();
            mngr.ModifyConfig(ssgId, ssgId, temp, clone, VCM.VCM_UpdateType.ADD_SSG, ssgId);
            Assert.Equal("1.1.1", mngr.GetSsgConfigNode(temp, ssgId).SelectSingleNode("descendant::ScheduleObject/ID").InnerText);
            mngr.ModifyConfig(ssgId, ssgId, temp, clone, VCM.VCM_UpdateType.DISCONNECT, ssgId);
            Assert.Null(mngr.GetSsgConfigNode(temp, ssgId));
        }
    }
}
