using CALVETIX.SDC.ShSolution.UIComponent.FormComponent;

namespace WingSALD_II.LSSSmzAtstLoginUI
{
    /// <summary>   表示専用フォームの基底（バックグラウンド処理に渡すフォーム） </summary>
    public class LSSSmzAtstHiddenUIForm : ShBaseForm
    {
    }
}
