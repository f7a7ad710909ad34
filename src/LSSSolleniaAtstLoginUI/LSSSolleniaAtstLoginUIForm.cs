/*
 * A login dialog base that holds no logic. Controllers subclass it and either override the virtual
 * operations, which return false here, or attach handlers to the public delegate fields that OK,
 * Cancel, Load and Deactivate invoke. Each instance creates its own AxLSSSmzAtstEx and an
 * LSSSmzAtstCtrlMgr over that same control. After the OK handlers run, a modal dialog whose
 * DialogResult is still None has two private Form fields reset by reflection, so it stays open.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using AxLSSSmzAtstExLib;
using CALVETIX.SDC.ShSolution.UIComponent.FormComponent;
using WingSALD_II.AtstUser;
using WingSALD_II.LSSSmzAtstLoginUIController;

namespace WingSALD_II.LSSSolleniaAtstLoginUI
{
    /// <summary>
    /// ログイン画面（ログインID, パスワード, OK, キャンセル）。処理はコントローラが
    /// 仮想メンバとイベントで行う。
    /// </summary>
    public class LSSSolleniaAtstLoginUIForm : ShBaseForm
    {
        #region メンバ

        /// <summary>   認証コントロール </summary>
        public AxLSSSmzAtstEx ASACtrl;
        /// <summary>   認証コントロール管理 </summary>
        public LSSSmzAtstCtrlMgr SACMgr;

        /// <summary>
        /// These are plain delegate fields: = replaces earlier handlers and += adds one, while null
        /// means the click or event is ignored.
        /// </summary>
        public EventHandler OkBtnClick;
        public EventHandler CancelBtnClick;
        public EventHandler OnLoadUIForm;
        public EventHandler OnDeactivateUIForm;

        private Label loginIDLabel;
        private Label passwordLabel;
        private TextBox loginIDTextBox;
        private TextBox passwordTextBox;
        private Button okButton;
        private Button cancelButton;

        #endregion

        #region プロパティ

        public string LoginIDString
        {
            get { return loginIDTextBox.Text; }
            set { loginIDTextBox.Text = value; }
        }

        public string PasswordString
        {
            get { return passwordTextBox.Text; }
            set { passwordTextBox.Text = value; }
        }

        public bool LoginIDEnabled
        {
            get { return loginIDTextBox.Enabled; }
            set { loginIDTextBox.Enabled = value; }
        }

        public bool PasswordEnabled
        {
            get { return passwordTextBox.Enabled; }
            set { passwordTextBox.Enabled = value; }
        }

        public bool OkButtonEnabled
        {
            get { return okButton.Enabled; }
            set { okButton.Enabled = value; }
        }

        public bool CancelButtonEnabled
        {
            get { return cancelButton.Enabled; }
            set { cancelButton.Enabled = value; }
        }

        /// <summary>   コネクション確認中 </summary>
        public bool InitMode { get; set; }

        /// <summary>   認証ユーザ情報 </summary>
        public virtual IAtstUser User { get; set; }

        #endregion

        #region 処理（コントローラで実装）

        /// <summary>
        /// Defaults for the controller operations: a subclass that overrides none of them reports
        /// false for every one.
        /// </summary>
        public virtual bool Init()
        {
            return false;
        }

        public virtual bool Login(ref IAtstUser user)
        {
            return false;
        }

        public virtual bool Logout()
        {
            return false;
        }

        public virtual bool ToggleLock(IAtstUser user)
        {
            return false;
        }

        public virtual bool Unlock(IAtstUser user)
        {
            return false;
        }

        public virtual void Form_SubConstructor()
        {
        }

        public virtual void Form_SubConstructor(IAtstUser user)
        {
        }

        #endregion

        public LSSSolleniaAtstLoginUIForm()
        {
            InitializeComponent();
            // Created per form, so two forms never share a control; SACMgr wraps this same
            // instance.
            ASACtrl = new AxLSSSmzAtstEx();
            SACMgr = new LSSSmzAtstCtrlMgr(this, ASACtrl);
        }

        public void PasswordSelect()
        {
            passwordTextBox.Select();
        }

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

        /// <summary>
        /// OK is also the AcceptButton, so Enter comes here too; the button has no DialogResult of
        /// its own, so the dialog closes only if a handler sets one.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (OkBtnClick != null)
            {
                OkBtnClick(this, e);
            }
            // Mono は DialogResult を設定した時点でモーダル画面を閉じ始める。ハンドラが None に
            // 戻したときは .NET と同じく画面を開いたままにする
            if (Modal && DialogResult == DialogResult.None)
            {
                foreach (string monoField in new[] { "closing", "close_raised" })
                {
                    // Where Form has no such private field, GetField returns null and nothing is
                    // changed.
                    FieldInfo field = typeof(Form).GetField(monoField, BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field != null)
                    {
                        field.SetValue(this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Cancel has no DialogResult and the form sets no CancelButton, so the dialog stays open
        /// unless a handler closes it.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (CancelBtnClick != null)
            {
                CancelBtnClick(this, e);
            }
        }

        #region Windows フォーム デザイナで生成されたコード
        private void InitializeComponent()
        {
            this.loginIDLabel = new System.Windows.Forms.Label();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.loginIDTextBox = new System.Windows.Forms.TextBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // loginIDLabel
            // 
            this.loginIDLabel.Location = new System.Drawing.Point(24, 27);
            this.loginIDLabel.Size = new System.Drawing.Size(100, 20);
            this.loginIDLabel.Text = "User ID";
            // 
            // passwordLabel
            // 
            this.passwordLabel.Location = new System.Drawing.Point(24, 67);
            this.passwordLabel.Size = new System.Drawing.Size(100, 20);
            this.passwordLabel.Text = "Password";
            // 
            // loginIDTextBox
            // 
            this.loginIDTextBox.Location = new System.Drawing.Point(130, 24);
            this.loginIDTextBox.Size = new System.Drawing.Size(280, 20);
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new System.Drawing.Point(130, 64);
            this.passwordTextBox.PasswordChar = '*';
            this.passwordTextBox.Size = new System.Drawing.Size(280, 20);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(240, 120);
            this.okButton.Size = new System.Drawing.Size(80, 28);
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(330, 120);
            this.cancelButton.Size = new System.Drawing.Size(80, 28);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // LSSSolleniaAtstLoginUIForm
            // 
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(446, 173);
            this.Controls.Add(this.loginIDLabel);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.loginIDTextBox);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LSSSolleniaAtstLoginUIForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
