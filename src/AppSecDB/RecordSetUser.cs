/*
 * Walks the User table of a SecurityDBMgr by row index: the accessors read and write the row at
 * that index, and edits stay in memory until Update or Remove calls the manager's Save, which
 * writes the whole DataSet. A cursor keeps the table it was made with, so after another Open of
 * the manager it no longer sees the manager's current data.
 */
using System.Data;

namespace WingSALD_II.AppSecDB
{
    /// <summary>   ローカルセキュリティDBのユーザ表のカーソル </summary>
    public class RecordSetUser
    {
        private readonly SecurityDBMgr mgr;
        private readonly DataTable table;
        /// <summary>
        /// Starts at 0 and is never bounds-checked; while IsEOF is true, CurrentRow and every
        /// accessor throw.
        /// </summary>
        private int position;

        internal RecordSetUser(SecurityDBMgr mgr, DataTable table)
        {
            this.mgr = mgr;
            this.table = table;
        }

        internal DataRow CurrentRow
        {
            get { return table.Rows[position]; }
        }

        public bool IsBOF
        {
            // Depends only on the row count, not on the cursor: true exactly when the table is
            // empty.
            get { return table.Rows.Count == 0; }
        }

        public bool IsEOF
        {
            get { return position >= table.Rows.Count; }
        }

        public string UserID
        {
            get { return CurrentRow["UserID"].ToString(); }
            set { CurrentRow["UserID"] = value; }
        }

        public string UserFullName
        {
            get { return CurrentRow["FullName"].ToString(); }
            set { CurrentRow["FullName"] = value; }
        }

        public bool UserEnable
        {
            // A column left unset (DBNull, as after AddNew) reads as false.
            get { return CurrentRow["Enable"].Equals(true); }
            set { CurrentRow["Enable"] = value; }
        }

        public void SetUserPassword(string passHash)
        {
            CurrentRow["PassHash"] = passHash;
        }

        public void MoveFirst()
        {
            position = 0;
        }

        public void MoveNext()
        {
            position++;
        }

        /// <summary>   ユーザIDのレコードをカレントにする（見つからなければ false） </summary>
        public bool SetCurrentRecord(string userID)
        {
            RecordSetGroup group = new RecordSetGroup();
            for (int i = 0; i < table.Rows.Count; i++)
            {
                // The first case-insensitive match wins; if none matches, the cursor stays where
                // it was.
                if (group.IsEqualStringWithCompOpt(table.Rows[i]["UserID"].ToString(), userID))
                {
                    position = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>   空のレコードを追加してカレントにする（Updateで保存） </summary>
        public void AddNew()
        {
            table.Rows.Add(table.NewRow());
            // The new row's columns are all DBNull; e.g. with 3 rows the cursor moves to index 3.
            position = table.Rows.Count - 1;
        }

        /// <summary>   保存する </summary>
        public bool Update()
        {
            return mgr.Save();
        }

        /// <summary>   カレントレコードを削除して保存する。カーソルは次のレコードになる </summary>
        public bool Remove()
        {
            // Later rows shift down, e.g. removing B from A, B, C at index 1 leaves C current;
            // removing the last row leaves IsEOF true.
            table.Rows.RemoveAt(position);
            return mgr.Save();
        }
    }
}
