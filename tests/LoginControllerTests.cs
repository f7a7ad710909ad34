/*
 * Drives the Sollenia login controller form end to end without a person. A timer started on the
 * dialog's Shown event types into the dialog and presses OK, so a modal Login or ToggleLock call
 * can return. Each test checks the returned result, the dialog result recorded after each answer,
 * and the state left behind in the security database, the lock manager or the server session. One
 * test runs a login on an STA thread with a time limit, so that a dialog which never closes fails
 * the test instead of hanging it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AxLSSSmzAtstExLib;
using Microsoft.Win32;
using WingSALD_II.AppSecDB;
using WingSALD_II.AtstUser;
using WingSALD_II.ClassAgentLowUtility;
using WingSALD_II.LSSSolleniaAtstLoginUI;
using WingSALD_II.LSSSolleniaAtstLoginUIController;
using WingSALD_II.SolleniaAtstUser;
using Xunit;

public class LoginControllerTests
{
    /// <summary>
    /// Answers the dialog once it is shown, as a user would: each password in turn, typed and sent
    /// with the OK button at a timer tick of its own. Gives the dialog result seen after each, with
    /// " login" while the server has a logged in user; a dialog still open after them is cancelled.
    /// </summary>
    private static List<string> Answer(LSSSolleniaAtstLoginUIForm form, string id, params string[] passwords)
    {
        var results = new List<string>();
        var next = new Queue<string>(passwords);
        // A Windows Forms timer ticks on the thread running the modal dialog's message loop, so
        // the handler may touch the form directly. One answer per tick lets the dialog react to
        // each OK before the next answer is typed.
        var timer = new Timer { Interval = 50 };
        timer.Tick += delegate
        {
            // Once the answers run out, a dialog that is still showing is cancelled, so the modal
            // call returns instead of waiting forever.
            if (next.Count == 0)
            {
                timer.Stop();
                if (form.Visible)
                {
                    form.DialogResult = DialogResult.Cancel;
                }
                return;
            }
            // A null id leaves the ID box with whatever the dialog put there.
            if (id != null)
            {
                form.LoginIDString = id;
            }
            form.PasswordString = next.Dequeue();
            form.AcceptButton.PerformClick();
            // The result stays None when OK leaves the dialog open, which is what the tests expect
            // after a wrong password.
            results.Add(form.DialogResult + (form.SACMgr.IsUserLogin ? " login" : ""));
        };
        // The timer starts only once the form is shown, so nothing is typed before the dialog
        // exists.
        form.Shown += (sender, e) => timer.Start();
        return results;
    }

    private static IAtstUser ClassAgentLogin()
    {
        TestData.Server(TestData.User("alice", "pw", "Alice Server"));
        Part11DataManager.CurrentAttestTool = Part11DataManager.AttestTool.ClassAgent;
        var form = new LSSSolleniaAtstLoginUIControllerForm();
        List<string> results = Answer(form, "alice", "wrong", "pw");
        IAtstUser user = new SolleniaAtstUser();

        Assert.True(form.Login(ref user));
        // The wrong password leaves the dialog open with no server session. The right password
        // then closes it with OK and a logged-in user.
        Assert.Equal(new[] { "None", "OK login" }, results);
        return user;
    }

    [Fact]
    public void ClassAgentLoginAsksAgainAfterAWrongPassword()
    {
        IAtstUser user = ClassAgentLogin();

        Assert.Equal("Alice Server", ((SolleniaAtstUser)user).UserFullName);
        Assert.True(((SolleniaAtstUser)user).IsConnected);
        Assert.Same(user, AtstUserMgr.Instance.LoginUser);
        // For CheckUser to pass, the login must have put this user and password into the local
        // security database.
        SecurityDBMgr.Instance.Open();
        Assert.True(SecurityDBMgr.Instance.CheckUser("alice", "pw"));
    }

    [Fact]
    public void LogoutEndsTheServerSession()
    {
        ClassAgentLogin();

        Assert.True(new LSSSolleniaAtstLoginUIControllerForm().Logout());
        // A brand-new control is asked here, so this passes only if the login session is held per
        // process rather than per control.
        Assert.False(new AxLSSSmzAtstEx().IsUserLogin);
    }

    [Fact]
    public void ToggleLockLocksAndOnlyTheLockingUserUnlocks()
    {
        TestData.Server();
        TestData.LocalUser("alice", "pw", "Alice");
        TestData.LocalUser("bob", "pw2", "Bob");
        var alice = new SolleniaAtstUser { UserID = "alice" };
        var bob = new SolleniaAtstUser { UserID = "bob" };

        // No answering timer is set up for this call, so it must lock without showing a dialog.
        Assert.True(new LSSSolleniaAtstLoginUIControllerForm().ToggleLock(alice));
        Assert.True(SolleniaUILockMgr.Instance.IsLock);

        var other = new LSSSolleniaAtstLoginUIControllerForm();
        // Another user, even with their own right password, must not be able to lift a lock held
        // by a different user.
        Answer(other, null, "pw2");
        Assert.False(other.Unlock(bob));
        Assert.True(SolleniaUILockMgr.Instance.IsLock);

        var form = new LSSSolleniaAtstLoginUIControllerForm();
        // On a locked state, ToggleLock asks for the locking user's password. The wrong one keeps
        // the dialog open, and the right one closes it and unlocks.
        List<string> results = Answer(form, null, "wrong", "pw");
        Assert.True(form.ToggleLock(alice));
        Assert.Equal(new[] { "None", "OK" }, results);
        Assert.False(SolleniaUILockMgr.Instance.IsLock);
    }

    [Fact]
    public void ServerDialogLoginEndsWhenTheServerCannotBeConnected()
    {
        TestData.Server();
        // With the server key gone, the connection fails. The login runs on its own STA thread
        // because Windows Forms dialogs need one.
        Registry.LocalMachine.DeleteSubKeyTree(TestData.ServerKey);
        bool result = true;
        var thread = new System.Threading.Thread(() =>
        {
            IAtstUser user = new SolleniaAtstUser();
            result = new LSSSolleniaAtstLoginUIControllerForm().Login(ref user);
        });
        thread.SetApartmentState(System.Threading.ApartmentState.STA);
        thread.Start();
        // The 10-second join limit turns a dialog left waiting for input into a failed assertion
        // rather than a test run that never ends.
        bool ended = thread.Join(10000);
        if (!ended)
        {
            thread.Abort();
        }

        Assert.True(ended);
        Assert.False(result);
    }

    [Fact]
    public void LoginRefusesAUserThatIsNotASolleniaUser()
    {
        TestData.Server(TestData.User("alice", "pw", "Alice"));
        var form = new LSSSolleniaAtstLoginUIControllerForm();
        bool shown = false;
        // The event never firing shows that the form was not even loaded for a user of the base
        // SmzAtstUser type.
        form.OnLoadUIForm += (sender, e) => shown = true;
        IAtstUser user = new WingSALD_II.SmzAtstUser.SmzAtstUser();

        Assert.False(form.Login(ref user));
        Assert.False(shown);
    }
}
