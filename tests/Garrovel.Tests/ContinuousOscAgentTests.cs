/*
 * Checks the COscContinuousHost that ContinuousOscAgent exposes as Host. The host answers the
 * dialog's queries about online state, channel bit length, auto save and baud rate from the
 * agent's current state. Its StopOsc stops the capture on the drive. After Dispose it frees its
 * dialog once and falls back to default answers.
 */
using System;
using Garrovel.ConfigData;
using Garrovel.OscContinuousHost;
using Garrovel.ProjectAgent;
using Xunit;

namespace Garrovel.Tests
{
    public unsafe class ContinuousOscAgentTests
    {
        private readonly TestProject _project = new TestProject();

        private ContinuousOscAgent Agent => (ContinuousOscAgent)_project.Agent.ContinuousOscAgent;

        [Fact]
        public void TheHostAnswersTheDialogThroughTheAgent()
        {
            var host = Agent.Host;
            var guid = ATL.CString.Create(_project.Module.Guid);
            _project.Module2.IsOnline = false;
            Assert.Equal(1, host.IsModuleOnline(guid));
            Assert.Equal(0, host.IsModuleOnline(ATL.CString.Create(_project.Module2.Guid)));

            // Channels 1, 3 and 5 report 16, 32 and 1 bits, and an unknown channel such as 99
            // reports 0.
            Assert.Equal(16, host.GetOscChannelBitLength(guid, 1));
            Assert.Equal(32, host.GetOscChannelBitLength(guid, 3));
            Assert.Equal(1, host.GetOscChannelBitLength(guid, 5));
            Assert.Equal(0, host.GetOscChannelBitLength(guid, 99));

            // The host returns 1 or 0 rather than bool, and it reads the agent's properties at
            // call time, so setting AutoSave and the baud rate changes its next answers.
            Assert.Equal(0, host.IsAutoSave());
            Agent.AutoSave = true;
            Agent.CommunicationBaudRate = 921600;
            Assert.Equal(1, host.IsAutoSave());
            Assert.Equal(921600, host.GetCommunicationBaudRate());
        }

        [Fact]
        public void StopOscStopsTheCaptureOnTheDrive()
        {
            string errorMessage = null;
            Assert.True(Agent.StartOsc(new OscModuleParamManager(), ref errorMessage));
            Assert.True(_project.Drive.IsContinuousOscRunning(_project.Module.Guid));

            Assert.Equal(1, Agent.Host.StopOsc());
            Assert.False(_project.Drive.IsContinuousOscRunning(_project.Module.Guid));
            Assert.False(_project.Drive.IsContinuousOscRunning(_project.Module2.Guid));
            // A host built with no agent answers StopOsc with 0.
            Assert.Equal(0, new COscContinuousHost(null).StopOsc());
        }

        [Fact]
        public void DisposeFreesTheDialogOnceAndQueriesFallBack()
        {
            var host = Agent.Host;
            // CHostDialog.Log is keyed by the window handle that CreateWnd returns. Only StartOsc
            // and one Delete are logged, so the second Dispose, OnStopOsc and DestroyWnd reach no
            // dialog. After disposal the queries give 0 and a baud rate of 115200.
            var hwnd = (int)host.CreateWnd(IntPtr.Zero);
            host.OnStartOsc();
            host.Dispose();
            host.Dispose();
            host.OnStopOsc();
            host.DestroyWnd();

            Assert.Equal(new[] { "StartOsc", "Delete" }, CHostDialog.Log[hwnd]);
            Assert.Equal(0, host.IsModuleOnline(ATL.CString.Create(_project.Module.Guid)));
            Assert.Equal(115200, host.GetCommunicationBaudRate());
        }
    }
}
