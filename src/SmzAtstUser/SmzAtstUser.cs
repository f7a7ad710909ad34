/*
 * Holds one signed-in user's profile and status flags as plain settable properties, with no checks
 * or logic of their own. A single shared admin user for background work is kept in a static field
 * and handed out by GetBackGroundWorkingAdmin.
 */
using System;
using WingSALD_II.AtstUser;

namespace WingSALD_II.SmzAtstUser
{
    /// <summary>   Smz認証ユーザ情報 </summary>
    public class SmzAtstUser : IAtstUser
    {
        /// <summary>
        /// This object is built once, when the class is first used. Every caller gets this same
        /// object, so a change made to its properties is seen by all of them.
        /// </summary>
        private static readonly SmzAtstUser backGroundWorkingAdmin = new SmzAtstUser { UserID = "BackGroundWorkingAdmin" };

        public string UserID { get; set; }
        public string UserFullName { get; set; }
        public string PassHash { get; set; }
        public DateTime UserChgPwdDate { get; set; }
        public string UserCompany { get; set; }
        public string UserSection { get; set; }
        public string UserJobTitle { get; set; }
        public string UserPhone { get; set; }
        public string UserEmail { get; set; }

        public bool IsLocalLogin { get; set; }
        public bool IsConnected { get; set; }
        public bool IsSecurityON { get; set; }
        public bool IsLoginReady { get; set; }
        public bool IsEnable { get; set; }

        /// <summary>   バックグラウンド処理（初期化チェック）で動作する管理ユーザ </summary>
        public static SmzAtstUser GetBackGroundWorkingAdmin()
        {
            return backGroundWorkingAdmin;
        }
    }
}
