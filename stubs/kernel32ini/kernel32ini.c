/*
 * 代替実装（スタブ）: Windows の kernel32.dll が持つ INI ファイル関数
 *   GetPrivateProfileString / GetPrivateProfileStringA / WritePrivateProfileString
 * の Linux（Mono）用の置き換え。comIniCtrl の DllImport を App.config の dllmap でこのライブラリへ向ける。
 * 文字列は Mono が渡す UTF-8 のまま扱い、セクション名とキー名は大文字小文字を区別せずに比較する。
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define LINE_MAX_LEN 4096

/* 前後の空白を取り除く */
static char *trim(char *s)
{
	char *e;
	while (*s && isspace((unsigned char)*s)) s++;
	e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1])) e--;
	*e = '\0';
	return s;
}

/* "[name]" の行ならセクション名を返す */
static char *section_of(char *line)
{
	char *e;
	if (*line != '[') return NULL;
	e = strchr(line, ']');
	if (e == NULL) return NULL;
	*e = '\0';
	return trim(line + 1);
}

/* バッファへ文字列をコピーし、コピーした文字数（終端を除く）を返す */
static unsigned int copy_out(char *buf, unsigned int size, const char *s)
{
	size_t n = strlen(s);
	if (size == 0) return 0;
	if (n > size - 1) n = size - 1;
	memcpy(buf, s, n);
	buf[n] = '\0';
	return (unsigned int)n;
}

unsigned int GetPrivateProfileStringA(const char *app, const char *key, const char *def,
									  char *buf, unsigned int size, const char *file)
{
	char line[LINE_MAX_LEN];
	unsigned int used = 0;
	int in_section = 0;
	FILE *fp = (file != NULL) ? fopen(file, "r") : NULL;

	if (fp != NULL)
	{
		while (fgets(line, sizeof(line), fp) != NULL)
		{
			char *p = trim(line);
			char *sec = section_of(p);
			char *eq;
			if (sec != NULL)
			{
				in_section = (app != NULL && strcasecmp(sec, app) == 0);
				continue;
			}
			if (!in_section || *p == ';' || (eq = strchr(p, '=')) == NULL) continue;
			*eq = '\0';
			if (key == NULL)
			{
				/* キー一覧：各キーを \0 で区切り、最後に \0 を重ねる */
				size_t n = strlen(trim(p));
				if (size < 2 || used + n + 2 > size) break;
				memcpy(buf + used, trim(p), n + 1);
				used += (unsigned int)n + 1;
				continue;
			}
			if (strcasecmp(trim(p), key) == 0)
			{
				fclose(fp);
				return copy_out(buf, size, trim(eq + 1));
			}
		}
		fclose(fp);
	}
	if (key == NULL)
	{
		if (size > 0) buf[used] = '\0';
		return used;
	}
	return copy_out(buf, size, def != NULL ? def : "");
}

unsigned int GetPrivateProfileString(const char *app, const char *key, const char *def,
									 char *buf, unsigned int size, const char *file)
{
	return GetPrivateProfileStringA(app, key, def, buf, size, file);
}

unsigned int WritePrivateProfileString(const char *app, const char *key, const char *value, const char *file)
{
	char line[LINE_MAX_LEN];
	char work[LINE_MAX_LEN];
	char *out = NULL;
	size_t len = 0;
	int in_section = 0, seen_section = 0, done = 0;
	FILE *fp;
	FILE *mem = open_memstream(&out, &len);

	if (app == NULL || key == NULL || file == NULL || mem == NULL) return 0;

	fp = fopen(file, "r");
	if (fp != NULL)
	{
		while (fgets(line, sizeof(line), fp) != NULL)
		{
			char *p, *sec, *eq;
			strcpy(work, line);
			p = trim(work);
			sec = section_of(p);
			if (sec != NULL)
			{
				/* 対象セクションの終わりでキーが無ければ追加する */
				if (in_section && !done)
				{
					fprintf(mem, "%s=%s\n", key, value != NULL ? value : "");
					done = 1;
				}
				in_section = (strcasecmp(sec, app) == 0);
				seen_section |= in_section;
			}
			else if (in_section && !done && *p != ';' && (eq = strchr(p, '=')) != NULL)
			{
				*eq = '\0';
				if (strcasecmp(trim(p), key) == 0)
				{
					fprintf(mem, "%s=%s\n", key, value != NULL ? value : "");
					done = 1;
					continue;
				}
			}
			fputs(line, mem);
			if (line[strlen(line) - 1] != '\n') fputc('\n', mem);
		}
		fclose(fp);
	}
	if (!done)
	{
		if (!seen_section) fprintf(mem, "[%s]\n", app);
		fprintf(mem, "%s=%s\n", key, value != NULL ? value : "");
	}
	fclose(mem);

	fp = fopen(file, "w");
	if (fp == NULL)
	{
		free(out);
		return 0;
	}
	fwrite(out, 1, len, fp);
	fclose(fp);
	free(out);
	return 1;
}
