/*
 * Builds, but does not run, the text of a query that counts the CARDINFO rows whose USER_ID is one
 * of the given IDs.
 */
using System.Collections.Generic;
using System.Text;

namespace MeishiOPDBExport
{
    static class clsCount001
    {
        public static string Run(List<string> pParam)
        {
            List<string> wUserIdList = new List<string>();
            foreach (string userId in pParam)
            {
                wUserIdList.Add("'" + common.SQL_Field(userId, false) + "'");
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT ").Append("\r\n");
            sb.Append("\tCOUNT(*) ").Append("\r\n");
            sb.Append("FROM CARDINFO ").Append("\r\n");
            // The quoted IDs are joined with commas. If SQL_Field leaves them unchanged, the IDs
            // u1 and u2 give IN ('u1', 'u2').
            sb.Append(" WHERE USER_ID IN (").Append(string.Join(", ", wUserIdList)).Append(")").Append("\r\n");
            return sb.ToString();
        }
    }
}
