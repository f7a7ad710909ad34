namespace WingSALD_II.SolleniaAtstUser
{
    /// <summary>   Sollenia認証ユーザ情報（Smz認証ユーザと同じ情報） </summary>
    public class SolleniaAtstUser : SmzAtstUser.SmzAtstUser
    {
    }
}
