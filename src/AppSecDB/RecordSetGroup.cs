/*
 * Compares ordinally, ignoring case: two nulls count as equal, while null and any text do not.
 */
using System;

namespace WingSALD_II.AppSecDB
{
    public class RecordSetGroup
    {
        /// <summary>   ユーザIDの比較（大文字小文字を区別しない） </summary>
        public bool IsEqualStringWithCompOpt(string str1, string str2)
        {
            return string.Equals(str1, str2, StringComparison.OrdinalIgnoreCase);
        }
    }
}
