/* Stands in for RcpFont.DLL (version 0x1000), the native library behind
   MELMENEX.rcp.RCPData/src/CRcpFontDLL.cs: it turns the characters the panel needs (system
   texts and projected texts of panels of code 7 and more, RCPFont.Compile) into the font part
   of the panel image. The characters are rasterized in one bit per pixel with FreeType, the
   font found by fontconfig for the given name (its best match when the name is not installed).

   ConvertFont(chars, count, startAddress, fontName, sizes, &image, &imageSize):
     chars: count UTF-16 code units (ascending, as RCPTextPool.CharList gives them); fontName:
     UTF-16, zero-ended; sizes: three bytes, Fontsize1..3 of RCPSystemTexts.RCPFont.sizes, each a
     line height in pixels, 0 = not used. Returns 1 with image pointing to the block below and
     imageSize to its length as a 32-bit int (both stay valid until the next call; the caller
     copies them); no characters give length 0. Returns 0 on failure (GetErrorCode
     ERROR_DLL_ILLEGAL_PARAMETER, ERROR_DLL_FILE_NOT_FOUND without a font,
     ERROR_DLL_OUT_OF_MEMORY, ERROR_DLL_FONT_EXCEEDS_MAX_WIDTH for a character wider than 255).

   The block, for the image at startAddress; numbers little-endian:
     ushort n                 number of characters
     byte   k                 number of sizes used (the nonzero ones of sizes, in their order)
     byte   0
     ushort chars[n]          the characters, as given
     k size tables:           byte height (the size); byte baseline (rows above the baseline);
                              n entries { byte width; byte 0; uint address } in the order of chars
     the glyphs:              per size table, per character: height rows of (width + 7) / 8
                              bytes, top row first, leftmost pixel in the high bit, 1 = ink;
                              address = startAddress + offset of the glyph in the block.
   A glyph's width is its advance (widened to hold all its ink); the font is scaled so that
   ascender and descender fit the height, and ink beyond the cell is cut off. */
#include <ft2build.h>
#include FT_FREETYPE_H
#include <fontconfig/fontconfig.h>
#include "rcpcommon.h"

static unsigned char *image_block;
static int32_t image_length;

uint32_t DLLVersion(void) { return 0x1000; }

/* The file and face index fontconfig matches for the name. */
static int find_font(const char *family, char **file, int *index)
{
	FcPattern *pattern, *match;
	FcResult result;
	FcChar8 *path = NULL;
	int found = 0;
	if (!FcInit() || (pattern = FcNameParse((const FcChar8 *)family)) == NULL)
		return 0;
	FcConfigSubstitute(NULL, pattern, FcMatchPattern);
	FcDefaultSubstitute(pattern);
	match = FcFontMatch(NULL, pattern, &result);
	if (match != NULL && FcPatternGetString(match, FC_FILE, 0, &path) == FcResultMatch) {
		*file = strdup((const char *)path);
		if (FcPatternGetInteger(match, FC_INDEX, 0, index) != FcResultMatch) *index = 0;
		found = *file != NULL;
	}
	if (match) FcPatternDestroy(match);
	FcPatternDestroy(pattern);
	return found;
}

static void put16(unsigned char *p, uint32_t v) { p[0] = (unsigned char)v; p[1] = (unsigned char)(v >> 8); }
static void put32(unsigned char *p, uint32_t v) { put16(p, v); put16(p + 2, v >> 16); }

/* Scales the face so that ascender and descender fill height pixels. */
static void set_size(FT_Face face, int height)
{
	long span = face->ascender - face->descender, em = height;
	if (span > 0 && FT_IS_SCALABLE(face)) em = height * (long)face->units_per_EM / span;
	FT_Set_Pixel_Sizes(face, 0, (FT_UInt)(em > 0 ? em : 1));
}

/* Renders one character at the face's current size: its cell width, and (if cell) its bits. */
static int render(FT_Face face, uint16_t c, int height, int baseline, unsigned char *cell, int width)
{
	FT_Bitmap *b;
	int x, y, advance, right, row = (width + 7) / 8;
	if (FT_Load_Char(face, c, FT_LOAD_RENDER | FT_LOAD_TARGET_MONO | FT_LOAD_MONOCHROME) != 0)
		return -1;
	b = &face->glyph->bitmap;
	advance = (int)((face->glyph->advance.x + 32) >> 6);
	right = face->glyph->bitmap_left + (int)b->width;
	if (cell == NULL)
		return right > advance ? right : advance;
	for (y = 0; y < (int)b->rows; y++) {
		int cy = baseline - face->glyph->bitmap_top + y;
		if (cy < 0 || cy >= height) continue;
		for (x = 0; x < (int)b->width; x++) {
			int cx = face->glyph->bitmap_left + x;
			int ink = b->pixel_mode == FT_PIXEL_MODE_MONO ? b->buffer[y * b->pitch + x / 8] >> (7 - x % 8) & 1
			                                              : b->buffer[y * b->pitch + x] >= 128;
			if (ink && cx >= 0 && cx < width) cell[cy * row + cx / 8] |= (unsigned char)(0x80 >> (cx % 8));
		}
	}
	return width;
}

uint32_t ConvertFont(const uint16_t *chars, uint16_t count, uint32_t startAddress, const uint16_t *fontName,
                     const uint8_t *sizes, unsigned char **image, int32_t **imageSize)
{
	FT_Library library = NULL;
	FT_Face face = NULL;
	char *family = NULL, *file = NULL;
	int used[3], k = 0, s, i, index = 0, ok = 0;
	size_t header, length;
	unsigned char *block = NULL, *widths = NULL;
	clear_error();
	if (image) *image = NULL;
	if (imageSize) *imageSize = NULL;
	if (image == NULL || imageSize == NULL || fontName == NULL || sizes == NULL || (chars == NULL && count > 0)) {
		set_error(ERROR_DLL_ILLEGAL_PARAMETER, 0, "ConvertFont: illegal parameter.");
		return 0;
	}
	free(image_block);
	image_block = NULL;
	image_length = 0;
	if (count == 0) {  /* nothing to render: length 0 */
		*image = (unsigned char *)&image_length;
		*imageSize = &image_length;
		return 1;
	}
	for (s = 0; s < 3; s++) if (sizes[s] != 0) used[k++] = sizes[s];
	family = utf16_to_utf8(fontName, -1);
	if (k == 0 || family == NULL) {
		set_error(k == 0 ? ERROR_DLL_ILLEGAL_PARAMETER : ERROR_DLL_OUT_OF_MEMORY, 0, "%s", k == 0 ? "ConvertFont: no font size given." : "ConvertFont: out of memory.");
		goto done;
	}
	if (!find_font(family, &file, &index) || FT_Init_FreeType(&library) != 0 || FT_New_Face(library, file, index, &face) != 0) {
		set_error(ERROR_DLL_FILE_NOT_FOUND, 0, "ConvertFont: no font for \"%s\".", family);
		goto done;
	}
	/* Pass 1: the widths, hence the length. */
	header = 4 + 2 * (size_t)count + (size_t)k * (2 + 6 * (size_t)count);
	length = header;
	if ((widths = malloc((size_t)k * count)) == NULL) { set_error(ERROR_DLL_OUT_OF_MEMORY, 0, "ConvertFont: out of memory."); goto done; }
	for (s = 0; s < k; s++) {
		set_size(face, used[s]);
		for (i = 0; i < count; i++) {
			int w = render(face, chars[i], used[s], 0, NULL, 0);
			if (w < 0) w = 0;
			if (w > 255) { set_error(ERROR_DLL_FONT_EXCEEDS_MAX_WIDTH, 0, "ConvertFont: character U+%04X is %d pixels wide at size %d.", chars[i], w, used[s]); goto done; }
			widths[s * count + i] = (unsigned char)w;
			length += (size_t)used[s] * ((w + 7) / 8);
		}
	}
	if (length > INT32_MAX || (block = calloc(1, length)) == NULL) { set_error(ERROR_DLL_OUT_OF_MEMORY, 0, "ConvertFont: out of memory."); goto done; }
	/* Pass 2: header, tables and glyphs. */
	put16(block, count);
	block[2] = (unsigned char)k;
	for (i = 0; i < count; i++) put16(block + 4 + 2 * i, chars[i]);
	{
		size_t table = 4 + 2 * (size_t)count, glyph = header;
		for (s = 0; s < k; s++, table += 2 + 6 * (size_t)count) {
			long span = face->ascender - face->descender;
			int baseline = span > 0 ? (int)((used[s] * face->ascender + span / 2) / span) : used[s];
			set_size(face, used[s]);
			block[table] = (unsigned char)used[s];
			block[table + 1] = (unsigned char)baseline;
			for (i = 0; i < count; i++) {
				int w = widths[s * count + i];
				block[table + 2 + 6 * i] = (unsigned char)w;
				put32(block + table + 2 + 6 * i + 2, startAddress + (uint32_t)glyph);
				if (w > 0) render(face, chars[i], used[s], baseline, block + glyph, w);
				glyph += (size_t)used[s] * ((w + 7) / 8);
			}
		}
	}
	image_block = block;
	image_length = (int32_t)length;
	*image = image_block;
	*imageSize = &image_length;
	ok = 1;
done:
	if (!ok) free(block);
	free(widths);
	free(family);
	free(file);
	if (face) FT_Done_Face(face);
	if (library) FT_Done_FreeType(library);
	return (uint32_t)ok;
}
