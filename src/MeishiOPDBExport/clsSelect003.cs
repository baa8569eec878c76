/*
 * Builds a query string that reads USER_ID, FILENAME, PIMAGE and MIMAGE from IMAGE_TBL for one
 * user. Non-null pParam elements are overwritten in place with the output of common.SQL_Field.
 */
using System.Linq;
using System.Text;

namespace MeishiOPDBExport
{
    static class clsSelect003
    {
        public static string Run(string[] pParam)
        {
            if (pParam != null)
            {
                for (int i = 0; i < pParam.Length; i++)
                {
                    if (pParam[i] != null)
                    {
                        pParam[i] = common.SQL_Field(pParam[i], false);
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT ").Append("\r\n");
            sb.Append("\t[USER_ID], ").Append("\r\n");
            sb.Append("\t[FILENAME], ").Append("\r\n");
            sb.Append("\t[PIMAGE], ").Append("\r\n");
            sb.Append("\t[MIMAGE] ").Append("\r\n");
            sb.Append("FROM IMAGE_TBL ").Append("\r\n");
            // Only pParam[0] is used, written directly between the quotes; a null element appends
            // nothing, giving USER_ID = ''.
            sb.Append(" WHERE USER_ID = '").Append(pParam[0]).Append("'").Append("\r\n");
            sb.Append(" order by USER_ID ").Append("\r\n");

            return sb.ToString();
        }
    }
}
