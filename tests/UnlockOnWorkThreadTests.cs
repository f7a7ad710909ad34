/*
 * Tests unlocking when the password dialog runs on a thread other than the test's own. It covers
 * the lock screen controller's unlock button and
 * LSSSolleniaAtstLoginUIControllerForm.UnlockOnWorkThread. A background thread finds the visible
 * dialog and answers it through Invoke, so each answer runs on the dialog's own thread. Both tests
 * expect a wrong password to keep the dialog open and the right one to close it with OK and clear
 * the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WingSALD_II.LSSSmzAtstLoginUIController;
using WingSALD_II.LSSSolleniaAtstLoginUI;
using WingSALD_II.LSSSolleniaAtstLoginUIController;
using WingSALD_II.SolleniaAtstUser;
using Xunit;

public class UnlockOnWorkThreadTests
{
    /// <summary>
    /// Answers the unlock dialog that a worker thread shows, as a user would: each password in turn
    /// with the OK button, on the dialog's own thread. Gives the dialog result seen after each.
    /// </summary>
    private static List<string> AnswerWorkerDialog(params string[] passwords)
    {
        var results = new List<string>();
        new Thread(() =>
        {
            LSSSolleniaAtstLoginUIForm dialog = null;
            // Polls every 50 ms until a visible login dialog is open.
            while (dialog == null)
            {
                Thread.Sleep(50);
                try
                {
                    dialog = Application.OpenForms.OfType<LSSSolleniaAtstLoginUIForm>().FirstOrDefault(form => form.Visible && form.InvokeRequired);
                }
                catch (InvalidOperationException)
                {
                    // the list of open forms changed while it was read
                }
            }
            try
            {
                foreach (string password in passwords)
                {
                    // Invoke blocks until the delegate has run on the dialog's thread, so each
                    // answer is handled before the next is sent and the results stay in order.
                    dialog.Invoke((MethodInvoker)delegate
                    {
                        dialog.PasswordString = password;
                        dialog.AcceptButton.PerformClick();
                        results.Add(dialog.DialogResult.ToString());
                    });
                }
            }
            catch (Exception)
            {
                // the dialog closed before all answers were given
            }
        }) { IsBackground = true }.Start();
        return results;
    }

    [Fact]
    public void LockScreenClosesOnlyAfterTheRightPassword()
    {
        TestData.Server();
        TestData.LocalUser("alice", "pw", "Alice");
        var alice = new SolleniaAtstUser { UserID = "alice" };
        using (var lockScreen = new LSSSmzAtstLockingUIControllerForm())
        {
            bool lockedOnLoad = false;
            List<string> results = null;
            // This handler runs while the lock screen loads, so the lock state is sampled at that
            // moment. The answering thread is started before the unlock click shows the dialog it
            // will answer.
            lockScreen.OnLoadUIForm += (sender, e) =>
            {
                lockedOnLoad = SmzUILockMgr.Instance.IsLock;
                results = AnswerWorkerDialog("wrong", "pw");
                lockScreen.UnlockBtnClick(lockScreen, e);
            };

            Assert.True(lockScreen.Locking(alice));
            Assert.True(lockedOnLoad);
            Assert.Equal(new[] { "None", "OK" }, results);
            Assert.False(SmzUILockMgr.Instance.IsLock);
            Assert.Equal(1, lockScreen.UnlockButtonFlag);
        }
    }

    [Fact]
    public void SolleniaUnlockOnWorkThreadUnlocksAfterTheRightPassword()
    {
        TestData.Server();
        TestData.LocalUser("alice", "pw", "Alice");
        var alice = new SolleniaAtstUser { UserID = "alice" };
        // Locking first gives UnlockOnWorkThread a lock to clear. The answerer is started before
        // the call, since the call returns only after its dialog closes, and the recorded results
        // are checked after it.
        SolleniaUILockMgr.Instance.Lock(alice);
        List<string> results = AnswerWorkerDialog("wrong", "pw");

        Assert.True(LSSSolleniaAtstLoginUIControllerForm.UnlockOnWorkThread(alice));
        Assert.Equal(new[] { "None", "OK" }, results);
        Assert.False(SolleniaUILockMgr.Instance.IsLock);
    }
}
