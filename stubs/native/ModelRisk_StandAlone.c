/*
 * Stand-in for ModelRisk_StandAlone.dll, the program's native engine and dialog library, which
 * can't be had. Built by native.targets into libModelRisk_StandAlone.so (Mono maps the DllImport
 * name X.dll to libX.so). It exports every entry point the C# DllImports name from this library:
 *  - the general helpers do their real work: number/string conversion, the LantarioValue and
 *    LantarioValuesArray containers, CArray helpers, array helpers, CRC16, reference text, the
 *    Twister random generator, library strings and base64 (native_common.h);
 *  - the delegate setters keep the pointers the C# bridges register;
 *  - the native dialogs open nothing; ShowImpactAnalysis, ShowStressAnalysis and ShowTargetFinder
 *    do the dialog's part in the plainest way through the registered bridge delegates, on the
 *    selection last reported by CYVATRA_OnSheetSelectionChanged, and write what the bridges hand
 *    back (a failed step, an error code, the goal seek's solution) as one line to stderr;
 *  - the licence call always refuses;
 *  - every statistical-engine entry point is a plain refusal (0 / NULL / NaN, and the message
 *    "native engine not available" in its error buffer), generated below the marker.
 */
#define MR_COPY_TO_ANSI 1
#include "native_common.h"
#include <time.h>

/* ---- number and string conversion ---- */

/* dbval as UTF-16LE text without trailing zeros; s_len is the limit in characters, the length
 * written goes to StringLenInBytes in bytes. Returns 1, or 0 for NaN/infinity. */
unsigned char dbl_to_string_bytes_no_lastzeros_core_W(unsigned char *StringBytes, int s_len, double dbval, int precision, int *StringLenInBytes)
{
    char buf[64];
    if (StringLenInBytes) *StringLenInBytes = 0;
    if (!StringBytes || s_len <= 0 || !format_number(buf, sizeof buf, dbval, precision)) return 0;
    if ((int)strlen(buf) > s_len) return 0;
    if (StringLenInBytes) *StringLenInBytes = put_utf16_bytes(StringBytes, s_len, buf);
    return 1;
}

/* 1 for text meaning +infinity, -1 for -infinity, else 0. */
int is_infinite_string_LIBCore(uint16_t *str)
{
    char buf[16];
    size_t i, n = wlen(str), o = 0;
    int sign = 1;
    for (i = 0; i < n && o < sizeof buf - 1; i++) {
        uint16_t c = str[i];
        if (c == ' ') continue;
        if (c == 0x221E) { buf[o++] = 'I'; buf[o++] = 'N'; buf[o++] = 'F'; continue; }   /* the sign oo */
        if (c > 127) return 0;
        buf[o++] = (char)((c >= 'a' && c <= 'z') ? c - 32 : c);
    }
    if (i < n) return 0;
    buf[o] = 0;
    if (buf[0] == '-' || buf[0] == '+') { sign = buf[0] == '-' ? -1 : 1; memmove(buf, buf + 1, o); }
    if (!strcmp(buf, "INF") || !strcmp(buf, "INFINITY") || !strcmp(buf, "1.#INF")) return sign;
    return 0;
}

/* When x is within eps of an integer, x becomes that integer and 1 is returned; else 0. */
unsigned char round_if_its_integer_core(double *x, double eps)
{
    double r;
    if (!x || !isfinite(*x)) return 0;
    r = floor(*x + 0.5);
    if (fabs(*x - r) > eps) return 0;
    *x = r;
    return 1;
}

/* Rounds away from zero to an integer. */
double RoundUp_LIBCore(double dbval)
{
    return dbval >= 0 ? ceil(dbval) : floor(dbval);
}

/* The fit truncation settings: 1e+100 for each bound means none (the fits' own default). */
void CheckTruncData(double *cMin, double *cMax)
{
    if (cMin) *cMin = 1e+100;
    if (cMax) *cMax = 1e+100;
}

/* ---- LantarioValue / LantarioValuesArray ---- */
enum { LV_DOUBLE = 0, LV_STRING = 1, LV_BOOL = 2, LV_EMPTY = 3 };
typedef struct { int type; double d; uint16_t *s; } lantario_value;
typedef struct { int count; lantario_value *items; } lantario_values_array;

static void lv_clear(lantario_value *v)
{
    free(v->s);
    v->s = NULL; v->d = 0; v->type = LV_EMPTY;
}

void *LantarioValueArray_Create(int count)
{
    lantario_values_array *a = calloc(1, sizeof *a);
    int i;
    if (!a) return NULL;
    if (count > 0 && !(a->items = calloc((size_t)count, sizeof *a->items))) { free(a); return NULL; }
    a->count = count > 0 ? count : 0;
    for (i = 0; i < a->count; i++) a->items[i].type = LV_EMPTY;
    return a;
}

void LantarioValueArray_SetSize(void *arr, int count)
{
    lantario_values_array *a = arr;
    lantario_value *n;
    int i;
    if (!a || count < 0) return;
    for (i = count; i < a->count; i++) lv_clear(&a->items[i]);
    n = realloc(a->items, (size_t)(count ? count : 1) * sizeof *n);
    if (!n) return;
    for (i = a->count; i < count; i++) { n[i].type = LV_EMPTY; n[i].d = 0; n[i].s = NULL; }
    a->items = n; a->count = count;
}

void LantarioValuesArray_Destroy(void *arr)
{
    lantario_values_array *a = arr;
    int i;
    if (!a) return;
    for (i = 0; i < a->count; i++) free(a->items[i].s);
    free(a->items);
    free(a);
}

static lantario_value *lv_at(void *arr, int i)
{
    lantario_values_array *a = arr;
    return (a && i >= 0 && i < a->count) ? &a->items[i] : NULL;
}

void LantarioValuesArray_SetElementString(void *arr, int i, uint16_t *s)
{
    lantario_value *v = lv_at(arr, i);
    if (!v) return;
    lv_clear(v); v->type = LV_STRING; v->s = wdup(s);
}

void LantarioValuesArray_SetElementDouble(void *arr, int i, double dbval)
{
    lantario_value *v = lv_at(arr, i);
    if (!v) return;
    lv_clear(v); v->type = LV_DOUBLE; v->d = dbval;
}

void LantarioValuesArray_SetElementBool(void *arr, int i, unsigned char bval)
{
    lantario_value *v = lv_at(arr, i);
    if (!v) return;
    lv_clear(v); v->type = LV_BOOL; v->d = bval ? 1 : 0;
}

void LantarioValuesArray_SetElementEmpty(void *arr, int i)
{
    lantario_value *v = lv_at(arr, i);
    if (v) lv_clear(v);
}

void *LantarioValuesArray_GetElementPtr(void *arr, int i) { return lv_at(arr, i); }

static lantario_value *lv_new(int type)
{
    lantario_value *v = calloc(1, sizeof *v);
    if (v) v->type = type;
    return v;
}

void *LantarioValue_CreateDouble(double dbval)
{
    lantario_value *v = lv_new(LV_DOUBLE);
    if (v) v->d = dbval;
    return v;
}

void *LantarioValue_CreateString(uint16_t *str)
{
    lantario_value *v = lv_new(LV_STRING);
    if (v) v->s = wdup(str);
    return v;
}

void *LantarioValue_CreateBool(unsigned char bval)
{
    lantario_value *v = lv_new(LV_BOOL);
    if (v) v->d = bval ? 1 : 0;
    return v;
}

void *LantarioValue_CreateEmpty(void) { return lv_new(LV_EMPTY); }

int LantarioValue_GetType(void *ptrVar)
{
    lantario_value *v = ptrVar;
    return v ? v->type : LV_EMPTY;
}

/* The text belongs to the value (NULL when it holds no text). */
void *LantarioValue_GetString(void *ptrVar)
{
    lantario_value *v = ptrVar;
    return (v && v->type == LV_STRING) ? v->s : NULL;
}

double LantarioValue_GetDouble(void *ptrVar)
{
    lantario_value *v = ptrVar;
    return (v && (v->type == LV_DOUBLE || v->type == LV_BOOL)) ? v->d : NAN;
}

unsigned char LantarioValue_IsEmpty(void *ptrVar)
{
    lantario_value *v = ptrVar;
    return (!v || v->type == LV_EMPTY) ? 1 : 0;
}

/* A single value; values that sit in an array are freed with the array. */
void LantarioValue_Destroy(void *pValue)
{
    lantario_value *v = pValue;
    if (!v) return;
    free(v->s);
    free(v);
}

/* ---- the last engine error ---- */
void CYVATRA_GetCoreError(unsigned char *error, int err_len) { NA_ERR(error, err_len); }
void CYVATRA_GetFitCoreError(unsigned char *error, int err_len) { NA_ERR(error, err_len); }

/* The errors of the distribution functions: library-owned text. */
void *CYVATRA_GetDistributionError(void)
{
    static uint16_t *msg;
    if (!msg) msg = na_wstr();
    return msg;
}

/* ---- CArray / CStringArray (objects the library hands out: a size and the elements) ---- */
typedef struct { int size; double *data; } mr_double_carray;
typedef struct { int size; uint16_t **data; } mr_string_carray;

void CArray_SetSize_LIBCore(void *CArrayPtr, int sz)
{
    mr_double_carray *a = CArrayPtr;
    double *n;
    int i;
    if (!a || sz < 0) return;
    n = realloc(a->data, (size_t)(sz ? sz : 1) * sizeof *n);
    if (!n) return;
    for (i = a->size; i < sz; i++) n[i] = 0;
    a->data = n; a->size = sz;
}

int CArray_GetSize_LIBCore(void *CArrayPtr)
{
    mr_double_carray *a = CArrayPtr;
    return a ? a->size : 0;
}

void CArray_CopyData_LIBCore(void *CArrayPtr, double *data, int data_length)
{
    mr_double_carray *a = CArrayPtr;
    if (!a || !data || data_length < 0) return;
    CArray_SetSize_LIBCore(a, data_length);
    if (a->size == data_length && data_length) memcpy(a->data, data, (size_t)data_length * sizeof *data);
}

void CStringArray_CopyData_LIBCore(void *CStringArrayPtr, uint16_t **data, int data_length)
{
    mr_string_carray *a = CStringArrayPtr;
    uint16_t **n;
    int i;
    if (!a || !data || data_length < 0) return;
    for (i = 0; i < a->size; i++) free(a->data[i]);
    n = realloc(a->data, (size_t)(data_length ? data_length : 1) * sizeof *n);
    if (!n) { a->size = 0; return; }
    for (i = 0; i < data_length; i++) n[i] = wdup(data[i]);
    a->data = n; a->size = data_length;
}

/* ---- array helpers ---- */
static int same_value(double a, double b) { return (isnan(a) && isnan(b)) || a == b; }

/* CRC-16/CCITT (0x1021, start 0xFFFF) over the bytes of the doubles. */
unsigned int CalcCRC16_LIBCore(double *data, int data_length)
{
    const unsigned char *p = (const unsigned char *)data;
    unsigned int crc = 0xFFFF;
    size_t i, n = data && data_length > 0 ? (size_t)data_length * sizeof *data : 0;
    int b;
    for (i = 0; i < n; i++) {
        crc ^= (unsigned)p[i] << 8;
        for (b = 0; b < 8; b++) crc = (crc & 0x8000) ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
    }
    return crc;
}

void replace_in_array(double *arr, double Value, double newValue, int size)
{
    int i;
    if (!arr) return;
    for (i = 0; i < size; i++) if (same_value(arr[i], Value)) arr[i] = newValue;
}

/* Removes every element equal to value (NaN matches NaN), keeping the order. */
void remove_from_array(double *arr, double value, int size, int *new_size)
{
    int i, o = 0;
    if (arr) for (i = 0; i < size; i++) if (!same_value(arr[i], value)) arr[o++] = arr[i];
    if (new_size) *new_size = o;
}

/* Removes the pairs (arr[i], arr2[i]) where either element equals value. */
void remove_from_2array(double *arr, double *arr2, double value, int size, int *new_size)
{
    int i, o = 0;
    if (arr && arr2)
        for (i = 0; i < size; i++)
            if (!same_value(arr[i], value) && !same_value(arr2[i], value)) { arr[o] = arr[i]; arr2[o] = arr2[i]; o++; }
    if (new_size) *new_size = o;
}

int in_array_CYVATRA(double *arr, double Value, int size)
{
    int i;
    if (arr) for (i = 0; i < size; i++) if (same_value(arr[i], Value)) return 1;
    return 0;
}

/* data is rows x cols, row by row. An observation (a column when bDataInRows, else a row) with an
 * empty (NaN) element is removed; rows/cols shrink accordingly. Returns the observations left. */
int remove_empty_pairs(double *data, int *rows, int *cols, int bDataInRows)
{
    int r, c, o = 0, R, C;
    if (!data || !rows || !cols) return 0;
    R = *rows; C = *cols;
    if (!bDataInRows) {
        for (r = 0; r < R; r++) {
            int bad = 0;
            for (c = 0; c < C; c++) if (isnan(data[r * C + c])) bad = 1;
            if (!bad) { if (o != r) memmove(data + o * C, data + r * C, (size_t)C * sizeof *data); o++; }
        }
        *rows = o;
    } else {
        for (c = 0; c < C; c++) {
            int bad = 0;
            for (r = 0; r < R; r++) if (isnan(data[r * C + c])) bad = 1;
            if (!bad) { for (r = 0; r < R; r++) data[r * C + o] = data[r * C + c]; o++; }
        }
        for (r = 0; r < R; r++)             /* close the gaps left by removed columns */
            memmove(data + r * o, data + r * C, (size_t)o * sizeof *data);
        *cols = o;
    }
    return o;
}

/* Makes the size x size matrix symmetric: an element missing (NaN or 0) on one side of the
 * diagonal takes its mirror, two different values take their mean. */
unsigned char make_symmetic_LIBCore(double *Matrix, int size)
{
    int i, j;
    if (!Matrix || size <= 0) return 0;
    for (i = 0; i < size; i++)
        for (j = i + 1; j < size; j++) {
            double *a = &Matrix[i * size + j], *b = &Matrix[j * size + i];
            int ea = isnan(*a) || *a == 0, eb = isnan(*b) || *b == 0;
            if (ea && !eb) *a = *b;
            else if (eb && !ea) *b = *a;
            else if (!ea && *a != *b) *a = *b = (*a + *b) / 2;
        }
    return 1;
}

static int cmp_double(const void *x, const void *y)
{
    double a = *(const double *)x, b = *(const double *)y;
    if (isnan(a)) return isnan(b) ? 0 : 1;
    if (isnan(b)) return -1;
    return a < b ? -1 : a > b;
}

/* Sorts ascending in place (NaN last). */
void LantarioSort_DLL(double *Arr, int n)
{
    if (Arr && n > 1) qsort(Arr, (size_t)n, sizeof *Arr, cmp_double);
}

/* ---- reference text ---- */
static void col_letters(char *out, int col0)
{
    char t[8];
    int n = 0, c = col0 + 1;
    while (c > 0 && n < 7) { t[n++] = (char)('A' + (c - 1) % 26); c = (c - 1) / 26; }
    while (n) *out++ = t[--n];
    *out = 0;
}

static void cell_a1(char *out, int row0, int col0, int absolute)
{
    char letters[8];
    col_letters(letters, col0);
    sprintf(out, absolute ? "$%s$%d" : "%s%d", letters, row0 + 1);
}

/* "Sheet1!" or "'My Sheet'!" (nothing for an empty name). */
static char *sheet_prefix(const uint16_t *sheet)
{
    char *s = wtoutf8(sheet), *r;
    size_t i, n = s ? strlen(s) : 0;
    int quote = 0;
    if (!s || !n) { free(s); return calloc(1, 1); }
    for (i = 0; i < n; i++) {
        unsigned char ch = (unsigned char)s[i];
        if (!(ch >= 128 || ch == '_' || ch == '.' || (ch >= '0' && ch <= '9') || ((ch | 32) >= 'a' && (ch | 32) <= 'z'))) quote = 1;
    }
    if (s[0] >= '0' && s[0] <= '9') quote = 1;
    r = malloc(n * 2 + 4);
    if (!r) { free(s); return NULL; }
    if (quote) {
        size_t o = 0;
        r[o++] = '\'';
        for (i = 0; i < n; i++) { if (s[i] == '\'') r[o++] = '\''; r[o++] = s[i]; }
        r[o++] = '\''; r[o++] = '!'; r[o] = 0;
    } else sprintf(r, "%s!", s);
    free(s);
    return r;
}

static uint16_t *utf8_to_w(const char *s)
{
    size_t i = 0, o = 0, n = strlen(s);
    uint16_t *r = malloc((n + 1) * sizeof *r);
    if (!r) return NULL;
    while (i < n) {
        unsigned char c = (unsigned char)s[i];
        uint32_t u;
        if (c < 0x80) { u = c; i++; }
        else if ((c & 0xE0) == 0xC0 && i + 1 < n) { u = ((c & 0x1F) << 6) | (s[i + 1] & 0x3F); i += 2; }
        else if ((c & 0xF0) == 0xE0 && i + 2 < n) { u = ((c & 0x0F) << 12) | ((s[i + 1] & 0x3F) << 6) | (s[i + 2] & 0x3F); i += 3; }
        else if (i + 3 < n) { u = ((c & 0x07) << 18) | ((s[i + 1] & 0x3F) << 12) | ((s[i + 2] & 0x3F) << 6) | (s[i + 3] & 0x3F); i += 4; }
        else { u = '?'; i++; }
        if (u >= 0x10000) { u -= 0x10000; r[o++] = (uint16_t)(0xD800 + (u >> 10)); r[o++] = (uint16_t)(0xDC00 + (u & 0x3FF)); }
        else r[o++] = (uint16_t)u;
    }
    r[o] = 0;
    return r;
}

/* A1 text of the range (0-based rows and columns) with the sheet in front, as a library string
 * (UTF-16; the caller frees it), e.g. "Sheet1!$A$1:$B$3" or "'My Sheet'!$C$2". */
void *makeStringReference_LIBCore(int r1, int c1, int r2, int c2, unsigned char bAbsolute, uint16_t *strSheetName)
{
    char a[32], b[32], *p = sheet_prefix(strSheetName), *t;
    uint16_t *w;
    if (!p || r1 < 0 || c1 < 0 || r2 < 0 || c2 < 0) { free(p); return NULL; }
    cell_a1(a, r1 < r2 ? r1 : r2, c1 < c2 ? c1 : c2, bAbsolute);
    cell_a1(b, r1 < r2 ? r2 : r1, c1 < c2 ? c2 : c1, bAbsolute);
    t = malloc(strlen(p) + 70);
    if (!t) { free(p); return NULL; }
    if (r1 == r2 && c1 == c2) sprintf(t, "%s%s", p, a);
    else sprintf(t, "%s%s:%s", p, a, b);
    w = utf8_to_w(t);
    free(p); free(t);
    return w;
}

/* A1 text of one cell, as a library string of 8-bit text (the caller frees it). */
void *RefToStringA1_Ansi_LIBCore(int r, int c, unsigned char bAbsolute, uint16_t *SheetName)
{
    char a[32], *p = sheet_prefix(SheetName), *t;
    if (!p || r < 0 || c < 0) { free(p); return NULL; }
    cell_a1(a, r, c, bAbsolute);
    t = malloc(strlen(p) + sizeof a);
    if (t) sprintf(t, "%s%s", p, a);
    free(p);
    return t;
}

/* ---- Twister: a Mersenne Twister (MT19937) per generator id ---- */
#define MT_N 624
#define MT_GENERATORS 64
typedef struct { uint32_t mt[MT_N]; int mti; } mt_state;
static mt_state g_mt[MT_GENERATORS + 1];
static int g_fixed_twister;          /* 1: fixed seed, 0: a new seed each time */
static int g_mt_ready;

static void mt_seed(mt_state *s, uint32_t seed)
{
    int i;
    s->mt[0] = seed;
    for (i = 1; i < MT_N; i++) s->mt[i] = 1812433253u * (s->mt[i - 1] ^ (s->mt[i - 1] >> 30)) + (uint32_t)i;
    s->mti = MT_N;
}

static uint32_t mt_next(mt_state *s)
{
    static const uint32_t mag[2] = { 0u, 0x9908b0dfu };
    uint32_t y;
    int k;
    if (s->mti >= MT_N) {
        for (k = 0; k < MT_N; k++) {
            y = (s->mt[k] & 0x80000000u) | (s->mt[(k + 1) % MT_N] & 0x7fffffffu);
            s->mt[k] = s->mt[(k + 397) % MT_N] ^ (y >> 1) ^ mag[y & 1u];
        }
        s->mti = 0;
    }
    y = s->mt[s->mti++];
    y ^= y >> 11;
    y ^= (y << 7) & 0x9d2c5680u;
    y ^= (y << 15) & 0xefc60000u;
    y ^= y >> 18;
    return y;
}

static void mt_reseed_all(void)
{
    int i;
    uint32_t base = g_fixed_twister ? 5489u : (uint32_t)time(NULL) ^ (uint32_t)(uintptr_t)&base;
    for (i = 0; i <= MT_GENERATORS; i++) mt_seed(&g_mt[i], base + (uint32_t)i);
    g_mt_ready = 1;
}

/* 1 selects the fixed seed (the same numbers on every run), 0 a new seed; every generator starts over. */
int SetFixedTwister(int FixTwister)
{
    g_fixed_twister = FixTwister != 0;
    mt_reseed_all();
    return 1;
}

/* A uniform number in [0, 1) from generator idTwister (-1 or out of range: the shared one). */
double Twister(int idTwister)
{
    mt_state *s = &g_mt[(idTwister >= 0 && idTwister < MT_GENERATORS) ? idTwister : MT_GENERATORS];
    uint32_t a, b;
    if (!g_mt_ready) mt_reseed_all();
    a = mt_next(s) >> 5; b = mt_next(s) >> 6;
    return (a * 67108864.0 + b) * (1.0 / 9007199254740992.0);
}

/* The state SetFixedTwister chose, for ModelRisk_CoreForLIB (CyvaTra_GetAllowFixedTwister). */
int CYVATRA_StandIn_GetFixedTwister(void) { return g_fixed_twister; }

/* ---- screen ---- */
void GetPixelsPerInch(int *PixelsPerInchX, int *PixelsPerInchY)
{
    if (PixelsPerInchX) *PixelsPerInchX = 96;
    if (PixelsPerInchY) *PixelsPerInchY = 96;
}

/* ---- delegates the C# registers: kept ---- */
typedef int (*analysis_create_fn)(void);
typedef void (*analysis_destroy_fn)(int);
typedef int (*ia_add_input_fn)(int, const uint16_t *, const uint16_t *, double);
typedef int (*analysis_step_fn)(int);
typedef int (*ia_find_fn)(int, const uint16_t *, uint16_t *, int, uint16_t *, int, int);
typedef int (*ia_report_fn)(int, const uint16_t *, int, int, int, int, int);
typedef void (*screen_fn)(int);
typedef int (*esa_find_fn)(int, const uint16_t *);
typedef int (*esa_set_output_fn)(int, const uint16_t *);
typedef void (*gs_set_problem_fn)(int, const uint16_t *, const uint16_t *, int, int, double, double, int, double, int, double, int, int, double, int);
typedef void (*gs_get_solution_fn)(int, int *, double *, double *, double *, int *, double *);
typedef int (*gs_apply_fn)(int, double);

static void *g_ia_create, *g_ia_destroy, *g_ia_clear, *g_ia_set_default_options, *g_ia_add_input,
    *g_ia_add_input_vary_simple, *g_ia_add_input_vary_table, *g_ia_remove_input, *g_ia_start,
    *g_ia_get_outputs_count, *g_ia_get_inputs_count, *g_ia_get_output_ref, *g_ia_get_input_name,
    *g_ia_get_base_output, *g_ia_get_steps_count, *g_ia_get_result_x, *g_ia_get_result_y,
    *g_ia_get_analysis_duration, *g_ia_get_best_inputs, *g_ia_find_inputs, *g_ia_create_report,
    *g_ia_save_copy, *g_ia_screen;
static void *g_gs_create, *g_gs_destroy, *g_gs_set_problem, *g_gs_start, *g_gs_get_solution,
    *g_gs_get_record_count, *g_gs_get_record, *g_gs_get_record_samples, *g_gs_apply, *g_gs_screen;
static void *g_esa_create, *g_esa_destroy, *g_esa_clear, *g_esa_find_inputs, *g_esa_set_output,
    *g_esa_get_output, *g_esa_get_distribution_count, *g_esa_get_distribution_name,
    *g_esa_get_distribution_ref, *g_esa_get_distribution_formula, *g_esa_get_scenario,
    *g_esa_get_use_stress, *g_esa_set_use_stress, *g_esa_get_stress_options,
    *g_esa_set_stress_options, *g_esa_set_default_stress_options, *g_esa_start,
    *g_esa_create_report, *g_esa_screen, *g_esa_set_reporting_options, *g_esa_get_snapshot_path;
static void *g_get_excel_object;

void LantarioSetDelegate_IA_Create(void *f) { g_ia_create = f; }
void LantarioSetDelegate_IA_Destroy(void *f) { g_ia_destroy = f; }
void LantarioSetDelegate_IA_Clear(void *f) { g_ia_clear = f; }
void LantarioSetDelegate_IA_SetDefaultOptions(void *f) { g_ia_set_default_options = f; }
void LantarioSetDelegate_IA_AddInput(void *f) { g_ia_add_input = f; }
void LantarioSetDelegate_IA_AddInputVarySimple(void *f) { g_ia_add_input_vary_simple = f; }
void LantarioSetDelegate_IA_AddInputVaryTable(void *f) { g_ia_add_input_vary_table = f; }
void LantarioSetDelegate_IA_RemoveInput(void *f) { g_ia_remove_input = f; }
void LantarioSetDelegate_IA_StartAnalysis(void *f) { g_ia_start = f; }
void LantarioSetDelegate_IA_GetOutputsCount(void *f) { g_ia_get_outputs_count = f; }
void LantarioSetDelegate_IA_GetInputsCount(void *f) { g_ia_get_inputs_count = f; }
void LantarioSetDelegate_IA_GetOutputRef(void *f) { g_ia_get_output_ref = f; }
void LantarioSetDelegate_IA_GetInputName(void *f) { g_ia_get_input_name = f; }
void LantarioSetDelegate_IA_GetBaseOutput(void *f) { g_ia_get_base_output = f; }
void LantarioSetDelegate_IA_GetStepsCount(void *f) { g_ia_get_steps_count = f; }
void LantarioSetDelegate_IA_GetResultX(void *f) { g_ia_get_result_x = f; }
void LantarioSetDelegate_IA_GetResultY(void *f) { g_ia_get_result_y = f; }
void LantarioSetDelegate_IA_GetAnalysisDuration(void *f) { g_ia_get_analysis_duration = f; }
void LantarioSetDelegate_IA_GetBestInputs(void *f) { g_ia_get_best_inputs = f; }
void LantarioSetDelegate_IA_FindInputsFromRange(void *f) { g_ia_find_inputs = f; }
void LantarioSetDelegate_IA_CreateTornadoReport(void *f) { g_ia_create_report = f; }
void LantarioSetDelegate_IA_SaveActiveWorkbookCopy(void *f) { g_ia_save_copy = f; }
void LantarioSetDelegate_IA_SetScreenUpdating(void *f) { g_ia_screen = f; }

void LantarioSetDelegate_GS_Create(void *f) { g_gs_create = f; }
void LantarioSetDelegate_GS_Destroy(void *f) { g_gs_destroy = f; }
void LantarioSetDelegate_GS_SetProblem(void *f) { g_gs_set_problem = f; }
void LantarioSetDelegate_GS_Start(void *f) { g_gs_start = f; }
void LantarioSetDelegate_GS_GetSolution(void *f) { g_gs_get_solution = f; }
void LantarioSetDelegate_GS_GetRecordCount(void *f) { g_gs_get_record_count = f; }
void LantarioSetDelegate_GS_GetRecord(void *f) { g_gs_get_record = f; }
void LantarioSetDelegate_GS_GetRecordSamples(void *f) { g_gs_get_record_samples = f; }
void LantarioSetDelegate_GS_ApplyInputValue(void *f) { g_gs_apply = f; }
void LantarioSetDelegate_GS_SetScreenUpdating(void *f) { g_gs_screen = f; }

void LantarioSetDelegate_ESA_Create(void *f) { g_esa_create = f; }
void LantarioSetDelegate_ESA_Destroy(void *f) { g_esa_destroy = f; }
void LantarioSetDelegate_ESA_Clear(void *f) { g_esa_clear = f; }
void LantarioSetDelegate_ESA_FindInputsFromRange(void *f) { g_esa_find_inputs = f; }
void LantarioSetDelegate_ESA_SetOutputRef(void *f) { g_esa_set_output = f; }
void LantarioSetDelegate_ESA_GetOutputRef(void *f) { g_esa_get_output = f; }
void LantarioSetDelegate_ESA_GetDistributionCount(void *f) { g_esa_get_distribution_count = f; }
void LantarioSetDelegate_ESA_GetDistributionName(void *f) { g_esa_get_distribution_name = f; }
void LantarioSetDelegate_ESA_GetDistributionRef(void *f) { g_esa_get_distribution_ref = f; }
void LantarioSetDelegate_ESA_GetDistributionFormula(void *f) { g_esa_get_distribution_formula = f; }
void LantarioSetDelegate_ESA_GetScenarioString(void *f) { g_esa_get_scenario = f; }
void LantarioSetDelegate_ESA_GetUseStress(void *f) { g_esa_get_use_stress = f; }
void LantarioSetDelegate_ESA_SetUseStress(void *f) { g_esa_set_use_stress = f; }
void LantarioSetDelegate_ESA_GetStressOptions(void *f) { g_esa_get_stress_options = f; }
void LantarioSetDelegate_ESA_SetStressOptions(void *f) { g_esa_set_stress_options = f; }
void LantarioSetDelegate_ESA_SetDefaultStressOptions(void *f) { g_esa_set_default_stress_options = f; }
void LantarioSetDelegate_ESA_StartAnalysis(void *f) { g_esa_start = f; }
void LantarioSetDelegate_ESA_CreateReport(void *f) { g_esa_create_report = f; }
void LantarioSetDelegate_ESA_SetScreenUpdating(void *f) { g_esa_screen = f; }
void LantarioSetDelegate_ESA_SetReportingOptions(void *f) { g_esa_set_reporting_options = f; }
void LantarioSetDelegate_ESA_GetSnapshotPath(void *f) { g_esa_get_snapshot_path = f; }

void LantarioSetDelegate_GetExcelObject(void *fncPtr) { g_get_excel_object = fncPtr; }

/* ---- the selection and the three analyses ---- */
static uint16_t *g_selection;

/* The main window reports each new selection (A1 text with the sheet, e.g. "'Sheet1'!$A$1:$B$4"). */
void CYVATRA_OnSheetSelectionChanged(uint16_t *strSelection)
{
    free(g_selection);
    g_selection = wdup(strSelection);
}

/* The first and last cell of the selection, each as A1 text with the sheet in front. */
static int selection_corners(uint16_t **first, uint16_t **last)
{
    size_t n = wlen(g_selection), bang = 0, colon = 0, i;
    uint16_t *f, *l;
    if (!n) return 0;
    for (i = 0; i < n; i++) {
        if (g_selection[i] == '!') { bang = i + 1; colon = 0; }
        else if (g_selection[i] == ':') colon = i;
    }
    f = malloc((n + 1) * sizeof *f); l = malloc((n + 1) * sizeof *l);
    if (!f || !l) { free(f); free(l); return 0; }
    memcpy(f, g_selection, n * sizeof *f); f[n] = 0;
    memcpy(l, g_selection, n * sizeof *l); l[n] = 0;
    if (colon > bang) {
        f[colon] = 0;                                        /* sheet!A1 */
        memmove(l + bang, l + colon + 1, (n - colon) * sizeof *l);   /* sheet!B4 */
    }
    *first = f; *last = l;
    return 1;
}

#define LIST_CHARS 65536

/* Impact analysis: every numeric constant in the selection is an input (the name the bridge
 * makes up for it, the default vary options), the model's outputs are the outputs; the analysis
 * runs and its tornado report is written; a failed step is written to stderr. */
void ShowImpactAnalysis(void)
{
    uint16_t *cells, *names, *c, *nm;
    int h, n, e;
    if (!g_selection || !g_ia_create || !g_ia_find_inputs || !g_ia_add_input || !g_ia_start || !g_ia_create_report || !g_ia_destroy) return;
    if ((h = ((analysis_create_fn)g_ia_create)()) == 0) return;
    cells = calloc(LIST_CHARS, sizeof *cells);
    names = calloc(LIST_CHARS, sizeof *names);
    if (cells && names && (n = ((ia_find_fn)g_ia_find_inputs)(h, g_selection, cells, LIST_CHARS, names, LIST_CHARS, 0)) > 0) {
        static const uint16_t sheet_name[] = { 'I', 'm', 'p', 'a', 'c', 't', ' ', 'A', 'n', 'a', 'l', 'y', 's', 'i', 's', 0 };
        c = cells; nm = names;
        while (*c) {                                   /* the lists are newline-separated */
            uint16_t *ce = c, *ne = nm;
            while (*ce && *ce != '\n') ce++;
            while (*ne && *ne != '\n') ne++;
            {
                uint16_t cs = *ce, ns = *ne;
                *ce = 0; *ne = 0;
                ((ia_add_input_fn)g_ia_add_input)(h, c, nm, NAN);
                *ce = cs; *ne = ns;
            }
            c = *ce ? ce + 1 : ce;
            nm = *ne ? ne + 1 : ne;
        }
        if (g_ia_screen) ((screen_fn)g_ia_screen)(0);
        if ((e = ((analysis_step_fn)g_ia_start)(h)) != 0)  /* 0: started without error, else an AnalysisStartError */
            fprintf(stderr, "Impact analysis: start failed (error %d)\n", e);
        else if (!((ia_report_fn)g_ia_create_report)(h, sheet_name, 0, 0x000000, 0xFFFFFF, 0xB48246, 0x5050C0))
            fprintf(stderr, "Impact analysis: report failed\n");
        if (g_ia_screen) ((screen_fn)g_ia_screen)(1);
    }
    else if (cells && names) fprintf(stderr, "Impact analysis: no inputs found in the selection\n");
    free(cells); free(names);
    ((analysis_destroy_fn)g_ia_destroy)(h);
}

/* Extreme-scenario (stress) analysis: the distributions in the selection are the inputs, its
 * last cell the output; the analysis runs and its report is written; a failed step is written to
 * stderr. */
void ShowStressAnalysis(void)
{
    uint16_t *first, *last;
    int h, ok;
    if (!g_selection || !g_esa_create || !g_esa_find_inputs || !g_esa_set_output || !g_esa_start || !g_esa_create_report || !g_esa_destroy) return;
    if (!selection_corners(&first, &last)) return;
    if ((h = ((analysis_create_fn)g_esa_create)()) != 0) {
        if (((esa_find_fn)g_esa_find_inputs)(h, g_selection) <= 0)
            fprintf(stderr, "Extreme scenario analysis: no distributions found in the selection\n");
        else if (((esa_set_output_fn)g_esa_set_output)(h, last) != 1)
            fprintf(stderr, "Extreme scenario analysis: the output cell was not accepted\n");
        else {
            if (g_esa_screen) ((screen_fn)g_esa_screen)(0);
            ok = ((analysis_step_fn)g_esa_start)(h) == 1;
            if (g_esa_screen) ((screen_fn)g_esa_screen)(1);
            if (!ok) fprintf(stderr, "Extreme scenario analysis: start failed\n");
            else if (((analysis_step_fn)g_esa_create_report)(h) != 1) fprintf(stderr, "Extreme scenario analysis: report failed\n");
        }
        ((analysis_destroy_fn)g_esa_destroy)(h);
    }
    free(first); free(last);
}

/* Target finder (goal seek): the selection's first cell is the input, its last cell the target;
 * the search runs with the goal seek's own defaults (mean = 0, 100 simulations, 1 % precision)
 * and the best input found is left in the input cell; the outcome is written to stderr. */
void ShowTargetFinder(void)
{
    uint16_t *first, *last;
    int h;
    if (!g_selection || !g_gs_create || !g_gs_set_problem || !g_gs_start || !g_gs_get_solution || !g_gs_apply || !g_gs_destroy) return;
    if (!selection_corners(&first, &last)) return;
    if (wlen(first) != wlen(last) || memcmp(first, last, wlen(first) * sizeof *first)) {
        if ((h = ((analysis_create_fn)g_gs_create)()) != 0) {
            int solved = 0, sims = 0, started;
            double best = NAN, metric = NAN, err = NAN, original = NAN;
            ((gs_set_problem_fn)g_gs_set_problem)(h, last, first, 0, 50, 0.0, 0.0, 0, 0.0, 0, 0.0, 100, 0, 1.0, 1);
            if (g_gs_screen) ((screen_fn)g_gs_screen)(0);
            started = ((analysis_step_fn)g_gs_start)(h);
            ((gs_get_solution_fn)g_gs_get_solution)(h, &solved, &best, &metric, &err, &sims, &original);
            ((gs_apply_fn)g_gs_apply)(h, solved ? best : original);
            if (g_gs_screen) ((screen_fn)g_gs_screen)(1);
            if (!started) fprintf(stderr, "Goal seek: start failed\n");
            else fprintf(stderr, "Goal seek: %s after %d simulations, input %.15g\n", solved ? "solved" : "not solved", sims, solved ? best : original);
            ((analysis_destroy_fn)g_gs_destroy)(h);
        }
    }
    free(first); free(last);
}

/* ==== generated: engine entry points, each a plain refusal ==== */

void *CPPXloper_CreateDbl_LIBCore(double val)
{ return NULL; }
void *CPPXloper_GetXloperPtr(void *pCPPXloper)
{ return NULL; }
void *CPPXloperCreateString_LIBCore(uint16_t *str)
{ return NULL; }
void CPPXloperFree_LIBCore(void *pCPPXloper)
{ }
int CYVATRA_CopyNativeClipboardData_ToFile(char *FolderName, char *pszFileName, int bUseNormalSize)
{ return 0; }
int CYVATRA_DecodeBase64_To_StdVector(uint16_t *data, void *pData)
{ return 0; }
int CYVATRA_DistributionCalculateP(double *p, double *x, int x_count, int DistributionID, uint16_t **Parameters, int ParamsCount, uint16_t *Shift, int BoundModeIsP, uint16_t *BoundMin, uint16_t *BoundMax, int Cumulative)
{ return 0; }
int CYVATRA_DistributionCalculateX(double *x, double p, int DistributionID, uint16_t **Parameters, int ParamsCount, uint16_t *Shift, int BoundModeIsP, uint16_t *BoundMin, uint16_t *BoundMax)
{ return 0; }
int CYVATRA_DistributionPoints(double *x, double *y, int PointsCount, int DistributionID, uint16_t **Parameters, int ParamsCount, uint16_t *Shift, int BoundModeIsP, uint16_t *BoundMin, uint16_t *BoundMax, int Cumulative)
{ return 0; }
int CYVATRA_DistributionStatistics(int DistributionID, uint16_t **Parameters, int ParamsCount, uint16_t *Shift, int BoundModeIsP, uint16_t *BoundMin, uint16_t *BoundMax, double *Mean, double *Median, double *Mode, double *Min, double *Max, double *StDev, double *Variance, double *CofV, double *Skewness, double *Kurtosis, int PercentilesCount, double *PercentilesP, double *PercentilesX)
{ NA_OUT_D(Mean); NA_OUT_D(Median); NA_OUT_D(Mode); NA_OUT_D(Min); NA_OUT_D(Max); NA_OUT_D(StDev); NA_OUT_D(Variance); NA_OUT_D(CofV); NA_OUT_D(Skewness); NA_OUT_D(Kurtosis); return 0; }
int CYVATRA_GetDistributionIds(int Category, int *DistrID, int DistrCount, int OnlySimpleDistributions)
{ return 0; }
int CYVATRA_GetDistributionIndex(uint16_t *DistributionName)
{ return 0; }
int CYVATRA_GetDistributionInfo(int DistributionID, void **pstrName, void **pstrDescription, int *ParamsCount, int *Categories, int *IsSupportedFrom_MainDialog, int *IsDiscrete, double *LeftU, double *RightU)
{ return 0; }
int CYVATRA_GetDistributionName(int DistributionID, void **pstrName)
{ return 0; }
int CYVATRA_GetDistributionParameterInfo(int ParamIndex, void **pstrName, void **pstrDefaultValue)
{ return 0; }
int CYVATRA_GetDistributionsCount(int Category, int OnlySimpleDistributions)
{ return 0; }
void *CYVATRA_GetFormulaViewCaption(void)
{ return NULL; }
void CYVATRA_LantarioFormulaView(uint16_t *strRef)
{ }
void *CYVATRA_MainWindowProc(void *hWnd, int msg, void *wParam, void *lParam)
{ return NULL; }
void *CYVATRA_MakeDistributionFormula(int DistributionID, uint16_t **Parameters, int ParamsCount, uint16_t *Shift, int BoundModeIsP, uint16_t *BoundMin, uint16_t *BoundMax, uint16_t *StaticValue, uint16_t *U, int Verify)
{ return NULL; }
void *CYVATRA_MakeDistributionObjectFormula(int DistributionID, uint16_t **Parameters, int ParamsCount, uint16_t *Shift, int BoundModeIsP, uint16_t *BoundMin, uint16_t *BoundMax, uint16_t *StaticValue, int Verify)
{ return NULL; }
void CYVATRA_SetCPPXloperArrayElement_Double(void *pResult, int pos, double dbval)
{ }
void CYVATRA_SetCPPXloperArrayElement_String(void *pResult, int pos, uint16_t *str)
{ }
void CYVATRA_SetCPPXloperArraySize(void *pResult, int rows, int cols)
{ }
void CYVATRA_SetXloperArrayElement_Double(void *pResult, int pos, double dbval)
{ }
void CYVATRA_SetXloperArrayElement_String(void *pResult, int pos, uint16_t *str)
{ }
void CYVATRA_SetXloperArrayOfDouble(void *pResult, double *data, int rows, int cols)
{ }
void CYVATRA_SetXloperArrayOfStrings(void *pResult, uint16_t **data, int rows, int cols)
{ }
void CYVATRA_SetXloperArraySize(void *pResult, int rows, int cols)
{ }
void CYVATRA_SetXloperBool(void *pResult, unsigned char bVal)
{ }
void CYVATRA_SetXloperInt(void *pResult, int nVal)
{ }
void CYVATRA_SetXloperMissing(void *pResult)
{ }
void CYVATRA_SetXloperNumber(void *pResult, double dbval)
{ }
void CYVATRA_SetXloperText(void *pResult, uint16_t *text)
{ }
void DetachParentWndHandle_LIBCore(void)
{ }
void DlgTSMultiGBM(void)
{ }
void EnableSparklinesByDefault(int bEnable)
{ }
int ExtractDSNFiles_Core(int *bNewFilesAdded)
{ if (bNewFilesAdded) *bNewFilesAdded = 0; return 0; }
void FitStatsCache_AddCommon_LIBCore(uint16_t *strCell, double *stats, uint16_t *strFitObject, uint16_t *strFitObjectFull)
{ }
void FitStatsCache_AddDistribution_LIBCore(uint16_t *strCellRef, double *stats, void **pObject, uint16_t *FncName, double *rc, double *rc_uncertainty, int rc_len, double *data, int data_len)
{ if (pObject) *pObject = 0; }
unsigned char FitStatsCacheGet_LIBCore(uint16_t *strRef, uint16_t *strObject, double *stats, int *ind)
{ if (ind) *ind = 0; return 0; }
void FitStatsCacheRemoveAt_LIBCore(int ind)
{ }
void LantarioAggrDiscreteDialog(void)
{ }
void LantarioCheckForUpdate(void)
{ }
void LantarioDataObjectDlg(void)
{ }
void LantarioModelTool(void)
{ }
void LantarioMRRelatedSoftPelican(void)
{ }
void LantarioMRRelatedSoftTamara(void)
{ }
void LantarioODEDialog(void)
{ }
void LantarioPKPDConverter(void)
{ }
void LantarioPKPDCreate(void)
{ }
void LantarioPKPDLoad(void)
{ }
void LantarioRemoveOutput(void)
{ }
void LantarioShowAddOutput(void)
{ }
void LantarioShowMRELearning(void)
{ }
void LantarioShowMRPapers(void)
{ }
void LantarioShowMRSupport(void)
{ }
void LantarioShowMRVideos(void)
{ }
void MRChangeUILang_Eng(void)
{ }
void MRChangeUILang_French(void)
{ }
void MRChangeUILang_Rus(void)
{ }
void *MRFindInHelp12(void *pxSearch, void *pxSeed)
{ return NULL; }
unsigned char MRHighlight_GetStyle(int cat, unsigned int *bg, unsigned int *fg, int *bold, int *enabled)
{ if (bg) *bg = 0; if (fg) *fg = 0; if (bold) *bold = 0; if (enabled) *enabled = 0; return 0; }
unsigned char MRHighlight_SetStyle(int cat, unsigned int bg, unsigned int fg, int bold, int enabled)
{ return 0; }
void MRHighlightSettings(void)
{ }
void MRImpact_AnalysisProgress(int done, int total, uint16_t *caption)
{ }
void MRImpact_ReportProgress(int stageNumber, int totalStages, uint16_t *stageName)
{ }
void MRLIBGUI_CloseCPDlg(void)
{ }
int MRLIBGUI_CPDlg_Init(int nSimulations, int nSamples, int nFlags)
{ return 0; }
void MRLIBGUI_CPDlg_SetSamplesCounter(int nSample)
{ }
void MRLIBGUI_CPDlg_SetSimulationsCounter(int nSimulation)
{ }
void MRLIBGUI_CPDlg_SetStatusText(uint16_t *strText)
{ }
void MRLIBGUI_CPDlg_SwitchToProgressView(void)
{ }
void MRStress_ReportProgress(int stageNumber, int totalStages, uint16_t *stageName)
{ }
void RV_SetChartOptionFile(char *ChartOptionsFile)
{ }
void RV_SetEmbeddedReportsOptionsFile(char *EmbeddedReportsOptionsFile)
{ }
void SetParentWndHandle_LIBCore(void *hWnd)
{ }
void SetRangeSelectorResultOn_LIBCore(unsigned char IsCanceled, uint16_t *strRef)
{ }
void ShowAboutDlg(void)
{ }
void ShowAggregateDlg(void)
{ }
void ShowAggregateMCDlg(void)
{ }
void ShowAggregateMultiMCDlg(void)
{ }
void ShowAllDistributions(void)
{ }
void ShowBivariateCorr(void)
{ }
void ShowBivariateFitDlg(void)
{ }
void ShowCombined(void)
{ }
void ShowCorrelation(void)
{ }
void ShowCorrmatrix(void)
{ }
void ShowDADlg(void)
{ }
void ShowDeduct(void)
{ }
void ShowDepletionDlg(void)
{ }
void ShowDePrilDlg(void)
{ }
void ShowDistributionFitDlg(void)
{ }
void ShowEmpiricalCopulaDlg(void)
{ }
void ShowExampleModels(void)
{ }
void ShowExpertDlg(void)
{ }
void ShowExtremeVals(void)
{ }
void ShowFFTDlg(void)
{ }
void ShowFind(void)
{ }
void ShowFuncsDlg(void)
{ }
void ShowFuncsDlgCumul(void)
{ }
void ShowFuncsXDlg(void)
{ }
void ShowHelp(void)
{ }
void ShowIntegrate(void)
{ }
void ShowInterpolate(void)
{ }
void ShowLibraryDlg(void)
{ }
void ShowMultiFFTDlg(void)
{ }
void ShowMultivariateCorr(void)
{ }
void ShowMultivariateFitDlg(void)
{ }
void ShowMultivariateTimeSeriesFit(void)
{ }
void ShowOgive(void)
{ }
void ShowPortfolioDlg(void)
{ }
void ShowRiskEventDlg(void)
{ }
void ShowRuinDlg(void)
{ }
void ShowSpliceDlg(void)
{ }
void ShowStopSum(void)
{ }
void ShowSumProduct(void)
{ }
void ShowTimeSeriesFit(void)
{ }
void ShowTimeSeriesGBM(void)
{ }
void ShowTimeSMEDlg(void)
{ }
void SupportGetLicense(void)
{ }
void SupportNeedConsultancy(void)
{ }
void SupportReportBug(void)
{ }
