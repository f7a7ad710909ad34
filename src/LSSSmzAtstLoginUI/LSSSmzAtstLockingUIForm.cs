/*
 * A topmost lock dialog with no control box. Its Unlock button and its Load and Deactivate
 * handling only invoke public delegate fields, so a controller subclass or owner supplies all
 * behaviour; Locking returns false until overridden.
 */
using System;
using System.Windows.Forms;
using CALVETIX.SDC.ShSolution.UIComponent.FormComponent;
using WingSALD_II.AtstUser;

namespace WingSALD_II.LSSSmzAtstLoginUI
{
    /// <summary>   ロック画面（Unlockボタン）。処理はコントローラが行う。 </summary>
    public class LSSSmzAtstLockingUIForm : ShBaseForm
    {
        /// <summary>
        /// These are plain delegate fields: assigning with = replaces any earlier handler and +=
        /// adds one, while null means the event is ignored.
        /// </summary>
        public EventHandler UnlockBtnClick;
        public EventHandler OnLoadUIForm;
        public EventHandler OnDeactivateUIForm;

        /// <summary>   Unlockボタンで解除したら 1 </summary>
        public int UnlockButtonFlag;

        private Label lockLabel;
        private Button unlockButton;

        public LSSSmzAtstLockingUIForm()
        {
            InitializeComponent();
        }

        /// <summary>   ロック画面を表示する（コントローラで実装） </summary>
        public virtual bool Locking(IAtstUser user)
        {
            return false;
        }

        /// <summary>
        /// The base handling runs first, so Load subscribers run before the hook.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (OnLoadUIForm != null)
            {
                OnLoadUIForm(this, e);
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (OnDeactivateUIForm != null)
            {
                OnDeactivateUIForm(this, e);
            }
        }

        private void unlockButton_Click(object sender, EventArgs e)
        {
            if (UnlockBtnClick != null)
            {
                UnlockBtnClick(this, e);
            }
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// The button has no DialogResult, so a click closes nothing by itself; only UnlockBtnClick
        /// handlers act.
        /// </summary>
        private void InitializeComponent()
        {
            this.lockLabel = new System.Windows.Forms.Label();
            this.unlockButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lockLabel
            // 
            this.lockLabel.Location = new System.Drawing.Point(24, 40);
            this.lockLabel.Size = new System.Drawing.Size(450, 40);
            this.lockLabel.Text = "This screen is locked.";
            // 
            // unlockButton
            // 
            this.unlockButton.Location = new System.Drawing.Point(380, 150);
            this.unlockButton.Size = new System.Drawing.Size(96, 30);
            this.unlockButton.Text = "Unlock";
            this.unlockButton.Click += new System.EventHandler(this.unlockButton_Click);
            // 
            // LSSSmzAtstLockingUIForm
            // 
            this.ClientSize = new System.Drawing.Size(503, 208);
            this.ControlBox = false;
            this.Controls.Add(this.lockLabel);
            this.Controls.Add(this.unlockButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LSSSmzAtstLockingUIForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Locked";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
