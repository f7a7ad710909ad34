/*
 * Every property read creates a new 48 by 48 bitmap, so each caller owns its own copy and should
 * dispose it.
 */
using System.Drawing;

namespace WingSALD_II.Images.Properties
{
    /// <summary>   画像リソース: 元の画像がないので、どれも空白のビットマップ </summary>
    internal class ImgResource
    {
        internal static Bitmap CLASS_Agent_SMZATST_J_NEW_Clip
        {
            get { return new Bitmap(48, 48); }
        }

        internal static Bitmap CLASS_Agent_SMZATST_J_NEW_ClipW
        {
            get { return new Bitmap(48, 48); }
        }
    }
}
