// Rules, branches and error paths the Viewer's jobs rest on: event and range ordering, NVR layout
// partition, input validation, the API's sign-in and limits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Xml.Linq;
using Xunit;

namespace Viewer.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// xunit creates a new instance for each test, so TestEnv.Init runs before every test in
        /// this class.
        /// </summary>
        public RuleTests() { TestEnv.Init(); }

        /// <summary>Writes ViewerApiSettings.xml with users api1/pw1 … apiN/pwN.</summary>
        internal static void WriteApiUsers(int count)
        {
            // Saving replaces the whole file on each call, so only the latest call's users exist;
            // count 2 gives api1/pw1 and api2/pw2 under Authentication, next to a Port element of
            // 8731.
            new XElement("ViewerApiSettings", new XElement("Port", "8731"), new XElement("Authentication",
                Enumerable.Range(1, count).Select(i => new XElement("CustomUsers", new XElement("UserName", "api" + i), new XElement("Password", "pw" + i)))))
                .Save(Path.Combine(UIConstants.AllUserAppDirPath, "ViewerApiSettings.xml"));
        }

        [Fact]
        public void ApiSignIn_ChecksOnlyTheFirstFiveUsers()
        {
            // Six users are written, yet the sixth is refused with a FaultException though its
            // password matches, while the fifth is accepted.
            WriteApiUsers(6);
            CustomUserNamePasswordValidator validator = new CustomUserNamePasswordValidator();
            validator.Validate("api5", "pw5");
            Assert.Throws<FaultException>(() => validator.Validate("api6", "pw6"));
        }

        [Fact]
        public void Api_ThirtyTwoVideoWindowsIsTheLicenceLimit()
        {
            // 31 windows pass and 32 are refused, so the limit is reached at 32, not above it.
            Assert.False(ErrorHandler.GetInstance().HasVideoWindowLicenseError(31));
            Assert.True(ErrorHandler.GetInstance().HasVideoWindowLicenseError(32));
        }

        [Fact]
        public void Api_SharedFolderNamedPersonalStillNeedsTheGroupRight()
        {
            string ssgId = TestEnv.Connect("operator");
            // The path starts with the group id, not with Personal/, so a folder merely named
            // Personal views is still a shared layout and the operator lacks the right.
            Assert.True(ErrorHandler.GetInstance().HasPermissionError(ssgId, VCM.VCM_PermissionType.AddEditSharedLayouts, ssgId + "/Personal views"));
        }

        [Fact]
        public void Api_UnknownCameraAddressGivesNoId()
        {
            TestEnv.Connect("admin");
            // Port 9999 matches no camera of the group, and the lookup returns null rather than
            // throwing.
            Assert.Null(InternalHandler.GetInstance().GetCameraId("localhost", "9999"));
        }

        [Fact]
        public void LiveLog_DescendingSortPutsNewestEventFirst()
        {
            DateTime t0 = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            // Events at 0, 30 and 10 seconds come out as 30, 10, 0 in descending order.
            ArrayList events = new ArrayList { JobTests.Ev(t0), JobTests.Ev(t0.AddSeconds(30)), JobTests.Ev(t0.AddSeconds(10)) };
            events.Sort(new CustomEventSort(ListSortDirection.Descending));
            Assert.Equal(new[] { 30, 10, 0 }, events.Cast<EventItem>().Select(e => (e.UtcTimeStamp - t0).Seconds));
        }

        [Fact]
        public void LiveLog_CameraSortPutsUnnamedEventFirst()
        {
            DateTime t0 = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            EventItem unnamed = JobTests.Ev(t0), named = JobTests.Ev(t0.AddSeconds(1));
            unnamed.CameraName = "";
            named.CameraName = "A";
            // An empty camera name sorts before A in ascending order; both argument orders are
            // checked so the comparer agrees with itself either way.
            CustomColumnSort sort = new CustomColumnSort("CameraName", ListSortDirection.Ascending);
            Assert.True(sort.Compare(unnamed, named) < 0);
            Assert.True(sort.Compare(named, unnamed) > 0);
        }

        // The timeline's video ranges keep one copy of an event that arrives again after others at the same time.
        [Fact]
        public void EventRanges_SameTimeEventIsNotAddedTwice()
        {
            DateTime t0 = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            // The full constructor reads WPF resources for the description, so the fields are set directly.
            Func<EVT.EventType, int, EventItem> ev = (type, state) =>
            {
                EventItem e = JobTests.Ev(t0);
                typeof(EventItem).GetField("m_eventType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(e, type);
                typeof(EventItem).GetField("m_state", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(e, state);
                return e;
            };
            List<EventItem> list = new List<EventItem>();
            // All four share one time: Video 1, Video 0, Motion 0, Video 1. Only the repeated
            // Video 1 can match an earlier item, so BinarySearch finds it (index 0 or more) and it
            // is skipped; on a miss, ~idx is the insert point that keeps the list sorted.
            foreach (EventItem e in new[] { ev(EVT.EventType.Video, 1), ev(EVT.EventType.Video, 0), ev(EVT.EventType.Motion, 0), ev(EVT.EventType.Video, 1) })
            {
                int idx = list.BinarySearch(e, new EventItemInsertComparer());
                if (idx < 0) list.Insert(~idx, e);
            }
            Assert.Equal(3, list.Count);
        }

        [Fact]
        public void TimelineGaps_RangeStartingInsideAnotherMatchesIt()
        {
            DateTime t0 = new DateTime(2026, 1, 1);
            EVT.DateTimeRange listed = new EVT.DateTimeRange(t0.AddHours(1), t0.AddHours(2));
            RangeStartInsertComparer comparer = new RangeStartInsertComparer();
            // The listed range is 1h to 2h. A range starting at 2h, its end, compares 0; one
            // starting earlier, at 0h, gives 1; one starting after, at 3h, gives -1.
            Assert.Equal(0, comparer.Compare(listed, new EVT.DateTimeRange(t0.AddHours(2), t0.AddHours(5))));
            Assert.Equal(1, comparer.Compare(listed, new EVT.DateTimeRange(t0, t0.AddHours(3))));
            Assert.Equal(-1, comparer.Compare(listed, new EVT.DateTimeRange(t0.AddHours(3), t0.AddHours(4))));
        }

        [Theory]
        [InlineData(20, true, 4)]
        [InlineData(20, false, 5)]
        [InlineData(40, false, 6)]
        public void NvrLayout_PartitionGrowsWithCamerasUpTo4x4InNvrMode(int cameras, bool nvrMode, int side)
        {
            int cols = 0, rows = 0;
            // cols and rows are set through ref. 20 cameras give 5x5 normally but 4x4 in NVR mode;
            // 40 cameras give 6x6 outside it.
            LayoutUtilities.GetNVRLayoutPartition(cameras, ref cols, ref rows, nvrMode);
            Assert.Equal(side, cols);
            Assert.Equal(side, rows);
        }

        [Fact]
        public void InputValidation_HostsPasswordsAndNames()
        {
            // Camera hosts allow an underscore and a :port suffix but not a space.
            Assert.True(InputValidator.IsValidCameraHostnameOrIPAddress("cam_1.local:8080"));
            Assert.False(InputValidator.IsValidCameraHostnameOrIPAddress("cam 1"));
            Assert.False(InputValidator.IsValidHostnameOrIPAddress("cam_1"));          // storage servers: no underscore
            // Camera passwords allow spaces and ASCII symbols but not a non-ASCII letter.
            Assert.True(InputValidator.IsValidCameraPassword("p@ss word~"));
            Assert.False(InputValidator.IsValidCameraPassword("p\u00e4ss"));
            Assert.False(InputValidator.IsValidMailServerUsername("a\"b"));
            Assert.True(InputValidator.IsEmptyOrContainsAllSpaces("   "));
            Assert.False(InputValidator.IsAlpanumericUnderscoreHyphen("tag one"));
            Assert.False(InputValidator.IsValidLicenseKeyValues("ABCO1"));              // no I or O in licence keys
        }

        [Fact]
        public void InputValidation_RecordingFrameRateAndPortAreClamped()
        {
            // Out-of-range rates are clamped: 45 drops to 30 and 0.04 rises to 0.1.
            Assert.Equal(30, InputValidator.SetRecordingFrameRateValue(45, false));
            Assert.Equal(0.1, InputValidator.SetRecordingFrameRateValue(0.04, false));
            Assert.Equal(10, InputValidator.SetRecordingFrameRateValue(25, true));      // streaming recording caps at 10
            // Port numbers are clamped to 1..65535: 70000 gives 65535 and 0 gives 1.
            Assert.Equal(65535, ConfigUtilities.GetMinMaxPortNumber(70000));
            Assert.Equal(1, ConfigUtilities.GetMinMaxPortNumber(0));
        }
    }
}
