using System;
using System.Windows.Forms;
using Microsoft.Win32;
using CALVETIX.SDC.ShSolution.UIComponent.FormComponent;
using WingSALD_II.AppSecDB;
using WingSALD_II.Logger;
using WingSALD_II.LSSSmzAtstLoginUI;
using WingSALD_II.Message.Properties;
using WingSALD_II.SmzAtstUser;
using AxLSSSmzAtstExLib;
using WingSALD_II.ClassAgentLowUtility;

namespace WingSALD_II.LSSSmzAtstLoginUIController
{
    /// <summary>
    /// Wraps one form, one control and the manager built from them; the background methods set the
    /// public user and AuthMode fields on their own new instance before connecting.
    /// </summary>
    public class LSSSmzAtstControlCore
    {
        // レジストリ情報(能動設定)
        private const string KEY_ONLINE_SERVER = @"Software\CALVETIX\AttestServer";                // サーバー
        /// <summary>
        /// An empty value name makes RegistryKey.GetValue read the key's default value.
        /// </summary>
        private const string SECT_NULL = ("");                                  // 規定値
        private const string SECT_DBKIND = ("DBKind");                          // データベースの種類
        private const string SECT_DBNAME = ("DBName");                          // データベース名
        private const string SECT_SERVER = ("Server");                          // サーバー
        private const string SECT_USEORACLE = ("UseOracle");                    // 00.10.31 OracleコントロールのVersion Up
        private const string SECT_VERSION = ("Version");                        // Version  00.02.29SAG 

        // レジストリ情報(受動設定)
        private const string KEY_OFFLINE_SERVER = @"Software\CALVETIX\Agent2\Common";                // サーバー
        private const string SECT_INSTALL_PATH = ("InstallPath");               // InstallPath情報

        /// <summary>
        /// Catalog used when the DBName registry value is missing or empty, and always used as the
        /// catalog for the local database.
        /// </summary>
        private const string DEFAULT_SERVER_NAME = ("CalvetixAttestServer");
        private const string DEFAULT_SERVER = ("127.0.0.1");
        private const string DEFAULT_DB_USER = ("Calvetix");
        private const string DEFAULT_DB_PASSWORD = ("<db-password>");
        /// <summary>
        /// Appended to InstallPath after a backslash to form the local DataSource path.
        /// </summary>
        private const string OFFLINE_DB_NAME = ("CalvetixAttestServer.mdb");

        Form form;
        AxLSSSmzAtstEx axSmzAttestCtrl1;
        LSSSmzAtstCtrlMgr SmzAtstCtrlMgr1;
        public SmzAtstUser.SmzAtstUser user;
        public AuthenticationMode AuthMode;

        /// <summary>
        /// Every connect and read method takes the manager through this property and treats null as
        /// failure.
        /// </summary>
        public LSSSmzAtstCtrlMgr SACMgr
        {
            get
            {
                return SmzAtstCtrlMgr1;
            }
        }

        public enum AuthenticationMode
        {
            Unknown,
            Login,
            Unlock,
            Init
        }

        public LSSSmzAtstControlCore()
        {
            // Both arguments are null at this point, because the field has not been assigned yet,
            // so the manager is built without a form or control.
            LSSSmzAtstControlCoreSub(null, axSmzAttestCtrl1);
        }

        public LSSSmzAtstControlCore(Form form, AxLSSSmzAtstEx axSmzAttestCtrl)
        {
            LSSSmzAtstControlCoreSub(form, axSmzAttestCtrl);
        }
        /// <summary>
        /// Stores the form and control and creates a new manager from them; calling it again
        /// replaces the manager this instance uses.
        /// </summary>
        public void LSSSmzAtstControlCoreSub(Form form, AxLSSSmzAtstEx axSmzAttestCtrl)
        {
            this.form = form;
            axSmzAttestCtrl1 = axSmzAttestCtrl;
            SmzAtstCtrlMgr1 = new LSSSmzAtstCtrlMgr(form, axSmzAttestCtrl);
        }

        /// <summary>
        /// Returns false at once for a local-login user. Otherwise the work runs on a new instance,
        /// so this instance's manager is not touched. The result is true only when Connect succeeds
        /// and ChgPwd returns nonzero. When the manager's current user name differs from the user's
        /// ID, UserLoginSafety with the saved ID must succeed before ChgPwd is tried.
        /// </summary>
        public bool ChangePasswordBackground(SmzAtstUser.SmzAtstUser user, string strOldPassword, string strNewPassword, string strNewPasswordConf, Form form, AxLSSSmzAtstEx axSmzAttestCtrl)
        {
            bool bRet = false;
            // オフラインチェック
            if (user.IsLocalLogin == true)
            {
                return false;
            }
            // コントロール作成
            LSSSmzAtstControlCore thisForm = new LSSSmzAtstControlCore(form, axSmzAttestCtrl);
            // user設定
            thisForm.user = user;
            // 状態設定
            thisForm.AuthMode = AuthenticationMode.Unknown;
            // ユーザＩＤ退避
            string ChgPwdUserId = user.UserID;
            if (thisForm.Connect(user) == true)
            {
                bRet = true;
                // AttestServerへのユーザ情報ベリファイ
                if (SecurityDBMgr.Instance.GetRecordSetGroup().IsEqualStringWithCompOpt((string)thisForm.SACMgr.UserName, thisForm.user.UserID) == false)
                {
                    // ログインアカウントと認証アカウントが異なる場合
                    // オンラインチェックでNgの時は認証サーバーに残っているユーザ情報を読み込む
                    if (thisForm.SACMgr.UserLoginSafety(ChgPwdUserId) == true)
                    {
                        // A zero return from ChgPwd counts as failure.
                        if (thisForm.SACMgr.ChgPwd(strOldPassword, strNewPassword, strNewPasswordConf) == 0)
                        {
                            bRet = false;
                        }
                    }
                    else
                    {
                        bRet = false;
                    }
                }
                else
                {
                    // ログインアカウントと認証アカウントが同じ場合
                    // オンラインチェックで正常に取得できていれば変更通知する
                    if (thisForm.SACMgr.ChgPwd(strOldPassword, strNewPassword, strNewPasswordConf) == 0)
                    {
                        bRet = false;
                    }
                }
            }
            form = null;
            return bRet;
        }

        /// <summary>
        /// For a local-login user only the local security database is read, and false is returned
        /// because bRet is never set on that path. Online, the result is true when Connect
        /// succeeds, except when the names differ and UserLoginSafety fails.
        /// </summary>
        public bool ReloadUserConfigBackground(SmzAtstUser.SmzAtstUser user, Form form, AxLSSSmzAtstEx axSmzAttestCtrl)
        {
            bool bRet = false;

            // オフラインチェック
            if (user.IsLocalLogin == false)
            {
                // コントロール作成
                LSSSmzAtstControlCore thisForm = new LSSSmzAtstControlCore(form, axSmzAttestCtrl);
                // user設定
                thisForm.user = user;
                // 状態設定

                thisForm.AuthMode = AuthenticationMode.Unknown;
                // ユーザＩＤ退避
                string ChgPwdUserId = user.UserID;
                if (thisForm.Connect(user) == true)
                {
                    bRet = true;
                    // AttestServerへのユーザ情報ベリファイ
                    if (SecurityDBMgr.Instance.GetRecordSetGroup().IsEqualStringWithCompOpt((string)thisForm.SACMgr.UserName, thisForm.user.UserID) == false)
                    {
                        // ログインアカウントと認証アカウントが異なる場合
                        // オンラインチェックでNgの時は認証サーバーに残っているユーザ情報を読み込む
                        if (thisForm.SACMgr.UserLoginSafety(ChgPwdUserId) == true)
                        {
                            // Reload mode: the server's user fields are copied into user, but
                            // IsSecurityON, IsLoginReady and IsEnable keep their current values.
                            thisForm.ReadSmzAttest(user, true);
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    else
                    {
                        // ログインアカウントと認証アカウントが同じ場合
                        // オンラインチェックで正常に取得できていれば変更通知する
                        SecurityDBMgr.Instance.Open();
                        SecurityDBMgr.Instance.ReadAppSecDB(user.UserID, user, user.IsLocalLogin);
                    }
                }
            }
            else
            {
                // オフラインチェックでOKなので認証順序登録してみる
                SecurityDBMgr.Instance.Open();
                SecurityDBMgr.Instance.ReadAppSecDB(user.UserID, user, user.IsLocalLogin);
            }
            form = null;
            return bRet;
        }

        // AttestServer接続
        public bool Connect(SmzAtstUser.SmzAtstUser user)
        {
            // LSS連携は認証Noがないのでここでリターン
            if (Part11DataManager.IsLabSolutionsAttestTool())
            {
                // When the tool-mode check above is true, no registry read and no connection take
                // place; ConnectLSS only checks that the manager exists.
                return ConnectLSS(user);
            }

            LSSSmzAtstCtrlMgr SACMgr = this.SACMgr;
            if (SACMgr == null)
            {
                if (user != null)
                {
                    user.IsConnected = false;
                }
                return false;
            }

            string DBKind = null;
            string DBName_port = null;
            string Server = null;
            int nDBKind = 0;

            Microsoft.Win32.RegistryKey LM = Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rkReadSubKey = null;


            // current versionから情報を取得
            try
            {
                // OpenSubKey returns null when the key is absent, so the next GetValue throws and
                // the catch sees rkReadSubKey still null and returns false.
                rkReadSubKey = LM.OpenSubKey(KEY_ONLINE_SERVER);
                string DefaultValue = (string)rkReadSubKey.GetValue(SECT_NULL);
                DBKind = (string)rkReadSubKey.GetValue(SECT_DBKIND);
                DBName_port = (string)rkReadSubKey.GetValue(SECT_DBNAME);
                Server = (string)rkReadSubKey.GetValue(SECT_SERVER);
                string OracleVer = (string)rkReadSubKey.GetValue(SECT_USEORACLE);
                string Version = (string)rkReadSubKey.GetValue(SECT_VERSION);               // Version  00.02.29SAG 
                rkReadSubKey.Close();
            }
            catch (Exception)
            {
                // If the key opened but reading a value threw (for example, a non-string value
                // cast to string), the key is closed and execution continues with whatever values
                // were read before the failure.
                if (rkReadSubKey != null)
                {
                    rkReadSubKey.Close();
                }
                else
                {
                    if (user != null)
                    {
                        user.IsConnected = false;
                    }
                    return false;
                }
            }

            // A missing or empty Server value ends the attempt here, before any disconnect; the
            // local database is not tried on this path.
            if (((Server == null) || (Server == ""))
             && ((Server == null) || (Server == "")))
            {
                if (user != null)
                {
                    user.IsConnected = false;
                }
                return false;
            }

            if (DBName_port == null || DBName_port == "")
            {
                DBName_port = DEFAULT_SERVER_NAME;
            }

            // A missing, non-numeric or out-of-range DBKind gives kind 0. For example, "2" gives 2
            // and "x" gives 0.
            if (DBKind == null || DBKind == "")
            {
                nDBKind = 0;
            }
            else
            {
                try
                {
                    nDBKind = Int32.Parse(DBKind);
                }
                catch
                {
                    nDBKind = 0;
                }
            }


            // Drops any current connection and clears user.IsConnected. This returns false only
            // when the manager is null, which was already checked above.
            if (DisConnect(user) == false)
            {
                return false;
            }
            // Error dialogs from the manager stay off while connecting. Every exit from the try
            // block below sets them back on.
            SACMgr.ShowErrorMessage = false;

            try
            {
                // A pending error code leads to a call to EnumUserWithDelete, and the code is
                // checked again; if it is still nonzero, the attempt is abandoned with dialogs
                // turned back on.
                if (SACMgr.ErrorCode != 0)
                {
                    SACMgr.EnumUserWithDelete();
                    if (SACMgr.ErrorCode != 0)
                    {
                        SACMgr.ShowErrorMessage = true;
                        return false;
                    }
                }

                SACMgr.Db_Kind_No = nDBKind;
                SACMgr.Catalog = DBName_port;
                SACMgr.DBUser = DEFAULT_DB_USER;
                SACMgr.DataSource = Server;
                SACMgr.DBPassword = DEFAULT_DB_PASSWORD;
                // Setting Connected opens the connection with the properties assigned just above;
                // the outcome is read back from ErrorCode right after.
                SACMgr.Connected = true;

                // The code and text are saved before the fallback, because ConnectLocalDB assigns
                // new settings on the same manager and may change them.
                int nErrCode = SACMgr.ErrorCode;
                string ErrString = SACMgr.ErrorString;

                // When the server cannot be reached, the local offline database is tried. The
                // error message is shown only if that fallback also fails, and it carries the
                // server's error code and text, not the local ones.
                if (nErrCode != 0)
                {
                    // AttestServerとの接続が不可の場合はローカルDB(offline)に接続する。
                    bool bRet_local = ConnectLocalDB(user);
                    if (bRet_local == false)
                    {
                        SACMgr.ShowErrorMessage = true;
                        string ConnErrMsg = string.Format("ErrorCode:{0}\n{1}", nErrCode, ErrString);
                        MessageBox.Show(ConnErrMsg);
                        if (user != null)
                        {
                            user.IsConnected = false;
                        }
                        return false;
                    }
                }
            }
            catch
            {
                SACMgr.ShowErrorMessage = true;
                if (user != null)
                {
                    user.IsConnected = false;
                }
                return false;
            }

            SACMgr.ShowErrorMessage = true;

            if (user != null)
            {
                user.IsConnected = true;
            }

            return true;
        }

        // ローカルDB接続
        // 最大の違いはInstallPathにローカルDB(offline)パスを登録し
        // InstallPath以下にmdbファイルがあることを仮定して
        // サーバ名はLocalHost固定

        private bool ConnectLocalDB(SmzAtstUser.SmzAtstUser user)
        {
            LSSSmzAtstCtrlMgr SACMgr = this.SACMgr;
            if (SACMgr == null)
            {
                if (user != null)
                {
                    user.IsConnected = false;
                }
                return false;
            }

            string InstallPath = null;

            Microsoft.Win32.RegistryKey LM = Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rkReadSubKey = null;


            // OFFLINEのInstallPath情報を取得
            try
            {
                // As in Connect, a missing key makes GetValue throw with rkReadSubKey null, and
                // the method returns false.
                rkReadSubKey = LM.OpenSubKey(KEY_OFFLINE_SERVER);
                InstallPath = (string)rkReadSubKey.GetValue(SECT_INSTALL_PATH);
                rkReadSubKey.Close();
            }
            catch (Exception)
            {
                if (rkReadSubKey != null)
                {
                    rkReadSubKey.Close();
                }
                else
                {
                    if (user != null)
                    {
                        user.IsConnected = false;
                    }
                    return false;
                }
            }

            // A missing or empty InstallPath ends the attempt before any disconnect.
            if (string.IsNullOrEmpty(InstallPath))
            {
                if (user != null)
                {
                    user.IsConnected = false;
                }
                return false;
            }

            // When called from Connect this runs a second time, so the connection state left by
            // the failed server attempt is dropped before the local settings are applied.
            if (DisConnect(user) == false)
            {
                return false;
            }
            SACMgr.ShowErrorMessage = false;

            try
            {
                if (SACMgr.ErrorCode != 0)
                {
                    SACMgr.EnumUserWithDelete();
                    if (SACMgr.ErrorCode != 0)
                    {
                        SACMgr.ShowErrorMessage = true;
                        return false;
                    }
                }

                // For example, InstallPath C:\App becomes C:\App\ followed by OFFLINE_DB_NAME.
                InstallPath += "\\";
                InstallPath += (OFFLINE_DB_NAME);

                SACMgr.Db_Kind_No = 0;              // :MDB
                SACMgr.Catalog = DEFAULT_SERVER_NAME;
                SACMgr.DBUser = DEFAULT_DB_USER;
                SACMgr.DataSource = InstallPath;
                SACMgr.DBPassword = DEFAULT_DB_PASSWORD;
                SACMgr.Connected = true;

                int nErrCode = SACMgr.ErrorCode;
                // Dialogs come back on before the message box. When this failure is reached
                // through Connect, the user sees this local error first and then Connect's server
                // error.
                SACMgr.ShowErrorMessage = true;
                if (nErrCode != 0)
                {
                    string ConnErrMsg = string.Format("ErrorCode:{0}\n{1}", nErrCode, SACMgr.ErrorString);

                    MessageBox.Show(ConnErrMsg);
                    if (user != null)
                    {
                        user.IsConnected = false;
                    }
                    return false;
                }
            }
            catch
            {
                SACMgr.ShowErrorMessage = true;
                if (user != null)
                {
                    user.IsConnected = false;
                }
                return false;
            }

            SACMgr.ShowErrorMessage = true;

            if (user != null)
            {
                user.IsConnected = true;
            }

            return true;
        }
        /// <summary>
        /// Marks the user connected without opening anything; it fails only when the manager is
        /// null.
        /// </summary>
        public bool ConnectLSS(SmzAtstUser.SmzAtstUser user)
        {
            LSSSmzAtstCtrlMgr SACMgr = this.SACMgr;
            if (SACMgr == null)
            {
                if (user != null)
                {
                    user.IsConnected = false;
                }
                return false;
            }
            if (user != null)
            {
                user.IsConnected = true;
            }
            return true;
        }
        /// <summary>
        /// Closes the manager's connection by setting Connected to false, except in tool mode, and
        /// always clears user.IsConnected when user is given. Exceptions from closing are
        /// swallowed, so it returns false only when the manager is null.
        /// </summary>
        public bool DisConnect(SmzAtstUser.SmzAtstUser user)
        {
            LSSSmzAtstCtrlMgr SACMgr = this.SACMgr;
            if (SACMgr == null)
            {
                if (user != null)
                {
                    user.IsConnected = false;
                }
                return false;
            }
            // ＬＳＳ連携時は認証Noが不明なため切断処理を行わない。非同期切断にも対応してない
            if (Part11DataManager.IsLabSolutionsAttestTool() == false)
            {
                try
                {
                    if (SACMgr.Connected == true)
                    {
                        SACMgr.Connected = false;
                    }
                }
                catch
                {
                }
            }
            if (user != null)
            {
                user.IsConnected = false;
            }
            return true;
        }

        //ライセンスサーバから認証情報を読み込む
        public bool ReadSmzAttest(SmzAtstUser.SmzAtstUser user)
        {
            return ReadSmzAttest(user, false);
        }

        /// <summary>
        /// Copies the fields of the user record the manager currently holds into user, then applies
        /// the local security database for that ID. user must not be null. With bReload false, the
        /// user is also marked security-on, login-ready and not enabled.
        /// </summary>
        public bool ReadSmzAttest(SmzAtstUser.SmzAtstUser user, bool bReload)
        {
            LSSSmzAtstCtrlMgr SACMgr = this.SACMgr;
            if (SACMgr == null)
            {
                return false;
            }

            // Each raw manager value passes through the manager's object-to-string or
            // object-to-date helper before assignment.
            user.UserID = SACMgr.StringFromObject(SACMgr.UserName); // 文字列
            user.UserFullName = SACMgr.StringFromObject(SACMgr.UserFullUser); // 文字列
            user.PassHash = SACMgr.StringFromObject(SACMgr.UserPwd); // 文字列
            user.UserChgPwdDate = SACMgr.DateTimeFromObject(SACMgr.UserChgPwdDate); // 日付

            user.UserCompany = SACMgr.StringFromObject(SACMgr.UserCompany); // 文字列
            user.UserSection = SACMgr.StringFromObject(SACMgr.UserSection); // 文字列
            user.UserJobTitle = SACMgr.StringFromObject(SACMgr.UserJobTitle); // 文字列
            user.UserPhone = SACMgr.StringFromObject(SACMgr.UserPhone); // 文字列
            user.UserEmail = SACMgr.StringFromObject(SACMgr.UserEmail); // 文字列
            // オフラインチェック
            bool bLocalLogin = false;
            // bLocalLogin is passed without ref, so it stays false and IsLocalLogin is set to
            // false after every read.
            SecurityDBMgr.Instance.Open();
            SecurityDBMgr.Instance.ReadAppSecDB(user.UserID, user, bLocalLogin);
            // 情報を設定
            user.IsLocalLogin = bLocalLogin;
            if (!bReload)
            {
                user.IsSecurityON = true;
                user.IsLoginReady = true;
                user.IsEnable = false;
            }
            return true;
        }


        // 初期化チェック
        public bool InitAttestCheck(Form form)
        {
            bool bRet = false;
            RecordSetUser SecDBUser = null;
            user = SmzAtstUser.SmzAtstUser.GetBackGroundWorkingAdmin();

            // チェック済み解除追加
            if (SACMgr != null)
                SACMgr.InitializeArea();
            // The manager's area and the admin's password-checked state are reset before
            // connecting; any exception from ClearPasswordChecked is ignored.
            AxLSSSmzAtstEx axLSSSmzAtstEx = SACMgr.AxLSSSmzAtstEx;

            try
            {
                axLSSSmzAtstEx.ClearPasswordChecked(user.UserID);
            }
            catch
            {
            }

            // チェック済み解除 end

            Loggers.ServiceLogger.InfoFormat("InitAttestCheck GetBackGroundWorkingAdmin()完了!!");
            if (Connect(user) == true)
            {
                bRet = true;
            }
            else
            {
                // 画面部品開放
                // 必須ではない
                form = null;
                return false;
            }
            Loggers.ServiceLogger.InfoFormat("InitAttestCheck Connect()完了!!");

            string[] arUserID = null;
            // GetAllUser fills arUserID and returns how many IDs it holds. A count of 0 makes the
            // loop below remove every local user.
            int nSizeUser = SACMgr.GetAllUser(ref arUserID);
            Loggers.ServiceLogger.InfoFormat("InitAttestCheck GetAllUser()完了!! : nSizeUser={0}, arUserID[0]='{1}'",
                                       nSizeUser, (nSizeUser > 0 && !string.IsNullOrEmpty(arUserID[0])) ? arUserID[0] : "#Null#");


            SecurityDBMgr.Instance.Open();
            SecDBUser = SecurityDBMgr.Instance.GetRecordSetUser();
            if (SecDBUser == null)
            {
                MessageBox.Show(Resources.IDS_01242);
                return false;
            }
            Loggers.ServiceLogger.InfoFormat("InitAttestCheck GetRecordSetUser()完了!!");

            SecDBUser.MoveFirst();
            Loggers.ServiceLogger.InfoFormat("InitAttestCheck MoveFirst()完了!!");

            /* マシンにローカルのセキュリティDBとサーバーにあるAttestDBの同期処理 */
            while (!SecDBUser.IsBOF && !SecDBUser.IsEOF)
            {
                int i;

                for (i = 0; i < nSizeUser; i++)
                {

                    if (SecurityDBMgr.Instance.GetRecordSetGroup().IsEqualStringWithCompOpt(SecDBUser.UserID, arUserID[i]) == true)
                    {
                        // GetUserWithDelete loads that server user's data into the manager's User
                        // properties that are read next. A zero return breaks out with i below
                        // nSizeUser, so the local record is kept unchanged instead of removed.
                        int rt = SACMgr.GetUserWithDelete(arUserID[i]);
                        if (rt == 0)
                        {
                            break;
                        }

                        Loggers.ServiceLogger.InfoFormat("InitAttestCheck SecDBUser.Update() in while loop : nSizeUser={0}, i={1}",
                                                   nSizeUser, i);
                        //更新
                        SecDBUser.UserID = arUserID[i];
                        SecDBUser.UserFullName = SACMgr.StringFromObject(SACMgr.UserFullUser);
                        SecDBUser.SetUserPassword(SACMgr.StringFromObject(SACMgr.UserPwd));
                        // A server user flagged as deleted becomes a disabled local user rather
                        // than a removed one.
                        SecDBUser.UserEnable = !SACMgr.BoolFromObject(SACMgr.UserIsDelete);
                        SecDBUser.Update();
                        break;
                    }
                }
                // i equals nSizeUser only when no server ID matched. For example, local user X
                // against server list [A, B] ends the for loop at i=2, so X is removed.
                if (i == nSizeUser)
                {
                    Loggers.ServiceLogger.InfoFormat("InitAttestCheck SecDBUser.Remove() in while loop : nSizeUser={0}, i={1}",
                                               nSizeUser, i);
                    //最新の状態なので、ローカルにあるDBのユーザを削除
                    SecDBUser.Remove();
                }
                else
                {
                    Loggers.ServiceLogger.InfoFormat("InitAttestCheck SecDBUser.MoveNext() in while loop : nSizeUser={0}, i={1}",
                                               nSizeUser, i);
                    SecDBUser.MoveNext();
                }
            }
            Loggers.ServiceLogger.InfoFormat("InitAttestCheck while loop完了!!");


            // Second pass: adds each server user that still has no local record after the first
            // pass.
            for (int i = 0; i < nSizeUser; i++)
            {
                Loggers.ServiceLogger.InfoFormat("InitAttestCheck SecDBUser.SetCurrentRecord(#1) in for loop : nSizeUser={0}, i={1}",
                                           nSizeUser, i);
                Loggers.ServiceLogger.InfoFormat("InitAttestCheck SecDBUser.SetCurrentRecord(#2) in for loop : UserID={0}",
                                           arUserID[i]);
                //検索してみて、見つからない場合は追加してやる
                if (SecDBUser.SetCurrentRecord(arUserID[i]) == false)
                {
                    Loggers.ServiceLogger.InfoFormat("InitAttestCheck SecDBUser.GetUserWithDelete() in for loop : nSizeUser={0}, i={1}, UserID={2}",
                                               nSizeUser, i, arUserID[i]);
                    // A zero return skips the add, so that server user stays absent from the local
                    // table.
                    if (SACMgr.GetUserWithDelete(arUserID[i]) != 0)
                    {
                        Loggers.ServiceLogger.InfoFormat("InitAttestCheck SecDBUser.AddNew() in for loop : nSizeUser={0}, i={1}, UserID={2}",
                                                   nSizeUser, i, arUserID[i]);
                        //追加
                        SecDBUser.AddNew();
                        SecDBUser.UserID = arUserID[i];
                        SecDBUser.UserFullName = SACMgr.StringFromObject(SACMgr.UserFullUser);
                        SecDBUser.SetUserPassword(SACMgr.StringFromObject(SACMgr.UserPwd));
                        SecDBUser.UserEnable = !SACMgr.BoolFromObject(SACMgr.UserIsDelete);
                        SecDBUser.Update();
                        Loggers.ServiceLogger.InfoFormat("InitAttestCheck SecDBUser.Update() in for loop完了 : nSizeUser={0}, i={1}, UserID={2}",
                                                   nSizeUser, i, arUserID[i]);
                    }
                    else
                    {
                        Loggers.ServiceLogger.InfoFormat("InitAttestCheck GetUserWithDelete() == 0 in for loop : nSizeUser={0}, i={1}, UserID={2}",
                                                   nSizeUser, i, arUserID[i]);
                    }
                }
                else
                {
                    Loggers.ServiceLogger.InfoFormat("InitAttestCheck continue in for loop : nSizeUser={0}, i={1}, UserID={2}",
                                               nSizeUser, i, arUserID[i]);
                }
            }
            Loggers.ServiceLogger.InfoFormat("InitAttestCheck for loop完了!!");

            // 画面部品開放
            // 必須ではない
            form = null;

            return bRet;
        }
    }

    //////////////////////////////////////////////////////////////////

    // ユーザー認証ページ - 表示専用のダミー
    public class LSSSmzAtstHiddenUIController : LSSSmzAtstHiddenUIForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Has only designer setup and no behaviour of its own beyond its base form.
        /// </summary>
        public LSSSmzAtstHiddenUIController()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
        }

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "LSSSmzAtstHiddenUIController";
        }
        #endregion
    }

    // ロック画面制御
    public class LSSSmzAtstLockingUIControllerForm : LSSSmzAtstLockingUIForm
    {
        /// <summary>
        /// Set either through the constructor or through User before the dialog is shown; the load
        /// handler locks the UI for this value.
        /// </summary>
        private SmzAtstUser.SmzAtstUser user;   // 認証ユーザデータ

        public SmzAtstUser.SmzAtstUser User
        {
            set
            {
                this.user = value;
            }
            get
            {
                return user;
            }
        }

        /// <summary>
        /// Shows this same instance rather than a new one. Returns true only when the dialog ends
        /// with OK, which only UnlockButton_Click sets. Any other IAtstUser type returns false
        /// without showing anything.
        /// </summary>
        public override bool Locking(WingSALD_II.AtstUser.IAtstUser user)
        {
            bool bRet = false;
            LSSSmzAtstLockingUIControllerForm thisForm;

            // 型チェック
            if ((user is SmzAtstUser.SmzAtstUser) == false)
            {
                return bRet;
            }

            // ダイアログ作成
            thisForm = this;
            thisForm.User = (SmzAtstUser.SmzAtstUser)user;
            DialogResult ret = thisForm.ShowDialog();

            // ダイアログを開放
            if (DialogResult.OK == ret)
            {
                // 終了ボタンがクリックされた
                bRet = true;
            }

            thisForm = null;

            return bRet;
        }

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;

        public LSSSmzAtstLockingUIControllerForm()
        {
            this.user = null;
            SmzAtstLockingUIControllerFormSub();
        }

        /// <summary>
        /// user is assigned after the shared setup, and the handlers registered there read the
        /// field only when the form loads.
        /// </summary>
        public LSSSmzAtstLockingUIControllerForm(SmzAtstUser.SmzAtstUser user)
        {
            SmzAtstLockingUIControllerFormSub();
            this.user = user;
        }

        /// <summary>
        /// Registers the load, deactivate and unlock handlers and turns off the base form's
        /// lockable-form handling; both constructors call this once per instance.
        /// </summary>
        public void SmzAtstLockingUIControllerFormSub()
        {
            ((ShBaseForm)this).IsNeedLockableForm = false;

            UnlockBtnClick += new EventHandler(UnlockButton_Click);
            OnLoadUIForm += new EventHandler(SmzAtstLockingUIController_Load);
            OnDeactivateUIForm += new EventHandler(SmzAtstLockingUIController_Deactivate);
        }

        private void SmzAtstLockingUIController_Load(Object sender, EventArgs e)
        {
            // Runs when the dialog loads, so the lock uses whichever user was set before
            // ShowDialog.
            SmzUILockMgr.Instance.Lock(user);
        }

        /// <summary>
        /// Walks the owner chain of the newly active form while each form is not top-level. If the
        /// chain reaches this dialog, focus stays where it is; otherwise the dialog reactivates
        /// itself. Enabled is false while UnlockButton_Click runs, so the dialog is not pulled back
        /// during an unlock.
        /// </summary>
        private void SmzAtstLockingUIController_Deactivate(object sender, EventArgs e)
        {
            //
            //   リモートセッションでフォームを再描画（フォームにフォーカスが当たり
            //   更処理されたとき）するとExceptionが発生しフォームの再描画ができなっていた為対応
            //
            if (Enabled == false)
            {
                return;
            }

            // AttestWindowがブロックされているため、フォーカスが移った時に、上手く動作しない対応が必要
            Form afrom = Form.ActiveForm;

            if(afrom != null)
            {
                if(afrom != this)
                {
                    Form ato = afrom;
                    try
                    {
                        // An exception in the walk, such as a null Owner ending the chain, returns
                        // without reactivating.
                        while(ato.TopLevel == false)
                        {
                            ato = ato.Owner;
                            if(ato == this)
                            {
                                return;
                            }
                        }
                    }
                    catch(Exception)
                    {
                        // アプリケーション異常終了を防ぐ
                        return;
                    }
                    Activate();
                }
            }

        }

        /// <summary>
        /// On failure, Enabled and TopMost are restored and DialogResult is set to None, so
        /// ShowDialog stays open for another try. On success the flag is set, the result is OK and
        /// the dialog closes.
        /// </summary>
        private void UnlockButton_Click(object sender, EventArgs e)
        {
            // アンロックボタンが表示中のダイアログより手前にくる場合があるのでAlwaysOnTopを切って対策する
            // AlwaysOnTopが切れなければ、アンロック不可となるのでAlwaysOnTop切ったままリターンする。
            TopMost = false;
            // ダイアログも使用不可にする。
            // 2007.12.11 IsNeedLockableForm = false;を設定するとlockが掛からないのでTopMost機能の対策が別途必要（今回の対策方法）
            // 初めのダイアログ表示時にロックがかかりTopMostによってLockingキャプション部を閉じれなかったときの対策対応
            Enabled = false;

            bool bRet = LSSSmzAtstLoginUIControllerForm.UnlockOnWorkThread(user);
            if (bRet == false)
            {
                //再認証失敗 認証成功するまで繰り返し表示
                Enabled = true;
                TopMost = true;
                // None keeps the modal loop running, so Locking does not return yet.
                DialogResult = DialogResult.None;
                return;
            }

            // リモートセッションでアンロックするとき別のフォームの上に該当アプリが乗ってしまうことがあったので
            // 、UnlockOnWorkThread()を呼びだす前にTopMost = false;にして、Sub_UnlockCore()の
            // SACMgr.Lock = false;の後にTopMost = true;にするように変更

            Enabled = true;
            TopMost = true;
            UnlockButtonFlag = 1;

            // OK is the result that makes Locking return true.
            DialogResult = DialogResult.OK;

            Close();
        }

        /// <summary>
        /// 使用されているすべてのリソースをクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SmzAtstLockingUIControllerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(503, 208);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "LSSSmzAtstLockingUIControllerForm";
            this.Text = "Form1";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
