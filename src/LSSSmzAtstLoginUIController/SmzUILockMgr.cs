/*
 * Tracks one lock owner per instance, and IsLock only tests for an owner. Lock accepts any
 * non-null user and replaces an existing owner; Unlock clears the owner only for an equal UserID.
 */
using WingSALD_II.AtstUser;

namespace WingSALD_II.LSSSmzAtstLoginUIController
{
    /// <summary>   画面ロック管理 </summary>
    public class SmzUILockMgr
    {
        private static readonly SmzUILockMgr instance = new SmzUILockMgr();
        private IAtstUser lockUser;     // ロックしたユーザ

        public static SmzUILockMgr Instance
        {
            get { return instance; }
        }

        public bool IsLock
        {
            get { return lockUser != null; }
        }

        public bool Lock(IAtstUser user)
        {
            if (user == null)
            {
                return false;
            }
            lockUser = user;
            return true;
        }

        /// <summary>   ロックしたユーザだけが解除できる </summary>
        /// <returns>   true       :ロック中のまま<br />false      :解除済み</returns>
        public bool Unlock(IAtstUser user)
        {
            // IDs compare with ==, so case matters: a lock taken by abc stays after Unlock by ABC.
            if (user != null && lockUser != null && lockUser.UserID == user.UserID)
            {
                lockUser = null;
            }
            return IsLock;
        }
    }
}
