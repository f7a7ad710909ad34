/*
 * Keeps one process-wide reference to the user of the latest Login call; each call overwrites it,
 * null included, and only Login can set it.
 */
namespace WingSALD_II.AtstUser
{
    /// <summary>   ログインユーザ管理 </summary>
    public class AtstUserMgr
    {
        private static readonly AtstUserMgr instance = new AtstUserMgr();

        public static AtstUserMgr Instance
        {
            get { return instance; }
        }

        /// <summary>   最後にログインしたユーザ </summary>
        public IAtstUser LoginUser { get; private set; }

        public void Login(IAtstUser user)
        {
            LoginUser = user;
        }
    }
}
