/*
 * Tests SecurityDBMgr, the local security database, together with its user record set. The cases
 * cover syncing from the server through Init, password checks, removal with cursor movement and
 * saving, and a file that cannot be parsed. Each test sets up its server and local users first.
 * Where the test must show what was saved rather than what is held in memory, it reopens the
 * database.
 */
using System.IO;
using WingSALD_II.AppSecDB;
using WingSALD_II.LSSSolleniaAtstLoginUIController;
using Xunit;

public class SecurityDBTests
{
    [Fact]
    public void InitBringsTheLocalDatabaseInStepWithTheServer()
    {
        // The server has A, a disabled B and C, and the local database has a, B and D. After Init,
        // A is expected to be updated under a case-insensitive ID match, B disabled, C added as
        // enabled, and D removed.
        TestData.Server(TestData.User("A", "pwA", "A New"), TestData.User("B", "pwB", "B", true), TestData.User("C", "pwC", "C"));
        TestData.LocalUser("a", "old", "A Old");
        TestData.LocalUser("B", "pwB", "B");
        TestData.LocalUser("D", "pwD", "D");

        Assert.True(new LSSSolleniaAtstLoginUIControllerForm().Init());

        SecurityDBMgr.Instance.Open();
        RecordSetUser rs = SecurityDBMgr.Instance.GetRecordSetUser();
        Assert.True(rs.SetCurrentRecord("A"));
        Assert.Equal("A New", rs.UserFullName);
        Assert.True(SecurityDBMgr.Instance.CheckUser("A", "pwA"));
        Assert.True(rs.SetCurrentRecord("B"));
        Assert.False(rs.UserEnable);
        Assert.True(rs.SetCurrentRecord("C"));
        Assert.True(rs.UserEnable);
        Assert.False(rs.SetCurrentRecord("D"));
    }

    [Fact]
    public void CheckUserNeedsAnEnabledUserAndTheRightPassword()
    {
        TestData.Server();
        TestData.LocalUser("alice", "pw", "Alice");
        TestData.LocalUser("bob", "pw", "Bob", false);

        // An upper-case ID passes, so user lookup ignores case.
        Assert.True(SecurityDBMgr.Instance.CheckUser("ALICE", "pw"));
        Assert.False(SecurityDBMgr.Instance.CheckUser("alice", "wrong"));
        Assert.False(SecurityDBMgr.Instance.CheckUser("bob", "pw"));
        Assert.False(SecurityDBMgr.Instance.CheckUser("carol", "pw"));
    }

    [Fact]
    public void RemoveLeavesTheCursorOnTheNextRecordAndSaves()
    {
        TestData.Server();
        TestData.LocalUser("one", "pw", "1");
        TestData.LocalUser("two", "pw", "2");
        TestData.LocalUser("three", "pw", "3");
        RecordSetUser rs = SecurityDBMgr.Instance.GetRecordSetUser();
        // MoveFirst then MoveNext puts the cursor on the second of three records. After removing
        // it, the cursor is expected on the third record, with end-of-file one step later.
        rs.MoveFirst();
        rs.MoveNext();

        rs.Remove();

        Assert.Equal("three", rs.UserID);
        rs.MoveNext();
        Assert.True(rs.IsEOF);
        // Reopening reads the file back from disk, so this check proves the removal was written
        // out.
        SecurityDBMgr.Instance.Open();
        Assert.False(SecurityDBMgr.Instance.GetRecordSetUser().SetCurrentRecord("two"));
    }

    [Fact]
    public void AnUnreadableDatabaseGivesNoRecordSet()
    {
        TestData.Server();
        // An unterminated element makes the XML unreadable.
        File.WriteAllText(SecurityDBMgr.FilePath, "<AppSecDB><User>");
        SecurityDBMgr.Instance.Open();

        Assert.Null(SecurityDBMgr.Instance.GetRecordSetUser());
        Assert.False(SecurityDBMgr.Instance.UpdateUserInfoFromSolleniaAtst("alice", "Alice", TestData.Hash("pw"), false));
    }
}
