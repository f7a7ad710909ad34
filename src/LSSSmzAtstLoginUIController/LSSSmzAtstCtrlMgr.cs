/*
 * Wraps the AxLSSSmzAtstEx control handed to the constructor. Every property and method reads or
 * calls the same-named member on that control at once, with no caching, so values always reflect
 * the control's current state and anyone holding the control directly shares it. The current-user
 * properties return raw objects, which the three FromObject helpers turn into a string, DateTime
 * or bool.
 */
using System;
using System.Windows.Forms;
using AxLSSSmzAtstExLib;

namespace WingSALD_II.LSSSmzAtstLoginUIController
{
    /// <summary>   認証コントロール(AxLSSSmzAtstEx)の管理: 各メンバは同名のコントロールのメンバに渡す </summary>
    public class LSSSmzAtstCtrlMgr
    {
        public LSSSmzAtstCtrlMgr(Form form, AxLSSSmzAtstEx axSmzAttestCtrl)
        {
            AxLSSSmzAtstEx = axSmzAttestCtrl;
        }

        /// <summary>
        /// This is the same instance the constructor received; the login form also keeps it as
        /// ASACtrl, so both references change one control.
        /// </summary>
        public AxLSSSmzAtstEx AxLSSSmzAtstEx { get; private set; }

        public bool Connected
        {
            get { return AxLSSSmzAtstEx.Connected; }
            set { AxLSSSmzAtstEx.Connected = value; }
        }

        /// <summary>
        /// Read it right after the call of interest; it is fetched from the control each time, so a
        /// later call can change it.
        /// </summary>
        public int ErrorCode
        {
            get { return AxLSSSmzAtstEx.ErrorCode; }
        }

        public string ErrorString
        {
            get { return AxLSSSmzAtstEx.ErrorString; }
        }

        public bool ShowErrorMessage
        {
            get { return AxLSSSmzAtstEx.ShowErrorMessage; }
            set { AxLSSSmzAtstEx.ShowErrorMessage = value; }
        }

        /// <summary>
        /// These setters write straight into the control and the getters read it back, so settings
        /// made here are also seen through the control itself.
        /// </summary>
        public int Db_Kind_No
        {
            get { return AxLSSSmzAtstEx.Db_Kind_No; }
            set { AxLSSSmzAtstEx.Db_Kind_No = value; }
        }

        public string Catalog
        {
            get { return AxLSSSmzAtstEx.Catalog; }
            set { AxLSSSmzAtstEx.Catalog = value; }
        }

        public string DBUser
        {
            get { return AxLSSSmzAtstEx.DBUser; }
            set { AxLSSSmzAtstEx.DBUser = value; }
        }

        public string DataSource
        {
            get { return AxLSSSmzAtstEx.DataSource; }
            set { AxLSSSmzAtstEx.DataSource = value; }
        }

        public string DBPassword
        {
            get { return AxLSSSmzAtstEx.DBPassword; }
            set { AxLSSSmzAtstEx.DBPassword = value; }
        }

        public bool IsUserLogin
        {
            get { return AxLSSSmzAtstEx.IsUserLogin; }
        }

        public void EnumUserWithDelete()
        {
            AxLSSSmzAtstEx.EnumUserWithDelete();
        }

        /// <summary>
        /// The control receives the caller's array by ref and may replace it, so read arUserID only
        /// after the call.
        /// </summary>
        public int GetAllUser(ref string[] arUserID)
        {
            return AxLSSSmzAtstEx.GetAllUser(ref arUserID);
        }

        public int GetUserWithDelete(string userID)
        {
            return AxLSSSmzAtstEx.GetUserWithDelete(userID);
        }

        public bool UserLoginSafety(string userID)
        {
            return AxLSSSmzAtstEx.UserLoginSafety(userID);
        }

        public int ChgPwd(string oldPassword, string newPassword, string confirmPassword)
        {
            return AxLSSSmzAtstEx.ChgPwd(oldPassword, newPassword, confirmPassword);
        }

        public int ChgPwdDlg()
        {
            return AxLSSSmzAtstEx.ChgPwdDlg();
        }

        public void InitializeArea()
        {
            AxLSSSmzAtstEx.InitializeArea();
        }

        public void ClearEvent()
        {
            AxLSSSmzAtstEx.ClearEvent();
        }

        public int UserLogin(string userID, string password)
        {
            return AxLSSSmzAtstEx.UserLogin(userID, password);
        }

        public int UserLoginDlg(string caption, int bitmap, int expDate)
        {
            return AxLSSSmzAtstEx.UserLoginDlg(caption, bitmap, expDate);
        }

        public void UserLogout()
        {
            AxLSSSmzAtstEx.UserLogout();
        }

        public bool IsTimeLimitExceed()
        {
            return AxLSSSmzAtstEx.IsTimeLimitExceed();
        }

        // カレントユーザ情報

        public object UserName
        {
            // These getters hand back the control's values as object without conversion; pass them
            // through the FromObject helpers below.
            get { return AxLSSSmzAtstEx.UserName; }
        }

        public object UserFullUser
        {
            get { return AxLSSSmzAtstEx.UserFullUser; }
        }

        public object UserPwd
        {
            get { return AxLSSSmzAtstEx.UserPwd; }
        }

        public object UserChgPwdDate
        {
            get { return AxLSSSmzAtstEx.UserChgPwdDate; }
        }

        public object UserCompany
        {
            get { return AxLSSSmzAtstEx.UserCompany; }
        }

        public object UserSection
        {
            get { return AxLSSSmzAtstEx.UserSection; }
        }

        public object UserJobTitle
        {
            get { return AxLSSSmzAtstEx.UserJobTitle; }
        }

        public object UserPhone
        {
            get { return AxLSSSmzAtstEx.UserPhone; }
        }

        public object UserEmail
        {
            get { return AxLSSSmzAtstEx.UserEmail; }
        }

        public object UserIsDelete
        {
            get { return AxLSSSmzAtstEx.UserIsDelete; }
        }

        /// <summary>   null は空文字列 </summary>
        public string StringFromObject(object value)
        {
            // Any non-null value uses its own ToString, e.g. the int 5 gives 5.
            return value == null ? "" : value.ToString();
        }

        /// <summary>   null は DateTime.MinValue </summary>
        public DateTime DateTimeFromObject(object value)
        {
            // Convert.ToDateTime passes a DateTime through and parses a string with the current
            // culture; a value it cannot convert throws.
            return Convert.ToDateTime(value);
        }

        /// <summary>   null は false </summary>
        public bool BoolFromObject(object value)
        {
            // Convert.ToBoolean maps numbers by zero (0 is false, 1 is true) and accepts strings
            // only as True or False, ignoring case; other text throws a FormatException.
            return Convert.ToBoolean(value);
        }
    }
}
