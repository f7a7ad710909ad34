/*
 * Drives the Sollenia attester login window in four modes held in Core.AuthMode: a connection
 * check (Init), login, unlock, and an Unknown mode that does nothing. Each public entry point
 * saves the thread's cultures and puts the user and mode into Core. It then shows this form
 * modelessly, shows it as a modal dialog, or never shows it at all. Afterwards it restores the
 * cultures and disposes the form, so one instance serves a single call. The load handler sets the
 * caption and enabled controls from the mode. The OK button and Login's retry loop both go through
 * LoginProcSub, which connects through Core, logs in through SACMgr, refreshes the security
 * database and reports the outcome in DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WingSALD_II.Message.Properties;
using WingSALD_II.AppSecDB;
using WingSALD_II.SolleniaAtstUser;
using WingSALD_II.AtstUser;
using WingSALD_II.ClassAgentLowUtility;
using WingSALD_II.Images.Properties;


namespace WingSALD_II.LSSSolleniaAtstLoginUIController
{
    /// <summary>
    /// Sollenia Attester Login UI Controller フォーム
    /// </summary>
    public partial class LSSSolleniaAtstLoginUIControllerForm : WingSALD_II.LSSSolleniaAtstLoginUI.LSSSolleniaAtstLoginUIForm
    {
        #region メンバ

        /// <summary>   Core部分 </summary>
        public LSSSolleniaAtstControlCore Core;

        /// <summary>   GDI オブジェクトの解放 (GetHbitmap のハンドル) </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion

        #region プロパティ

        #region Userプロパティ

        /// <summary>   Smz認証ユーザ情報 </summary>
        public override IAtstUser User
        {
            get
            {
                // Core is created in Form_SubConstructor; until it exists, the getter returns null
                // and the setter ignores the value.
                if (Core == null)
                {
                    return null;
                }
                return Core.user;
            }
            set
            {
                if (Core == null)
                {
                    return ;
                }
                // The cast throws for any IAtstUser that is not a SolleniaAtstUser; a null value
                // is stored as null.
                Core.user = (SolleniaAtstUser.SolleniaAtstUser)value;
            }
        }

        #endregion

        #endregion

        #region 初期化関数

        /// <summary>   初期化（コネクションチェック） </summary>
        /// <returns>   true       :成功<br />false      :失敗</returns>
        public override bool Init()
        {
            bool RetV = false;
            // カルチャIDを退避
            System.Globalization.CultureInfo ctu1 = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Both the formatting culture and the UI culture are captured here and written back
            // after the form is closed, so a culture change made while the form is up does not
            // outlive the call.
            System.Globalization.CultureInfo ctu2 = System.Threading.Thread.CurrentThread.CurrentUICulture;

            // Init disposes this very form at its end, so the instance cannot be shown again after
            // it; a later call needs a new instance.
            var frm = this;

            // Init mode only checks the connection, so no user is kept; the load handler sees Init
            // and disables the ID box, the password box and OK.
            frm.Core.user = null;
            frm.Core.AuthMode = LSSSolleniaAtstControlCore.AuthenticationMode.Init;
            // Show is modeless and returns at once; InitAttestCheck then runs synchronously with
            // the window visible, and its result becomes Init's return value.
            frm.Show();
            RetV = frm.Core.InitAttestCheck(frm);
            frm.Close();

            // カルチャIDを復帰
            System.Threading.Thread.CurrentThread.CurrentCulture = ctu1;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ctu2;
            // The message resources are pointed at the restored UI culture too, so strings loaded
            // later come out in the caller's language.
            WingSALD_II.Message.Properties.Resources.Culture =ctu2;

            // Closing a form shown modelessly already disposes it, so this check keeps Dispose
            // from running a second time.
            if (!frm.IsDisposed)
            {
                frm.Dispose(true);
            }
            frm = null;
            return RetV;
        }
        #endregion

        #region ログイン処理

        /// <summary>   ログイン処理 </summary>
        /// <param name="user">ログインするユーザ</param>
        /// <returns>true    :成功<br />false   :失敗</returns>
        public override bool Login(ref IAtstUser user)
        {
            bool RetV = false;

            // カルチャIDを退避
            System.Globalization.CultureInfo ctu1 = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo ctu2 = System.Threading.Thread.CurrentThread.CurrentUICulture;

            LSSSolleniaAtstLoginUIControllerForm frm = null;

            // Only a SolleniaAtstUser can log in here; any other IAtstUser, or null, returns false
            // before the form or Core is touched.
            if (!(user is SolleniaAtstUser.SolleniaAtstUser))
            {
                return RetV;
            }

            // The same instance is reused and is disposed at the end, as in Init.
            frm = this;

            // This user's ID prefills the login field in the load handler, and on success
            // Core.user is handed back through the ref parameter.
            frm.Core.user = (SolleniaAtstUser.SolleniaAtstUser)user;
            frm.Core.AuthMode = LSSSolleniaAtstControlCore.AuthenticationMode.Login;
            DialogResult dlgrslt = DialogResult.Cancel;
            var dlgmode = true;
            // With the ClassAgent attest tool the form itself is the login window: its OK button
            // runs LoginProcSub with dlgmode false, so LoginCore uses the typed ID and password.
            // With any other tool this form is never shown; LoginProcSub runs with dlgmode true,
            // and LoginDlgCore opens the login dialog provided through SACMgr.
            if (Part11DataManager.IsClassAgentAttestTool())
            {
                dlgmode = false;
                dlgrslt = frm.ShowDialog();
            }
            else
            {
                var whileloop = true;
                // The dialog path is repeated as long as LoginProcSub leaves DialogResult at None
                // (login failure or a failed user sync). Only OK or Cancel ends the loop; a failed
                // connection gives Cancel.
                while (whileloop)
                {
                    frm.LoginProcSub(dlgmode);
                    // Example: UserLoginDlg returns nonzero but ErrorCode is not 0, so
                    // LoginDlgCore returns false without touching DialogResult. LoginProcSub then
                    // disconnects and sets None, and the loop offers the dialog again. If
                    // UserLoginDlg returns 0, LoginDlgCore sets Cancel and the loop ends.
                    switch (frm.DialogResult)
                    {
                        case DialogResult.Cancel:
                            whileloop = false;
                            break;
                        case DialogResult.OK:
                            whileloop = false;
                            break;
                        case DialogResult.None:
                            break;
                    }
                }
                dlgrslt = frm.DialogResult;
            }


            // カルチャIDを復帰
            System.Threading.Thread.CurrentThread.CurrentCulture = ctu1;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ctu2;
            WingSALD_II.Message.Properties.Resources.Culture = ctu2;

            // Only OK means a logged-in user: the caller's reference is replaced by Core.user and
            // the login is registered with AtstUserMgr. Cancel leaves user as it was passed in and
            // returns false.
            if (DialogResult.OK == dlgrslt)
            {
                user = frm.Core.user;
                WingSALD_II.AtstUser.AtstUserMgr.Instance.Login(frm.Core.user);
                RetV = true;

            }

            if (!frm.IsDisposed)
            {
                frm.Dispose(true);
            }
            frm = null;
            return RetV;
        }

        #endregion

        #region ログアウト処理

        /// <summary>   ログアウト処理 </summary>
        /// <returns>   true       :成功<br />false      :失敗</returns>
        public override bool Logout()
        {
            // Logout needs SACMgr; without it nothing is logged out and false is returned. A user
            // who is not logged in is not an error, and true is still returned.
            var ctrlmgr = this.SACMgr;
            if (ctrlmgr == null)
            {
                return false;
            }
            // ユーザがログイン中 ?
            if (ctrlmgr.IsUserLogin)
            {
                // ログアウト処理
                ctrlmgr.UserLogout();
            }

            return true;
        }

        #endregion

        #region Unlock処理

        /// <summary>   Unlock処理 </summary>
        /// <param name="user">Unlockするユーザ</param>
        /// <returns>    ture    :Unlock成功<br />false   :Unlock失敗</returns>
        public override bool ToggleLock(IAtstUser user)
        {
            bool retv = false;

            // When the UI is not locked, the lock manager makes this user the lock owner without
            // any dialog; when it is locked, the call goes to Unlock, which asks for the password.
            if (!SolleniaUILockMgr.Instance.IsLock)
            {
                retv = SolleniaUILockMgr.Instance.Lock(user);
            }
            else
            {
                retv = this.Unlock(user);
            }

            return retv;
        }
        /// <summary>   Unlock処理 </summary>
        /// <param name="user">Unlockするユーザ</param>
        /// <returns>    ture    :Unlock成功<br />false   :Unlock失敗</returns>
        public override bool Unlock(IAtstUser user)
        {
            bool RetV = false;

            // With nothing locked there is nothing to unlock, so the call succeeds without showing
            // a dialog.
            if (!SolleniaUILockMgr.Instance.IsLock)
            {
                return true;
            }

            // カルチャIDを退避
            System.Globalization.CultureInfo ctu1 = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Globalization.CultureInfo ctu2 = System.Threading.Thread.CurrentThread.CurrentUICulture;

            LSSSolleniaAtstLoginUIControllerForm frm = this;
            // Assigning through the User property applies its cast, so a user that is not a
            // SolleniaAtstUser throws here before the form is shown.
            frm.User = user;
            // In Unlock mode the load handler fixes the login ID to this user, disables Cancel and
            // focuses the password box. LoginProcSub then checks the ID and password against the
            // security database instead of connecting.
            frm.Core.AuthMode = LSSSolleniaAtstControlCore.AuthenticationMode.Unlock;
            // ShowDialog returns only once DialogResult is left at something other than None. A
            // failed password check in LoginProcSub sets None, so the dialog stays up for another
            // try.
            DialogResult diagrst = frm.ShowDialog();

            // カルチャIDを復帰
            System.Threading.Thread.CurrentThread.CurrentCulture = ctu1;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ctu2;
            WingSALD_II.Message.Properties.Resources.Culture = ctu2;


            // The lock manager is asked to release the lock only after the dialog ends with OK;
            // any other dialog result makes Unlock return false.
            if (DialogResult.OK == diagrst)
            {
                // UNLOCK用のログインユーザと”ロック”を行ったユーザが違えば、
                // “ロック”を行ったユーザのパスワードを再チェックする
                if (SolleniaUILockMgr.Instance.Unlock(user))
                {
                    RetV = false;
                }
                else
                {
                    RetV = true;
                }
            }


            // A form shown with ShowDialog is not disposed by closing it, so it is disposed here
            // and cannot be used afterwards.
            if (!frm.IsDisposed)
            {
                frm.Dispose(true);
            }
            frm = null;

            return RetV;
        }

        #endregion

        #region construction

        /// <summary>
        /// Both constructors lead into Form_SubConstructor(IAtstUser); the parameterless one ends
        /// up passing null.
        /// </summary>
        public LSSSolleniaAtstLoginUIControllerForm()
        {
            this.Form_SubConstructor();

        }
        /// <summary>
        /// TryUnLocker uses this constructor to build a fresh unlock form that already holds the
        /// locked user.
        /// </summary>
        public LSSSolleniaAtstLoginUIControllerForm(SolleniaAtstUser.SolleniaAtstUser user)
        {
            this.Form_SubConstructor(user);
        }
        public override void Form_SubConstructor()
        {
            this.Form_SubConstructor(null);
        }

        /// <summary>   SOLLENIA Attester独自の初期化 </summary>
        public override void Form_SubConstructor(IAtstUser user)
        {
            this.IsNeedLockableForm = false;

            // Core is created once per form; a repeat call keeps the existing Core and only
            // replaces its user. At this point Core receives ASACtrl even when it is null.
            if (Core == null)
            {
                Core = new LSSSolleniaAtstControlCore(this, this.ASACtrl);
            }

            // The same cast rule applies as in the User setter, so both the null default and a
            // SolleniaAtstUser pass.
            Core.user = (SolleniaAtstUser.SolleniaAtstUser)user;

            // Without ASACtrl, Core gets no second setup step and this class attaches none of its
            // button, load or deactivate handlers.
            if (this.ASACtrl != null)
            {

                Core.LSSSolleniaAtstControlCoreSub(this, this.ASACtrl);

                // Each handler is attached only while its event is still empty, so running this
                // method again does not attach a handler twice.
                if (this.OkBtnClick == null)
                {
                    this.OkBtnClick += new EventHandler(OkButton_Click);
                }
                if (this.CancelBtnClick == null)
                {
                    this.CancelBtnClick += new EventHandler(CancelBtn_Click);
                }

                if (this.OnLoadUIForm == null)
                {
                    this.OnLoadUIForm += new EventHandler(LSSSolleniaAtstLoginUIController_Load);
                }
                if (this.OnDeactivateUIForm == null)
                {
                    this.OnDeactivateUIForm += new EventHandler(LSSSolleniaAtstLoginUIController_Deactivate);
                }
            }
        }
        #endregion

        #region イベント処理

        /// <summary>   LSSSolleniaAtstLoginUI_LoadUIFormイベント  </summary>
        /// <param name ="sender">   object<br />発信者</param>
        /// <param name ="e">      EventArgs<br />イベント情報</param>
        private void LSSSolleniaAtstLoginUIController_Load(object sender, System.EventArgs e)
        {
            // This handler runs when the base form raises OnLoadUIForm, so it reads the mode the
            // caller put into Core before showing the form.
            switch (Core.AuthMode)
            {
                // Unknown mode shows an untitled window in which only Cancel is enabled.
                case LSSSolleniaAtstControlCore.AuthenticationMode.Unknown:
                    this.Text = "";
                    this.LoginIDString = "";
                    this.LoginIDEnabled = false;
                    this.PasswordEnabled = false;
                    this.OkButtonEnabled = false;
                    this.CancelButtonEnabled = true;
                    this.PasswordString = "";
                    InitMode = false;

                    break;

                // Login mode prefills the ID of Core.user but keeps it editable; the password
                // always starts empty.
                case LSSSolleniaAtstControlCore.AuthenticationMode.Login:

                    this.Text = WingSALD_II.Message.Properties.Resources.IDS_01336;
                    if (Core.user != null)
                    {
                        this.LoginIDString = Core.user.UserID;
                    }
                    else
                    {
                        this.LoginIDString = "";
                    }
                    this.PasswordString = "";
                    this.LoginIDEnabled = true;
                    this.PasswordEnabled = true;
                    this.OkButtonEnabled = true;
                    this.CancelButtonEnabled = true;
                    InitMode = false;

                    break;

                // Unlock mode shows the locked user's ID read-only, moves the cursor to the
                // password box and disables Cancel, so the Cancel button offers no way out.
                case LSSSolleniaAtstControlCore.AuthenticationMode.Unlock:

                    this.Text = WingSALD_II.Message.Properties.Resources.IDS_01318;
                    if (Core.user != null)
                    {
                        this.LoginIDString = Core.user.UserID;
                    }
                    else
                    {
                        this.LoginIDString = "";
                    }
                    this.PasswordString = "";
                    this.LoginIDEnabled = false;
                    this.PasswordEnabled = true;
                    this.OkButtonEnabled = true;
                    this.CancelButtonEnabled = false;
                    this.PasswordSelect();

                    InitMode = false;

                    break;

                // Init mode sets InitMode first. The ID box, password box and OK stay disabled
                // while the connection is checked, leaving only Cancel.
                case LSSSolleniaAtstControlCore.AuthenticationMode.Init:
                    InitMode = true;

                    this.Text = WingSALD_II.Message.Properties.Resources.IDS_10967;
                    this.LoginIDString = "";
                    this.PasswordString = "";
                    this.LoginIDEnabled = false;
                    this.PasswordEnabled = false;
                    this.OkButtonEnabled = false;
                    this.CancelButtonEnabled = true;

                    break;
            }
        }

        /// <summary>   Unlock画面で非アクティブになったらアクティブ化 </summary>
        /// <param name ="sender">   object<br />発信者</param>
        /// <param name ="e">      EventArgs<br />イベント情報</param>
        private void LSSSolleniaAtstLoginUIController_Deactivate(object sender, System.EventArgs e)
        {
            // Only an enabled, topmost login window pulls activation back; otherwise losing
            // activation is accepted.
            if (this.Enabled)
            {
                if (!this.TopMost) { return; }


                // Form.ActiveForm is the form that took activation; when it is null or this form,
                // nothing is done.
                Form frm = Form.ActiveForm;

                //最初にアクティブになったフォームを判定する。
                if (frm != null && frm != this)
                {
                    //トップレベルのフォームを設定するまで繰り返す
                    try
                    {
                        // An active form that is already top-level skips the loop, and this form
                        // takes activation back. Example: a non-top-level window owned by this
                        // form is active; walking Owner reaches this form and returns, so that
                        // window keeps focus. If the chain hits a null Owner first, reading
                        // TopLevel on null throws, and the catch returns without reactivating.
                        while (!frm.TopLevel)
                        {
                            //親フォームを取得
                            frm = frm.Owner;
                            //フォームに設定されているOwnerがthisと合致したらthisにフォーカス与えない
                            //ログイン画面に親フォームがない状態にするとログイン画面が背面にいくため
                            if (frm == this) { return; }
                        }
                    }
                    catch (Exception)
                    {
                        return;
                    }



                    this.Activate();
                }

            }
        }

        /// <summary>   OKボタンのクリックイベント  </summary>
        /// <param name ="sender">   object<br />発信者</param>
        /// <param name ="e">      EventArgs<br />イベント情報</param>
        private void OkButton_Click(object sender, System.EventArgs e)
        {

            // The OK button always takes the non-dialog path, so the ID and password typed into
            // this form go through LoginCore.
            var dlgmode = false;
            LoginProcSub(dlgmode);

        }

        /// <summary>
        /// Every failing path overwrites DialogResult before returning. During ShowDialog the
        /// result is acted on only after the click handler returns. A path that ends with None
        /// keeps the window open, and a path that reaches the bottom sets OK and closes it. Called
        /// from Login's loop, the same value tells the loop whether to retry.
        /// </summary>
        private void LoginProcSub(Boolean dlgmode)
        {
            this.DialogResult = DialogResult.OK;

            bool isproccessed = false;
            switch (Core.AuthMode)
            {
                #region LOGINモード
                case LSSSolleniaAtstControlCore.AuthenticationMode.Login:
                    // Core.user.IsConnected is first brought in line with SACMgr.Connected, except
                    // under the LabSolutions attest tool, where the user's own flag is kept.
                    if (Core.user != null)
                    {
                        // 接続済み状態のチェック
                        bool cnt = Core.SACMgr.Connected;
                        if (cnt != Core.user.IsConnected && !Part11DataManager.IsLabSolutionsAttestTool())
                        {
                            Core.user.IsConnected = cnt;
                        }
                    }

                    // 接続済みなので、一旦切断する
                    if (Core.user.IsConnected)
                    {
                        // A connection that is already open is dropped first, so each login
                        // attempt begins with a new Connect.
                        Core.DisConnect(Core.user);
                    }

                    // 未接続なら接続する
                    if (!Core.user.IsConnected)
                    {
                        // If DisConnect left the user flagged as connected, the else branch
                        // further down disconnects again and asks for another try with None.
                        if (Core.Connect(Core.user))
                        {
                            isproccessed = true;

                            // 呼出し元がAlwaysAppSettingsかつATST_Compatible_Mode = 1の場合の考慮
                            bool old = this.TopMost;

                            // TopMost is switched off for the login call and for the
                            // password-change loop below, and is put back to its saved value after
                            // each.
                            if (old)
                            {
                                this.TopMost = false;
                            }

                            bool login = false;
                            // ****************************
                            // Login
                            // ****************************

                            if (dlgmode)
                            {
                                login = this.LoginDlgCore(LoginIDString, PasswordString, Core.user);
                            }
                            else
                            {
                                login = this.LoginCore(LoginIDString, PasswordString, Core.user);
                            }

                            // もし、TOPMOST=TRUEだったら、TOPMOST=TRUEに戻す。
                            if (old)
                            {
                                this.TopMost = old;
                            }

                            //  ServerからAttestCheck
                            if (login)
                            {
                                // パスワード有効期限チェック
                                bool streamdata = this.SACMgr.IsTimeLimitExceed();
                                // When SACMgr reports the password's time limit as exceeded, the
                                // change-password dialog is shown again for as long as ChgPwdDlg
                                // returns 0. Login only goes on once it returns something else.
                                if (streamdata)
                                {
                                    if (old)
                                    {
                                        this.TopMost = false;
                                    }
                                    // 有限時間を超えている場合は、いままでのパスワードエラーも無効
                                    do
                                    {
                                        // 現在のパスワードが正しいかどうかは、とりあえず無視
                                        // 強制的に、パスワード変更画面を表示させる
                                    } while (this.SACMgr.ChgPwdDlg() == 0);

                                    if (old)
                                    {
                                        this.TopMost = old;
                                    }
                                }

                                // After a successful login, the attester data is read for
                                // Core.user, and then the user's entry in the security database is
                                // refreshed from SACMgr.
                                Core.ReadSolleniaAttest(Core.user);

                                // ユーザ権限を更新する
                                SecurityDBMgr.Instance.Open();
                                int updateresult = 1;
                                string es = this.SACMgr.StringFromObject(this.SACMgr.UserName);
                                // A return of 0 from GetUserWithDelete counts as failure directly;
                                // any other value triggers the update. Example: the update returns
                                // false, so its message is shown, updateresult becomes 0, the
                                // connection is dropped, and None asks for another try.
                                updateresult = this.SACMgr.GetUserWithDelete(es);
                                if (updateresult != 0)
                                {
                                    bool ok = SecurityDBMgr.Instance.UpdateUserInfoFromSolleniaAtst(es,
                                            this.SACMgr.StringFromObject(this.SACMgr.UserFullUser),
                                            this.SACMgr.StringFromObject(this.SACMgr.UserPwd),
                                            this.SACMgr.BoolFromObject(this.SACMgr.UserIsDelete)
                                        );
                                    if (!ok)
                                    {
                                        updateresult = 0;
                                        MessageBox.Show(WingSALD_II.Message.Properties.Resources.IDS_01242);
                                    }
                                }

                                if (updateresult == 0)
                                {
                                    Core.DisConnect(Core.user);

                                    base.DialogResult = DialogResult.None;
                                    return;
                                }

                                // Breaking here leaves isproccessed true, so the mode checks after
                                // the switch are skipped and the form ends with OK and Close.
                                break;
                            }
                            else
                            {
                                // In dialog mode, a Cancel here was set by LoginDlgCore when
                                // UserLoginDlg returned 0. It is kept, the connection is left as
                                // is, and Login's loop ends. Any other failure disconnects and
                                // returns None for another attempt.
                                if (dlgmode && (base.DialogResult == DialogResult.Cancel))
                                {
                                    return;
                                }
                                Core.DisConnect(Core.user);
                                base.DialogResult = DialogResult.None;
                                return;
                            }
                            #endregion
                        }
                        else
                        {
                            // Connect failed. None keeps the modal dialog open for another try;
                            // the dialog loop in Login has no dialog to wait on, so it gets Cancel.
                            base.DialogResult = dlgmode ? DialogResult.Cancel : DialogResult.None;
                            // 接続エラー
                            return;
                        }
                    }
                    else
                    {
                        // This branch is reached when DisConnect above did not clear IsConnected:
                        // the disconnect is tried again, and None asks for a retry.
                        Core.DisConnect(Core.user);
                        base.DialogResult = DialogResult.None;
                        // 接続済みエラー
                        return ;
                    }

                // Unknown and Init do no work in this switch; they go on to the mode checks below
                // with isproccessed still false.
                case LSSSolleniaAtstControlCore.AuthenticationMode.Unknown:
                    #region UNKNOWNモード

                    break;
                    #endregion

                case LSSSolleniaAtstControlCore.AuthenticationMode.Init:
                    #region INITモード
                    // コネクション確認時はボタンが無効


                    break;
                #endregion


                // Unlock mode is not listed in this switch and lands here; its password check
                // happens in the switch below.
                default:
                    break;
            }
            // isproccessed is true only for a completed login, so every other mode is settled here
            // before the final OK.
            if (!isproccessed)
            {
                switch (Core.AuthMode)
                {
                    case LSSSolleniaAtstControlCore.AuthenticationMode.Unknown:
                        break;
                    case LSSSolleniaAtstControlCore.AuthenticationMode.Init:
                        break;
                    case LSSSolleniaAtstControlCore.AuthenticationMode.Login:
                        //ログインでここは通らない
                        base.DialogResult = DialogResult.None;
                        return;
                    case LSSSolleniaAtstControlCore.AuthenticationMode.Unlock:
                        // UNLOCKモードの時は、ここでユーザ名とパスワードをチェックする
                        // チェック失敗の場合は、次の処理を行わない
                        SecurityDBMgr.Instance.Open();
                        // Unlock mode checks the typed ID and password against the security
                        // database without connecting. A mismatch sets None, so the dialog waits
                        // for another password.
                        if (!SecurityDBMgr.Instance.CheckUser(LoginIDString, PasswordString))
                        {
                            base.DialogResult = DialogResult.None;
                            return;
                        }
                        break;

                }
            }
            // Close ends the window with OK for ShowDialog callers; Unknown and Init also end up
            // here.
            base.DialogResult = DialogResult.OK;

            this.Close();
            return;


        }

        /// <summary>   ログイン処理 </summary>
        /// <param name="LoginIDString" >ログインID</param>
        /// <param name="PasswordString">パスワード</param>
        /// <param name="user"          >ユーザ情報</param>
        /// <returns>true    :成功<br />false   :失敗</returns>
        public bool LoginCore(String LoginIDString, String PasswordString, SolleniaAtstUser.SolleniaAtstUser user)
        {
            // IsLoginReady is cleared on entry whatever the outcome; user is dereferenced at once,
            // so it must not be null.
            user.IsLoginReady = false;

            var ctrlmgr = this.SACMgr;
            if (ctrlmgr == null)
            {
                return false;
            }
            // ユーザがログイン中 ?
            if (ctrlmgr.IsUserLogin)
            {
                // ログアウト処理
                ctrlmgr.UserLogout();
            }

            // イベント情報の初期化
            this.SACMgr.ClearEvent();

            // ログインローカル変数
            Int32 streamdata;

            // UserLogin returns nonzero for success and 0 for failure. On both outcomes, the
            // user's IsConnected flag is brought in line with SACMgr.Connected, except under the
            // LabSolutions attest tool.
            streamdata = ctrlmgr.UserLogin(LoginIDString, PasswordString);
            if (streamdata != 0)
            {

                if (user != null)
                {
                    // 接続済み状態のチェック
                    bool cnt = ctrlmgr.Connected;
                    if (cnt != user.IsConnected && !Part11DataManager.IsLabSolutionsAttestTool())
                    {
                        user.IsConnected = cnt;
                    }
                }

                return true;
            }
            else
            {
                if (user != null)
                {
                    // 接続済み状態のチェック
                    bool cnt = ctrlmgr.Connected;
                    if (cnt != user.IsConnected && !Part11DataManager.IsLabSolutionsAttestTool())
                    {
                        user.IsConnected = cnt;
                    }
                }
                return false;
            }
        }


        /// <summary>   ログイン処理 </summary>
        /// <param name="LoginIDString" >ログインID</param>
        /// <param name="PasswordString">パスワード</param>
        /// <param name="user"          >ユーザ情報</param>
        /// <returns>true    :成功<br />false   :失敗</returns>
        public bool LoginDlgCore(String LoginIDString, String PasswordString, SolleniaAtstUser.SolleniaAtstUser user)
        {
            // As in LoginCore, IsLoginReady is cleared and user must not be null; any earlier
            // SACMgr login is ended and events are cleared before the dialog is shown.
            user.IsLoginReady = false;

            var ctrlmgr = this.SACMgr;
            if (ctrlmgr == null)
            {
                return false;
            }
            // ユーザがログイン中 ?
            if (ctrlmgr.IsUserLogin)
            {
                // ログアウト処理
                ctrlmgr.UserLogout();
            }

            // イベント情報の初期化
            this.SACMgr.ClearEvent();

            // ログインローカル変数
            Int32 streamdata;

            // The dialog shown through SACMgr gets this form's caption and a bitmap handle that
            // depends on the attest tool: one image for the ClassAgent tool, the other image for
            // any other tool.
            var capString = this.Text;
            // CLS バージョン対応
            IntPtr bitmap = IntPtr.Zero;
            if (Part11DataManager.IsClassAgentAttestTool())
            {
                bitmap = ImgResource.CLASS_Agent_SMZATST_J_NEW_Clip.GetHbitmap();
            }
            else
            {
                bitmap = ImgResource.CLASS_Agent_SMZATST_J_NEW_ClipW.GetHbitmap();
            }
            Int32 expDate = 0;
            streamdata = ctrlmgr.UserLoginDlg(capString, (Int32)bitmap, expDate);
            // The handle from GetHbitmap is ours to delete; DeleteObject exists on Windows only.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                DeleteObject(bitmap);
            }
            // Success needs both a nonzero return and ErrorCode 0. A nonzero return with an error
            // code gives false and leaves DialogResult unchanged, so LoginProcSub retries. A
            // return of 0 falls through to Cancel at the end, which LoginProcSub and Login's loop
            // treat as giving up.
            if (streamdata != 0)
            {
                if (ctrlmgr.ErrorCode == 0)
                {
                    if (user != null)
                    {
                        // 接続済み状態のチェック
                        bool cnt = ctrlmgr.Connected;
                        if (cnt != user.IsConnected && !Part11DataManager.IsLabSolutionsAttestTool())
                        {
                            user.IsConnected = cnt;
                        }
                    }
                    return true;
                }
                else
                {
                    if (user != null)
                    {
                        // 接続済み状態のチェック
                        bool cnt = ctrlmgr.Connected;
                        if (cnt != user.IsConnected && !Part11DataManager.IsLabSolutionsAttestTool())
                        {
                            user.IsConnected = cnt;
                        }
                    }
                    return false;

                }
            }
            else
            {
                if (user != null)
                {
                    // 接続済み状態のチェック
                    bool cnt = ctrlmgr.Connected;
                    if (cnt != user.IsConnected && !Part11DataManager.IsLabSolutionsAttestTool())
                    {
                        user.IsConnected = cnt;
                    }
                }
            }
            this.DialogResult = DialogResult.Cancel;
            return false;
        }
        /// <summary>   キャンセルボタンのクリックイベント  </summary>
        /// <param name ="sender">   object<br />発信者</param>
        /// <param name ="e">      EventArgs<br />イベント情報</param>
        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            // Setting Cancel is all this button does; no disconnect or logout happens here.
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region Unlock用スレッドでの[Unlock ユーザ]画面表示
        /// <summary>
        /// Shows a new unlock form on its own STA thread and blocks the caller until that thread
        /// ends. Meanwhile the caller's message queue is pumped with DoEvents and a 1 ms sleep
        /// between passes. As in Unlock, the lock manager is asked to release the lock only when
        /// that form ended with OK.
        /// </summary>
        public static bool UnlockOnWorkThread(SolleniaAtstUser.SolleniaAtstUser user)
        {
            bool unlock = false;

            // With nothing locked there is nothing to unlock, so true is returned without starting
            // a thread.
            if (!SolleniaUILockMgr.Instance.IsLock)
            {
                return true;
            }

            var twork = new TryUnLocker();

            twork.User = user;
            var trUnLocker = new System.Threading.Thread(twork.DoWork);
            // The worker gets the caller's UI culture, so the new form's resources load in the
            // same language; CurrentCulture is not copied.
            trUnLocker.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // IRAPIを参照してわかったことを方法：
            // STAにしないとUIが画面にでないボタンがアクティブな貸せない
            trUnLocker.SetApartmentState(System.Threading.ApartmentState.STA);
            trUnLocker.Start();
            while (trUnLocker.IsAlive)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
            // UI画面のメッセージループが切れているので、メッセージポンプ
            // IRAPIを参照してわかったことを方法：
            // STAのスレッドだからと言って、メインスレッドではないので、
            // ユーザが作ったメッセージループではdoevent必要

            unlock = twork.RetV;
            // RetV is read only after the worker thread has ended, so it holds the worker's final
            // value.
            if (unlock)
            {
                if (SolleniaUILockMgr.Instance.Unlock(user))
                {
                    unlock = false;
                }
                else
                {
                    unlock = true;
                }
            }

            return unlock;
        }
        /// <summary>
        /// Carries the user into the worker thread and the dialog outcome back out; both fields are
        /// volatile because one thread writes them and another reads them.
        /// </summary>
        public class TryUnLocker
        {
            private volatile bool retv = false;
            public bool RetV
            {
                get { return retv; }
                set { retv = value; }
            }
            public void DoWork()
            {
                // RetV is reset first, so any path that does not end with OK reports false.
                RetV = false;
                if (!SolleniaUILockMgr.Instance.IsLock)
                {
                    RetV = true; return;
                }

                // The form is created on this worker thread rather than the calling one, so its
                // window and modal loop live on the STA thread.
                var frmunlock = new LSSSolleniaAtstLoginUIControllerForm(User);
                frmunlock.Core.AuthMode = LSSSolleniaAtstControlCore.AuthenticationMode.Unlock;
                DialogResult diagrst = frmunlock.ShowDialog();
                if (DialogResult.OK == diagrst)
                {
                    RetV = true;
                }


                // The modal form is not disposed by closing, so it is disposed here on the same
                // thread before DoWork returns.
                if (!frmunlock.IsDisposed)
                {
                    frmunlock.Dispose(true);
                }
                frmunlock = null;
            }
            private volatile SolleniaAtstUser.SolleniaAtstUser user = null;
            public SolleniaAtstUser.SolleniaAtstUser User
            {
                get { return user; }
                set { user = value; }
            }
        }
        #endregion

        /// <summary>
        /// コンポーネントの後始末をします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is released only when managed resources are being disposed;
            // the base form then releases the rest.
            if (disposing)
            {
                if (components != null) { components.Dispose(); }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LSSSolleniaAtstLoginUIControllerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 11F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(446, 173);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "LSSSolleniaAtstLoginUIControllerForm";
            this.Text = "Form1";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
