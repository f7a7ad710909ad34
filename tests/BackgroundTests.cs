/*
 * Tests the background password change and profile reload of LSSSmzAtstControlCore. Each call
 * builds a fresh core and fresh controls, so no control state carries over from an earlier call. A
 * password change is judged by searching the server file for the expected hash. A reload is judged
 * by the profile fields copied into the user object, which must come from the server for an online
 * user and from the local database for a user marked as a local login.
 */
using System.IO;
using AxLSSSmzAtstExLib;
using WingSALD_II.LSSSmzAtstLoginUIController;
using WingSALD_II.SmzAtstUser;
using Xunit;

public class BackgroundTests
{
    private readonly LSSSmzAtstHiddenUIController hidden = new LSSSmzAtstHiddenUIController();

    private bool ChangePassword(SmzAtstUser user, string oldPassword, string newPassword)
    {
        var core = new LSSSmzAtstControlCore(hidden, new AxLSSSmzAtstEx());
        return core.ChangePasswordBackground(user, oldPassword, newPassword, newPassword, hidden, new AxLSSSmzAtstEx());
    }

    private bool Reload(SmzAtstUser user)
    {
        var core = new LSSSmzAtstControlCore(hidden, new AxLSSSmzAtstEx());
        return core.ReloadUserConfigBackground(user, hidden, new AxLSSSmzAtstEx());
    }

    [Fact]
    public void ChangePasswordWritesTheNewHashOnlyAfterTheRightOldPassword()
    {
        TestData.Server(TestData.User("alice", "old", "Alice"));
        var alice = new SmzAtstUser { UserID = "alice" };

        // A wrong old password must fail and must leave the stored hash of the old password in the
        // server file.
        Assert.False(ChangePassword(alice, "wrong", "new"));
        Assert.Contains(TestData.Hash("old"), File.ReadAllText(TestData.ServerFile));

        Assert.True(ChangePassword(alice, "old", "new"));
        Assert.Contains(TestData.Hash("new"), File.ReadAllText(TestData.ServerFile));
    }

    [Fact]
    public void ChangePasswordRefusesAnOfflineUser()
    {
        TestData.Server(TestData.User("alice", "old", "Alice"));

        // IsLocalLogin marks the user as offline, so even the right old password must be refused
        // and the server file left as it was.
        Assert.False(ChangePassword(new SmzAtstUser { UserID = "alice", IsLocalLogin = true }, "old", "new"));
        Assert.Contains(TestData.Hash("old"), File.ReadAllText(TestData.ServerFile));
    }

    [Fact]
    public void ReloadReadsAnOnlineUserFromTheServer()
    {
        TestData.Server(TestData.User("alice", "pw", "Alice"));
        var alice = new SmzAtstUser { UserID = "alice", UserFullName = "Alice" };
        // The server file is rewritten after the user object was filled, so a full name of "Alice
        // Changed" proves that the reload read the server again.
        TestData.WriteUsers(TestData.ServerFile, TestData.User("alice", "pw", "Alice Changed"));

        Assert.True(Reload(alice));
        Assert.Equal("alice", alice.UserID);
        Assert.Equal("Alice Changed", alice.UserFullName);
    }

    [Fact]
    public void ReloadReadsAnOfflineUserFromTheLocalDatabase()
    {
        TestData.Server(TestData.User("alice", "pw", "Alice Server"));
        TestData.LocalUser("alice", "pw", "Alice Local");
        var alice = new SmzAtstUser { UserID = "alice", IsLocalLogin = true };

        Reload(alice);
        Assert.Equal("Alice Local", alice.UserFullName);
        // PassHash is expected to hold the local password in the same hashed form that
        // TestData.Hash gives.
        Assert.Equal(TestData.Hash("pw"), alice.PassHash);
    }
}
