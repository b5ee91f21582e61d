/* Stands in for RcpSym.DLL (version 0x1003), the native library behind
   MELMENEX.rcp.RCPData/src/RcpSymbolsDLL/CRcpSymbolsDLL.cs: the user symbols and the
   screen-saver pictures of panels of code 7 and more. The original showed its own dialogs in
   which the user imported, converted and deleted files in the given folder; there are no such
   windows here: the folder is taken as the user left it, and that is what gets reported.

   Folders come as UTF-16 with a trailing '\' added by the caller; '\' and '/' both separate.

   ConvertSymbols(max, folder, query, update), call-backs as CRcpSymbolsDLL.CallBack/CallBack2:
     1. query(i, &bitmap, name, 261) for i = 0, 1, ... until it returns 0: the symbols the
        program has, K of them. name is zeroed before each call (the caller writes the name
        with its ending zero); the preview bitmap handle is not used.
     2. A symbol file is "s1_<GUID>..." in the folder (GUID as 8-4-4-4-12 hex digits, what the
        program's CheckGuid accepts) that is a readable BMP. Its symbol name is the file name
        without "s1_" (the program adds it again, RCPUserBitmaps.FullName).
     3. update(i, deleted, name, 261) for i = 0 .. K-1 with the name of known symbol i and
        deleted = 1 if its "s1_" file is gone from the folder, else 0; then
        update(K + j, 0, name, 261) for the j-th new symbol file (ascending by name), while the
        program's user symbols stay below max (the default symbol holds one of the max indices).
        name is zero-ended.
     Returns 1, or 0 if the folder cannot be read or a call-back returns 0 (then GetErrorCode
     is ERROR_DLL_FILE_NOT_FOUND / ERROR_DLL_USER_ABORT). Skipped files are named in
     GetErrorStringEx while GetErrorCode stays 0.
   ConvertScreenSaver(folder): the pictures go to the card as they are, so this checks that
     every file of the folder is a readable BMP: 1 if so, else 0 with the first bad file in
     GetErrorStringEx (ERROR_DLL_UNABLE_TO_EXPORT_FILE), or ERROR_DLL_FILE_NOT_FOUND without
     the folder. */
#include <ctype.h>
#include <dirent.h>
#include <sys/stat.h>
#include "rcpcommon.h"

#define MAX_NAME 261 /* MAX_PATH and its ending zero, in characters */

typedef int (*query_callback)(int index, int *bitmap, uint16_t *name, int size);
typedef int (*update_callback)(int index, int deleted, uint16_t *name, int size);

static int german;

uint32_t DLLVersion(void) { return 0x1003; }
uint32_t QueryMaxPath(void) { return MAX_NAME - 1; }

int SelectLanguage(const uint16_t *language)
{
	german = language != NULL && language[0] == 'd' && language[1] == 'e';
	return 1;
}

static uint32_t le(const unsigned char *p, int bytes)
{
	uint32_t v = 0;
	while (bytes--) v = v << 8 | p[bytes];
	return v;
}

/* A BMP whose headers make sense and whose file holds the pixel rows they announce. */
static int readable_bmp(const char *path)
{
	unsigned char h[54];
	struct stat st;
	FILE *f = fopen(path, "rb");
	size_t n;
	uint32_t offset, info, compression = 0;
	int64_t width, height;
	int bits, planes;
	if (f == NULL) return 0;
	n = fread(h, 1, sizeof h, f);
	fclose(f);
	if (stat(path, &st) != 0 || n < 26 || h[0] != 'B' || h[1] != 'M') return 0;
	offset = le(h + 10, 4);
	info = le(h + 14, 4);
	if (info == 12) {
		width = (int16_t)le(h + 18, 2); height = (int16_t)le(h + 20, 2);
		planes = (int)le(h + 22, 2); bits = (int)le(h + 24, 2);
	} else if (info >= 40 && n >= 54) {
		width = (int32_t)le(h + 18, 4); height = (int32_t)le(h + 22, 4);
		planes = (int)le(h + 26, 2); bits = (int)le(h + 28, 2); compression = le(h + 30, 4);
	} else return 0;
	if (width <= 0 || height == 0 || planes != 1 || offset < 14 + info || offset >= (uint64_t)st.st_size)
		return 0;
	if (bits != 1 && bits != 4 && bits != 8 && bits != 16 && bits != 24 && bits != 32) return 0;
	if (compression == 0 || compression == 3)  /* BI_RGB, BI_BITFIELDS: all rows present */
		return offset + (width * bits + 31) / 32 * 4 * (height < 0 ? -height : height) <= (int64_t)st.st_size;
	return (compression == 1 && bits == 8) || (compression == 2 && bits == 4);  /* RLE */
}

/* The folder as a POSIX path ending in '/', or NULL. */
static char *folder_path(const uint16_t *folder)
{
	char *path, *p;
	size_t n;
	if (folder == NULL) return NULL;
	path = utf16_to_utf8(folder, -1);
	if (path == NULL) return NULL;
	for (p = path; *p; p++) if (*p == '\\') *p = '/';
	while ((n = strlen(path)) > 1 && path[n - 1] == '/' && path[n - 2] == '/') path[n - 1] = 0;
	if ((n = strlen(path)) == 0 || path[n - 1] != '/') {
		p = realloc(path, n + 2);
		if (p == NULL) { free(path); return NULL; }
		path = p; strcpy(path + n, "/");
	}
	return path;
}

static char *joined(const char *folder, const char *name)
{
	char *s = malloc(strlen(folder) + strlen(name) + 1);
	if (s) { strcpy(s, folder); strcat(s, name); }
	return s;
}

static int is_file(const char *path)
{
	struct stat st;
	return stat(path, &st) == 0 && S_ISREG(st.st_mode);
}

static int starts_with_guid(const char *s)
{
	int i;
	for (i = 0; i < 36; i++)
		if ((i == 8 || i == 13 || i == 18 || i == 23) ? s[i] != '-' : !isxdigit((unsigned char)s[i]))
			return 0;
	return 1;
}

static int by_name(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

/* The regular files of the folder, sorted; NULL if it cannot be read. */
static char **list_files(const char *folder, int *count)
{
	DIR *dir = opendir(folder);
	struct dirent *e;
	char **names = NULL, **more, *path;
	int n = 0;
	if (dir == NULL) return NULL;
	while ((e = readdir(dir)) != NULL) {
		if ((path = joined(folder, e->d_name)) == NULL) break;
		if (is_file(path) && (more = realloc(names, sizeof *names * (size_t)(n + 1))) != NULL) {
			names = more;
			names[n++] = strdup(e->d_name);
		}
		free(path);
	}
	closedir(dir);
	if (names == NULL) names = malloc(sizeof *names);
	if (names) qsort(names, (size_t)n, sizeof *names, by_name);
	*count = n;
	return names;
}

static void free_list(char **names, int n)
{
	while (n > 0) free(names[--n]);
	free(names);
}

int ConvertSymbols(int maxSymbolCount, const uint16_t *folder, query_callback query, update_callback update)
{
	char *dir, *path, **known = NULL, **more, **files;
	uint16_t name[MAX_NAME];
	int nknown = 0, nfiles, i, j, bitmap, kept, imported = 0, ok = 1;
	clear_error();
	if (query == NULL || update == NULL || (dir = folder_path(folder)) == NULL) {
		set_error(ERROR_DLL_ILLEGAL_PARAMETER, 0, german ? "Ungültiger Parameter." : "Illegal parameter.");
		return 0;
	}
	if ((files = list_files(dir, &nfiles)) == NULL) {
		set_error(ERROR_DLL_FILE_NOT_FOUND, errno, german ? "Das Verzeichnis %s kann nicht gelesen werden." : "The folder %s cannot be read.", dir);
		free(dir);
		return 0;
	}
	/* 1. The program's symbols. */
	for (;;) {
		memset(name, 0, sizeof name);
		bitmap = 0;
		if (!query(nknown, &bitmap, name, MAX_NAME - 1)) break;
		if ((more = realloc(known, sizeof *known * (size_t)(nknown + 1))) == NULL) break;
		known = more;
		known[nknown++] = utf16_to_utf8(name, -1);
	}
	/* 3a. Each known symbol: kept, or deleted when its file is gone. */
	kept = nknown;
	for (i = 0; ok && i < nknown; i++) {
		int deleted = 0;
		if (known[i] != NULL && known[i][0] != 0) {
			char *prefix = joined(dir, "s1_");
			path = prefix ? joined(prefix, known[i]) : NULL;
			deleted = path != NULL && !is_file(path);
			free(prefix);
			free(path);
		}
		kept -= deleted;
		if (utf8_to_utf16(known[i] ? known[i] : "", name, MAX_NAME) < 0) name[0] = 0;
		ok = update(i, deleted, name, MAX_NAME - 1);
	}
	/* 2. + 3b. New symbol files. */
	for (j = 0; ok && j < nfiles; j++) {
		const char *file = files[j], *symbol = file + 3;
		int isnew = 1;
		if (strncmp(file, "s1_", 3) != 0) continue;
		for (i = 0; i < nknown && isnew; i++) isnew = known[i] == NULL || strcmp(known[i], symbol) != 0;
		if (!isnew) continue;
		path = joined(dir, file);
		if (!starts_with_guid(symbol) || path == NULL || !readable_bmp(path))
			snprintf(error_text, sizeof error_text, german ? "%s ist kein Symbol (s1_<GUID>, BMP)." : "%s is no symbol (s1_<GUID>, BMP).", file);
		else if (kept + 1 > maxSymbolCount - 1)
			snprintf(error_text, sizeof error_text, german ? "%s: es sind schon %d Symbole." : "%s: there are %d symbols already.", file, kept);
		else if (utf8_to_utf16(symbol, name, MAX_NAME) < 0)
			snprintf(error_text, sizeof error_text, german ? "%s: Name zu lang." : "%s: name too long.", file);
		else {
			ok = update(nknown + imported++, 0, name, MAX_NAME - 1);
			kept++;
		}
		free(path);
	}
	if (!ok)
		set_error(ERROR_DLL_USER_ABORT, 0, german ? "Abgebrochen." : "Aborted.");
	free_list(known, nknown);
	free_list(files, nfiles);
	free(dir);
	return ok;
}

int ConvertScreenSaver(const uint16_t *folder)
{
	char *dir, *path, **files;
	int n, i, ok = 1;
	clear_error();
	if ((dir = folder_path(folder)) == NULL) {
		set_error(ERROR_DLL_ILLEGAL_PARAMETER, 0, german ? "Ungültiger Parameter." : "Illegal parameter.");
		return 0;
	}
	if ((files = list_files(dir, &n)) == NULL) {
		set_error(ERROR_DLL_FILE_NOT_FOUND, errno, german ? "Das Verzeichnis %s kann nicht gelesen werden." : "The folder %s cannot be read.", dir);
		free(dir);
		return 0;
	}
	for (i = 0; ok && i < n; i++) {
		path = joined(dir, files[i]);
		if (path == NULL || !readable_bmp(path)) {
			set_error(ERROR_DLL_UNABLE_TO_EXPORT_FILE, 0, german ? "%s ist kein lesbares BMP-Bild." : "%s is no readable BMP picture.", files[i]);
			ok = 0;
		}
		free(path);
	}
	free_list(files, n);
	free(dir);
	return ok;
}
