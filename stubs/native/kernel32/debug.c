/* Stand-in for kernel32's OutputDebugStringW (Windows): there is no debugger output channel here, so the
 * UTF-16 text is converted to UTF-8 and written, with a line end, to the standard error stream. */
#include <stdint.h>
#include <unistd.h>

void OutputDebugStringW(const uint16_t *text)
{
    char buffer[4096];
    size_t used = 0;
    uint32_t cp;

    if (text == NULL)
        return;
    for (; *text != 0; text++)
    {
        cp = *text;
        if (cp >= 0xD800 && cp <= 0xDBFF && text[1] >= 0xDC00 && text[1] <= 0xDFFF)
        {
            cp = 0x10000 + ((cp - 0xD800) << 10) + (text[1] - 0xDC00);
            text++;
        }
        if (used + 5 >= sizeof(buffer))
        {
            (void)!write(2, buffer, used);
            used = 0;
        }
        if (cp < 0x80)
            buffer[used++] = (char)cp;
        else if (cp < 0x800)
        {
            buffer[used++] = (char)(0xC0 | (cp >> 6));
            buffer[used++] = (char)(0x80 | (cp & 0x3F));
        }
        else if (cp < 0x10000)
        {
            buffer[used++] = (char)(0xE0 | (cp >> 12));
            buffer[used++] = (char)(0x80 | ((cp >> 6) & 0x3F));
            buffer[used++] = (char)(0x80 | (cp & 0x3F));
        }
        else
        {
            buffer[used++] = (char)(0xF0 | (cp >> 18));
            buffer[used++] = (char)(0x80 | ((cp >> 12) & 0x3F));
            buffer[used++] = (char)(0x80 | ((cp >> 6) & 0x3F));
            buffer[used++] = (char)(0x80 | (cp & 0x3F));
        }
    }
    buffer[used++] = '\n';
    (void)!write(2, buffer, used);
}
