/*
 * Stand-in for parts of the program's native engine libraries, which can't be had.
 * Shared by ModelRisk_CoreForLIB.c and ModelRisk_StandAlone.c (both libraries export these
 * helpers): the refusal macros, UTF-16 text helpers, number/string conversion, the DLL-allocated
 * string and string-array helpers, base64 to and from files, the simulation folder, and the
 * always-refusing licence call (MeldeRia_CoreForLIB.c takes only the refusal macros:
 * NATIVE_REFUSALS_ONLY). Each library is built from its own .c file into its own .so,
 * so every definition here is compiled once per library.
 */
#ifndef NATIVE_COMMON_H
#define NATIVE_COMMON_H

#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <locale.h>
#include <sys/stat.h>
#include <unistd.h>

/* The message a refused engine call leaves in its error buffer. The C# reads error buffers as
 * NUL-terminated 8-bit text (Utils.CPPStrToString), so it is written as ASCII bytes. */
static const char engine_na[] = "native engine not available";

static inline void na_err(unsigned char *buf, int len)
{
    size_t n = sizeof engine_na;              /* with the terminator */
    if (!buf || len == 0) return;
    if (len > 0 && (size_t)len < n) n = (size_t)len;
    memcpy(buf, engine_na, n - 1);
    buf[n - 1] = 0;
}

static inline void na_errw(uint16_t *buf, int len)
{
    size_t i, n = sizeof engine_na;
    if (!buf || len == 0) return;
    if (len > 0 && (size_t)len < n) n = (size_t)len;
    for (i = 0; i + 1 < n; i++) buf[i] = (uint16_t)engine_na[i];
    buf[n - 1] = 0;
}

/* The message as a library string (UTF-16, malloc'ed: the caller frees it through MRFree*). */
static inline uint16_t *na_wstr(void)
{
    size_t i, n = sizeof engine_na;
    uint16_t *r = malloc(n * sizeof *r);
    if (r) for (i = 0; i < n; i++) r[i] = (uint16_t)engine_na[i];
    return r;
}

#define NA_ERR(buf, len) na_err((unsigned char *)(buf), (len))
#define NA_ERRW(buf, len) na_errw((uint16_t *)(buf), (len))
#define NA_OUT_D(p) do { if (p) *(p) = NAN; } while (0)

#ifndef NATIVE_REFUSALS_ONLY

/* ---- UTF-16 helpers ---- */
static size_t wlen(const uint16_t *s)
{
    size_t n = 0;
    if (s) while (s[n]) n++;
    return n;
}

static uint16_t *wdup(const uint16_t *s)
{
    size_t n = wlen(s);
    uint16_t *r = malloc((n + 1) * sizeof *r);
    if (!r) return NULL;
    if (n) memcpy(r, s, n * sizeof *r);
    r[n] = 0;
    return r;
}

static uint16_t *wfroma(const char *s)
{
    size_t i, n = strlen(s);
    uint16_t *r = malloc((n + 1) * sizeof *r);
    if (!r) return NULL;
    for (i = 0; i < n; i++) r[i] = (unsigned char)s[i];
    r[n] = 0;
    return r;
}

/* UTF-16 to UTF-8 (paths, numbers); the result is malloc'ed. */
static char *wtoutf8(const uint16_t *s)
{
    size_t i, n = wlen(s), o = 0;
    char *r = malloc(n * 3 + 1);
    if (!r) return NULL;
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80) r[o++] = (char)c;
        else if (c < 0x800) { r[o++] = (char)(0xC0 | (c >> 6)); r[o++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { r[o++] = (char)(0xE0 | (c >> 12)); r[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); r[o++] = (char)(0x80 | (c & 0x3F)); }
        else { r = realloc(r, n * 3 + 2 + o); r[o++] = (char)(0xF0 | (c >> 18)); r[o++] = (char)(0x80 | ((c >> 12) & 0x3F)); r[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); r[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    r[o] = 0;
    return r;
}

/* ---- numbers ---- */

/* Locale-independent: the C# parses and builds formulas with '.' as the decimal point. */
static void fix_decimal_point(char *s)
{
    const char *dp = localeconv()->decimal_point;
    char *p;
    if (!dp || (dp[0] == '.' && dp[1] == 0)) return;
    if ((p = strstr(s, dp)) != NULL) {
        size_t l = strlen(dp);
        *p = '.';
        memmove(p + 1, p + l, strlen(p + l) + 1);
    }
}

/* The shortest text for dbval with at most precision significant digits and no trailing zeros,
 * e.g. 0.1 -> "0.1", 2 -> "2", 1e20 -> "1E+20". */
static int format_number(char *out, size_t outsz, double dbval, int precision)
{
    char *e;
    if (precision < 1) precision = 1;
    if (precision > 17) precision = 17;
    if (isnan(dbval) || isinf(dbval)) return 0;
    snprintf(out, outsz, "%.*G", precision, dbval);
    fix_decimal_point(out);
    if (strcmp(out, "-0") == 0) strcpy(out, "0");
    e = strchr(out, 'E');
    if (e && e[2] == '0') {                 /* E+05 -> E+5 */
        char *d = e + 2;
        while (d[0] == '0' && d[1]) memmove(d, d + 1, strlen(d));
    }
    return 1;
}

/* Writes text into a byte buffer as UTF-16LE, at most max_chars characters; returns bytes written. */
static int put_utf16_bytes(unsigned char *dst, int max_chars, const char *s)
{
    int i, n = (int)strlen(s);
    if (n > max_chars) n = max_chars;
    for (i = 0; i < n; i++) { dst[2 * i] = (unsigned char)s[i]; dst[2 * i + 1] = 0; }
    if (n < max_chars + 1) { dst[2 * n] = 0; dst[2 * n + 1] = 0; }
    return 2 * n;
}

/* Returns 1 and the value when the whole text (spaces around allowed) is a decimal number. */
unsigned char str_is_number_LIBCore(uint16_t *str, double *dbval)
{
    char buf[128], *end;
    size_t i, n = wlen(str), o = 0, b = 0;
    const char *dp;
    double v;
    if (dbval) *dbval = 0;
    while (b < n && (str[b] == ' ' || str[b] == '\t')) b++;
    while (n > b && (str[n - 1] == ' ' || str[n - 1] == '\t')) n--;
    if (n == b || n - b >= sizeof buf - 8) return 0;
    dp = localeconv()->decimal_point;
    for (i = b; i < n; i++) {
        uint16_t c = str[i];
        if (!((c >= '0' && c <= '9') || c == '.' || c == '-' || c == '+' || c == 'e' || c == 'E')) return 0;
        if (c == '.' && dp && !(dp[0] == '.' && dp[1] == 0)) {
            size_t l = strlen(dp);
            if (o + l >= sizeof buf) return 0;
            memcpy(buf + o, dp, l); o += l;
        } else buf[o++] = (char)c;
    }
    buf[o] = 0;
    if (!((buf[0] >= '0' && buf[0] <= '9') || buf[0] == '.' || ((buf[0] == '-' || buf[0] == '+') && buf[1]))) return 0;
    v = strtod(buf, &end);
    if (end == buf || *end) return 0;
    if (dbval) *dbval = v;
    return 1;
}

/* ---- strings the library allocates: UTF-16, freed by the MRFree* calls ---- */
typedef struct { int count; uint16_t **items; } mr_string_array;

void MRFreeDLLString_W(unsigned long long dll_allocated_string) { free((void *)(uintptr_t)dll_allocated_string); }
void MRFreeDLLString_A(unsigned long long dll_allocated_string) { free((void *)(uintptr_t)dll_allocated_string); }
void MRFreeDLL_CPP_String_ByPSTR_W(void *dll_allocated_string) { free(dll_allocated_string); }
void MRFreeDLL_CPP_String_ByPSTR_A(void *dll_allocated_string) { free(dll_allocated_string); }
void MRFreeDLL_C_String_ByPSTR_W(void *dll_allocated_string) { free(dll_allocated_string); }
void MRFreeDLL_C_String_ByPSTR_A(void *dll_allocated_string) { free(dll_allocated_string); }

void MRFreeDLLCStringArray(unsigned long long dll_allocated_StringArray)
{
    mr_string_array *a = (mr_string_array *)(uintptr_t)dll_allocated_StringArray;
    int i;
    if (!a) return;
    for (i = 0; i < a->count; i++) free(a->items[i]);
    free(a->items);
    free(a);
}

int MRGetDLLStringLength_W(unsigned long long dll_allocated_string) { return (int)wlen((const uint16_t *)(uintptr_t)dll_allocated_string); }
int MRGetDLLStringLength_A(unsigned long long dll_allocated_string) { return (int)wlen((const uint16_t *)(uintptr_t)dll_allocated_string); }

/* client_side_size is the buffer size in characters; the copy is always NUL-terminated. The
 * C# client buffer is UTF-16 where ModelRisk_CoreForLIB declares it, 8-bit text (LPStr) where
 * ModelRisk_StandAlone does (MR_COPY_TO_ANSI). */
static inline void copy_w(const uint16_t *s, uint16_t *buf, int size)
{
    size_t n = wlen(s);
    if (!buf || size <= 0) return;
    if (n > (size_t)size - 1) n = (size_t)size - 1;
    if (n) memcpy(buf, s, n * sizeof *buf);
    buf[n] = 0;
}

static void copy_to_client(const uint16_t *s, void *buf, int size)
{
#ifdef MR_COPY_TO_ANSI
    char *u = wtoutf8(s), *b = buf;
    size_t n = u ? strlen(u) : 0;
    if (b && size > 0) {
        if (n > (size_t)size - 1) n = (size_t)size - 1;
        if (n) memcpy(b, u, n);
        b[n] = 0;
    }
    free(u);
#else
    copy_w(s, buf, size);
#endif
}

void MRCopyStringFromDLL_W(unsigned long long dll_allocated_string, void *client_side_buffer, int client_side_size)
{
    copy_to_client((const uint16_t *)(uintptr_t)dll_allocated_string, client_side_buffer, client_side_size);
}

void MRCopyStringFromDLL_A(unsigned long long dll_allocated_string, void *client_side_buffer, int client_side_size)
{
    copy_to_client((const uint16_t *)(uintptr_t)dll_allocated_string, client_side_buffer, client_side_size);
}

int MRGetDLLCStringArrayCount(unsigned long long dll_allocated_StringArray)
{
    mr_string_array *a = (mr_string_array *)(uintptr_t)dll_allocated_StringArray;
    return a ? a->count : 0;
}

unsigned long long MRGetStringPtrFromDLLCStringArray(unsigned long long dll_allocated_StringArray, int IndexOfElement, int *StringLength)
{
    mr_string_array *a = (mr_string_array *)(uintptr_t)dll_allocated_StringArray;
    if (StringLength) *StringLength = 0;
    if (!a || IndexOfElement < 0 || IndexOfElement >= a->count) return 0;
    if (StringLength) *StringLength = (int)wlen(a->items[IndexOfElement]);
    return (unsigned long long)(uintptr_t)a->items[IndexOfElement];
}

void MRCopyStringFromDLLCStringArray(unsigned long long dll_allocated_StringArray, int IndexOfElement, void *client_side_buffer, int client_side_size)
{
    copy_to_client((const uint16_t *)(uintptr_t)MRGetStringPtrFromDLLCStringArray(dll_allocated_StringArray, IndexOfElement, NULL), client_side_buffer, client_side_size);
}

/* The caller frees the result on its own (MRFreeDLL_CPP_String_ByPSTR_W) before the array: a copy. */
void MRCreate_IntPtr_From_StrPtr(void **Str, unsigned long long StringPtr)
{
    if (Str) *Str = StringPtr ? wdup((const uint16_t *)(uintptr_t)StringPtr) : NULL;
}

/* A native string object handed to the C# (e.g. to the workbook-path callback): one owned UTF-16 text. */
typedef struct { uint16_t *text; } mr_cstring;

void SetCStringValue_LIBCore(void *cstr, uint16_t *newval)
{
    mr_cstring *c = cstr;
    if (!c) return;
    free(c->text);
    c->text = wdup(newval);
}

void MRCopyStringToDLLCString(uint16_t *Str, void *pCString) { SetCStringValue_LIBCore(pCString, Str); }

/* ---- base64 ---- */
static const char b64chars[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

static int b64val(uint16_t c)
{
    if (c >= 'A' && c <= 'Z') return c - 'A';
    if (c >= 'a' && c <= 'z') return c - 'a' + 26;
    if (c >= '0' && c <= '9') return c - '0' + 52;
    if (c == '+' || c == '-') return 62;
    if (c == '/' || c == '_') return 63;
    return -1;
}

/* Decodes base64 text (whitespace skipped) into a malloc'ed buffer; returns 0 on bad input. */
static int b64_decode(const uint16_t *data, unsigned char **out, size_t *outlen)
{
    size_t n = wlen(data), i, o = 0;
    unsigned acc = 0; int bits = 0;
    unsigned char *r = malloc(n * 3 / 4 + 3);
    if (!r) return 0;
    for (i = 0; i < n; i++) {
        uint16_t c = data[i];
        int v;
        if (c == '=') break;
        if (c == ' ' || c == '\r' || c == '\n' || c == '\t') continue;
        if ((v = b64val(c)) < 0) { free(r); return 0; }
        acc = (acc << 6) | (unsigned)v; bits += 6;
        if (bits >= 8) { bits -= 8; r[o++] = (unsigned char)(acc >> bits); }
    }
    *out = r; *outlen = o;
    return 1;
}

static int write_file(const char *path, const unsigned char *d, size_t n)
{
    FILE *f = fopen(path, "wb");
    int ok;
    if (!f) return 0;
    ok = fwrite(d, 1, n, f) == n;
    return (fclose(f) == 0) && ok;
}

static int decode_to_file(const uint16_t *data, const char *path)
{
    unsigned char *d; size_t n; int ok;
    if (!path || !b64_decode(data, &d, &n)) return 0;
    ok = write_file(path, d, n);
    free(d);
    return ok;
}

static const char *temp_dir(void)
{
    const char *t = getenv("TMPDIR");
    return (t && *t) ? t : "/tmp";
}

/* Decodes the base64 text into the file OutputFileName (created or overwritten); 1 on success. */
static int decode_to_named_file(const uint16_t *data, const uint16_t *OutputFileName)
{
    char *path = wtoutf8(OutputFileName);
    int ok = path && *path && decode_to_file(data, path);
    free(path);
    return ok;
}

int CYVATRA_DecodeBase64_To_TempFile_A(uint16_t *data, uint16_t *OutputFileName) { return decode_to_named_file(data, OutputFileName); }
int CYVATRA_DecodeBase64_To_TempFile_W(uint16_t *data, uint16_t *OutputFileName) { return decode_to_named_file(data, OutputFileName); }

/* Opens the file at a UTF-16 path. */
static FILE *fopen_w(const uint16_t *FilePath, const char *mode)
{
    char *p = wtoutf8(FilePath);
    FILE *f = p ? fopen(p, mode) : NULL;
    free(p);
    return f;
}

/* Reads the file and returns its base64 text as a library string (NULL when it can't be read). */
static void *encode_file(const uint16_t *FilePath)
{
    FILE *f = fopen_w(FilePath, "rb");
    unsigned char *d = NULL; size_t n = 0, cap = 0, i, o = 0; uint16_t *r;
    if (!f) return NULL;
    for (;;) {
        size_t got;
        if (n == cap) { cap = cap ? cap * 2 : 65536; d = realloc(d, cap); if (!d) { fclose(f); return NULL; } }
        got = fread(d + n, 1, cap - n, f);
        if (got == 0) break;
        n += got;
    }
    fclose(f);
    r = malloc(((n + 2) / 3 * 4 + 1) * sizeof *r);
    if (!r) { free(d); return NULL; }
    for (i = 0; i < n; i += 3) {
        unsigned v = (unsigned)d[i] << 16 | (i + 1 < n ? (unsigned)d[i + 1] << 8 : 0) | (i + 2 < n ? d[i + 2] : 0);
        r[o++] = b64chars[(v >> 18) & 63];
        r[o++] = b64chars[(v >> 12) & 63];
        r[o++] = i + 1 < n ? b64chars[(v >> 6) & 63] : '=';
        r[o++] = i + 2 < n ? b64chars[v & 63] : '=';
    }
    r[o] = 0;
    free(d);
    return r;
}

void *CYVATRA_EncodeBase64_From_File_A(uint16_t *FilePath) { return encode_file(FilePath); }
void *CYVATRA_EncodeBase64_From_File_W(uint16_t *FilePath) { return encode_file(FilePath); }

/* ---- folders ---- */
static uint16_t *g_sim_folder;

/* The simulation folder: the one set last, else CyvaTra/Simulations under the temp directory. */
void *CYVATRA_GetSimulationFolder(void)
{
    if (!g_sim_folder) {
        char path[4096];
        snprintf(path, sizeof path, "%s/CyvaTra", temp_dir());
        mkdir(path, 0777);
        snprintf(path, sizeof path, "%s/CyvaTra/Simulations", temp_dir());
        mkdir(path, 0777);
        g_sim_folder = wfroma(path);
    }
    return g_sim_folder;
}

/* ---- arrays ---- */

/* Transposes the rows x cols matrix a (row-major) in place. */
void rotate_array_itself(double *a, int rows, int cols)
{
    double *t;
    int r, c, n = rows * cols;
    if (!a || rows <= 0 || cols <= 0) return;
    t = malloc((size_t)n * sizeof *t);
    if (!t) return;
    for (r = 0; r < rows; r++)
        for (c = 0; c < cols; c++)
            t[c * rows + r] = a[r * cols + c];
    memcpy(a, t, (size_t)n * sizeof *t);
    free(t);
}

/* ---- licence ---- */

/* The licence service is not here: every activation key is refused. */
int CYVATRA_SetOfflineActivationKey(long long ActivationKey)
{
    (void)ActivationKey;
    return 0;
}

/* ---- callbacks the C# registers: kept ---- */
static void *g_workbook_path_handler;

void LantarioSetWorkbookPathHandler(void *fnc) { g_workbook_path_handler = fnc; }

#endif /* NATIVE_REFUSALS_ONLY */
#endif
