/*
 * Stands in for the Windows kernel32 INI calls (GetPrivateProfileString, WritePrivateProfileString)
 * under Mono on Linux, where they do not exist. .ci/run builds it into libkernel32.so beside the
 * test assemblies. The ...W names take UTF-16 strings (CharSet.Unicode: WPFCommon WinAPI); the plain
 * and ...A names take UTF-8 strings, as Mono passes them for declarations without a CharSet
 * (EltaLinClasses ConfigUtilities, WPFDialog ProgressDialog.NativeMethods). Files are kept as UTF-8 text.
 * As kernel32: section and key names match without regard to (ASCII) case; a NULL section lists
 * the section names, a NULL key the key names of the section, each ended by \0 with one more \0
 * at the end; a result longer than the buffer is cut at size-1 (size-2 for lists); a NULL key
 * deletes the section and a NULL value the key; other lines of the file are kept as they are.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t WCHAR;

/* What scan found: the section's span, where a new key goes, the key's line (text, then the
   start of the next line) and its parts. */
struct found { const char *sec, *sec_end, *ins, *line, *line_end, *next, *key, *key_end, *val, *val_end; };

static void trim(const char **s, const char **e)
{
	while (*s < *e && isspace((unsigned char)**s)) (*s)++;
	while (*e > *s && isspace((unsigned char)(*e)[-1])) (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
	return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

/* Kind of the line [s, e): 1 "[name]", 2 "name=value", 0 anything else (blank, ";comment"). */
static int parse(const char *s, const char *e, const char **n, const char **ne, const char **v, const char **ve)
{
	const char *q;
	trim(&s, &e);
	if (s < e && *s == '[' && (q = memchr(s, ']', e - s))) {
		*n = s + 1, *ne = q, trim(n, ne);
		return 1;
	}
	if (s == e || *s == ';' || !(q = memchr(s, '=', e - s)))
		return 0;
	*n = s, *ne = q, trim(n, ne);
	*v = q + 1, *ve = e, trim(v, ve);
	return 2;
}

/* Looks through the file text for sec and key in it. When list is given, appends there the
   section names (sec NULL) or the key names of sec (key NULL), each ended by \0; returns their length. */
static size_t scan(const char *buf, size_t len, const char *sec, const char *key, struct found *f, char *list)
{
	const char *p = buf, *end = buf + len, *nl, *e, *n, *ne, *v, *ve;
	size_t out = 0;
	int in = 0, kind;
	memset(f, 0, sizeof *f);
	if (len >= 3 && memcmp(p, "\xEF\xBB\xBF", 3) == 0) p += 3;
	for (; p < end; p = nl) {
		e = memchr(p, '\n', end - p);
		nl = e ? e + 1 : end;
		if (!e) e = end;
		if (e > p && e[-1] == '\r') e--;
		kind = parse(p, e, &n, &ne, &v, &ve);
		if (kind == 1) {
			if (in) f->sec_end = p;
			in = sec && !f->sec && same(n, ne, sec);
			if (in) f->sec = p, f->ins = nl;
			if (list && !sec) memcpy(list + out, n, ne - n), out += ne - n, list[out++] = 0;
			continue;
		}
		if (!in) continue;
		if (kind) f->ins = nl;
		if (kind != 2) continue;
		if (list && !key) memcpy(list + out, n, ne - n), out += ne - n, list[out++] = 0;
		else if (key && !f->line && same(n, ne, key))
			f->line = p, f->line_end = e, f->next = nl, f->key = n, f->key_end = ne, f->val = v, f->val_end = ve;
	}
	if (in) f->sec_end = end;
	return out;
}

/* Reads the whole file ("" when it cannot be read). */
static char *load(const char *path, size_t *len)
{
	FILE *fp = path ? fopen(path, "rb") : NULL;
	char *buf;
	long n = 0;
	if (fp && fseek(fp, 0, SEEK_END) == 0) n = ftell(fp), fseek(fp, 0, SEEK_SET);
	buf = malloc((n > 0 ? n : 0) + 1);
	*len = fp && n > 0 ? fread(buf, 1, n, fp) : 0;
	buf[*len] = 0;
	if (fp) fclose(fp);
	return buf;
}

/* The whole answer of GetPrivateProfileString before cutting to the buffer: the value or the
   default, or (*list set) the names. */
static char *get(const char *sec, const char *key, const char *def, const char *path, size_t *n, int *list)
{
	size_t len;
	char *buf = load(path, &len), *out;
	struct found f;
	*list = !sec || !key;
	out = malloc(len + (def ? strlen(def) : 0) + 2);
	if (*list) {
		*n = scan(buf, len, sec, key, &f, out);
	} else {
		scan(buf, len, sec, key, &f, NULL);
		if (f.line) {
			if (f.val_end - f.val >= 2 && (*f.val == '"' || *f.val == '\'') && f.val_end[-1] == *f.val)
				f.val++, f.val_end--;
			*n = f.val_end - f.val;
			memcpy(out, f.val, *n);
		} else {
			for (*n = def ? strlen(def) : 0; *n && def[*n - 1] == ' '; (*n)--);
			memcpy(out, def ? def : "", *n);
		}
	}
	free(buf);
	return out;
}

/* Copies n units of u bytes into buf of size units as kernel32 does; returns the count copied. */
static int put(const void *full, size_t n, int list, void *buf, int size, size_t u)
{
	size_t keep, z = 1;
	if (size <= 0) return 0;
	if (n < (size_t)size) keep = n;
	else if (list && size >= 2) keep = size - 2, z = 2;
	else keep = size - 1;
	memcpy(buf, full, keep * u);
	memset((char *)buf + keep * u, 0, z * u);
	return (int)keep;
}

/* Replaces [a, b) of the file text with text and saves the file. */
static int save(const char *path, const char *buf, size_t len, const char *a, const char *b, const char *text)
{
	FILE *fp = fopen(path, "wb");
	int ok;
	if (!fp) return 0;
	fwrite(buf, 1, a - buf, fp);
	fputs(text, fp);
	fwrite(b, 1, buf + len - b, fp);
	ok = !ferror(fp);
	return fclose(fp) == 0 && ok;
}

static int write_ini(const char *sec, const char *key, const char *val, const char *path)
{
	size_t len, need;
	char *buf, *text;
	const char *end;
	struct found f;
	int ok = 1;
	if (!sec || !path) return 0;
	buf = load(path, &len);
	end = buf + len;
	scan(buf, len, sec, key, &f, NULL);
	need = strlen(sec) + (key ? strlen(key) : 0) + (val ? strlen(val) : 0) + 16;
	text = malloc(need + (f.key ? f.key_end - f.key : 0));
	text[0] = 0;
	if (!key) {
		if (f.sec) ok = save(path, buf, len, f.sec, f.sec_end, "");
	} else if (!val) {
		if (f.line) ok = save(path, buf, len, f.line, f.next, "");
	} else if (f.line) {
		sprintf(text, "%.*s=%s", (int)(f.key_end - f.key), f.key, val);
		ok = save(path, buf, len, f.line, f.line_end, text);
	} else if (f.sec) {
		sprintf(text, "%s%s=%s\r\n", f.ins[-1] == '\n' ? "" : "\r\n", key, val);
		ok = save(path, buf, len, f.ins, f.ins, text);
	} else {
		sprintf(text, "%s[%s]\r\n%s=%s\r\n", len && end[-1] != '\n' ? "\r\n" : "", sec, key, val);
		ok = save(path, buf, len, end, end, text);
	}
	free(text);
	free(buf);
	return ok;
}

/* UTF-16 (ended by 0) to a new UTF-8 string; NULL stays NULL. */
static char *to8(const WCHAR *w)
{
	size_t n = 0, i;
	char *s, *p;
	uint32_t c;
	if (!w) return NULL;
	while (w[n]) n++;
	p = s = malloc(n * 3 + 1);
	for (i = 0; i < n; i++) {
		c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (c < 0x80) *p++ = c;
		else if (c < 0x800) *p++ = 0xC0 | c >> 6, *p++ = 0x80 | (c & 0x3F);
		else if (c < 0x10000) *p++ = 0xE0 | c >> 12, *p++ = 0x80 | (c >> 6 & 0x3F), *p++ = 0x80 | (c & 0x3F);
		else *p++ = 0xF0 | c >> 18, *p++ = 0x80 | (c >> 12 & 0x3F), *p++ = 0x80 | (c >> 6 & 0x3F), *p++ = 0x80 | (c & 0x3F);
	}
	*p = 0;
	return s;
}

/* n bytes of UTF-8 (may hold \0) to UTF-16; *m gets the count of units. */
static WCHAR *to16(const char *s, size_t n, size_t *m)
{
	WCHAR *w = malloc((n + 1) * sizeof *w), *p = w;
	const unsigned char *q = (const unsigned char *)s, *e = q + n;
	uint32_t c;
	int k;
	while (q < e) {
		c = *q++;
		k = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (k) c &= 0x3F >> k;
		while (k-- > 0 && q < e) c = c << 6 | (*q++ & 0x3F);
		if (c >= 0x10000) c -= 0x10000, *p++ = 0xD800 | c >> 10, c = 0xDC00 | (c & 0x3FF);
		*p++ = c;
	}
	*m = p - w;
	return w;
}

int GetPrivateProfileStringA(const char *sec, const char *key, const char *def, char *buf, int size, const char *path)
{
	size_t n;
	int list, r;
	char *full = get(sec, key, def, path, &n, &list);
	r = put(full, n, list, buf, size, 1);
	free(full);
	return r;
}

int GetPrivateProfileString(const char *sec, const char *key, const char *def, char *buf, int size, const char *path)
{
	return GetPrivateProfileStringA(sec, key, def, buf, size, path);
}

int GetPrivateProfileStringW(const WCHAR *sec, const WCHAR *key, const WCHAR *def, WCHAR *buf, int size, const WCHAR *path)
{
	char *s = to8(sec), *k = to8(key), *d = to8(def), *p = to8(path), *full;
	size_t n, m;
	int list, r;
	WCHAR *w;
	full = get(s, k, d, p, &n, &list);
	w = to16(full, n, &m);
	r = put(w, m, list, buf, size, sizeof *w);
	free(w), free(full), free(s), free(k), free(d), free(p);
	return r;
}

int WritePrivateProfileStringA(const char *sec, const char *key, const char *val, const char *path)
{
	return write_ini(sec, key, val, path);
}

int WritePrivateProfileString(const char *sec, const char *key, const char *val, const char *path)
{
	return write_ini(sec, key, val, path);
}

int WritePrivateProfileStringW(const WCHAR *sec, const WCHAR *key, const WCHAR *val, const WCHAR *path)
{
	char *s = to8(sec), *k = to8(key), *v = to8(val), *p = to8(path);
	int r = write_ini(s, k, v, p);
	free(s), free(k), free(v), free(p);
	return r;
}
