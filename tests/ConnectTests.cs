/*
 * Tests how LSSSmzAtstControlCore.Connect picks its user database. It uses the server folder when
 * the server file exists, an offline database when it does not, and a control the caller already
 * connected when the attest tool is LabSolutions. Whether a given user can be found through SACMgr
 * shows which database was opened.
 */
using System.IO;
using AxLSSSmzAtstExLib;
using Microsoft.Win32;
using WingSALD_II.ClassAgentLowUtility;
using WingSALD_II.LSSSmzAtstLoginUIController;
using WingSALD_II.SmzAtstUser;
using Xunit;

public class ConnectTests
{
    private static LSSSmzAtstControlCore NewCore(AxLSSSmzAtstEx control)
    {
        return new LSSSmzAtstControlCore(new LSSSmzAtstHiddenUIController(), control);
    }

    [Fact]
    public void ConnectOpensTheServerFolder()
    {
        TestData.Server(TestData.User("alice", "pw", "Alice"));
        LSSSmzAtstControlCore core = NewCore(new AxLSSSmzAtstEx());
        SmzAtstUser user = new SmzAtstUser();

        Assert.True(core.Connect(user));
        Assert.True(user.IsConnected);
        Assert.NotEqual(0, core.SACMgr.GetUserWithDelete("alice"));
    }

    [Fact]
    public void ConnectFallsBackToTheOfflineDatabase()
    {
        TestData.Server(TestData.User("alice", "pw", "Alice"));
        // With the server file deleted, only the offline file holds users. Finding the offline
        // user but not the server user therefore proves the fallback.
        File.Delete(TestData.ServerFile);
        TestData.WriteUsers(TestData.OfflineFile, TestData.User("carol", "pw", "Carol"));
        LSSSmzAtstControlCore core = NewCore(new AxLSSSmzAtstEx());
        SmzAtstUser user = new SmzAtstUser();

        Assert.True(core.Connect(user));
        Assert.True(user.IsConnected);
        Assert.NotEqual(0, core.SACMgr.GetUserWithDelete("carol"));
        Assert.Equal(0, core.SACMgr.GetUserWithDelete("alice"));
    }

    [Fact]
    public void LabSolutionsToolNeedsNoSettingAndKeepsTheConnection()
    {
        TestData.Server(TestData.User("alice", "pw", "Alice"));
        // Deleting the server registry key leaves the core with no server setting. The control is
        // instead opened directly on the server file, because kind 0 treats DataSource as the file
        // itself.
        Registry.LocalMachine.DeleteSubKeyTree(TestData.ServerKey);
        AxLSSSmzAtstEx control = new AxLSSSmzAtstEx { DataSource = TestData.ServerFile, Connected = true };
        LSSSmzAtstControlCore core = NewCore(control);
        SmzAtstUser user = new SmzAtstUser();

        // without the server setting any other tool cannot connect
        Assert.False(core.Connect(user));
        Assert.False(user.IsConnected);

        // CurrentAttestTool is a static setting, so it stays at LabSolutions after this test ends.
        Part11DataManager.CurrentAttestTool = Part11DataManager.AttestTool.LabSolutions;
        Assert.True(core.Connect(user));
        Assert.True(user.IsConnected);
        // Disconnecting must clear the user's flag but leave the caller's own control connected.
        Assert.True(core.DisConnect(user));
        Assert.False(user.IsConnected);
        Assert.True(control.Connected);
    }
}
