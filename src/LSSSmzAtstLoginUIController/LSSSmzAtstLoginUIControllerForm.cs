/*
 * Shows the login form as an unlock dialog for the user who holds the SmzUILockMgr lock.
 * UnlockOnWorkThread runs the dialog on its own STA thread while the caller keeps pumping
 * messages. The OK handler checks the typed password against the local security DB and keeps the
 * dialog open on failure. Only after the dialog is accepted is the lock released for that user.
 */
using System.Threading;
using System.Windows.Forms;
using WingSALD_II.AppSecDB;
using WingSALD_II.LSSSolleniaAtstLoginUI;
using WingSALD_II.Message.Properties;

namespace WingSALD_II.LSSSmzAtstLoginUIController
{
    /// <summary>
    /// Smzロック画面の[Unlock ユーザ]画面（ログイン画面を使う）: Sollenia の UnlockOnWorkThread と同じ手順
    /// </summary>
    public class LSSSmzAtstLoginUIControllerForm : LSSSolleniaAtstLoginUIForm
    {
        private LSSSmzAtstLoginUIControllerForm(SmzAtstUser.SmzAtstUser user)
        {
            IsNeedLockableForm = false;
            Text = Resources.IDS_01318;
            LoginIDString = user.UserID;
            LoginIDEnabled = false;
            CancelButtonEnabled = false;
            OkBtnClick += new System.EventHandler(OkButton_Click);
        }

        private void OkButton_Click(object sender, System.EventArgs e)
        {
            // ローカルのセキュリティDBでパスワードをチェックする。失敗なら画面はそのまま
            SecurityDBMgr.Instance.Open();
            // Open rereads the file on every click, so a password changed since the last try is
            // used; an unreadable file leaves the dialog open.
            DialogResult = SecurityDBMgr.Instance.CheckUser(LoginIDString, PasswordString) ? DialogResult.OK : DialogResult.None;
        }

        /// <summary>   [Unlock ユーザ]画面を STA のワーカースレッドで表示し、ロックを解除する </summary>
        /// <returns>   true       :ロック解除<br />false      :ロック中のまま</returns>
        public static bool UnlockOnWorkThread(SmzAtstUser.SmzAtstUser user)
        {
            if (!SmzUILockMgr.Instance.IsLock)
            {
                return true;
            }

            bool unlock = false;
            var trUnLocker = new Thread(() =>
            {
                using (var frmunlock = new LSSSmzAtstLoginUIControllerForm(user))
                {
                    unlock = frmunlock.ShowDialog() == DialogResult.OK;
                }
            });
            // The title is read from resources in the constructor, on the worker thread, so the
            // caller's UI culture is copied to get the same language.
            trUnLocker.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Windows Forms dialogs need a single-threaded apartment, and the apartment must be
            // set before Start.
            trUnLocker.SetApartmentState(ApartmentState.STA);
            trUnLocker.Start();
            // 待つ間も呼出し元のメッセージを処理する
            while (trUnLocker.IsAlive)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }

            // Unlock returns true while the lock is still held, hence the negation: with the same
            // user ID the lock clears and the result is true, but if another user holds it the
            // result is false. A dialog that was not accepted skips Unlock and leaves the lock in
            // place.
            return unlock && !SmzUILockMgr.Instance.Unlock(user);
        }
    }
}
