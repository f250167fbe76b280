// Rules of the connect dialog and the hard-key panel: failure codes, the password branch, the panel choice.
using System;
using System.Linq;
using DeviceStandIn;
using Selnevel.VNCViewer;
using Selnevel.VNCViewer.HardKey;
using Xunit;

namespace SelnevelVNCViewer.Tests
{
    /// <summary>
    /// Shares the Forms collection, so xunit runs these tests one at a time with the other tests in
    /// that collection, not in parallel.
    /// </summary>
    [Collection("Forms")]
    public class FormsRuleTests : FormsTests
    {
        /// <summary>
        /// Replaces the dialog's password prompt with a fixed answer, so the password branch of
        /// Connect runs without showing any window.
        /// </summary>
        class PasswordAnswer : ConnectForm
        {
            public string Answer;
            protected override string AskPassword() { return Answer; }
        }

        /// <summary>
        /// A matching answer connects with code 0 and a wrong one gives the auth-failed code; a
        /// null answer also gives code 0, but by the client check below it yields no client.
        /// </summary>
        [Theory]
        [InlineData("secret", 0)]
        [InlineData("wrong", Utility.MESSAGE_CODE_WARN_AUTH_FAILED)]
        [InlineData(null, 0)]
        public void PasswordIsAskedAndChecked(string answer, int expected)
        {
            Start(new DeviceOptions { Password = "secret" });
            int code;
            VNCClient client = Connect(new PasswordAnswer { Answer = answer }, out code);
            Assert.Equal(expected, code);
            Assert.Equal(answer == "secret", client != null);
            if (client != null) client.Close();
        }

        [Fact]
        public void FailuresGiveTheirCodes()
        {
            int code;
            // An empty host is refused with the address code before any device is started.
            Assert.Null(new ConnectForm().Connect("", 5900, out code));
            Assert.Equal(Utility.MESSAGE_CODE_WARN_ADDRESS_INCORRECT, code);
            // Stopping the device right after starting it leaves its port closed, so the next
            // connect fails with the connect-failure code.
            Start(new DeviceOptions()).Stop();
            Assert.Null(Connect(new ConnectForm(), out code));
            Assert.Equal(Utility.MESSAGE_CODE_WARN_CONNECT_FAILED, code);
        }

        [Theory]
        [InlineData("all", false, typeof(HardKeyFormNada))]
        [InlineData("NUM_1,MAIN,PORTAL,SYSTEM", false, typeof(HardKeyFormAiR))]
        [InlineData("NUM_1", true, typeof(HardKeyFormSFP))]
        public void FactoryChoosesThePanelAndShowsOnlyTheDeviceKeys(string keys, bool sfp, Type panelType)
        {
            Start(new DeviceOptions { Keys = DeviceOptions.ParseKeys(keys), Sfp = sfp });
            int code;
            VNCClient client = Connect(new ConnectForm(), out code);
            using (HardKeyForm panel = HardKeyFormFactory.CreateInstance(client))
            {
                Assert.IsType(panelType, panel);
                // Visible is read after Show because WinForms reports a control as hidden while
                // its form is not shown; 21, 5 and 4 are the visible counts expected for the
                // all-keys, SFP and four-key cases.
                panel.Initialize();
                panel.Show();
                var shown = panel.Controls.Cast<System.Windows.Forms.Control>().Where(c => c.Visible).ToList();
                Assert.Equal(keys == "all" ? 21 : sfp ? 5 : 4, shown.Count);
            }
            client.Close();
        }
    }
}
