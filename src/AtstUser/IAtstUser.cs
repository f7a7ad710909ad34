namespace WingSALD_II.AtstUser
{
    /// <summary>   認証ユーザ </summary>
    public interface IAtstUser
    {
        string UserID { get; }
    }
}
