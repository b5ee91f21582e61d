/* Shared by rcpsym.c and rcpfont.c, the stand-ins for RcpSym.DLL and RcpFont.DLL: their error
   state (the exported GetError, GetErrorCode, GetErrorStringEx) and the conversions between the
   callers' UTF-16 strings (CharSet.Unicode / LPWStr, two bytes a character under Mono) and UTF-8. */
#include <errno.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The ERROR_DLL_* codes of CRcpSymbolsDLL.cs and CRcpFontDLL.cs. */
enum { ERROR_DLL_NONE, ERROR_DLL_GETLASTERROR, ERROR_DLL_ILLEGAL_PARAMETER, ERROR_DLL_EXCEPTION,
       ERROR_DLL_FILE_NOT_FOUND, ERROR_DLL_OUT_OF_MEMORY, ERROR_DLL_FONT_EXCEEDS_MAX_WIDTH,
       ERROR_DLL_USER_ABORT, ERROR_DLL_UNABLE_TO_EXPORT_FILE };

static uint32_t error_code, error_system;
static char error_text[1024];

static void clear_error(void) { error_code = error_system = 0; error_text[0] = 0; }

/* Keeps the first error of a call: code, errno (0 if none) and a message. */
static void set_error(uint32_t code, int system, const char *format, ...)
{
	va_list args;
	if (error_code != ERROR_DLL_NONE)
		return;
	error_code = code;
	error_system = (uint32_t)system;
	va_start(args, format);
	vsnprintf(error_text, sizeof error_text, format, args);
	va_end(args);
}

/* GetError: the system error (errno) behind the last failure; GetErrorCode: its ERROR_DLL_* code. */
uint32_t GetError(void) { return error_system; }
uint32_t GetErrorCode(void) { return error_code; }

/* The callers declare the buffer without CharSet, so it is 8-bit text; size counts bytes with
   the ending zero. Returns the length written. */
uint32_t GetErrorStringEx(char *buffer, uint32_t size)
{
	if (buffer == NULL || size == 0)
		return 0;
	snprintf(buffer, size, "%s", error_text);
	return (uint32_t)strlen(buffer);
}

/* UTF-16 (n code units, or up to the zero if n < 0) to a new zero-ended UTF-8 string. */
static inline char *utf16_to_utf8(const uint16_t *s, int n)
{
	int i;
	char *out, *p;
	if (n < 0)
		for (n = 0; s[n]; n++) {}
	out = p = malloc((size_t)n * 3 + 1);
	if (out == NULL)
		return NULL;
	for (i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) *p++ = (char)c;
		else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 0x3F)); }
		else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
		else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 0x3F)); *p++ = (char)(0x80 | (c >> 6 & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
	}
	*p = 0;
	return out;
}

/* Zero-ended UTF-8 into a UTF-16 buffer of size code units, zero-ended; -1 if it does not fit. */
static inline int utf8_to_utf16(const char *s, uint16_t *out, int size)
{
	const unsigned char *p = (const unsigned char *)s;
	int n = 0;
	while (*p) {
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more) c &= 0x3F >> more;
		for (; more && (*p & 0xC0) == 0x80; more--) c = c << 6 | (*p++ & 0x3F);
		if (c >= 0x10000) {
			if (n + 2 >= size) return -1;
			out[n++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
			out[n++] = (uint16_t)(0xDC00 + ((c - 0x10000) & 0x3FF));
		} else {
			if (n + 1 >= size) return -1;
			out[n++] = (uint16_t)c;
		}
	}
	if (n >= size) return -1;
	out[n] = 0;
	return n;
}
