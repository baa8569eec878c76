/*
 * Builds one T-SQL batch as text that exports rows of dbo.CARDINFO in a fixed column order. The
 * batch stores the wanted column names in a table variable and checks each one against
 * sys.columns, so a column the table lacks still appears, filled with empty strings. It can append
 * the table's remaining columns and adds USER_ID and KIGYOU_ID filters only for columns that
 * exist. The assembled statement runs through sp_executesql. pParam supplies the user id, the
 * kigyou id and the extras flag, in that order; the method only builds the text and never executes
 * it.
 */
using System.Linq;
using System.Text;

namespace MeishiOPDBExport
{
    static class clsSelect002
    {
        /// <summary>
        /// pParam must hold at least three elements: [0] user id, [1] kigyou id, [2] extras flag.
        /// Each value is spliced inside an N'...' literal of a DECLARE. A null element stays null,
        /// and StringBuilder.Append appends nothing for it, so that variable becomes N''.
        /// </summary>
        public static string Run(string[] pParam)
        {
            if (pParam != null)
            {
                for (int i = 0; i < pParam.Length; i++)
                {
                    if (pParam[i] != null)
                    {
                        // Writes back into the caller's array, so after the call the caller sees
                        // the values returned by common.SQL_Field instead of its originals.
                        pParam[i] = common.SQL_Field(pParam[i], false);
                    }
                }
            }

            StringBuilder sb = new StringBuilder();
            // The schema and table are fixed here. The two id values are held in variables so that
            // the later dynamic statement receives them as sp_executesql parameters rather than as
            // text inside the SQL.
            sb.Append("DECLARE ").Append("\r\n");
            sb.Append("    @schema         sysname       = N'dbo',").Append("\r\n");
            sb.Append("    @table          sysname       = N'CARDINFO',").Append("\r\n");
            sb.Append("    @user_id        nvarchar(256) = N'").Append(pParam[0]).Append("',").Append("\r\n");
            sb.Append("    @kigyou_id      nvarchar(256) = N'").Append(pParam[1]).Append("',").Append("\r\n");
            // Later compared with '1'; any other value, including empty, leaves the extra columns
            // out.
            sb.Append("    @include_extras nvarchar(256) = N'").Append(pParam[2]).Append("';").Append("\r\n");
            // ord is an IDENTITY that records insertion order. The select list is later
            // concatenated ORDER BY ord, so output columns follow this list whatever the table's
            // own column order is.
            sb.Append(" DECLARE @Wanted TABLE (ord int IDENTITY(1,1) PRIMARY KEY, name sysname);").Append("\r\n");
            sb.Append(" INSERT INTO @Wanted(name) VALUES").Append("\r\n");
            // Names are written in brackets here; the brackets are stripped before matching
            // against sys.columns and re-added by QUOTENAME when the select list is built.
            sb.Append("  (N'[MEISHI_ID]')").Append("\r\n");
            sb.Append(" ,(N'[KIGYOU_ID]')").Append("\r\n");
            sb.Append(" ,(N'[NAME_U]')").Append("\r\n");
            sb.Append(" ,(N'[FURIGANA_U]')").Append("\r\n");
            sb.Append(" ,(N'[NAME_K]')").Append("\r\n");
            sb.Append(" ,(N'[FURIGANA_K]')").Append("\r\n");
            sb.Append(" ,(N'[BUSYO]')").Append("\r\n");
            sb.Append(" ,(N'[YAKUSYOKU]')").Append("\r\n");
            sb.Append(" ,(N'[GROUP]')").Append("\r\n");
            sb.Append(" ,(N'[POSTNO]')").Append("\r\n");
            sb.Append(" ,(N'[COUNTRY_NAME]')").Append("\r\n");
            sb.Append(" ,(N'[ADR1]')").Append("\r\n");
            sb.Append(" ,(N'[ADR2]')").Append("\r\n");
            sb.Append(" ,(N'[JIGYOUSYO]')").Append("\r\n");
            sb.Append(" ,(N'[TEL]')").Append("\r\n");
            sb.Append(" ,(N'[TEL2]')").Append("\r\n");
            sb.Append(" ,(N'[FAX]')").Append("\r\n");
            sb.Append(" ,(N'[KEITAI]')").Append("\r\n");
            sb.Append(" ,(N'[NAISEN]')").Append("\r\n");
            sb.Append(" ,(N'[EMAIL]')").Append("\r\n");
            sb.Append(" ,(N'[URL]')").Append("\r\n");
            sb.Append(" ,(N'[POSTNO_B]')").Append("\r\n");
            sb.Append(" ,(N'[COUNTRY_NAME_B]')").Append("\r\n");
            sb.Append(" ,(N'[ADR1_B]')").Append("\r\n");
            sb.Append(" ,(N'[ADR2_B]')").Append("\r\n");
            sb.Append(" ,(N'[JIGYOUSYO_B]')").Append("\r\n");
            sb.Append(" ,(N'[TEL_B]')").Append("\r\n");
            sb.Append(" ,(N'[TEL2_B]')").Append("\r\n");
            sb.Append(" ,(N'[FAX_B]')").Append("\r\n");
            sb.Append(" ,(N'[KEITAI_B]')").Append("\r\n");
            sb.Append(" ,(N'[NAISEN_B]')").Append("\r\n");
            sb.Append(" ,(N'[EMAIL_B]')").Append("\r\n");
            sb.Append(" ,(N'[URL_B]')").Append("\r\n");
            sb.Append(" ,(N'[MENKAI]')").Append("\r\n");
            sb.Append(" ,(N'[BASYO]')").Append("\r\n");
            sb.Append(" ,(N'[YOUKEN]')").Append("\r\n");
            sb.Append(" ,(N'[TOKKI]')").Append("\r\n");
            sb.Append(" ,(N'[MEMO]')").Append("\r\n");
            sb.Append(" ,(N'[TOUROKUSYA]')").Append("\r\n");
            sb.Append(" ,(N'[KEISYOU]')").Append("\r\n");
            sb.Append(" ,(N'[REGTIME_C]')").Append("\r\n");
            sb.Append(" ,(N'[JYUYOUDO]')").Append("\r\n");
            sb.Append(" ,(N'[SKIPE_ID]')").Append("\r\n");
            sb.Append(" ,(N'[NENGA]')").Append("\r\n");
            sb.Append(" ,(N'[SYOCYU]')").Append("\r\n");
            sb.Append(" ,(N'[CYUGEN]')").Append("\r\n");
            sb.Append(" ,(N'[SEIBO]')").Append("\r\n");
            sb.Append(" ,(N'[HOKA1]')").Append("\r\n");
            sb.Append(" ,(N'[HOKA2]')").Append("\r\n");
            sb.Append(" ,(N'[HOKA3]')").Append("\r\n");
            sb.Append(" ,(N'[HOKA4]')").Append("\r\n");
            sb.Append(" ,(N'[JPGFILE]')").Append("\r\n");
            sb.Append(" ,(N'[JPGFILE2]')").Append("\r\n");
            sb.Append(" ,(N'[HIKOUKAI]')").Append("\r\n");
            sb.Append(" ,(N'[KAKUNIN]')").Append("\r\n");
            sb.Append(" ,(N'[INI_DATE]')").Append("\r\n");
            sb.Append(" ,(N'[INI_NAME]')").Append("\r\n");
            sb.Append(" ,(N'[INI_SOSIKI]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT1]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT2]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT3]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT4]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT5]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT6]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT7]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT8]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT9]')").Append("\r\n");
            sb.Append(" ,(N'[ELEMENT10]')").Append("\r\n");
            sb.Append(" ,(N'[CMNT]')").Append("\r\n");
            sb.Append(" ,(N'[REGTIME_S]')").Append("\r\n");
            sb.Append(" ,(N'[USER_ID]')").Append("\r\n");
            sb.Append(" ,(N'[NAME_KANA_O]')").Append("\r\n");
            sb.Append(" ,(N'[NAME_KANJI_O]')").Append("\r\n");
            sb.Append(" ,(N'[KNAME_KANA_O]')").Append("\r\n");
            sb.Append(" ,(N'[KNAME_KANJI_O]')").Append("\r\n");
            sb.Append(" ,(N'[BUSYO_O]')").Append("\r\n");
            sb.Append(" ,(N'[YAKUSYOKU_O]')").Append("\r\n");
            sb.Append(" ,(N'[YUBIN_O]')").Append("\r\n");
            sb.Append(" ,(N'[COUNTRY_NAME_O]')").Append("\r\n");
            sb.Append(" ,(N'[ADR1_O]')").Append("\r\n");
            sb.Append(" ,(N'[ADR2_O]')").Append("\r\n");
            sb.Append(" ,(N'[JIGYOUSYO_O]')").Append("\r\n");
            sb.Append(" ,(N'[TEL_O]')").Append("\r\n");
            sb.Append(" ,(N'[TEL2_O]')").Append("\r\n");
            sb.Append(" ,(N'[FAX_O]')").Append("\r\n");
            sb.Append(" ,(N'[KEITAI_O]')").Append("\r\n");
            sb.Append(" ,(N'[NAISEN_O]')").Append("\r\n");
            sb.Append(" ,(N'[EMAIL_O]')").Append("\r\n");
            sb.Append(" ,(N'[URL_O]')").Append("\r\n");
            sb.Append(" ,(N'[YUBIN_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[COUNTRY_NAME_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[ADR1_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[ADR2_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[JIGYOUSYO_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[TEL_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[TEL2_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[FAX_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[KEITAI_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[NAISEN_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[EMAIL_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[URL_B_O]')").Append("\r\n");
            sb.Append(" ,(N'[KEISYOU_O]')").Append("\r\n");
            sb.Append(" ,(N'[SKYPE_ID_O]')").Append("\r\n");
            sb.Append(" ,(N'[ROTFLAG]')").Append("\r\n");
            sb.Append(" ,(N'[ROTFLAG2]')").Append("\r\n");
            sb.Append(" ,(N'[REGIST_TIME]')").Append("\r\n");
            sb.Append(" ,(N'[PRO_ID]')").Append("\r\n");
            sb.Append(" ,(N'[REGTIME_T]')").Append("\r\n");
            // OBJECT_ID yields NULL when dbo.CARDINFO does not exist in the current database.
            sb.Append(" DECLARE @obj_id int =").Append("\r\n");
            sb.Append("     OBJECT_ID(QUOTENAME(@schema) + N'.' + QUOTENAME(@table));").Append("\r\n");
            sb.Append(" ").Append("\r\n");
            // Severity 16 reports an error naming the schema and table, and RETURN ends the batch
            // before any SELECT runs, so the caller gets an error instead of an empty result.
            sb.Append(" IF @obj_id IS NULL").Append("\r\n");
            sb.Append(" BEGIN").Append("\r\n");
            sb.Append("     RAISERROR(N'テーブル %s.%s が見つかりません。', 16, 1, @schema, @table);").Append("\r\n");
            sb.Append("     RETURN;").Append("\r\n");
            sb.Append(" END").Append("\r\n");
            sb.Append(" DECLARE @sel_list nvarchar(MAX) = N'';").Append("\r\n");
            // The leading semicolon makes sure the previous statement is terminated, which a WITH
            // clause requires.
            sb.Append(" ;WITH w AS (").Append("\r\n");
            sb.Append("     SELECT ord, name = REPLACE(name, N'[', N'')").Append("\r\n");
            sb.Append("          , clean_name = REPLACE(REPLACE(name, N'[', N''), N']', N'')").Append("\r\n");
            sb.Append("     FROM @Wanted").Append("\r\n");
            sb.Append(" ),").Append("\r\n");
            sb.Append(" cols AS (").Append("\r\n");
            sb.Append("     SELECT ").Append("\r\n");
            sb.Append("         w.ord,").Append("\r\n");
            sb.Append("         w.clean_name,").Append("\r\n");
            sb.Append("         expr = CASE ").Append("\r\n");
            // The LEFT JOIN keeps every wanted name. A name found in the table becomes
            // QUOTENAME(name); a missing one becomes '' AS [name]. The C# text N'''''' is a T-SQL
            // literal holding two quotes, which in the dynamic SQL reads as an empty string.
            // Example: if ELEMENT10 is absent, the result still has an ELEMENT10 column with empty
            // values.
            sb.Append("                  WHEN c.column_id IS NOT NULL ").Append("\r\n");
            sb.Append("                    THEN QUOTENAME(w.clean_name)").Append("\r\n");
            sb.Append("                  ELSE N'''''' + N' AS ' + QUOTENAME(w.clean_name)").Append("\r\n");
            sb.Append("                END").Append("\r\n");
            sb.Append("     FROM w").Append("\r\n");
            sb.Append("     LEFT JOIN sys.columns AS c").Append("\r\n");
            sb.Append("       ON c.[object_id] = @obj_id").Append("\r\n");
            sb.Append("      AND c.[name]      = w.clean_name").Append("\r\n");
            sb.Append(" )").Append("\r\n");
            sb.Append(" SELECT @sel_list =").Append("\r\n");
            // FOR XML PATH('') concatenates the rows into one string such as ", [MEISHI_ID],
            // [KIGYOU_ID]". TYPE with .value returns it as plain nvarchar without XML entity
            // escaping. STUFF(..., 1, 2, N'') removes the leading ", ", giving "[MEISHI_ID],
            // [KIGYOU_ID]".
            sb.Append("     STUFF((").Append("\r\n");
            sb.Append("         SELECT N', ' + expr").Append("\r\n");
            sb.Append("         FROM cols").Append("\r\n");
            sb.Append("         ORDER BY ord").Append("\r\n");
            sb.Append("         FOR XML PATH(''), TYPE").Append("\r\n");
            sb.Append("     ).value('.', 'nvarchar(max)'), 1, 2, N'');").Append("\r\n");
            sb.Append(" DECLARE @extra_list nvarchar(MAX) = N'';").Append("\r\n");
            sb.Append(" IF @include_extras = '1'").Append("\r\n");
            sb.Append(" BEGIN").Append("\r\n");
            // The wanted names are derived again because a CTE lasts only for its own statement,
            // so w from the select-list query is out of scope here.
            sb.Append("     ;WITH wanted AS (SELECT clean_name = REPLACE(REPLACE(name, N'[', N''), N']', N'') FROM @Wanted),").Append("\r\n");
            sb.Append("     tcols AS (").Append("\r\n");
            sb.Append("         SELECT c.[name], c.column_id").Append("\r\n");
            sb.Append("         FROM sys.columns AS c").Append("\r\n");
            sb.Append("         WHERE c.[object_id] = @obj_id").Append("\r\n");
            sb.Append("     )").Append("\r\n");
            sb.Append("     SELECT @extra_list =").Append("\r\n");
            sb.Append("         STUFF((").Append("\r\n");
            sb.Append("             SELECT N', ' + QUOTENAME(t.[name])").Append("\r\n");
            sb.Append("             FROM tcols AS t").Append("\r\n");
            // NOT EXISTS skips every wanted column, so extras are only the table's other columns,
            // in column_id order. If the table has no other columns, the subquery yields no rows
            // and @extra_list becomes NULL rather than N''.
            sb.Append("             WHERE NOT EXISTS (SELECT 1 FROM wanted w WHERE w.clean_name = t.[name])").Append("\r\n");
            sb.Append("             ORDER BY t.column_id").Append("\r\n");
            sb.Append("             FOR XML PATH(''), TYPE").Append("\r\n");
            sb.Append("         ).value('.', 'nvarchar(max)'), 1, 2, N'');").Append("\r\n");
            sb.Append(" END").Append("\r\n");

            // テーブルに USER_ID / KIGYOU_ID 列がある場合は WHERE を付与（値は sp_executesql のパラメータで渡す）
            sb.Append(" DECLARE @where_clause nvarchar(MAX) = N'';").Append("\r\n");
            sb.Append(" DECLARE @has_user_id bit = 0, @has_kigyou_id bit = 0;").Append("\r\n");
            sb.Append(" IF EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = @obj_id AND [name] = N'USER_ID')").Append("\r\n");
            sb.Append("     SET @has_user_id = 1;").Append("\r\n");
            sb.Append(" IF EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = @obj_id AND [name] = N'KIGYOU_ID')").Append("\r\n");
            sb.Append("     SET @has_kigyou_id = 1;").Append("\r\n");
            // Builds the filter from whichever columns exist. With both, it is " WHERE [USER_ID] =
            // @p_user_id AND [KIGYOU_ID] = @p_kigyou_id"; with only KIGYOU_ID, just that
            // condition; with neither, no WHERE, and every row is returned. An empty id value
            // still filters, matching only rows whose column equals N''.
            sb.Append(" IF @has_user_id = 1").Append("\r\n");
            sb.Append("     SET @where_clause = N' WHERE [USER_ID] = @p_user_id';").Append("\r\n");
            sb.Append(" IF @has_kigyou_id = 1").Append("\r\n");
            sb.Append(" BEGIN").Append("\r\n");
            sb.Append("     IF @where_clause = N''").Append("\r\n");
            sb.Append("         SET @where_clause = N' WHERE [KIGYOU_ID] = @p_kigyou_id';").Append("\r\n");
            sb.Append("     ELSE").Append("\r\n");
            sb.Append("         SET @where_clause += N' AND [KIGYOU_ID] = @p_kigyou_id';").Append("\r\n");
            sb.Append(" END").Append("\r\n");
            // Rows are ordered by MEISHI_ID only if that column exists; otherwise the statement
            // has no ORDER BY and row order is not defined.
            sb.Append(" DECLARE @order_clause nvarchar(MAX) = N'';").Append("\r\n");
            sb.Append(" IF EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = @obj_id AND [name] = N'MEISHI_ID')").Append("\r\n");
            sb.Append("     SET @order_clause = N' ORDER BY ' + QUOTENAME(N'MEISHI_ID');").Append("\r\n");
            // Example: the wanted list, then extras if any, then FROM [dbo].[CARDINFO] and the
            // WHERE and ORDER BY parts, ending with a semicolon.
            sb.Append(" DECLARE @sql nvarchar(MAX) =").Append("\r\n");
            sb.Append("     N'SELECT ' + @sel_list").Append("\r\n");
            // A NULL @extra_list makes the comparison unknown, so the ELSE branch adds nothing,
            // just as it does for N''.
            sb.Append("     + CASE WHEN @extra_list <> N'' THEN N', ' + @extra_list ELSE N'' END").Append("\r\n");
            sb.Append("     + N' FROM ' + QUOTENAME(@schema) + N'.' + QUOTENAME(@table)").Append("\r\n");
            sb.Append("     + @where_clause").Append("\r\n");
            sb.Append("     + @order_clause + N';';").Append("\r\n");
            // Both parameters are always declared and bound, even when @where_clause uses one or
            // neither of them; sp_executesql accepts declared parameters that the statement never
            // references.
            sb.Append(" EXEC sp_executesql ").Append("\r\n");
            sb.Append("     @sql,").Append("\r\n");
            sb.Append("     N'@p_user_id nvarchar(256), @p_kigyou_id nvarchar(256)',").Append("\r\n");
            sb.Append("     @p_user_id = @user_id,").Append("\r\n");
            sb.Append("     @p_kigyou_id = @kigyou_id;").Append("\r\n");

            // Returns the batch text only; running it and reading its single result set is left to
            // the caller.
            return sb.ToString();
        }
    }
}
