// Stand-in for the maker's base form of its UI components, which cannot be had here:
// a plain Form with the one member that the project uses.
using System.Windows.Forms;

namespace CALVETIX.SDC.ShSolution.UIComponent.FormComponent
{
    public class ShBaseForm : Form
    {
        /// <summary>   Whether the maker's lock handling takes in this form; the stand-in only keeps it. </summary>
        public bool IsNeedLockableForm { get; set; }
    }
}
