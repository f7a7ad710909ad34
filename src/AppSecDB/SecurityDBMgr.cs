/*
 * Keeps the user table in memory as one process-wide DataSet, loaded from and written back to a
 * single XML file beside the program. Open rebuilds the table shape and loads the file, leaving no
 * DataSet if reading fails; until an Open succeeds, lookups find no user and updates return false.
 * CheckUser and ReadAppSecDB only read rows through a fresh RecordSetUser, while
 * UpdateUserInfoFromSolleniaAtst edits a row and saves the whole file through the cursor's Update.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WingSALD_II.AppSecDB
{
    /// <summary>
    /// ローカルのセキュリティDB: ユーザ表(UserID, FullName, PassHash, Enable)ひとつの DataSet を
    /// プログラムと同じフォルダの XML ファイルに保存する。PassHash は認証サーバーのパスワードハッシュ
    /// (パスワードの UTF-8 の SHA-256, 小文字の16進)。
    /// </summary>
    public class SecurityDBMgr
    {
        private const string DB_FILE_NAME = "AppSecDB.xml";

        /// <summary>
        /// One shared instance, so every caller sees the same DataSet, which each Open replaces.
        /// </summary>
        private static readonly SecurityDBMgr instance = new SecurityDBMgr();
        private DataSet db;

        public static SecurityDBMgr Instance
        {
            get { return instance; }
        }

        public static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DB_FILE_NAME); }
        }

        /// <summary>   ファイルを読み込む（ファイルがなければ空のDB, 読めなければDBなし） </summary>
        public void Open()
        {
            // The columns are defined before reading so the file's values are fitted to them;
            // Enable is typed bool and the others are strings.
            DataSet newDB = new DataSet("AppSecDB");
            DataTable table = newDB.Tables.Add("User");
            table.Columns.Add("UserID");
            table.Columns.Add("FullName");
            table.Columns.Add("PassHash");
            table.Columns.Add("Enable", typeof(bool));
            // Cleared first, so a failed read leaves no DataSet rather than the previous one.
            db = null;
            try
            {
                // A missing file is not an error: the DataSet is kept with an empty table, and the
                // next Save creates the file.
                if (File.Exists(FilePath))
                {
                    // IgnoreSchema reads only data that fits the columns above and skips any
                    // inline schema.
                    newDB.ReadXml(FilePath, XmlReadMode.IgnoreSchema);
                }
                db = newDB;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>   ユーザ表のカーソル（DBが読めないときは null） </summary>
        public RecordSetUser GetRecordSetUser()
        {
            return db == null ? null : new RecordSetUser(this, db.Tables["User"]);
        }

        public RecordSetGroup GetRecordSetGroup()
        {
            return new RecordSetGroup();
        }

        /// <summary>   有効なユーザで、入力パスワードのハッシュが保存されたハッシュと一致すれば true </summary>
        public bool CheckUser(string userID, string password)
        {
            DataRow row = FindUser(userID);
            // An unknown user, an unreadable DB, and an unset or false Enable all give false
            // before any hashing.
            if (row == null || !row["Enable"].Equals(true))
            {
                return false;
            }
            using (SHA256 sha = SHA256.Create())
            {
                // Hex digest, e.g. the bytes AB 01 become AB-01 from BitConverter and then ab01; a
                // full digest is 64 characters. A null password is hashed like an empty one.
                string hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""))).Replace("-", "").ToLowerInvariant();
                return row["PassHash"].ToString() == hash;
            }
        }

        /// <summary>   ユーザの有効フラグ（オフラインユーザは氏名とハッシュも）を読み込む </summary>
        /// <returns>   true       :ユーザあり<br />false      :ユーザなし</returns>
        public bool ReadAppSecDB(string userID, SmzAtstUser.SmzAtstUser user, bool isLocalLogin)
        {
            DataRow row = FindUser(userID);
            if (row == null)
            {
                return false;
            }
            // Set for every user; an unset Enable reads as false.
            user.IsEnable = row["Enable"].Equals(true);
            if (isLocalLogin)
            {
                user.UserFullName = row["FullName"].ToString();
                user.PassHash = row["PassHash"].ToString();
            }
            return true;
        }

        /// <summary>   認証サーバーのユーザ情報で更新する（なければ追加） </summary>
        public bool UpdateUserInfoFromSolleniaAtst(string userID, string fullName, string pwdHash, bool isDelete)
        {
            if (db == null)
            {
                return false;
            }
            RecordSetUser rs = GetRecordSetUser();
            // Matching ignores case, so an update for ABC changes an existing abc row and keeps
            // its stored ID.
            if (rs.SetCurrentRecord(userID) == false)
            {
                rs.AddNew();
                rs.UserID = userID;
            }
            rs.UserFullName = fullName;
            rs.SetUserPassword(pwdHash);
            // A deleted user keeps its row and is only disabled, so CheckUser then rejects it.
            rs.UserEnable = !isDelete;
            return rs.Update();
        }

        internal bool Save()
        {
            try
            {
                // WriteXml without a mode writes data only, matching the IgnoreSchema read; on
                // failure the in-memory changes remain.
                db.WriteXml(FilePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private DataRow FindUser(string userID)
        {
            RecordSetUser rs = GetRecordSetUser();
            // Null when the DB is unreadable or no ID matches, ignoring case.
            return rs != null && rs.SetCurrentRecord(userID) ? rs.CurrentRow : null;
        }
    }
}
