/*
 * Extends LSSSmzAtstControlCore for SolleniaAtstUser objects. The user property hides the base one
 * and narrows it with as, while the other two methods pass their arguments on to the base methods
 * and return their results.
 */
using System.Windows.Forms;
using AxLSSSmzAtstExLib;
using WingSALD_II.LSSSmzAtstLoginUIController;

namespace WingSALD_II.LSSSolleniaAtstLoginUIController
{
    /// <summary>   Sollenia認証ユーザ用の LSSSmzAtstControlCore </summary>
    public class LSSSolleniaAtstControlCore : LSSSmzAtstControlCore
    {
        public LSSSolleniaAtstControlCore(Form form, AxLSSSmzAtstEx axSmzAttestCtrl)
            : base(form, axSmzAttestCtrl)
        {
        }

        /// <summary>   認証ユーザ（Sollenia認証ユーザでなければ null） </summary>
        public new SolleniaAtstUser.SolleniaAtstUser user
        {
            // Returns null rather than throwing when the base user is of another type; code that
            // holds this object as the base class still sees base.user.
            get { return base.user as SolleniaAtstUser.SolleniaAtstUser; }
            set { base.user = value; }
        }

        public void LSSSolleniaAtstControlCoreSub(Form form, AxLSSSmzAtstEx axSmzAttestCtrl)
        {
            LSSSmzAtstControlCoreSub(form, axSmzAttestCtrl);
        }

        //認証サーバから認証情報を読み込む
        public bool ReadSolleniaAttest(SolleniaAtstUser.SolleniaAtstUser user)
        {
            return ReadSmzAttest(user);
        }
    }
}
