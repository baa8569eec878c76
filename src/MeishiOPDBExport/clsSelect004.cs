/*
 * Builds the text of a query that lists every user in USER_TBL with the names of their company and
 * organization and the number of CARDINFO rows for that user. The rows are sorted by company,
 * organization and user ID.
 */
using System.Linq;
using System.Text;

namespace MeishiOPDBExport
{
    static class clsSelect004
    {
        public static string Run(string[] pParam)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT ").Append("\r\n");
            sb.Append("\tU.[KIGYOU_ID], ").Append("\r\n");
            sb.Append("\tK.[KIGYOU_NAME], ").Append("\r\n");
            sb.Append("\tU.[SOSIKI_ID], ").Append("\r\n");
            sb.Append("\tS.[SOSIKI_NAME], ").Append("\r\n");
            sb.Append("\tU.[USER_ID], ").Append("\r\n");
            sb.Append("\tU.[USER_NAME], ").Append("\r\n");
            // The correlated subquery counts cards for each user, so a user with no cards still
            // appears with a count of 0 rather than being dropped, as an inner join would drop it.
            sb.Append("\t(SELECT COUNT(*) FROM CARDINFO C WHERE C.[USER_ID] = U.[USER_ID]) AS [CARD_COUNT] ").Append("\r\n");
            sb.Append("FROM USER_TBL U ").Append("\r\n");
            // LEFT JOINs keep users whose organization or company row is missing, and the name of
            // the missing row comes back as NULL.
            sb.Append(" LEFT JOIN SOSIKI_TBL S ON S.[SOSIKI_ID] = U.[SOSIKI_ID] ").Append("\r\n");
            sb.Append(" LEFT JOIN KIGYOU_TBL K ON K.[KIGYOU_ID] = U.[KIGYOU_ID] ").Append("\r\n");
            sb.Append(" order by U.[KIGYOU_ID], U.[SOSIKI_ID], U.[USER_ID] ").Append("\r\n");
            return sb.ToString();
        }
    }
}
