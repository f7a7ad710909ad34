// Stand-in for the attest server's ActiveX control (the sign-in service), which cannot be had here.
// It works on a user file in the XML that System.Data.DataSet writes, one User element per user:
// UserID, FullName, Pwd (SHA-256 of the password's UTF-8 bytes, lower case hex), ChgPwdDate
// (yyyy-MM-dd), Company, Section, JobTitle, Phone, Email, IsDelete (true/false).
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace AxLSSSmzAtstExLib
{
    public class AxLSSSmzAtstEx
    {
        private const int ERR_CONNECT = 1;
        private const int ERR_USER = 2;
        private const int ERR_PASSWORD = 3;
        private const int ERR_CHGPWD = 4;

        // The server's login session: one per process, seen from every instance.
        private static string loginUser;

        private DataSet data;
        private string file;
        private DataRow current;

        public int Db_Kind_No { get; set; }
        public string Catalog { get; set; }
        public string DBUser { get; set; }
        public string DataSource { get; set; }
        public string DBPassword { get; set; }
        public bool ShowErrorMessage { get; set; }
        public int ErrorCode { get; private set; }
        public string ErrorString { get; private set; }

        /// <summary>   Setting true opens the user file: for kind 0 (mdb) DataSource is the file, else the folder of Catalog.xml. </summary>
        public bool Connected
        {
            get { return data != null; }
            set
            {
                ErrorCode = 0;
                data = null;
                current = null;
                if (value)
                {
                    file = Db_Kind_No == 0 ? DataSource : Path.Combine(DataSource ?? "", Catalog + ".xml");
                    Load();
                }
            }
        }

        public void EnumUserWithDelete()
        {
            ErrorCode = 0;
            if (Connected)
            {
                Connected = true;
            }
        }

        public int GetAllUser(ref string[] ids)
        {
            ErrorCode = 0;
            if (data == null)
            {
                ids = new string[0];
                return Fail(ERR_CONNECT, "Not connected");
            }
            DataRowCollection rows = data.Tables["User"].Rows;
            ids = new string[rows.Count];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = rows[i]["UserID"].ToString();
            }
            return ids.Length;
        }

        /// <summary>   Makes the user's record current, deleted users too. </summary>
        public int GetUserWithDelete(string id)
        {
            ErrorCode = 0;
            DataRow row = Find(id);
            if (row == null)
            {
                return Fail(ERR_USER, "Unknown user: " + id);
            }
            current = row;
            return 1;
        }

        /// <summary>   Makes a known, not deleted user current without a password. </summary>
        public bool UserLoginSafety(string id)
        {
            ErrorCode = 0;
            DataRow row = Find(id);
            if (row == null || IsDelete(row))
            {
                Fail(ERR_USER, "Unknown user: " + id);
                return false;
            }
            current = row;
            return true;
        }

        public int UserLogin(string id, string password)
        {
            ErrorCode = 0;
            DataRow row = Find(id);
            if (row == null || IsDelete(row))
            {
                return Fail(ERR_USER, "Unknown user: " + id);
            }
            if (row["Pwd"].ToString() != Hash(password))
            {
                return Fail(ERR_PASSWORD, "Wrong password");
            }
            current = row;
            loginUser = row["UserID"].ToString();
            return 1;
        }

        public bool IsUserLogin
        {
            get { return loginUser != null; }
        }

        public void UserLogout()
        {
            ErrorCode = 0;
            loginUser = null;
        }

        /// <summary>   Cancel gives 0; OK gives 1 and leaves ErrorCode nonzero when the login failed. </summary>
        public int UserLoginDlg(string caption, int bitmap, int expDate)
        {
            ErrorCode = 0;
            string[] answer = Ask(caption, "User ID", "*Password");
            if (answer == null)
            {
                return 0;
            }
            UserLogin(answer[0], answer[1]);
            return 1;
        }

        public int ChgPwd(string oldPassword, string newPassword, string confirmPassword)
        {
            ErrorCode = 0;
            if (current == null)
            {
                return Fail(ERR_USER, "No user selected");
            }
            if (current["Pwd"].ToString() != Hash(oldPassword))
            {
                return Fail(ERR_PASSWORD, "Wrong password");
            }
            if (string.IsNullOrEmpty(newPassword) || newPassword != confirmPassword)
            {
                return Fail(ERR_CHGPWD, "The new password is empty or differs from its confirmation");
            }
            current["Pwd"] = Hash(newPassword);
            current["ChgPwdDate"] = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            data.WriteXml(file);
            return 1;
        }

        public int ChgPwdDlg()
        {
            ErrorCode = 0;
            string[] answer = Ask("Change password", "*Old password", "*New password", "*Confirm");
            return answer == null ? 0 : ChgPwd(answer[0], answer[1], answer[2]);
        }

        /// <summary>   The current user's password was changed more than 90 days ago. </summary>
        public bool IsTimeLimitExceed()
        {
            ErrorCode = 0;
            return current != null && ChgPwdDate(current) < DateTime.Today.AddDays(-90);
        }

        public void InitializeArea()
        {
            ErrorCode = 0;
            current = null;
        }

        // The stand-in keeps no password-checked marks and no events.
        public void ClearPasswordChecked(string id)
        {
            ErrorCode = 0;
        }

        public void ClearEvent()
        {
            ErrorCode = 0;
        }

        // The current user's record
        public object UserName { get { return current == null ? "" : current["UserID"].ToString(); } }
        public object UserFullUser { get { return Value("FullName"); } }
        public object UserPwd { get { return Value("Pwd"); } }
        public object UserChgPwdDate { get { return current == null ? null : (object)ChgPwdDate(current); } }
        public object UserCompany { get { return Value("Company"); } }
        public object UserSection { get { return Value("Section"); } }
        public object UserJobTitle { get { return Value("JobTitle"); } }
        public object UserPhone { get { return Value("Phone"); } }
        public object UserEmail { get { return Value("Email"); } }
        public object UserIsDelete { get { return current == null ? null : (object)IsDelete(current); } }

        private void Load()
        {
            if (!File.Exists(file))
            {
                Fail(ERR_CONNECT, "Cannot open the attest database " + file);
                return;
            }
            DataSet users = new DataSet("Users");
            DataTable table = users.Tables.Add("User");
            foreach (string column in new[] { "UserID", "FullName", "Pwd", "ChgPwdDate", "Company", "Section", "JobTitle", "Phone", "Email", "IsDelete" })
            {
                table.Columns.Add(column);
            }
            users.ReadXml(file, XmlReadMode.IgnoreSchema);
            data = users;
        }

        private DataRow Find(string id)
        {
            if (data != null)
            {
                foreach (DataRow row in data.Tables["User"].Rows)
                {
                    if (string.Equals(row["UserID"].ToString(), id, StringComparison.OrdinalIgnoreCase))
                    {
                        return row;
                    }
                }
            }
            return null;
        }

        private object Value(string column)
        {
            return current == null || current[column] is DBNull ? null : current[column];
        }

        private int Fail(int code, string text)
        {
            ErrorCode = code;
            ErrorString = text;
            return 0;
        }

        private static bool IsDelete(DataRow row)
        {
            bool isDelete;
            bool.TryParse(row["IsDelete"].ToString(), out isDelete);
            return isDelete;
        }

        private static DateTime ChgPwdDate(DataRow row)
        {
            DateTime date;
            DateTime.TryParseExact(row["ChgPwdDate"].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
            return date;
        }

        private static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""))).Replace("-", "").ToLowerInvariant();
            }
        }

        // The server's own small dialog: one box per label (a leading * hides the input); null on Cancel.
        private static string[] Ask(string caption, params string[] labels)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = caption;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.ClientSize = new Size(300, labels.Length * 30 + 50);
                TextBox[] boxes = new TextBox[labels.Length];
                for (int i = 0; i < labels.Length; i++)
                {
                    dialog.Controls.Add(new Label { Text = labels[i].TrimStart('*'), Location = new Point(10, 13 + i * 30), Width = 120 });
                    boxes[i] = new TextBox { Location = new Point(135, 10 + i * 30), Width = 150 };
                    if (labels[i].StartsWith("*"))
                    {
                        boxes[i].PasswordChar = '*';
                    }
                    dialog.Controls.Add(boxes[i]);
                }
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, labels.Length * 30 + 15) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(210, labels.Length * 30 + 15) };
                dialog.Controls.Add(ok);
                dialog.Controls.Add(cancel);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                return Array.ConvertAll(boxes, box => box.Text);
            }
        }
    }
}
