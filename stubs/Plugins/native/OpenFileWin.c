/* Stand-in for the native file picker (an operating system dialog). The user's choice is the file named by
 * the setting FILE_PICKER_SELECTION; with none set the dialog is cancelled. The answer is a BSTR, as the
 * caller reads it: a 4-byte length in bytes, then the path in UTF-16 (an empty string when cancelled). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static const char *Pick(void)
{
	const char *choice = getenv("FILE_PICKER_SELECTION");
	return choice ? choice : "";
}

/* UTF-8 to UTF-16, with surrogate pairs past the basic plane; returns the count of 16-bit units. */
static size_t Widen(const unsigned char *s, uint16_t *out)
{
	size_t n = 0;
	while (*s) {
		uint32_t c = *s++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more) c &= 0x3F >> more;
		while (more-- > 0 && (*s & 0xC0) == 0x80) c = (c << 6) | (*s++ & 0x3F);
		if (c >= 0x10000) {
			c -= 0x10000;
			if (out) { out[n] = (uint16_t)(0xD800 + (c >> 10)); out[n + 1] = (uint16_t)(0xDC00 + (c & 0x3FF)); }
			n += 2;
		} else {
			if (out) out[n] = (uint16_t)c;
			n++;
		}
	}
	return n;
}

static uint16_t *Bstr(const char *text)
{
	size_t units = Widen((const unsigned char *)text, NULL);
	uint32_t *block = malloc(4 + (units + 1) * 2);
	uint16_t *chars = (uint16_t *)(block + 1);
	block[0] = (uint32_t)(units * 2);
	Widen((const unsigned char *)text, chars);
	chars[units] = 0;
	return chars;
}

uint16_t *GetImageURL(const char *projectDirectory) { (void)projectDirectory; return Bstr(Pick()); }

uint16_t *GetVideoURL(const char *projectDirectory) { (void)projectDirectory; return Bstr(Pick()); }
