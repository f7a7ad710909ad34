/*
 * A second singleton with its own lock owner, so locking here leaves the IsLock of
 * SmzUILockMgr.Instance unchanged, and the other way round.
 */
using WingSALD_II.LSSSmzAtstLoginUIController;

namespace WingSALD_II.LSSSolleniaAtstLoginUIController
{
    /// <summary>   Sollenia画面ロック管理（Smzとは別のロック） </summary>
    public class SolleniaUILockMgr : SmzUILockMgr
    {
        private static readonly SolleniaUILockMgr instance = new SolleniaUILockMgr();

        public static new SolleniaUILockMgr Instance
        {
            get { return instance; }
        }
    }
}
