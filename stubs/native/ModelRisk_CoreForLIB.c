/*
 * Stand-in for ModelRisk_CoreForLIB.dll, the program's native statistical engine, which can't be
 * had. Built by native.targets into libModelRisk_CoreForLIB.so (Mono maps the DllImport name
 * X.dll to libX.so). It exports every entry point the C# DllImports name from this library:
 *  - the general helpers do their real work: number/string conversion, the CArray / CStringArray
 *    containers, the embedded-report ranges, library strings, base64 to and from files, the
 *    folder getters and setters (folders under the temp directory unless the program sets its
 *    own), the fixed-twister
 *    setting shared with ModelRisk_StandAlone (native_common.h holds the helpers both export);
 *  - the licence call always refuses;
 *  - every statistical-engine entry point (sampling, probabilities, fitting, copulas, time
 *    series, aggregates, the RV_* simulation model, SID files, function descriptions) is a plain
 *    refusal: 0 / NULL / NaN, and the message "native engine not available" in its error buffer.
 *    Those bodies are generated below the marker.
 */
#include "native_common.h"
#include <dlfcn.h>

/* ---- number to text ---- */

/* dbval as UTF-16LE text without trailing zeros, at most max_result_len characters; the length
 * written goes to StrLen in bytes (the C# decodes that many bytes). */
void ClStrFromDouble_LIBCore(unsigned char *s, int max_result_len, double dbval, int Prec, int *StrLen)
{
    char buf[64];
    if (StrLen) *StrLen = 0;
    if (!s || max_result_len <= 0) return;
    if (!format_number(buf, sizeof buf, dbval, Prec)) strcpy(buf, isnan(dbval) ? "NaN" : dbval > 0 ? "INF" : "-INF");
    if (StrLen) *StrLen = put_utf16_bytes(s, max_result_len, buf);
}

/* ---- the last engine error ---- */
int RV_GetSimErrorString_ToBuffer(uint16_t *buffer, int max_len)
{
    NA_ERRW(buffer, max_len);
    return buffer && max_len > 0 ? (int)wlen(buffer) : 0;
}

void RV_GetSimErrorString(unsigned long long *ErrorStringPtr)
{
    if (ErrorStringPtr) *ErrorStringPtr = (unsigned long long)(uintptr_t)na_wstr();
}

/* ---- model variables ----
 * Without a simulation model (ModelPtr 0: the impact analysis recalculates the workbook with no
 * model, LantarioInput/LantarioOutput register their cells, ImpactAnalysis.ReadOutputsFromModel
 * then falls back to the captured references) there is nothing to add to and the cell counts as
 * registered. A model the engine would own is refused like the rest of the engine. */
int RV_AddModelVariable_ExcelStyleW(unsigned long long ModelPtr, int bInput, uint16_t *csRef, uint16_t *name, uint16_t *units, uint16_t *range_name, int position_in_range, long long PosInSheet, uint16_t *cswCellFormat)
{
    (void)bInput; (void)csRef; (void)name; (void)units; (void)range_name; (void)position_in_range; (void)PosInSheet; (void)cswCellFormat;
    return ModelPtr == 0;
}

/* ---- CArray of doubles, CStringW / CStringA arrays ---- */
typedef struct { int size; double *data; } mr_double_carray;
typedef struct { int size; void **data; int wide; } mr_string_carray;

void *CYVATRA_Create_Double_CArray(void) { return calloc(1, sizeof(mr_double_carray)); }

void CYVATRA_Delete_Double_CArray(void *arr)
{
    mr_double_carray *a = arr;
    if (!a) return;
    free(a->data);
    free(a);
}

static void *string_carray(int wide)
{
    mr_string_carray *a = calloc(1, sizeof *a);
    if (a) a->wide = wide;
    return a;
}

void *CYVATRA_Create_CStringW_CArray(void) { return string_carray(1); }
void *CYVATRA_Create_CStringA_CArray(void) { return string_carray(0); }

static void string_carray_delete(void *arr)
{
    mr_string_carray *a = arr;
    int i;
    if (!a) return;
    for (i = 0; i < a->size; i++) free(a->data[i]);
    free(a->data);
    free(a);
}

void CYVATRA_Delete_CStringW_CArray(void *arr) { string_carray_delete(arr); }
void CYVATRA_Delete_CStringA_CArray(void *arr) { string_carray_delete(arr); }

static int double_carray_grow(mr_double_carray *a, int size)
{
    double *n;
    int i;
    if (size <= a->size) return 1;
    if (!(n = realloc(a->data, (size_t)size * sizeof *n))) return 0;
    for (i = a->size; i < size; i++) n[i] = 0;
    a->data = n; a->size = size;
    return 1;
}

static int string_carray_grow(mr_string_carray *a, int size)
{
    void **n;
    int i;
    if (size <= a->size) return 1;
    if (!(n = realloc(a->data, (size_t)size * sizeof *n))) return 0;
    for (i = a->size; i < size; i++) n[i] = NULL;
    a->data = n; a->size = size;
    return 1;
}

/* 1 and the element, or 0 when the index is out of range. */
int CYVATRA_GetDoubleFrom_CArray(void *arr, int IndexOfElement, double *Result)
{
    mr_double_carray *a = arr;
    if (!a || IndexOfElement < 0 || IndexOfElement >= a->size) return 0;
    if (Result) *Result = a->data[IndexOfElement];
    return 1;
}

/* The text stays owned by the array. */
static void *string_carray_get(void *arr, int i, int *StringLength)
{
    mr_string_carray *a = arr;
    if (StringLength) *StringLength = 0;
    if (!a || i < 0 || i >= a->size || !a->data[i]) return NULL;
    if (StringLength) *StringLength = a->wide ? (int)wlen(a->data[i]) : (int)strlen(a->data[i]);
    return a->data[i];
}

void *CYVATRA_GetStringPtrFrom_CStringW_CArray(void *arr, int IndexOfElement, int *StringLength) { return string_carray_get(arr, IndexOfElement, StringLength); }
void *CYVATRA_GetStringPtrFrom_CStringA_CArray(void *arr, int IndexOfElement, int *StringLength) { return string_carray_get(arr, IndexOfElement, StringLength); }

void CYVATRA_SetDoubleTo_CArray(void *arr, int IndexOfElement, double val)
{
    mr_double_carray *a = arr;
    if (a && IndexOfElement >= 0 && double_carray_grow(a, IndexOfElement + 1)) a->data[IndexOfElement] = val;
}

static void string_carray_set(void *arr, int i, void *copy)
{
    mr_string_carray *a = arr;
    if (!a || i < 0 || !string_carray_grow(a, i + 1)) { free(copy); return; }
    free(a->data[i]);
    a->data[i] = copy;
}

void CYVATRA_SetStringTo_CStringW_CArray(void *arr, int IndexOfElement, uint16_t *str) { string_carray_set(arr, IndexOfElement, wdup(str)); }
void CYVATRA_SetStringTo_CStringA_CArray(void *arr, int IndexOfElement, char *str) { string_carray_set(arr, IndexOfElement, strdup(str ? str : "")); }

void CYVATRA_AddtDoubleTo_CArray(void *arr, double val)
{
    mr_double_carray *a = arr;
    if (a) CYVATRA_SetDoubleTo_CArray(a, a->size, val);
}

void CYVATRA_AddStringTo_CStringW_CArray(void *arr, uint16_t *str)
{
    mr_string_carray *a = arr;
    if (a) CYVATRA_SetStringTo_CStringW_CArray(a, a->size, str);
}

void CYVATRA_AddStringTo_CStringA_CArray(void *arr, char *str)
{
    mr_string_carray *a = arr;
    if (a) CYVATRA_SetStringTo_CStringA_CArray(a, a->size, str);
}

int CYVATRA_Double_CArray_GetSize(void *arr)
{
    mr_double_carray *a = arr;
    return a ? a->size : 0;
}

int CYVATRA_Double_CStringW_GetSize(void *arr)
{
    mr_string_carray *a = arr;
    return a ? a->size : 0;
}

int CYVATRA_Double_CStringA_GetSize(void *arr) { return CYVATRA_Double_CStringW_GetSize(arr); }

/* ---- base64 ---- */
int CYVATRA_DecodeBase64_To_File_W(uint16_t *data, uint16_t *OutputFileName) { return decode_to_named_file(data, OutputFileName); }

/* ---- folders: each setter keeps the folder (creating it) and hands back the kept text ---- */
static uint16_t *g_app_data_folder, *g_user_docs_folder, *g_dsn_folder, *g_temp_dsn_folder,
    *g_library_folder, *g_sid_library_folder, *g_profiles_folder;

static void *keep_folder(uint16_t **slot, const uint16_t *Folder)
{
    char *p;
    if (!Folder || !*Folder) return *slot;
    free(*slot);
    *slot = wdup(Folder);
    if ((p = wtoutf8(Folder)) != NULL) { mkdir(p, 0777); free(p); }
    return *slot;
}

void *CYVATRA_SetAppDataFolder(uint16_t *Folder) { return keep_folder(&g_app_data_folder, Folder); }
void *CYVATRA_SetSimulationFolder(uint16_t *Folder) { return keep_folder(&g_sim_folder, Folder); }
void *CYVATRA_SetFolder_UserDocs(uint16_t *Folder) { return keep_folder(&g_user_docs_folder, Folder); }
int CYVATRA_SetFileDNSFolder(uint16_t *strDNSFolder) { return keep_folder(&g_dsn_folder, strDNSFolder) != NULL; }
int CYVATRA_SetFolder_TemporarySimulations(uint16_t *strNewFolder) { return keep_folder(&g_sim_folder, strNewFolder) != NULL; }
int CYVATRA_SetFolder_TemporaryDSNFiles(uint16_t *strNewFolder) { return keep_folder(&g_temp_dsn_folder, strNewFolder) != NULL; }
int CYVATRA_SetFolder_Library(uint16_t *strNewFolder) { return keep_folder(&g_library_folder, strNewFolder) != NULL; }
void SIDLibrary_SetLibraryFolder(uint16_t *Folder) { keep_folder(&g_sid_library_folder, Folder); }
void MRVarsSetDefaultProfilesFolder(uint16_t *Location) { keep_folder(&g_profiles_folder, Location); }

/* A folder under the temp directory unless one was set: a library string (the caller frees it). */
static int folder_string(unsigned long long *out, uint16_t *set, const char *sub)
{
    char path[4096];
    if (!out) return 0;
    if (set) { *out = (unsigned long long)(uintptr_t)wdup(set); return *out != 0; }
    snprintf(path, sizeof path, "%s/CyvaTra", temp_dir());
    mkdir(path, 0777);
    snprintf(path, sizeof path, "%s/CyvaTra/%s", temp_dir(), sub);
    mkdir(path, 0777);
    *out = (unsigned long long)(uintptr_t)wfroma(path);
    return *out != 0;
}

int SIDLibrary_GetLibraryFolder(unsigned long long *LibraryFolderPtr) { return folder_string(LibraryFolderPtr, g_sid_library_folder, "SIDLibrary"); }
int SIDLibrary_GetSIDsFolder(unsigned long long *SIDsFolderPtr) { return folder_string(SIDsFolderPtr, NULL, "SIDs"); }

/* ---- the fixed twister, set through ModelRisk_StandAlone (SetFixedTwister) ---- */

/* ModelRisk_StandAlone's stand-in, when the program has loaded it from beside this library. */
static void *standalone_symbol(const char *name)
{
    Dl_info info;
    char path[4096], *slash;
    void *lib;
    if (!dladdr((void *)standalone_symbol, &info) || !info.dli_fname) return NULL;
    snprintf(path, sizeof path, "%s", info.dli_fname);
    if ((slash = strrchr(path, '/')) == NULL) return NULL;
    snprintf(slash + 1, sizeof path - (size_t)(slash + 1 - path), "libModelRisk_StandAlone.so");
    if ((lib = dlopen(path, RTLD_LAZY | RTLD_NOLOAD)) == NULL) return NULL;
    return dlsym(lib, name);
}

/* Nonzero when the fixed seed is chosen (static values of distributions are then allowed). */
int CyvaTra_GetAllowFixedTwister(void)
{
    static int (*get)(void);
    if (!get) get = (int (*)(void))standalone_symbol("CYVATRA_StandIn_GetFixedTwister");
    return get ? get() : 0;
}

/* ---- the embedded-report ranges (Form_ReportRanges_Manage): (name, reference) pairs, saved as
 * UTF-16LE text, one range a line: name TAB reference ---- */
typedef struct { uint16_t *name, *ref; } stat_range;
typedef struct { int size; stat_range *data; } stat_ranges;

void *CYVATRA_CreateStatisticsRangesArray(void) { return calloc(1, sizeof(stat_ranges)); }

int CYVATRA_ReadStatisticsRangesCount(void *StatisticsRanges)
{
    stat_ranges *a = StatisticsRanges;
    return a ? a->size : 0;
}

unsigned char CYVATRA_AddStatisticsRange(void *StatisticsRanges, uint16_t *Name, uint16_t *Ref)
{
    stat_ranges *a = StatisticsRanges;
    stat_range *d;
    if (!a || (d = realloc(a->data, (a->size + 1) * sizeof *d)) == NULL) return 0;
    a->data = d;
    d[a->size].name = wdup(Name);
    d[a->size++].ref = wdup(Ref);
    return 1;
}

unsigned char CYVATRA_DeleteStatisticsRange(void *StatisticsRanges, int Index)
{
    stat_ranges *a = StatisticsRanges;
    if (!a || Index < 0 || Index >= a->size) return 0;
    free(a->data[Index].name);
    free(a->data[Index].ref);
    memmove(a->data + Index, a->data + Index + 1, (size_t)(a->size - Index - 1) * sizeof *a->data);
    a->size--;
    return 1;
}

void CYVATRA_DeleteStatisticsRangesArray(void *StatisticsRanges)
{
    stat_ranges *a = StatisticsRanges;
    if (!a) return;
    while (CYVATRA_DeleteStatisticsRange(a, a->size - 1)) ;
    free(a->data);
    free(a);
}

/* Copies: the C# reads each through CMRString.IntPtrToString, which frees it. */
unsigned char CYVATRA_ReadStatisticsRangeOptions(void *StatisticsRanges, int Index, void **ptrName, void **ptrRef)
{
    stat_ranges *a = StatisticsRanges;
    if (!a || Index < 0 || Index >= a->size || !ptrName || !ptrRef) return 0;
    *ptrName = wdup(a->data[Index].name);
    *ptrRef = wdup(a->data[Index].ref);
    return 1;
}

unsigned char CYVATRA_SaveStatisticsRangesArray_To_File(void *StatisticsRanges, uint16_t *FilePath)
{
    static const uint16_t tab = '\t', nl = '\n';
    stat_ranges *a = StatisticsRanges;
    FILE *f = a ? fopen_w(FilePath, "wb") : NULL;
    int i, ok;
    if (!f) return 0;
    for (i = 0; i < a->size; i++) {
        fwrite(a->data[i].name, sizeof tab, wlen(a->data[i].name), f);
        fwrite(&tab, sizeof tab, 1, f);
        fwrite(a->data[i].ref, sizeof tab, wlen(a->data[i].ref), f);
        fwrite(&nl, sizeof nl, 1, f);
    }
    ok = !ferror(f);
    return fclose(f) == 0 && ok;
}

/* Replaces the array's ranges with the file's; a line without a TAB is skipped. */
unsigned char CYVATRA_ReadStatisticsRangesArray_From_File(void *StatisticsRanges, uint16_t *FilePath)
{
    stat_ranges *a = StatisticsRanges;
    FILE *f = a ? fopen_w(FilePath, "rb") : NULL;
    uint16_t *buf = NULL, *line, *end, *tab;
    long n = 0;
    if (f && fseek(f, 0, SEEK_END) == 0 && (n = ftell(f) / 2) >= 0 && fseek(f, 0, SEEK_SET) == 0
        && (buf = malloc((size_t)(n + 1) * sizeof *buf)) != NULL && fread(buf, sizeof *buf, (size_t)n, f) != (size_t)n) {
        free(buf);
        buf = NULL;
    }
    if (f) fclose(f);
    if (!buf) return 0;
    while (CYVATRA_DeleteStatisticsRange(a, a->size - 1)) ;
    for (line = buf; line < buf + n; line = end + 1) {
        for (end = line; end < buf + n && *end != '\n'; end++) ;
        *end = 0;
        for (tab = line; *tab && *tab != '\t'; tab++) ;
        if (!*tab) continue;
        *tab = 0;
        CYVATRA_AddStatisticsRange(a, line, tab + 1);
    }
    free(buf);
    return 1;
}

/* ==== generated: engine entry points, each a plain refusal ==== */

void AddPrecisionFuncInfo_LIBCore(uint16_t *strFncRef, int nFuncType, int idSimul)
{ }
void AddStopFuncInfo_LIBCore(uint16_t *strFncRef, uint16_t *strFormula, uint16_t *Name)
{ }
void calc_last_P1P2(int hist_p1, int hist_p2, int count_s1, int count_s2, int data_length, int *p1, int *p2)
{ if (p1) *p1 = 0; if (p2) *p2 = 0; }
void Calc_Raw_Moments_LIBCore(double *moments, double *stats)
{ }
void ClearCustomRandGenerators(void)
{ }
int ConvertDistribToObject_LIBCore(uint16_t *strFormula, void **ptrConvertedFormula)
{ if (ptrConvertedFormula) *ptrConvertedFormula = 0; return 0; }
unsigned char CopulaBiFit_CalcParamsAndStatistics(int CopulaId, double *Param1, double *Param2, double *statistics, double *data, int data_len, int rows, int cols, int DataInRows)
{ NA_OUT_D(Param1); NA_OUT_D(Param2); return 0; }
unsigned char CopulaMultiFit_CalcParamsAndStatistics(int CopulaType, double *Param, double *matrix, int matrix_len, double *statistics, double *data, int data_len, int rows, int cols, int DataInRows)
{ NA_OUT_D(Param); return 0; }
unsigned char CumulDArrayU_Core(double *rc, int rc_len, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, double *U, int pArrayU_count, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
int CYVATRA_CopyNativeClipboardData_ToFile(uint16_t *FolderName, uint16_t *pszFileName, int bUseNormalSize)
{ return 0; }
int CYVATRA_DecodeBase64_To_StdVector(uint16_t *data, void *pData)
{ return 0; }
void *CYVATRA_GetFunctionDescriptionCache(void)
{ return NULL; }
void *CYVATRA_GetFunctionParamDescription_FromCache(int Param)
{ return NULL; }
void *CYVATRA_GetFunctionParamName_FromCache(int Param)
{ return NULL; }
int CYVATRA_GetFunctionParamNameCount_FromCache(void)
{ return 0; }
void *CYVATRA_GetFunctionParamsDescriptionsCache(void)
{ return NULL; }
void *CYVATRA_GetFunctionParamsNamesCache(void)
{ return NULL; }
int CYVATRA_GetLantarioFnc_Description_ID(uint16_t *FName)
{ return 0; }
int CyvaTra_GetListDSNFiles(void *ptrListFileNames, void *ptrListFileData)
{ return 0; }
int CYVATRA_InitDefaultRandGeneratorBySID(unsigned int s)
{ return 0; }
void CYVATRA_PrepareLantarioFnc_Description_ByID(int idFnc)
{ }
int CyvaTra_SaveListDSNFilesToWorkbook(void *ptrListFileNames, void *ptrListFileData)
{ return 0; }
int EndSample_UsingStopControl(unsigned long long ModelPtr)
{ return 0; }
int ExtractDSNFiles_Core(int *bNewFilesAdded)
{ if (bNewFilesAdded) *bNewFilesAdded = 0; return 0; }
int FlushLastPFD_Iteration(int bClosePFD_File)
{ return 0; }
unsigned char GetAllowSimStop_LIBCore(void)
{ return 0; }
double GetRand(long long idGenerator)
{ return NAN; }
void InitCustomRandGenerators(unsigned int nCount)
{ }
void InitDefaultRandGeneratorBySID(unsigned int s)
{ }
unsigned char LantarioAggregateDeduct_LIBCore(double *rc, int N, uint16_t *Distribution, double Deductible, double MaxLimit, double TimeOut, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateDePril_Core(double *rc, double *prob, double *n, long long J, long long M, double Base, int *pK, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateDePrilArray_Core(double *rc, int rc_len, double *prob, double *n, long long J, long long M, double Base, int *pK, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateDePrilProb10_Core(double *rc, double *x, int x_count, double *prob, double *n, long long J, long long M, double Base, int *pK, int *pCumulative, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateDePrilProb_Core(double *rc, double *x, int x_count, double *prob, double *n, long long J, long long M, double Base, int *pK, int *pCumulative, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateDiscrete_LIBCore(double *rc, int rc_len, uint16_t *lpstrFrequency, double *XArray, double *PArray, int data_length, double *pStep, double *pMaxP, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateDiscreteProb_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrFrequency, double *XArray, double *PArray, int data_length, double *pStep, double *pMaxP, int *pCumulative, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateFFT_Array_LIBCore(double *rc, int rc_len, uint16_t *lpstrFrequency, uint16_t *lpstrSeverity, int *Density, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateFFT_LIBCore(double *rc, uint16_t *lpstrFrequency, uint16_t *lpstrSeverity, int *Density, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateFFTProb_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrFrequency, uint16_t *lpstrSeverity, int *Density, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
int LantarioAggregateMCEx_DLL(double *rc, int rc_len, uint16_t *lpstrFrequency, double dbFrequencyValue, uint16_t *lpstrSeverity, double MinLimit, double MaxLimit, double SeverityShift, int TimeOut, int idTwister, void *ContextPtr)
{ return 0; }
unsigned char LantarioAggregateMoments_LIBCore(uint16_t *FrequencyDist, int bIsValueFrequency, double dbValueFrequency, uint16_t *SeverityDist, int Iterative, double *Mean, double *Variance, double *Skewness, double *Kurtosis, int nFlags, int TimeOut, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(Mean); NA_OUT_D(Variance); NA_OUT_D(Skewness); NA_OUT_D(Kurtosis); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioAggregateMultiFFT_Array_LIBCore(double *rc, int rc_len, uint16_t **lpstrFrequencyArray, uint16_t **lpstrSeverityArray, int PairsCount, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateMultiFFT_LIBCore(double *rc, uint16_t **lpstrFrequencyArray, uint16_t **lpstrSeverityArray, int PairsCount, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateMultiFFTProb_LIBCore(double *rc, double *x, int x_count, uint16_t **lpstrFrequencyArray, uint16_t **lpstrSeverityArray, int PairsCount, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateMultiMC_LIBCore(double *rc, int rc_len, uint16_t **lpstrFrequencyArray, uint16_t **lpstrSeverityArray, int PairsCount, double *CorrMatrix, double *pTimeOut, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateMultiMoments_LIBCore(double *Mean, double *Variance, double *Skewness, double *Kurtosis, uint16_t **lpstrFrequencyArray, uint16_t **lpstrSeverityArray, int PairsCount, double *CorrMatrix, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(Mean); NA_OUT_D(Variance); NA_OUT_D(Skewness); NA_OUT_D(Kurtosis); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregatePanjer_Array_LIBCore(double *rc, int rc_len, uint16_t *lpstrFrequency, uint16_t *lpstrSeverity, int *pR, double *pP, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregatePanjer_LIBCore(double *rc, uint16_t *lpstrFrequency, uint16_t *lpstrSeverity, int *pR, double *pP, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregatePanjerProb_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrFrequency, uint16_t *lpstrSeverity, int *pR, double *pP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateProduct_Array_LIBCore(double *rc, int rc_len, uint16_t *lpstrFrequency, uint16_t *lpstrExposure, uint16_t *lpstrLossFraction, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateProduct_LIBCore(double *rc, uint16_t *lpstrFrequency, uint16_t *lpstrExposure, uint16_t *lpstrLossFraction, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateProductProb10_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrFrequency, uint16_t *lpstrExposure, uint16_t *lpstrLossFraction, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateProductProb_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrFrequency, uint16_t *lpstrExposure, uint16_t *lpstrLossFraction, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioAggregateTranche_LIBCore(double *rc, int tranhes_count, uint16_t *Frequency, int bConstFrequency, double dbConstFrequency, uint16_t *Severity, int bConstSverity, double dbConstSeverity, double *mins, double *maxs, double TimeOutParam, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioBernoulli_Core(double *rc, double p, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBernoulliArray_Core(double *rc, int rc_len, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBernoulliFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBernoulliFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBernoulliProb10_Core(double *rc, double *x, int x_count, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBernoulliProb_Core(double *rc, double *x, int x_count, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBeta4_Core(double *rc, double alpha, double beta, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBeta4Array_Core(double *rc, int rc_len, double alpha, double beta, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBeta4Fit_Core(int idTwister, double *rc, double *data, int data_len, double Min, double Max, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBeta4FitP_Core(double *rc, int rc_len, double *data, int data_len, double Min, double Max, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBeta4Prob10_Core(double *rc, double *x, int x_count, double alpha, double beta, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBeta4Prob_Core(double *rc, double *x, int x_count, double alpha, double beta, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBeta_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaBinomial_Core(double *rc, double n, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaBinomialArray_Core(double *rc, int rc_len, double n, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaBinomialFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, double N, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaBinomialFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, double N, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaBinomialProb10_Core(double *rc, double *x, int x_count, double n, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaBinomialProb_Core(double *rc, double *x, int x_count, double n, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaGeometric_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaGeometricArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaGeometricFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaGeometricFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaGeometricProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaGeometricProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaNegBin_Core(double *rc, double s, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaNegBinArray_Core(double *rc, int rc_len, double s, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaNegBinFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, double S, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaNegBinFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, double s, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaNegBinProb10_Core(double *rc, double *x, int x_count, double s, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaNegBinProb_Core(double *rc, double *x, int x_count, double s, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaSubj_Core(double *rc, double mode, double mean, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaSubjArray_Core(double *rc, int rc_len, double mode, double mean, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaSubjFit_Core(int idTwister, double *rc, double *data, int data_len, double Min, double Max, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaSubjFitP_Core(double *rc, int rc_len, double *data, int data_len, double Min, double Max, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBetaSubjProb10_Core(double *rc, double *x, int x_count, double mode, double mean, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBetaSubjProb_Core(double *rc, double *x, int x_count, double mode, double mean, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBinomial_Core(double *rc, double n, double p, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBinomialArray_Core(double *rc, int rc_len, double n, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBinomialFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBinomialFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBinomialP_Core(double *rc, double s, double n, int process_exists, double *U, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBinomialProb10_Core(double *rc, double *x, int x_count, double n, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBinomialProb_Core(double *rc, double *x, int x_count, double n, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBMA_LIBCore(double *weights, int Fit_objects_number, uint16_t **FitObjectsList, uint16_t **FitObjectsListFormula, uint16_t **FitObjectsListAdress, double *Priors, uint16_t *BMACurrentSheet, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioBradford_Core(double *rc, double theta, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBradfordArray_Core(double *rc, int rc_len, double theta, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBradfordFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBradfordFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBradfordProb10_Core(double *rc, double *x, int x_count, double theta, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBradfordProb_Core(double *rc, double *x, int x_count, double theta, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBurntFingerPoisson_Core(double *rc, double Lambda1, double Lambda2, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBurntFingerPoissonArray_Core(double *rc, int rc_len, double Lambda1, double Lambda2, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBurntFingerPoissonFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBurntFingerPoissonFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBurntFingerPoissonProb10_Core(double *rc, double *x, int x_count, double Lambda1, double Lambda2, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBurntFingerPoissonProb_Core(double *rc, double *x, int x_count, double Lambda1, double Lambda2, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBurr_Core(double *rc, double a, double b, double c, double d, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBurrArray_Core(double *rc, int rc_len, double a, double b, double c, double d, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBurrFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBurrFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioBurrProb10_Core(double *rc, double *x, int x_count, double a, double b, double c, double d, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioBurrProb_Core(double *rc, double *x, int x_count, double a, double b, double c, double d, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCalibrate_LIBCore(double *rc, char *Distr, double *data, int data_length, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCauchy_Core(double *rc, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCauchyArray_Core(double *rc, int rc_len, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCauchyFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioCauchyFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioCauchyProb10_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCauchyProb_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioChi_Core(double *rc, double alpha, double beta, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioChiArray_Core(double *rc, int rc_len, double alpha, double beta, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioChiFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioChiFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioChiProb10_Core(double *rc, double *x, int x_count, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioChiProb_Core(double *rc, double *x, int x_count, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioChiSq_Core(double *rc, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioChiSqArray_Core(double *rc, int rc_len, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioChiSqFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioChiSqFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioChiSqProb10_Core(double *rc, double *x, int x_count, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioChiSqProb_Core(double *rc, double *x, int x_count, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCholesky_Core(double *rc, double *Matrix, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCLTSum_Core(double *rc, double N, double mu, double sigma, double *U, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCombined_Array_LIBCore(double *rc, int rc_len, uint16_t **lpstrDistributionArray, double *Weights, int DistributionsCount, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCombined_LIBCore(double *rc, uint16_t **lpstrDistributionArray, double *Weights, int DistributionsCount, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCombinedProb_LIBCore(double *rc, double *x, int x_count, uint16_t **lpstrDistributionArray, double *Weights, int DistributionsCount, int *pCumulative, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaBiClayton_Core(double *rc, int rc_len, double alpha, int Direction, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaBiClaytonFitP_Core(double *rc, int *Direction, double *data, int PairsCount, int uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); if (Direction) *Direction = 0; NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaBiFrank_Core(double *rc, int rc_len, double alpha, int Direction, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaBiFrankFitP_Core(double *rc, int *Direction, double *data, int PairsCount, int uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); if (Direction) *Direction = 0; NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaBiGumbel_Core(double *rc, int rc_len, double alpha, int Direction, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaBiGumbelFitP_Core(double *rc, int *Direction, double *data, int PairsCount, int uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); if (Direction) *Direction = 0; NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaBiNormal_Core(double *rc, int rc_len, double Covariance, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaBiNormalFitP_Core(double *rc, double *data, int PairsCount, int uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaBiT_Core(double *rc, int rc_len, double nu, double Covariance, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaBiTFitP_Core(double *Nu, double *Covariance, double *data, int PairsCount, int uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(Nu); NA_OUT_D(Covariance); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaBMA_LIBCore(double *weights, int Fit_objects_number, uint16_t **FitObjectsList, uint16_t **FitObjectsListFormula, uint16_t **FitObjectsListAdress, double *Priors, uint16_t *BMACurrentSheet, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaDataEx_Core(uint16_t *strRef, double *rc, long long rc_len, double *data, int rows, int cols, int Data_In_Rows, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaDataSeries_Core(double *rc, int rc_len, double *data, int data_len, int Uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaMultiClayton_Core(double *rc, int rc_len, double alpha, int samples, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaMultiClaytonFitP_Core(double *alpha, double *data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(alpha); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaMultiFrank_Core(double *rc, int rc_len, double alpha, int samples, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaMultiFrankFitP_Core(double *alpha, double *data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(alpha); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaMultiGumbel_Core(double *rc, int rc_len, double alpha, int samples, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaMultiGumbelFitP_Core(double *alpha, double *data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(alpha); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaMultiNormal_Core(double *rc, int rc_len, double *covariance, int matrix_size, int samples, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaMultiNormal_LIBCore(double *rc, int rc_len, uint16_t *strFncRef, int OutRows, int OutCols, double *covariance, int matrix_size, int samples, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaMultiNormalFitP_Core(double *rc, int rc_len, double *data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaMultiT_Core(double *rc, int rc_len, double nu, double *covariance, int matrix_size, int samples, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCopulaMultiTFitP_Core(double *Nu, double *rc, int rc_len, double *data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(Nu); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaSimulate_for_BMA_LIBCore(double *rc, int rc_len, uint16_t *Expression, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCopulaSimulate_LIBCore(double *rc, int rc_len, uint16_t *lpstrDistribution, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCorrMatrix_Core(double *rc, long long rc_len, double *Data, int rows, int cols, int Data_in_Rows, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCorrMatrixU_Core(double *rc, long long rc_len, double *Data, int rows, int cols, int Data_in_Rows, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCorrToCov_Core(double *CovMatrix, int rc_len, double *CorrMatrix, double *VarArray, int matrix_size, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCovToCorr_Core(double *CorrMatrix, int rc_len, double *CovMatrix, int matrix_size, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCumulA_Core(double *rc, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCumulAArray_Core(double *rc, int rc_len, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCumulAProb10_Core(double *rc, double *x, int x_count, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCumulAProb_Core(double *rc, double *x, int x_count, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCumulD_Core(double *rc, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCumulDArray_Core(double *rc, int rc_len, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCumulDProb10_Core(double *rc, double *x, int x_count, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCumulDProb_Core(double *rc, double *x, int x_count, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
int LantarioCurrentSample_LIBCore(void)
{ return 0; }
int LantarioCurrentSim_LIBCore(void)
{ return 0; }
unsigned char LantarioCVARp_Core(double *rc, double *data, int data_len, double p, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioCVARx_Core(double *rc, double *data, int data_len, double x, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioDagum_Core(double *rc, double a, double b, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDagumArray_Core(double *rc, int rc_len, double a, double b, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDagumFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioDagumFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioDagumProb10_Core(double *rc, double *x, int x_count, double a, double b, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDagumProb_Core(double *rc, double *x, int x_count, double a, double b, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDataCofV_LIBCore(double *rc, double *data, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDataKurtosis_LIBCore(double *rc, double *data, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
void LantarioDataMax_LIBCore(double *rc, double *data, int rows, int cols)
{ }
unsigned char LantarioDataMean_LIBCore(double *rc, double *data, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
void LantarioDataMin_LIBCore(double *rc, double *data, int rows, int cols)
{ }
int LantarioDataObject_GetFieldNames_LIBCore(uint16_t *DataRef, void **pNames)
{ if (pNames) *pNames = 0; return 0; }
int LantarioDataObject_Read_LIBCore(uint16_t *strConnectionString, void **pErrorString)
{ if (pErrorString) *pErrorString = na_wstr(); return 0; }
int LantarioDataObject_ReadDataArray_LIBCore(double *data, int rows, int cols, void **pKeyStr, uint16_t *CallerRef, int bIsExcelLink)
{ if (pKeyStr) *pKeyStr = 0; return 0; }
double LantarioDataProbability_LIBCore(double *pX, int nCountX, double *Data, int nCount, unsigned char bCumulative)
{ return NAN; }
unsigned char LantarioDataSkewness_LIBCore(double *rc, double *data, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDataStDev_LIBCore(double *rc, double *data, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDataVariance_LIBCore(double *rc, double *data, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDeduct_Array_LIBCore(double *rc, int rc_len, uint16_t *Distr, double *Deductible, double *MaxLimit, int *Zeros, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDeduct_LIBCore(double *rc, uint16_t *Distr, double *Deductible, double *MaxLimit, int *Zeros, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDeductProb_LIBCore(double *rc, double *x, int x_count, uint16_t *Distr, double *Deductible, double *MaxLimit, int *Zeros, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDelaporte_Core(double *rc, double alpha, double beta, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDelaporteArray_Core(double *rc, int rc_len, double alpha, double beta, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDelaporteFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioDelaporteFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioDelaporteProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDelaporteProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDepletionHelper_LIBCore(double *rc, uint16_t *DistClaimInterval, double *pConstInterval, uint16_t *DistClaimSize, double *pConstClaimSize, uint16_t *DistResource, double *pConstResource, uint16_t *DistHorizon, double *pConstHorizon, double *DepletionShortfall, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_OUT_D(DepletionShortfall); NA_ERR(error_buffer, -1); return 0; }
void *LantarioDescription_LIBCore(uint16_t *Expression)
{ return NULL; }
unsigned char LantarioDirichlet_Core(double *rc, int rc_len, double *alpha, int w, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioDirichletProb10_Core(double *rc, double *x, int x_count, double *alpha, int alpha_count, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioDirichletProb_Core(double *rc, double *x, int x_count, double *alpha, int alpha_count, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioDiscrete_Core(double *rc, double *values, int values_count, double *probabilities, int probabilities_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDiscreteArray_Core(double *rc, int rc_len, double *values, int values_count, double *probabilities, int probabilities_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDiscreteFit_Core(double *rc, double *data, long long sz, double *pMinValue, double *pMaxValue, double *pIncrement, int FillGaps, int Uncertainty, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDiscreteFitProb10_Core(double *rc, double *x, int x_count, double *data, long long sz, double *pMinValue, double *pMaxValue, double *pIncrement, int FillGaps, int Uncertainty, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDiscreteFitProb_Core(double *rc, double *x, int x_count, double *data, long long sz, double *pMinValue, double *pMaxValue, double *pIncrement, int FillGaps, int Uncertainty, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDiscreteProb10_Core(double *rc, double *x, int x_count, double *values, int values_count, double *probabilities, int probabilities_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDiscreteProb_Core(double *rc, double *x, int x_count, double *values, int values_count, double *probabilities, int probabilities_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDominance_Core(int *rc, int rc_len, double *Data, int w, int h, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioDUniform_Core(double *rc, double *values, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDUniformArray_Core(double *rc, int rc_len, double *values, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDUniformProb10_Core(double *rc, double *x, int x_count, double *values, int values_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioDUniformProb_Core(double *rc, double *x, int x_count, double *values, int values_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioEigenValues_Core(double *rc, double *Matrix, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioEigenVectors_Core(double *rc, double *Matrix, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErf_Core(double *rc, double h, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErfArray_Core(double *rc, int rc_len, double h, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErfFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioErfFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioErfProb10_Core(double *rc, double *x, int x_count, double h, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErfProb_Core(double *rc, double *x, int x_count, double h, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErlang_Core(double *rc, double m, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErlangArray_Core(double *rc, int rc_len, double m, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErlangFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioErlangFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioErlangProb10_Core(double *rc, double *x, int x_count, double m, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErlangProb_Core(double *rc, double *x, int x_count, double m, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioError_Core(double *rc, double mu, double sigma, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErrorArray_Core(double *rc, int rc_len, double mu, double sigma, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErrorFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioErrorFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioErrorProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioErrorProb_Core(double *rc, double *x, int x_count, double mu, double sigma, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExpon_Core(double *rc, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExponArray_Core(double *rc, int rc_len, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExponFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioExponFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioExponProb10_Core(double *rc, double *x, int x_count, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExponProb_Core(double *rc, double *x, int x_count, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtremeRange_LIBCore(double *rc, uint16_t *Distribution, int N, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtValueMax_Core(double *rc, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtValueMaxArray_Core(double *rc, int rc_len, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtValueMaxFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioExtValueMaxFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioExtValueMaxProb10_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtValueMaxProb_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtValueMin_Core(double *rc, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtValueMinArray_Core(double *rc, int rc_len, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtValueMinFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioExtValueMinFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioExtValueMinProb10_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioExtValueMinProb_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioF_Core(double *rc, double nu1, double nu2, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioFArray_Core(double *rc, int rc_len, double nu1, double nu2, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioFatigue_Core(double *rc, double alpha, double beta, double gamma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioFatigueArray_Core(double *rc, int rc_len, double alpha, double beta, double gamma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioFatigueFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioFatigueFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioFatigueProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double gamma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioFatigueProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double gamma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioFFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioFFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioFProb10_Core(double *rc, double *x, int x_count, double nu1, double nu2, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioFProb_Core(double *rc, double *x, int x_count, double nu1, double nu2, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGamma_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGammaAlt_Core(double *rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGammaAltArray_Core(double *rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGammaAltProb10_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGammaAltProb_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGammaArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGammaFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGammaFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGammaProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGammaProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGeometric_Core(double *rc, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGeometricArray_Core(double *rc, int rc_len, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGeometricFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGeometricFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGeometricProb10_Core(double *rc, double *x, int x_count, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGeometricProb_Core(double *rc, double *x, int x_count, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGEV_Core(double *rc, double a, double b, double c, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGEVArray_Core(double *rc, int rc_len, double a, double b, double c, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGEVFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGEVFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGEVProb10_Core(double *rc, double *x, int x_count, double a, double b, double c, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGEVProb_Core(double *rc, double *x, int x_count, double a, double b, double c, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGLogistic_Core(double *rc, double alpha, double beta, double gamma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGLogisticArray_Core(double *rc, int rc_len, double alpha, double beta, double gamma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGLogisticFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGLogisticFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGLogisticProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double gamma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGLogisticProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double gamma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGPD_Core(double *rc, double a, double b, double c, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGPDArray_Core(double *rc, int rc_len, double a, double b, double c, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGPDFit_Core(int idTwister, double *rc, double *data, int data_len, double *Fixed_A, double *Fixed_B, double *Fixed_C, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGPDFitP_Core(double *rc, int rc_len, double *data, int data_len, double *Fixed_A, double *Fixed_B, double *Fixed_C, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioGPDProb10_Core(double *rc, double *x, int x_count, double a, double b, double c, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGPDProb_Core(double *rc, double *x, int x_count, double a, double b, double c, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGTU_Core(double *rc, double min, double leftmode, double rightmode, double max, double m, double n, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGTUArray_Core(double *rc, int rc_len, double min, double leftmode, double rightmode, double max, double m, double n, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGTUProb10_Core(double *rc, double *x, int x_count, double min, double leftmode, double rightmode, double max, double m, double n, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioGTUProb_Core(double *rc, double *x, int x_count, double min, double leftmode, double rightmode, double max, double m, double n, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHistogram_Core(double *rc, double min, double max, double *f, int f_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHistogramArray_Core(double *rc, int rc_len, double min, double max, double *f, int f_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHistogramProb10_Core(double *rc, double *x, int x_count, double min, double max, double *values, int values_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHistogramProb_Core(double *rc, double *x, int x_count, double min, double max, double *values, int values_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHS_Core(double *rc, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHSArray_Core(double *rc, int rc_len, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHSFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioHSFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioHSProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHSProb_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeo_Core(double *rc, double n, double D, double M, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoArray_Core(double *rc, int rc_len, double n, double D, double M, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoD_Core(double *rc, double s, double n, double M, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoDArray_Core(double *rc, int rc_len, double s, double n, double M, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoDProb10_Core(double *rc, double *x, int x_count, double s, double n, double M, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoDProb_Core(double *rc, double *x, int x_count, double s, double n, double M, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoM_Core(double *rc, double s, double n, double M, double max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoMArray_Core(double *rc, int rc_len, double s, double n, double M, double max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoMProb10_Core(double *rc, double *x, int x_count, double s, double n, double M, double max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoMProb_Core(double *rc, double *x, int x_count, double s, double n, double M, double max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoProb10_Core(double *rc, double *x, int x_count, double n, double D, double M, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioHypergeoProb_Core(double *rc, double *x, int x_count, double n, double D, double M, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioIdentity_Core(double *rc, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioIntegrate_LIBCore(double *rc, uint16_t *Expression, double Min, double Max, int Steps, int NonVolatile, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioInterpolate_Core(double *rc, double Value, double *Independent, double *Dependent, int data_size, int Sort, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvGauss_Core(double *rc, double mu, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvGaussArray_Core(double *rc, int rc_len, double mu, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvGaussFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioInvGaussFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioInvGaussProb10_Core(double *rc, double *x, int x_count, double mu, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvGaussProb_Core(double *rc, double *x, int x_count, double mu, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvHypergeo_Core(double *rc, double s, double D, double M, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvHypergeoArray_Core(double *rc, int rc_len, double s, double D, double M, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvHypergeoProb10_Core(double *rc, double *x, int x_count, double s, double D, double M, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvHypergeoProb_Core(double *rc, double *x, int x_count, double s, double D, double M, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioInvMultiHypergeo2_Core(double *rc, int rc_len, double *s, int w, double *D, int w2, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioInvMultiHypergeo_Core(double *rc, double *s, int w, double *D, int w2, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioJohnsonB_Core(double *rc, double alpha1, double alpha2, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioJohnsonBArray_Core(double *rc, int rc_len, double alpha1, double alpha2, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioJohnsonBFit_Core(int idTwister, double *rc, double *data, int data_len, double Min, double Max, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioJohnsonBFitP_Core(double *rc, int rc_len, double *data, int data_len, double Min, double Max, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioJohnsonBProb10_Core(double *rc, double *x, int x_count, double alpha1, double alpha2, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioJohnsonBProb_Core(double *rc, double *x, int x_count, double alpha1, double alpha2, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioJohnsonU_Core(double *rc, double alpha1, double alpha2, double beta, double gamma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioJohnsonUArray_Core(double *rc, int rc_len, double alpha1, double alpha2, double beta, double gamma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioJohnsonUFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioJohnsonUFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioJohnsonUProb10_Core(double *rc, double *x, int x_count, double alpha1, double alpha2, double beta, double gamma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioJohnsonUProb_Core(double *rc, double *x, int x_count, double alpha1, double alpha2, double beta, double gamma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKendallsTau_Core(double *rc, double *X1, double *X2, int data_len)
{ NA_OUT_D(rc); return 0; }
unsigned char LantarioKernelCU_Core(double *rc, double Data, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKernelCUArray_Core(double *rc, int rc_len, double Data, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKernelCUProb10_Core(double *rc, double *x, int x_count, double Data, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKernelCUProb_Core(double *rc, double *x, int x_count, double Data, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKthLargest_LIBCore(double *rc, uint16_t *Distribution, int N, int K, double *U, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKthSmallest_LIBCore(double *rc, uint16_t *Distribution, int N, int K, double *U, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKumaraswamy4_Core(double *rc, double alpha, double beta, double min, double max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKumaraswamy4Array_Core(double *rc, int rc_len, double alpha, double beta, double min, double max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKumaraswamy4Fit_Core(int idTwister, double *rc, double *data, int data_len, double Min, double Max, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioKumaraswamy4FitP_Core(double *rc, int rc_len, double *data, int data_len, double Min, double Max, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioKumaraswamy4Prob10_Core(double *rc, double *x, int x_count, double alpha, double beta, double min, double max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKumaraswamy4Prob_Core(double *rc, double *x, int x_count, double alpha, double beta, double min, double max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKumaraswamy_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKumaraswamyArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKumaraswamyFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioKumaraswamyFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioKumaraswamyProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioKumaraswamyProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLaplace_Core(double *rc, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLaplaceArray_Core(double *rc, int rc_len, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLaplaceFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLaplaceFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLaplaceProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLaplaceProb_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLargest_LIBCore(double *rc, uint16_t *Distribution, int N, double *U, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLargestSet_LIBCore(double *rc, int rc_len, uint16_t *Distribution, int N, double *U, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLevy_Core(double *rc, double c, double a, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLevyArray_Core(double *rc, int rc_len, double c, double a, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLevyFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLevyFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLevyProb10_Core(double *rc, double *x, int x_count, double c, double a, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLevyProb_Core(double *rc, double *x, int x_count, double c, double a, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetime2_Core(double *rc, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetime2Array_Core(double *rc, int rc_len, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetime2Fit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLifetime2FitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLifetime2Prob10_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetime2Prob_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetime3_Core(double *rc, double a, double b, double c, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetime3Array_Core(double *rc, int rc_len, double a, double b, double c, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetime3Fit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLifetime3FitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLifetime3Prob10_Core(double *rc, double *x, int x_count, double a, double b, double c, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetime3Prob_Core(double *rc, double *x, int x_count, double a, double b, double c, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetimeExp_Core(double *rc, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetimeExpArray_Core(double *rc, int rc_len, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetimeExpFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLifetimeExpFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLifetimeExpProb10_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLifetimeExpProb_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogarithmic_Core(double *rc, double theta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogarithmicArray_Core(double *rc, int rc_len, double theta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogarithmicFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogarithmicFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogarithmicProb10_Core(double *rc, double *x, int x_count, double theta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogarithmicProb_Core(double *rc, double *x, int x_count, double theta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogGamma_Core(double *rc, double alpha, double beta, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogGammaArray_Core(double *rc, int rc_len, double alpha, double beta, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogGammaFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogGammaFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogGammaProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogGammaProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogistic_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogisticArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogisticFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogisticFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogisticProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogisticProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLaplace_Core(double *rc, double alpha, double beta, double delta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLaplaceArray_Core(double *rc, int rc_len, double alpha, double beta, double delta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLaplaceFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogLaplaceFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogLaplaceProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double delta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLaplaceProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double delta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogistic_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticAlt6_Core(double *rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticAlt6Array_Core(double *rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticAlt6Prob10_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticAlt6Prob_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticAlt_Core(double *rc, double value1, double probability1, double value2, double probability2, double minimum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticAltArray_Core(double *rc, int rc_len, double value1, double probability1, double value2, double probability2, double minimum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticAltProb10_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double minimum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticAltProb_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double minimum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogLogisticFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogLogisticProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogLogisticProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormal_Core(double *rc, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt3_Core(double *rc, double Mean, double High, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt3Array_Core(double *rc, int rc_len, double Mean, double High, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt3Prob10_Core(double *rc, double *x, int x_count, double Mean, double High, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt3Prob_Core(double *rc, double *x, int x_count, double Mean, double High, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt6_Core(double *rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt6Array_Core(double *rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt6Prob10_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt6Prob_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAlt_Core(double *rc, double x1, double p1, double x2, double p2, double x_min, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAltArray_Core(double *rc, int rc_len, double x1, double p1, double x2, double p2, double x_min, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAltProb10_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double minimum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalAltProb_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double minimum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalArray_Core(double *rc, int rc_len, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalB_Core(double *rc, double mu, double sigma, double Base, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalBArray_Core(double *rc, int rc_len, double mu, double sigma, double Base, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalBFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLognormalBFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, double Base, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLognormalBProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, double Base, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalBProb_Core(double *rc, double *x, int x_count, double mu, double sigma, double Base, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalE_Core(double *rc, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalEArray_Core(double *rc, int rc_len, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalEFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLognormalEFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLognormalEProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalEProb_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLognormalFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLognormalProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLognormalProb_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogTriangle_Core(double *rc, double min, double mode, double max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogTriangleArray_Core(double *rc, int rc_len, double min, double mode, double max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogTriangleFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogTriangleFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogTriangleProb10_Core(double *rc, double *x, int x_count, double min, double mode, double max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogTriangleProb_Core(double *rc, double *x, int x_count, double min, double mode, double max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogUniform_Core(double *rc, double min, double max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogUniformArray_Core(double *rc, int rc_len, double min, double max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogUniformFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogUniformFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioLogUniformProb10_Core(double *rc, double *x, int x_count, double min, double max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioLogUniformProb_Core(double *rc, double *x, int x_count, double min, double max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioMarkovMatrix_Core(double *rc, double *Matrix, int rows, int cols, double T, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMarkovSample_Core(double *rc, double *StartVector, int StartVector_rows, int StartVector_cols, double *Matrix, int Matrix_rows, int Matrix_cols, double T, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioMax_LIBCore(double *rc, uint16_t *Distr, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMaxwell_Core(double *rc, double a, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioMaxwellArray_Core(double *rc, int rc_len, double a, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioMaxwellFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioMaxwellFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioMaxwellProb10_Core(double *rc, double *x, int x_count, double a, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioMaxwellProb_Core(double *rc, double *x, int x_count, double a, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioMeanExcessP_LIBCore(double *rc, uint16_t *Distr, double Pthreshold, double XMax, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMeanExcessX_LIBCore(double *rc, uint16_t *Distr, double Xthreshold, double XMax, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMin_LIBCore(double *rc, uint16_t *Distr, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioModPERT_Core(double *rc, double minimum, double mode, double maximum, double gamma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioModPERTArray_Core(double *rc, int rc_len, double minimum, double mode, double maximum, double gamma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioModPERTProb10_Core(double *rc, double *x, int x_count, double minimum, double mode, double maximum, double gamma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioModPERTProb_Core(double *rc, double *x, int x_count, double minimum, double mode, double maximum, double gamma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioMoments_LIBCore(double *stats, uint16_t *Distr, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultiHypergeo_Core(double *rc, int rc_len, double n, double *D, int w, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultiHypergeoProb10_Core(double *rc, double *s, int j, double *d, int n, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultiHypergeoProb_Core(double *rc, double *s, int j, double *d, int n, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultinomial_Core(double *rc, int rc_len, double n, double *p, int w, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultinomialProb10_Core(double *rc, double *s, int j, double *d, int n, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultinomialProb_Core(double *rc, double *s, int j, double *d, int n, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultiNormal_Core(double *rc, int rc_len, double *s, int w, double *D, int w2, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultiNormalProb10_Core(double *rc, double *data, int n1, double *means, int n2, double *CovMatrix, int w2, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioMultiNormalProb_Core(double *rc, double *data, int n1, double *means, int n2, double *CovMatrix, int w2, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioNBootCofV_Core(double *rc, double *Data, int w, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootKurt_Core(double *rc, double *Data, int w, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootMean_Core(double *rc, double *Data, int w, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootMoments_Core(double *rc, int rc_len, double *Data, int w, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootPaired_Core(double *rc, int rc_len, double *Data1, double *Data2, int w, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootPercentile_Core(double *rc, double *Data, int w, double Percentile, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootSeries_Core(double *rc, int rc_len, double *Data, int w, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootSkew_Core(double *rc, double *Data, int w, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootStdev_Core(double *rc, double *Data, int w, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNBootVariance_Core(double *rc, double *Data, int w, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNCChiSq_Core(double *rc, double nu, double NCP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNCChiSqArray_Core(double *rc, int rc_len, double nu, double NCP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNCChiSqFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNCChiSqFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNCChiSqProb10_Core(double *rc, double *x, int x_count, double nu, double NCP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNCChiSqProb_Core(double *rc, double *x, int x_count, double nu, double NCP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNCF_Core(double *rc, double nu1, double nu2, double NCP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNCFArray_Core(double *rc, int rc_len, double nu1, double nu2, double NCP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNCFFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNCFFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNCFProb10_Core(double *rc, double *x, int x_count, double nu1, double nu2, double NCP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNCFProb_Core(double *rc, double *x, int x_count, double nu1, double nu2, double NCP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNegBin_Core(double *rc, double s, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNegBinArray_Core(double *rc, int rc_len, double s, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNegBinFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNegBinFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNegBinProb10_Core(double *rc, double *x, int x_count, double s, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNegBinProb_Core(double *rc, double *x, int x_count, double s, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNegMultinomial2_Core(double *rc, int rc_len, double *s, int w, double *p, int w2, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioNegMultinomial_Core(double *rc, double *s, int w, double *p, int w2, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioNormal_Core(double *rc, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalAlt_Core(double *rc, double Value1, double Prob1, double Value2, double Prob2, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalAltArray_Core(double *rc, int rc_len, double Value1, double Prob1, double Value2, double Prob2, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalAltProb10_Core(double *rc, double *x, int x_count, double Value1, double Prob1, double Value2, double Prob2, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalAltProb_Core(double *rc, double *x, int x_count, double Value1, double Prob1, double Value2, double Prob2, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalArray_Core(double *rc, int rc_len, double mu, double sigma, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNormalFitObject_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNormalMix_Core(double *rc, double mu, double sigma, double excesskurt, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalMixArray_Core(double *rc, int rc_len, double mu, double sigma, double excesskurt, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalMixFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNormalMixFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioNormalMixProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, double excesskurt, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalMixProb_Core(double *rc, double *x, int x_count, double mu, double sigma, double excesskurt, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioNormalProb_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
void *LantarioODE_CreateEngine_LIBCore(void)
{ return NULL; }
void LantarioODE_DestroyEngine_LIBCore(void *engine)
{ }
void *LantarioODE_Get_ResItem_ArgStr(void *engine, int i)
{ return NULL; }
unsigned char LantarioODE_Get_ResItem_bIsDiffEq(void *engine, int ind)
{ return 0; }
void LantarioODE_Get_ResItem_Extremums(void *engine, int ind, double *stats)
{ }
void *LantarioODE_Get_ResItem_FnStr(void *engine, int i)
{ return NULL; }
double LantarioODE_Get_ResItem_GetResult(void *engine, int ind, double dbval)
{ return NAN; }
void *LantarioODE_Get_ResItem_GetVariableAsIs(void *engine, int ind)
{ return NULL; }
unsigned char LantarioODE_LIBCore(void *engine, double *ArResult, int *ArResultSize, int *nCountEq, void *ArrayEq, double nBeginArg, double nStepArg, void *ArrayEndArg, void *ArrayVarN, void *ArrayVarV, void *ArrayPertN, void *ArrayPertV, void *ArrayPertM, unsigned char ShowExtremum, int OutRows, int OutCols, unsigned char *error_buffer)
{ if (ArResultSize) *ArResultSize = 0; if (nCountEq) *nCountEq = 0; return 0; }
unsigned char LantarioOgive1_Core(double *rc, double min, double max, void *values, int bSort, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgive1Array_Core(double *rc, int rc_len, double min, double max, void *values, int bSort, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgive2_Core(double *rc, double min, double max, void *values, int bSort, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgive2Array_Core(double *rc, int rc_len, double min, double max, void *values, int bSort, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgive_Core(double *rc, double min, double max, void *values, int bSort, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgiveArray_Core(double *rc, int rc_len, double min, double max, void *values, int bSort, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgiveProb10_Core(double *rc, double *x, int x_count, double min, double max, void *values, int bSort, int values_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgiveProb_Core(double *rc, double *x, int x_count, double min, double max, void *values, int bSort, int values_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgiveU_Core(double *rc, double min, double max, void *values, int bSort, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgiveUArray_Core(double *rc, int rc_len, double min, double max, void *values, int bSort, int values_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgiveUProb10_Core(double *rc, double *x, int x_count, double min, double max, void *values, int bSort, int values_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOgiveUProb_Core(double *rc, double *x, int x_count, double min, double max, void *values, int bSort, int values_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioOptimalFit_GetStatisticValue(double *rc, uint16_t **FitObjects, uint16_t **FitObjectsFormulas, uint16_t **FitObjectRefs, int nCountOfFitObjects, int IC, int nTypeOfObject, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioOptimalFitObject_Index_LIBCore(int *OptimalFitObjectIndex, uint16_t **FitObjects, uint16_t **FitObjectsFormulas, uint16_t **FitObjectRefs, int nCountOfFitObjects, int IC, int TypeOfObject, unsigned char *error_buffer)
{ if (OptimalFitObjectIndex) *OptimalFitObjectIndex = 0; NA_ERR(error_buffer, -1); return 0; }
void *LantarioParameters_LIBCore(uint16_t *Expression)
{ return NULL; }
unsigned char LantarioPareto2_Core(double *rc, double b, double q, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPareto2Array_Core(double *rc, int rc_len, double b, double q, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPareto2Fit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPareto2FitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPareto2Prob10_Core(double *rc, double *x, int x_count, double b, double q, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPareto2Prob_Core(double *rc, double *x, int x_count, double b, double q, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPareto_Core(double *rc, double theta, double a, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioParetoArray_Core(double *rc, int rc_len, double theta, double a, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioParetoFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioParetoFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioParetoProb10_Core(double *rc, double *x, int x_count, double theta, double a, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioParetoProb_Core(double *rc, double *x, int x_count, double theta, double a, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPearson5_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPearson5Array_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPearson5Fit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPearson5FitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPearson5Prob10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPearson5Prob_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPearson6_Core(double *rc, double alpha1, double alpha2, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPearson6Array_Core(double *rc, int rc_len, double alpha1, double alpha2, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPearson6Fit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPearson6FitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPearson6Prob10_Core(double *rc, double *x, int x_count, double alpha1, double alpha2, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPearson6Prob_Core(double *rc, double *x, int x_count, double alpha1, double alpha2, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPercentile_Core(double *rc, double *Data, int data_len, double p, unsigned char CopyToSort, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioPERT_Core(double *rc, double minimum, double mode, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTAlt6_Core(double *rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTAlt6Array_Core(double *rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTAlt6Prob10_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTAlt6Prob_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTAlt_Core(double *rc, double low, double mode, double high, double lowP, double highP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTAltArray_Core(double *rc, int rc_len, double low, double mode, double high, double lowP, double highP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTAltProb10_Core(double *rc, double *x, int x_count, double low, double mode, double high, double lowP, double highP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTAltProb_Core(double *rc, double *x, int x_count, double low, double mode, double high, double lowP, double highP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTArray_Core(double *rc, int rc_len, double Min, double mode, double Max, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPERTFitObject_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPERTProb10_Core(double *rc, double *x, int x_count, double minimum, double mode, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPERTProb_Core(double *rc, double *x, int x_count, double minimum, double mode, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPKPDModel_LIBCore(void *engine, double *dbStampsArray, double *OutputLimitsToRC, int *l_nQuantityEq, double *l_nFactorTime, void *arODE, void *arOutputEq, void *arLimits, void *TimeStep, void *TimeStamps, char *OutputTimeUnit, void *arInitialCondition, void *arModelParameters, void *arPerturbation, int l_nOutRows, int l_nOutCols, unsigned char *error_buffer)
{ if (l_nQuantityEq) *l_nQuantityEq = 0; NA_OUT_D(l_nFactorTime); return 0; }
unsigned char LantarioPoisson_Core(double *rc, double lambda, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPoissonArray_Core(double *rc, int rc_len, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPoissonFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPoissonFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPoissonLambda_Core(double *rc, double alpha, double t, int process_exists, double *U, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPoissonProb10_Core(double *rc, double *x, int x_count, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPoissonProb_Core(double *rc, double *x, int x_count, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPoissonUniform_Core(double *rc, double Min, double Max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPoissonUniformArray_Core(double *rc, int rc_len, double Min, double Max, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPoissonUniformFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPoissonUniformFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPoissonUniformProb10_Core(double *rc, double *x, int x_count, double Min, double Max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPoissonUniformProb_Core(double *rc, double *x, int x_count, double Min, double Max, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPolya_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPolyaArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPolyaFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPolyaFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioPolyaProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPolyaProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioPrecisionMean_LIBCore(double *rc_Estimated, int *rc_Condition, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double Precision, double Confidence, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc_Estimated); if (rc_Condition) *rc_Condition = 0; NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioPrecisionMeanCI_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double Confidence, int bIsLower, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioPrecisionPercentile_LIBCore(double *rc_Estimated, int *rc_Condition, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double p, double Precision, double Confidence, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc_Estimated); if (rc_Condition) *rc_Condition = 0; NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioPrecisionProbability_LIBCore(double *rc_Estimated, int *rc_Condition, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double p, double Precision, double Confidence, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc_Estimated); if (rc_Condition) *rc_Condition = 0; NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioPrecisionStdev_LIBCore(double *rc_Estimated, int *rc_Condition, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double Precision, double Confidence, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc_Estimated); if (rc_Condition) *rc_Condition = 0; NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioPrincipleEsscher_LIBCore(double *rc, uint16_t *Distribution, double h, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioPrincipleEV_LIBCore(double *rc, uint16_t *Distribution, double theta, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioPrincipleRA_LIBCore(double *rc, uint16_t *Distribution, double rho, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioPrincipleStdev_LIBCore(double *rc, uint16_t *Distribution, double alpha, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(rc); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioProb10_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrDistribution, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioProb_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrDistribution, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRank_Core(double *rc, long long rc_len, double *Data, int Descending)
{ return 0; }
unsigned char LantarioRayleigh_Core(double *rc, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRayleighArray_Core(double *rc, int rc_len, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRayleighFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioRayleighFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioRayleighProb10_Core(double *rc, double *x, int x_count, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRayleighProb_Core(double *rc, double *x, int x_count, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioReciprocal_Core(double *rc, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioReciprocalArray_Core(double *rc, int rc_len, double a, double b, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioReciprocalFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioReciprocalFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioReciprocalProb10_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioReciprocalProb_Core(double *rc, double *x, int x_count, double a, double b, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRelative_Core(double *rc, double min, double max, double *values, int values_count, double *weights, int weights_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRelativeArray_Core(double *rc, int rc_len, double min, double max, double *values, int values_count, double *probabilities, int probabilities_count, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRelativeProb10_Core(double *rc, double *x, int x_count, double min, double max, double *values, int values_count, double *weights, int weights_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRelativeProb_Core(double *rc, double *x, int x_count, double min, double max, double *values, int values_count, double *weights, int weights_count, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRiskEvent_Array_LIBCore(double *rc, int rc_len, double Probability, uint16_t *lpstrDistr, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRiskEvent_LIBCore(double *rc, double Probability, uint16_t *lpstrDistr, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRiskEventProb10_LIBCore(double *rc, double *x, int x_count, double Probability, uint16_t *lpstrDistr, int *pCumulative, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRiskEventProb_LIBCore(double *rc, double *x, int x_count, double Probability, uint16_t *lpstrDistr, int *pCumulative, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioRuinHelper_LIBCore(uint16_t *DistClaimInterval, double *pConstInterval, uint16_t *DistClaimSize, double *pConstClaimSize, uint16_t *DistInitialReserve, double *pConstInitialReserve, uint16_t *DistPolicyPrice, double *pConstPolicyPrice, uint16_t *DistPolicySalesRate, double *pConstPolicySalesRate, uint16_t *DistHorizon, double *pConstHorizon, double *pDividendThreshold, double *pDiscountRate, double *RuinTime, double *RuinFlag, double *RuinSeverity, double *RuinMaxSeverity, double *RuinNPV, int bBreak_ForFundFall, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(RuinTime); NA_OUT_D(RuinFlag); NA_OUT_D(RuinSeverity); NA_OUT_D(RuinMaxSeverity); NA_OUT_D(RuinNPV); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioRunoff_LIBCore(double *rc, int rc_len, double n, uint16_t *TimeObject, double *TimeStamps, int TimeStamps_length, uint16_t *ClaimSizeObject, double TimeOutParam, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioSample_Core(double *rc, int rc_len, double *arr, long long arr_len, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioShuffle_Core(double *rc, int rc_len, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioSID_AddToCache(uint16_t *NameSID, uint16_t *strRef, int Sampling, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
void LantarioSID_ClearCache(void)
{ }
void LantarioSID_DeleteCache(void)
{ }
unsigned char LantarioSID_GetSIDData(void **pSIDData, uint16_t *NameSID, uint16_t *strRef, int Sampling, int idTwister, unsigned char *error_bufer)
{ if (pSIDData) *pSIDData = 0; NA_ERR(error_bufer, -1); return 0; }
double LantarioSID_GetSIDData_Value(void *pSIDData, int Index)
{ return NAN; }
void *LantarioSID_GetSIDData_VarName(void *pSIDData, int Index)
{ return NULL; }
int LantarioSID_GetSIDData_VarsCount(void *pSIDData)
{ return 0; }
unsigned char LantarioSimCofV_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimCorrelation_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef1, int bValidData1, double data1, uint16_t *strVarRef2, int bValidData2, double data2, int TypeOfCorrelation, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimCorrelationMatrix_LIBCore(double *rc, uint16_t *strFncRef, double *vars_data, int vars_count, int TypeOfCorrelation, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimCVARp_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double p, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimCVARx_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double p, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimJointProb_LIBCore(double *rc, uint16_t *strFncRef, int bValidData1, double data1, int op1, double lim1, int bValidData2, double data2, int op2, double lim2, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimKurtosis_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimMax_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimMean_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimMeanDeviation_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimMin_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimMoments_LIBCore(unsigned char *bNoSimResult, double *SimMean, double *SimVariance, double *SimSkewness, double *SimKurtosis, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ if (bNoSimResult) *bNoSimResult = 0; NA_OUT_D(SimMean); NA_OUT_D(SimVariance); NA_OUT_D(SimSkewness); NA_OUT_D(SimKurtosis); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimMSE_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimPercentile_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double p, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimProbability_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double x, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimSemiStdev_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double TargetValue, int Below, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimSemiVariance_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double TargetValue, int Below, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimSensitivityMean_LIBCore(double *result, int output_rows, int *inputs_cnt, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double target_data, long long Bins, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ if (inputs_cnt) *inputs_cnt = 0; NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimSensitivityPercentile_LIBCore(double *result, int output_rows, int *inputs_cnt, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double target_data, double Percentile, long long Bins, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ if (inputs_cnt) *inputs_cnt = 0; NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimSkewness_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimStdev_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimStop_LIBCore(unsigned char *result_buffer, int result_len, unsigned char bCurrentCondition, uint16_t *strName, uint16_t *strFncRef)
{ return 0; }
unsigned char LantarioSimTable_LIBCore(double *rc, unsigned char *IsBool, uint16_t *strFncRef, void *values_array, void *ValueWhenNotSimulating, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); if (IsBool) *IsBool = 0; NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimTVARp_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double p, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimTVARx_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double p, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimulate_LIBCore(double *rc, int rc_len, int OutRows, int OutCols, uint16_t *lpstrDistribution, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSimValue_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int Iteration, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len, int SaveDataOnly)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSimVariance_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaCp_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaCpk_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaCpkLower_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaCpkUpper_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbUpper, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaCpm_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, double dbTarget, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaDefectPPM_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaDefectShiftPPM_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, double dbShift, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaDefectShiftPPMLower_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbShift, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaDefectShiftPPMUpper_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbShift, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaK_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaLowerBound_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbNumberOfStdevs, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaProbDefectShift_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, double dbShift, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaProbDefectShiftLower_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbShift, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaProbDefectShiftUpper_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbShift, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaSigmaLevel_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, double dbShift, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaUpperBound_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbNumberOfStdevs, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaYield_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, double dbShift, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaZlower_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaZmin_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbLower, double dbUpper, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSixSigmaZupper_LIBCore(double *rc, uint16_t *strFncRef, uint16_t *strVarRef, int bValidData, double data, double dbUpper, int idSimul, int AllSimuls, unsigned char *error_buffer, int error_len)
{ NA_OUT_D(rc); NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSkellam_Core(double *rc, double Lambda1, double Lambda2, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSkellamArray_Core(double *rc, int rc_len, double Lambda1, double Lambda2, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSkellamFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioSkellamFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioSkellamProb10_Core(double *rc, double *x, int x_count, double Lambda1, double Lambda2, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSkellamProb_Core(double *rc, double *x, int x_count, double Lambda1, double Lambda2, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSkewNormal_Core(double *rc, double mu, double sigma, double alpha, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSkewNormalArray_Core(double *rc, int rc_len, double mu, double sigma, double alpha, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSkewNormalFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioSkewNormalFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioSkewNormalProb10_Core(double *rc, double *x, int x_count, double mu, double sigma, double alpha, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSkewNormalProb_Core(double *rc, double *x, int x_count, double mu, double sigma, double alpha, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSlash_Core(double *rc, double mode, double scale, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSlashArray_Core(double *rc, int rc_len, double mode, double scale, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSlashFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioSlashFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioSlashProb10_Core(double *rc, double *x, int x_count, double mode, double scale, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSlashProb_Core(double *rc, double *x, int x_count, double mode, double scale, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSmallest_LIBCore(double *rc, uint16_t *Distribution, int N, double *U, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSmallestSet_LIBCore(double *rc, int rc_len, uint16_t *Distribution, int N, double *U, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSortA_LIBCore(void *pResultArray, void *pValuesArray, int rows, int cols, int Line, int DataInRows, unsigned char *error_buffer, int error_len)
{ NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSortD_LIBCore(void *pResultArray, void *pValuesArray, int rows, int cols, int Line, int DataInRows, unsigned char *error_buffer, int error_len)
{ NA_ERR(error_buffer, error_len); return 0; }
unsigned char LantarioSpearman_Core(double *rc, double *x, double *y, int w, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSpearmanU_Core(double *rc, double *x, double *y, int w, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSplice_Array_LIBCore(double *rc, int rc_len, uint16_t *lpstrLowDistribution, uint16_t *lpstrHighDistribution, double SplicePoint, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSplice_LIBCore(double *rc, uint16_t *lpstrLowDistribution, uint16_t *lpstrHighDistribution, double SplicePoint, double *pU, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSpliceFit_LIBCore(double *rc, int rc_len, double *data, int data_len, uint16_t *lpstrLowDistribution, uint16_t *lpstrHiDistribution, double SplicePoint, int Uncertainty, double *pU, double cMin, double cMax, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioSpliceFitObject_LIBCore(void **ptrResultSpliceObject, uint16_t *strCell, double *data, int data_len, uint16_t *lpstrLowDistribution, uint16_t *lpstrHiDistribution, double SplicePoint, int Uncertainty, double cMin, double cMax, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioSpliceFitP_LIBCore(void **ptrResultLoDistrObject, void **ptrResultHiDistrObject, double *data, int data_len, uint16_t *lpstrLowDistribution, uint16_t *lpstrHiDistribution, double SplicePoint, int Uncertainty, double cMin, double cMax, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioSpliceProb10_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrLowDistribution, uint16_t *lpstrHighDistribution, double SplicePoint, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSpliceProb_LIBCore(double *rc, double *x, int x_count, uint16_t *lpstrLowDistribution, uint16_t *lpstrHighDistribution, double SplicePoint, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSplitTriangle_Core(double *rc, double low, double medium, double high, double lowP, double mediumP, double highP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSplitTriangleArray_Core(double *rc, int rc_len, double low, double medium, double high, double lowP, double mediumP, double highP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSplitTriangleProb10_Core(double *rc, double *x, int x_count, double low, double medium, double high, double lowP, double mediumP, double highP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSplitTriangleProb_Core(double *rc, double *x, int x_count, double low, double medium, double high, double lowP, double mediumP, double highP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStepUniform_Core(double *rc, double min, double max, double step, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStepUniformArray_Core(double *rc, int rc_len, double min, double max, double step, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStepUniformProb10_Core(double *rc, double *x, int x_count, double min, double max, double step, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStepUniformProb_Core(double *rc, double *x, int x_count, double min, double max, double step, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStopSum_LIBCore(double *rc, int rc_len, uint16_t *Distribution, double total, int Timeout, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStudent3_Core(double *rc, double mu, double sigma, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStudent3Array_Core(double *rc, int rc_len, double mu, double sigma, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStudent3Fit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioStudent3FitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioStudent3Prob10_Core(double *rc, double *x, int x_count, double mu, double sigma, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStudent3Prob_Core(double *rc, double *x, int x_count, double mu, double sigma, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStudent_Core(double *rc, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStudentArray_Core(double *rc, int rc_len, double nu, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStudentFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioStudentFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioStudentProb10_Core(double *rc, double *x, int x_count, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioStudentProb_Core(double *rc, double *x, int x_count, double nu, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioSumProduct_LIBCore(double *rc, int rc_len, int N, int DistributionsCount, uint16_t **Distributions, double Timeout, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThielU_Core(double *rc, double *x, int n1, double *y, int n2, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePercentiles_Core(double *rc, double MinimumX, double x1, double x2, double x3, double p1, double p2, double p3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePercentilesArray_Core(double *rc, int rc_len, double MinimumX, double x1, double x2, double x3, double p1, double p2, double p3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePercentilesProb10_Core(double *rc, double *x, int x_count, double MinimumX, double x1, double x2, double x3, double p1, double p2, double p3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePercentilesProb_Core(double *rc, double *x, int x_count, double MinimumX, double x1, double x2, double x3, double p1, double p2, double p3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePointEstimate_Core(double *rc, double minimum, double mode, double X, double P, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePointEstimateArray_Core(double *rc, int rc_len, double minimum, double mode, double X, double P, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePointEstimateProb10_Core(double *rc, double *x, int x_count, double minimum, double mode, double X, double P, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePointEstimateProb_Core(double *rc, double *x, int x_count, double minimum, double mode, double X, double P, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePointLN_Core(double *rc, double alpha, double beta, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePointLNArray_Core(double *rc, int rc_len, double alpha, double beta, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePointLNProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioThreePointLNProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeAPARCH_Core(double *rc, int rc_len, double mu, double omega, double delta, double gamma, double a, double b, double sigma0, double r0, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeAPARCHFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *omega, double *delta, double *gamma, double *a, double *b, double *sigma0, double *sigma_last, double *r_last, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(omega); NA_OUT_D(delta); NA_OUT_D(gamma); NA_OUT_D(a); NA_OUT_D(b); NA_OUT_D(sigma0); NA_OUT_D(sigma_last); NA_OUT_D(r_last); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeAR1_Core(double *rc, int rc_len, double mu, double omega, double b, double z0, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeAR1FitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *omega, double *b, double *z0, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(omega); NA_OUT_D(b); NA_OUT_D(z0); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeAR2_Core(double *rc, int rc_len, double mu, double Sigma, double b1, double b2, double z0, double z1, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeAR2FitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *omega, double *b1, double *b2, double *z0, double *z1, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(omega); NA_OUT_D(b1); NA_OUT_D(b2); NA_OUT_D(z0); NA_OUT_D(z1); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeARCH_Core(double *rc, int rc_len, double mu, double omega, double b, double z0, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeARCHFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *omega, double *b, double *z0, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(omega); NA_OUT_D(b); NA_OUT_D(z0); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeARMA_Core(double *rc, int rc_len, double mu, double Sigma, double b1, double b2, double z0, double z1, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeARMAFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *omega, double *a, double *b, double *e0, double *e_last, double *r_last, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(omega); NA_OUT_D(a); NA_OUT_D(b); NA_OUT_D(e0); NA_OUT_D(e_last); NA_OUT_D(r_last); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeBMA_LIBCore(double *weights, int Fit_objects_number, uint16_t **FitObjectsList, uint16_t **FitObjectsListFormula, uint16_t **FitObjectsListAdress, double *Priors, uint16_t *BMACurrentSheet, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeDeath_Core(double *rc, int rc_len, double n, double lambda, double t, int bLog10, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeDeathFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *lamda, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(lamda); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeEGARCH_Core(double *rc, int rc_len, double mu, double omega, double theta, double a, double b, double sigma0, double z0, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeEGARCHFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *omega, double *theta, double *a, double *b, double *sigma0, double *sigma_last, double *z_last, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(omega); NA_OUT_D(theta); NA_OUT_D(a); NA_OUT_D(b); NA_OUT_D(sigma0); NA_OUT_D(sigma_last); NA_OUT_D(z_last); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeGARCH_Core(double *rc, int rc_len, double mu, double omega, double a, double b, double sigma0, double r0, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeGARCHFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *omega, double *a, double *b, double *sigma1, double *sigma_last, double *r_last, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(omega); NA_OUT_D(a); NA_OUT_D(b); NA_OUT_D(sigma1); NA_OUT_D(sigma_last); NA_OUT_D(r_last); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeGBM_Core(double *rc, int rc_len, double mu, double Sigma, double LastValue, double *TimeStamp, int LogReturn, double t0, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeGBMAJ_Core(double *rc, int rc_len, double mu, double Sigma, double muJ, double SigmaJ, double Pump, double PumpJ, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeGBMAJFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *omega, double *b1, double *b2, double *z0, double *z1, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(omega); NA_OUT_D(b1); NA_OUT_D(b2); NA_OUT_D(z0); NA_OUT_D(z1); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeGBMAJVR_Core(double *rc, int rc_len, double mu, double Sigma, double alpha, double muJ, double SigmaJ, double Pump, double PumpJ, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeGBMAJVRFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *Mu, double *Sigma, double *alpha, double *muj, double *sigmaj, double *Pjump, double *PjumpUp, double *data, int data_len, int Uncertainty, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(Mu); NA_OUT_D(Sigma); NA_OUT_D(alpha); NA_OUT_D(muj); NA_OUT_D(sigmaj); NA_OUT_D(Pjump); NA_OUT_D(PjumpUp); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeGBMFit_Core(double *rc, long long rc_len, double *data, long long data_len, double *PastTimeStamps, double *FutureTimeStamps, int Uncertainty, int LogReturns, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeGBMFitP_Core(double *mu, double *sigma, double *data, int data_len, double *TimeStamp, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(mu); NA_OUT_D(sigma); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeGBMFitP_LLH_Ex_Core(int bNotCalcLLH, double *mu, double *sigma, double *data, int data_len, double *TimeStamp, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(mu); NA_OUT_D(sigma); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeGBMVR_Core(double *rc, int rc_len, double mu, double Sigma, double alpha, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeGBMVRFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *Mu, double *Sigma, double *alpha, double *data, int data_len, int Uncertainty, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(Mu); NA_OUT_D(Sigma); NA_OUT_D(alpha); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeMA1_Core(double *rc, int rc_len, double mu, double Sigma, double b, double z0, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeMA1FitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *sigma, double *b, double *z0, double *z_last, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(sigma); NA_OUT_D(b); NA_OUT_D(z0); NA_OUT_D(z_last); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeMA2_Core(double *rc, int rc_len, double mu, double Sigma, double b1, double b2, double z0, double z1, int LogReturn, double LastValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeMA2FitP_LLH_Core(int bNotCalcLLH, double *LLH, double *mu, double *sigma, double *b1, double *b2, double *z0, double *z_1, double *z_last, double *z_last_1, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(mu); NA_OUT_D(sigma); NA_OUT_D(b1); NA_OUT_D(b2); NA_OUT_D(z0); NA_OUT_D(z_1); NA_OUT_D(z_last); NA_OUT_D(z_last_1); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeMultiAR1_Core(double *rc, int rc_len, int series, double *mu, double *Phi, double *CovMatrix, double *y0, int LogReturns, double *LastValues, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeMultiAR1FitP_LLH_Core(int bNotCalcLLH, double *LLH, double *Means, double *Phi, double *CovMatrix, double *y0, double *data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeMultiAR2_Core(double *rc, int rc_len, int series, double *mu, double *Phi1, double *Phi2, double *CovMatrix, double *y0, double *y1, int LogReturns, double *LastValues, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeMultiAR2FitP_LLH_Core(int bNotCalcLLH, double *LLH, double *Means, double *Phi1, double *Phi2, double *CovMatrix, double *y0, double *y_1, double *data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeMultiGARCH_Core(double *rc, int rc_len, int series, int order1, int order2, double *mu, double *a, double *b, double *CovMatrix, double *h0, double *e0, int LogReturns, double *LastValues, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeMultiGARCHFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *Means, double *a, double *b, double *c, double *h_last, double *e_last, double *data, int data_len, int series_count, int order_1, int order_2, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeMultiGBM_Core(double *rc, int rc_len, int series, double *mu, double *CovMatrix, int LogReturns, double *LastValues, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeMultiGBMFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *Means, double *CovMatrix, double *data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeMultiMA1_Core(double *rc, int rc_len, int series, double *mu, double *Theta, double *CovMatrix, double *e0, int LogReturns, double *LastValues, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeMultiMA1FitP_LLH_Core(int bNotCalcLLH, double *LLH, double *Means, double *Phi, double *CovMatrix, double *y0, double *data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeMultiMA2_Core(double *rc, int rc_len, int series, double *mu, double *Phi1, double *Phi2, double *CovMatrix, double *y0, double *y1, int LogReturns, double *LastValues, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeMultiMA2FitP_LLH_Core(int bNotCalcLLH, double *LLH, double *Means, double *Phi1, double *Phi2, double *CovMatrix, double *y0, double *y_1, double *data, int data_len, int series_count, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeSeasonalGBM_Core(double *rc, int rc_len, double mu, double Sigma, double *s1, int count_s1, int p1, double *s2, int count_s2, int p2, int LogReturn, double s0, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeSeasonalGBMFit_Core(double *rc, int rc_len, int count_s1, int historical_p1, int count_s2, int historical_p2, double *data, int data_len, double s0, double LastValue, double p1, double p2, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeSeasonalGBMFitP_Core(double *mu, double *sigma, double *s1, double *s2, int count_s1, int historical_p1, int count_s2, int historical_p2, double *data, int data_len, double s0, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer)
{ NA_OUT_D(mu); NA_OUT_D(sigma); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeSeasonalGBMFitP_Ex_Core(int bNotCalcLLH, double *rc, int rc_len, int count_s1, int historical_p1, int count_s2, int historical_p2, double *data, int data_len, double s0, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeSimulate_for_BMA_LIBCore(double *rc, int OutRows, int OutCols, uint16_t *Expression, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTimeSimulate_LIBCore(double *rc, int rc_len, int OutRows, int OutCols, uint16_t *lpstrDistribution, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeSME2Perc_Core(double *rc, int rc_len, double *p1, double *p2, double *percentiles1, double *percentiles2, int percentiles_len, int *NegativeAllowed, double *CorrFactor, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeSMEPoisson_Core(double *rc, int rc_len, double *MeanValues, int MeanValues_len, double *SpreadMultiplier, double *CorrelationFactor, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeSMESaturation_Core(double *rc, int rc_len, double *InitalPopulation, double *Prob, int Prob_Length, int *Conditional, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeSMEThreePoint_Core(double *rc, int rc_len, double *Min, double *Mode, double *Max, int arr_len, uint16_t *Distribution, double *CorrFactor, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeSMEUniform_Core(double *rc, int rc_len, double *Min, double *Max, int arr_len, double *CorrFactor, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeYule_Core(double *rc, int rc_len, double n, double lambda, double t, int bLog10, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTimeYuleFitP_LLH_Core(int bNotCalcLLH, double *LLH, double *lamda, double *data, int data_len, int Uncertainty, int LogReturns, int idTwister, unsigned char *error_buffer, double *stats)
{ NA_OUT_D(LLH); NA_OUT_D(lamda); NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioTriangle_Core(double *rc, double minimum, double mode, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleAlt6_Core(double *rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleAlt6Array_Core(double *rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleAlt6Prob10_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleAlt6Prob_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleAlt_Core(double *rc, double low, double mode, double high, double lowP, double highP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleAltArray_Core(double *rc, int rc_len, double low, double mode, double high, double lowP, double highP, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleAltProb10_Core(double *rc, double *x, int x_count, double low, double mode, double high, double lowP, double highP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleAltProb_Core(double *rc, double *x, int x_count, double low, double mode, double high, double lowP, double highP, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleArray_Core(double *rc, int rc_len, double minimum, double mode, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioTriangleFitObject_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioTriangleProb10_Core(double *rc, double *x, int x_count, double minimum, double mode, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTriangleProb_Core(double *rc, double *x, int x_count, double minimum, double mode, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioTruncData_LIBCore(double *MinX, double *MaxX)
{ return 0; }
unsigned char LantarioTSEmpiricalFit_Core(double *rc, int rc_len, double *data, int data_len, int Multiply, double *pLastValue, int Uncertainty, int idTwister, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
unsigned char LantarioUniform_Core(double *rc, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioUniformArray_Core(double *rc, int rc_len, double minimum, double maximum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioUniformFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioUniformFitObject_Core(double *rc, double *x, int x_count, double mu, double sigma, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioUniformFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioUniformProb10_Core(double *rc, double *x, int x_count, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioUniformProb_Core(double *rc, double *x, int x_count, double minimum, double maximum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioValidCorrmat_Core(double *rc, double *Matrix, int rows, int cols, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibull3_Core(double *rc, double alpha, double beta, double theta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibull3Array_Core(double *rc, int rc_len, double alpha, double beta, double theta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibull3Fit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioWeibull3FitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioWeibull3Prob10_Core(double *rc, double *x, int x_count, double alpha, double beta, double theta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibull3Prob_Core(double *rc, double *x, int x_count, double alpha, double beta, double theta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibull_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullAlt3_Core(double *rc, double Mean, double High, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullAlt3Array_Core(double *rc, int rc_len, double Mean, double High, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullAlt3Prob10_Core(double *rc, double *x, int x_count, double Mean, double High, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullAlt3Prob_Core(double *rc, double *x, int x_count, double Mean, double High, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullAlt_Core(double *rc, double value1, double probability1, double value2, double probability2, double minimum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullAltArray_Core(double *rc, int rc_len, double value1, double probability1, double value2, double probability2, double minimum, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullAltProb10_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double minimum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullAltProb_Core(double *rc, double *x, int x_count, double value1, double probability1, double value2, double probability2, double minimum, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioWeibullFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioWeibullProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioWeibullProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaBinomial_Core(double *rc, double n, double alpha, double beta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaBinomialArray_Core(double *rc, int rc_len, double n, double alpha, double beta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaBinomialFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, double N, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIBetaBinomialFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, double n, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIBetaBinomialProb10_Core(double *rc, double *x, int x_count, double n, double alpha, double beta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaBinomialProb_Core(double *rc, double *x, int x_count, double n, double alpha, double beta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaGeometric_Core(double *rc, double alpha, double beta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaGeometricArray_Core(double *rc, int rc_len, double alpha, double beta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaGeometricFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIBetaGeometricFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIBetaGeometricProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaGeometricProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaNegBin_Core(double *rc, double s, double alpha, double beta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaNegBinArray_Core(double *rc, int rc_len, double s, double alpha, double beta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaNegBinFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, double S, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIBetaNegBinFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, double s, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIBetaNegBinProb10_Core(double *rc, double *x, int x_count, double s, double alpha, double beta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBetaNegBinProb_Core(double *rc, double *x, int x_count, double s, double alpha, double beta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBinomial_Core(double *rc, double n, double p, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBinomialArray_Core(double *rc, int rc_len, double n, double p, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBinomialFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIBinomialFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIBinomialProb10_Core(double *rc, double *x, int x_count, double n, double p, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIBinomialProb_Core(double *rc, double *x, int x_count, double n, double p, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIDelaporte_Core(double *rc, double alpha, double beta, double lambda, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIDelaporteArray_Core(double *rc, int rc_len, double alpha, double beta, double lambda, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIDelaporteFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIDelaporteFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIDelaporteProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double lambda, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIDelaporteProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double lambda, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIGeometric_Core(double *rc, double p, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIGeometricArray_Core(double *rc, int rc_len, double p, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIGeometricFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIGeometricFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIGeometricProb10_Core(double *rc, double *x, int x_count, double p, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIGeometricProb_Core(double *rc, double *x, int x_count, double p, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIHypergeo_Core(double *rc, double n, double d, double m, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIHypergeoArray_Core(double *rc, int rc_len, double n, double d, double m, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIHypergeoProb10_Core(double *rc, double *x, int x_count, double n, double d, double m, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIHypergeoProb_Core(double *rc, double *x, int x_count, double n, double d, double m, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIInvHypergeo_Core(double *rc, double s, double d, double m, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIInvHypergeoArray_Core(double *rc, int rc_len, double s, double d, double m, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIInvHypergeoProb10_Core(double *rc, double *x, int x_count, double s, double d, double m, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIInvHypergeoProb_Core(double *rc, double *x, int x_count, double s, double d, double m, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZILogarithmic_Core(double *rc, double theta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZILogarithmicArray_Core(double *rc, int rc_len, double theta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZILogarithmicFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZILogarithmicFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZILogarithmicProb10_Core(double *rc, double *x, int x_count, double theta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZILogarithmicProb_Core(double *rc, double *x, int x_count, double theta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZINegBin_Core(double *rc, double s, double p, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZINegBinArray_Core(double *rc, int rc_len, double s, double p, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZINegBinFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZINegBinFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZINegBinProb10_Core(double *rc, double *x, int x_count, double s, double p, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZINegBinProb_Core(double *rc, double *x, int x_count, double s, double p, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIPoisson_Core(double *rc, double lambda, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIPoissonArray_Core(double *rc, int rc_len, double lambda, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIPoissonFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIPoissonFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIPoissonProb10_Core(double *rc, double *x, int x_count, double lambda, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIPoissonProb_Core(double *rc, double *x, int x_count, double lambda, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIPolya_Core(double *rc, double alpha, double beta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIPolyaArray_Core(double *rc, int rc_len, double alpha, double beta, double pi, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIPolyaFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIPolyaFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZIPolyaProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZIPolyaProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double pi, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZISkellam_Core(double *rc, double Lambda1, double Lambda2, double P, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZISkellamArray_Core(double *rc, int rc_len, double Lambda1, double Lambda2, double P, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZISkellamFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZISkellamFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZISkellamProb10_Core(double *rc, double *x, int x_count, double Lambda1, double Lambda2, double P, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZISkellamProb_Core(double *rc, double *x, int x_count, double Lambda1, double Lambda2, double P, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaBinomial_Core(double *rc, double n, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaBinomialArray_Core(double *rc, int rc_len, double n, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaBinomialFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, double N, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTBetaBinomialFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, double n, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTBetaBinomialProb10_Core(double *rc, double *x, int x_count, double n, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaBinomialProb_Core(double *rc, double *x, int x_count, double n, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaGeometric_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaGeometricArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaGeometricFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTBetaGeometricFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTBetaGeometricProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaGeometricProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaNegBin_Core(double *rc, double s, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaNegBinArray_Core(double *rc, int rc_len, double s, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaNegBinFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, double S, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTBetaNegBinFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, double s, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTBetaNegBinProb10_Core(double *rc, double *x, int x_count, double s, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBetaNegBinProb_Core(double *rc, double *x, int x_count, double s, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBinomial_Core(double *rc, double n, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBinomialArray_Core(double *rc, int rc_len, double n, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBinomialFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTBinomialFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTBinomialProb10_Core(double *rc, double *x, int x_count, double n, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTBinomialProb_Core(double *rc, double *x, int x_count, double n, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTDelaporte_Core(double *rc, double alpha, double beta, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTDelaporteArray_Core(double *rc, int rc_len, double alpha, double beta, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTDelaporteFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTDelaporteFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTDelaporteProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTDelaporteProb_Core(double *rc, double *x, int x_count, double alpha, double beta, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTGeometric_Core(double *rc, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTGeometricArray_Core(double *rc, int rc_len, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTGeometricFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTGeometricFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTGeometricProb10_Core(double *rc, double *x, int x_count, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTGeometricProb_Core(double *rc, double *x, int x_count, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTHypergeo_Core(double *rc, double n, double d, double m, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTHypergeoArray_Core(double *rc, int rc_len, double n, double d, double m, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTHypergeoProb10_Core(double *rc, double *x, int x_count, double n, double d, double m, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTHypergeoProb_Core(double *rc, double *x, int x_count, double n, double d, double m, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTInvHypergeo_Core(double *rc, double s, double d, double m, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTInvHypergeoArray_Core(double *rc, int rc_len, double s, double d, double m, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTInvHypergeoProb10_Core(double *rc, double *x, int x_count, double s, double d, double m, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTInvHypergeoProb_Core(double *rc, double *x, int x_count, double s, double d, double m, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTNegBin_Core(double *rc, double s, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTNegBinArray_Core(double *rc, int rc_len, double s, double p, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTNegBinFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTNegBinFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTNegBinProb10_Core(double *rc, double *x, int x_count, double s, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTNegBinProb_Core(double *rc, double *x, int x_count, double s, double p, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTPoisson_Core(double *rc, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTPoissonArray_Core(double *rc, int rc_len, double lambda, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTPoissonFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTPoissonFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTPoissonProb10_Core(double *rc, double *x, int x_count, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTPoissonProb_Core(double *rc, double *x, int x_count, double lambda, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTPolya_Core(double *rc, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTPolyaArray_Core(double *rc, int rc_len, double alpha, double beta, double *U, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTPolyaFit_Core(int idTwister, double *rc, double *data, int data_len, int *uncertainty, double cMin, double cMax, double U, int rc_len, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTPolyaFitP_Core(double *rc, int rc_len, double *data, int data_len, int *uncertainty, double cMin, double cMax, double *Shift, unsigned char *UseStartValues, double *StartVal, unsigned char bCahingFunction)
{ return 0; }
unsigned char LantarioZTPolyaProb10_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
void *MakeOgiveCache(double *Values, int Values_length)
{ return NULL; }
int MRChartCalcHistogramBars(double *samples, int samples_count, double *bars, int bars_count, double *start_pos, double *bar_width, int bUseCustomRange, double CustomRangeLeft, double CustomRangeRight)
{ NA_OUT_D(start_pos); NA_OUT_D(bar_width); return 0; }
void MRFreeDLL_C_DblArray_ByIntPtr(void *dll_allocated_array)
{ }
void MRFreeDLL_CPP_String_ByPSTR(void *dll_string)
{ }
int MRTornadoPoints_CalcPlotPoints(int idSession, long long PlotType, long long NumberOfTranches, double CumulativePercentile, double *y1, double *y2, double *dbMedianPos, int *inputs_inds_sorted)
{ NA_OUT_D(dbMedianPos); return 0; }
int MRTornadoPoints_CloseSession(int idSession)
{ return 0; }
int MRTornadoPoints_CreateNewSession(void)
{ return 0; }
int MRTornadoPoints_Init(int idSession, long long NumberOfVars, long long indOfBaseVar, long long NumberOfSamples)
{ return 0; }
int MRTornadoPoints_SetVariableSamples(int idSession, long long idVar, double *samples)
{ return 0; }
int MRVarsAddExpressionVar(unsigned long long idProfile, int idExpression, int IsInputVar, uint16_t *VarName, uint16_t *FileName)
{ return 0; }
int MRVarsAddSamples(unsigned long long idProfile, uint16_t *VarName, double *samples, int count)
{ return 0; }
int MRVarsCalculateNicePercentiles(unsigned long long idProfile, uint16_t *VarName, double *p, double *x, int count)
{ return 0; }
int MRVarsCalculatePercentile(unsigned long long idProfile, uint16_t *VarName, double p, double *x)
{ NA_OUT_D(x); return 0; }
int MRVarsCalculatePercentiles(unsigned long long idProfile, uint16_t *VarName, double *p, double *x, int count)
{ return 0; }
int MRVarsCalculateProbabilities(unsigned long long idProfile, uint16_t *VarName, double *x, double *p, int count)
{ return 0; }
int MRVarsCalculateProbability(unsigned long long idProfile, uint16_t *VarName, double x, double *p)
{ NA_OUT_D(p); return 0; }
int MRVarsClearCache(unsigned long long idProfile, int nMode)
{ return 0; }
int MRVarsClearSamples(unsigned long long idProfile, uint16_t *VarName)
{ return 0; }
int MRVarsCloseProfile(unsigned long long idProfile)
{ return 0; }
int MRVarsCompileExpression(unsigned long long idProfile, int idExpression, uint16_t *strExpression)
{ return 0; }
int MRVarsCopyFileToModel_DataSourceFolder(unsigned long long idProfile, uint16_t *FileName, uint16_t *ModelName, uint16_t *Version)
{ return 0; }
int MRVarsCreateExpression(unsigned long long idProfile)
{ return 0; }
int MRVarsCumulAChart_AddVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsCumulAChart_AddVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsCumulAChart_CalculateBars(unsigned long long ObjPtr, int bAutoRange, double HSmin, double HSmax, int nNumberOfBars)
{ return 0; }
int MRVarsCumulAChart_ClearCache(unsigned long long ChartID)
{ return 0; }
int MRVarsCumulAChart_DeleteVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsCumulAChart_DeleteVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsCumulAChart_GetBars_ForVar(unsigned long long ChartID, uint16_t *VarName, double *StartPos, double *BarWidth, int *NumberOfBars, double *bars, int bars_buffer_length)
{ NA_OUT_D(StartPos); NA_OUT_D(BarWidth); if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsCumulAChart_GetBarsCount(unsigned long long ChartID, int *NumberOfBars)
{ if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsCumulAChart_GetRange(unsigned long long ChartID, double *Min, double *Max)
{ NA_OUT_D(Min); NA_OUT_D(Max); return 0; }
int MRVarsCumulAChart_GetVarCount(unsigned long long ChartID, int *nVarsCount)
{ if (nVarsCount) *nVarsCount = 0; return 0; }
int MRVarsCumulAChart_GetVarName(unsigned long long ChartID, int IndexOfVar, uint16_t *NameBuffer, int NameBufferSize)
{ return 0; }
int MRVarsCumulAChart_GetVarNameLength(unsigned long long ChartID, int IndexOfVar, int *VarNameLength)
{ if (VarNameLength) *VarNameLength = 0; return 0; }
int MRVarsCumulAChart_RecalculateBars(unsigned long long ObjPtr)
{ return 0; }
int MRVarsCumulAChartClose(unsigned long long ObjPtr)
{ return 0; }
unsigned long long MRVarsCumulAChartCreate(uint16_t *ProfileName)
{ return 0; }
int MRVarsCumulDChart_AddVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsCumulDChart_AddVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsCumulDChart_CalculateBars(unsigned long long ObjPtr, int bAutoRange, double HSmin, double HSmax, int nNumberOfBars)
{ return 0; }
int MRVarsCumulDChart_ClearCache(unsigned long long ChartID)
{ return 0; }
int MRVarsCumulDChart_DeleteVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsCumulDChart_DeleteVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsCumulDChart_GetBars_ForVar(unsigned long long ChartID, uint16_t *VarName, double *StartPos, double *BarWidth, int *NumberOfBars, double *bars, int bars_buffer_length)
{ NA_OUT_D(StartPos); NA_OUT_D(BarWidth); if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsCumulDChart_GetBarsCount(unsigned long long ChartID, int *NumberOfBars)
{ if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsCumulDChart_GetRange(unsigned long long ChartID, double *Min, double *Max)
{ NA_OUT_D(Min); NA_OUT_D(Max); return 0; }
int MRVarsCumulDChart_GetVarCount(unsigned long long ChartID, int *nVarsCount)
{ if (nVarsCount) *nVarsCount = 0; return 0; }
int MRVarsCumulDChart_GetVarName(unsigned long long ChartID, int IndexOfVar, uint16_t *NameBuffer, int NameBufferSize)
{ return 0; }
int MRVarsCumulDChart_GetVarNameLength(unsigned long long ChartID, int IndexOfVar, int *VarNameLength)
{ if (VarNameLength) *VarNameLength = 0; return 0; }
int MRVarsCumulDChart_RecalculateBars(unsigned long long ObjPtr)
{ return 0; }
int MRVarsCumulDChartClose(unsigned long long ObjPtr)
{ return 0; }
unsigned long long MRVarsCumulDChartCreate(uint16_t *ProfileName)
{ return 0; }
int MRVarsDeleteFile(unsigned long long idProfile, uint16_t *FileName)
{ return 0; }
int MRVarsEvaluate(unsigned long long idProfile, int idExpression, int bCheckVarsLengths)
{ return 0; }
unsigned long long MRVarsGetModelDataFolder(unsigned long long ModelID, unsigned long long *FolderNamePtr)
{ if (FolderNamePtr) *FolderNamePtr = 0; return 0; }
int MRVarsGetModelLastVersion(unsigned long long idProfile, uint16_t *ModelName, unsigned long long *Version_ptr)
{ if (Version_ptr) *Version_ptr = 0; return 0; }
unsigned long long MRVarsGetModels(unsigned long long idProfile, unsigned long long *xml_string_ptr, int *ModelsCount)
{ if (xml_string_ptr) *xml_string_ptr = 0; if (ModelsCount) *ModelsCount = 0; return 0; }
int MRVarsGetModelsCount(unsigned long long idProfile, int *ModelsCount)
{ if (ModelsCount) *ModelsCount = 0; return 0; }
unsigned long long MRVarsGetModelVarsCount(unsigned long long ModelID, int *VarsCount)
{ if (VarsCount) *VarsCount = 0; return 0; }
unsigned long long MRVarsGetModelVarsNames(unsigned long long ModelID, unsigned long long *vars_array_ptr)
{ if (vars_array_ptr) *vars_array_ptr = 0; return 0; }
int MRVarsGetModelVersions(unsigned long long idProfile, uint16_t *ModelName, unsigned long long *xml_string_ptr)
{ if (xml_string_ptr) *xml_string_ptr = 0; return 0; }
unsigned long long MRVarsGetModelXML_W(unsigned long long ModelID, unsigned long long *xml_string_ptr)
{ if (xml_string_ptr) *xml_string_ptr = 0; return 0; }
int MRVarsGetProfilePath(unsigned long long idProfile, unsigned long long *ProfilePathPtr)
{ if (ProfilePathPtr) *ProfilePathPtr = 0; return 0; }
int MRVarsGetSamples(unsigned long long idProfile, uint16_t *VarName, double *samples, int count, int *readed_count)
{ if (readed_count) *readed_count = 0; return 0; }
int MRVarsGetSamples_FromFile(uint16_t *strFileName, double *samples, int count, int *count_readed)
{ if (count_readed) *count_readed = 0; return 0; }
int MRVarsGetSamplesChunk(unsigned long long idProfile, uint16_t *VarName, int StartFrom, double *samples, int count, int *readed_count)
{ if (readed_count) *readed_count = 0; return 0; }
int MRVarsGetSamplesCount(unsigned long long idProfile, uint16_t *VarName, int *count)
{ if (count) *count = 0; return 0; }
int MRVarsGetSamplesCount_FromFile(uint16_t *strFileName, long long *count)
{ if (count) *count = 0; return 0; }
int MRVarsGetStatistics(unsigned long long idProfile, uint16_t *VarName, double *dbMean, double *dbMin, double *dbMax, double *dbVariance, double *dbCofV, double *dbStDev, double *dbSkewness, double *dbKurtosis, double *dbRiskRatio, int *SamplesCount, int *ErrorsNumber)
{ NA_OUT_D(dbMean); NA_OUT_D(dbMin); NA_OUT_D(dbMax); NA_OUT_D(dbVariance); NA_OUT_D(dbCofV); NA_OUT_D(dbStDev); NA_OUT_D(dbSkewness); NA_OUT_D(dbKurtosis); NA_OUT_D(dbRiskRatio); if (SamplesCount) *SamplesCount = 0; if (ErrorsNumber) *ErrorsNumber = 0; return 0; }
int MRVarsHistogramChart_AddVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsHistogramChart_AddVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsHistogramChart_CalculateBars(unsigned long long ObjPtr, int bAutoRange, double HSmin, double HSmax, int nNumberOfBars)
{ return 0; }
int MRVarsHistogramChart_ClearCache(unsigned long long ChartID)
{ return 0; }
int MRVarsHistogramChart_DeleteVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsHistogramChart_DeleteVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsHistogramChart_GetBars_ForVar(unsigned long long ChartID, uint16_t *VarName, double *StartPos, double *BarWidth, int *NumberOfBars, double *bars, int bars_buffer_length)
{ NA_OUT_D(StartPos); NA_OUT_D(BarWidth); if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsHistogramChart_GetBarsCount(unsigned long long ChartID, int *NumberOfBars)
{ if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsHistogramChart_GetRange(unsigned long long ChartID, double *Min, double *Max)
{ NA_OUT_D(Min); NA_OUT_D(Max); return 0; }
int MRVarsHistogramChart_GetVarCount(unsigned long long ChartID, int *nVarsCount)
{ if (nVarsCount) *nVarsCount = 0; return 0; }
int MRVarsHistogramChart_GetVarName(unsigned long long ChartID, int IndexOfVar, uint16_t *NameBuffer, int NameBufferSize)
{ return 0; }
int MRVarsHistogramChart_GetVarNameLength(unsigned long long ChartID, int IndexOfVar, int *VarNameLength)
{ if (VarNameLength) *VarNameLength = 0; return 0; }
int MRVarsHistogramChart_RecalculateBars(unsigned long long ObjPtr)
{ return 0; }
int MRVarsHistogramChartClose(unsigned long long ObjPtr)
{ return 0; }
unsigned long long MRVarsHistogramChartCreate(uint16_t *ProfileName)
{ return 0; }
int MRVarsImportSimulationModel(unsigned long long ModelID, uint16_t *SimulationResultsFile)
{ return 0; }
int MRVarsImportSimulationModelEx(unsigned long long idProfile, uint16_t *FileName, uint16_t *ModelName, uint16_t *Version)
{ return 0; }
int MRVarsIsModelVar(unsigned long long ModelID, uint16_t *VarName)
{ return 0; }
int MRVarsLockExpressionVariables(unsigned long long idProfile, int idExpression, unsigned int TimeOut)
{ return 0; }
void *MRVarsModel_EmbeddedReports_GetArea(unsigned long long ModelID, int posArea)
{ return NULL; }
void *MRVarsModel_EmbeddedReports_GetAreaName(void *areaPtr)
{ return NULL; }
int MRVarsModel_EmbeddedReports_GetAreaRect(void *areaPtr, int *Left, int *Top, int *Right, int *Bottom)
{ if (Left) *Left = 0; if (Top) *Top = 0; if (Right) *Right = 0; if (Bottom) *Bottom = 0; return 0; }
void *MRVarsModel_EmbeddedReports_GetAreaRef(void *areaPtr)
{ return NULL; }
int MRVarsModel_EmbeddedReports_GetAreasCount(unsigned long long ModelID)
{ return 0; }
int MRVarsModel_EmbeddedReports_GetAreaSimulationsCount(void *areaPtr)
{ return 0; }
void *MRVarsModel_EmbeddedReports_GetAreaValue(void *ValuesPtr, int ValueIndex)
{ return NULL; }
void *MRVarsModel_EmbeddedReports_GetAreaValueBorder(void *BordersPtr, int nPos)
{ return NULL; }
int MRVarsModel_EmbeddedReports_GetAreaValueBorderOptions(void *BorderPtr, int *Index, int *LineStyle, int *Weight, unsigned int *Color)
{ if (Index) *Index = 0; if (LineStyle) *LineStyle = 0; if (Weight) *Weight = 0; if (Color) *Color = 0; return 0; }
void *MRVarsModel_EmbeddedReports_GetAreaValueBorders(void *ValuePtr)
{ return NULL; }
int MRVarsModel_EmbeddedReports_GetAreaValueBordersCount(void *BordersPtr)
{ return 0; }
int MRVarsModel_EmbeddedReports_GetAreaValueFont(void *ValuePtr, void **pstrFontName, int *FontSize, int *Bold, int *Italic, int *Underline, int *StrikeOut)
{ if (pstrFontName) *pstrFontName = 0; if (FontSize) *FontSize = 0; if (Bold) *Bold = 0; if (Italic) *Italic = 0; if (Underline) *Underline = 0; if (StrikeOut) *StrikeOut = 0; return 0; }
int MRVarsModel_EmbeddedReports_GetAreaValueOptions(void *ValuePtr, int *Row, int *Col, int *TypeOfValue, double *dbValue, void **pStrValue, void **pNumberFormat, unsigned int *TextClr, unsigned int *BkClr)
{ if (Row) *Row = 0; if (Col) *Col = 0; if (TypeOfValue) *TypeOfValue = 0; NA_OUT_D(dbValue); if (pStrValue) *pStrValue = 0; if (pNumberFormat) *pNumberFormat = 0; if (TextClr) *TextClr = 0; if (BkClr) *BkClr = 0; return 0; }
void *MRVarsModel_EmbeddedReports_GetAreaValues(void *areaPtr, int SimulationIndex)
{ return NULL; }
int MRVarsModel_EmbeddedReports_GetAreaValuesCount(void *ValuesPtr)
{ return 0; }
int MRVarsModelAddObject(unsigned long long ModelID, uint16_t *ObjectReference)
{ return 0; }
int MRVarsModelAddVariable(unsigned long long ModelID, uint16_t *VariableReference)
{ return 0; }
int MRVarsModelClose(unsigned long long ModelID)
{ return 0; }
unsigned long long MRVarsModelCreate(unsigned long long idProfile, uint16_t *ModelName, uint16_t *version, unsigned long long *idProfileData)
{ if (idProfileData) *idProfileData = 0; return 0; }
unsigned long long MRVarsModelOpen(unsigned long long idProfile, uint16_t *ModelName, uint16_t *version, unsigned long long *idProfileData)
{ if (idProfileData) *idProfileData = 0; return 0; }
unsigned long long MRVarsOpenProfile(uint16_t *Profile)
{ return 0; }
int MRVarsParetoChart_AddVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsParetoChart_AddVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsParetoChart_CalculateBars(unsigned long long ObjPtr, int bAutoRange, double HSmin, double HSmax, int nNumberOfBars, int nNumberOfCumulPoints)
{ return 0; }
int MRVarsParetoChart_ClearCache(unsigned long long ChartID)
{ return 0; }
int MRVarsParetoChart_DeleteVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsParetoChart_DeleteVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsParetoChart_GetCumulativeBars_ForVar(unsigned long long ChartID, uint16_t *VarName, double *StartPos, double *BarWidth, int *NumberOfBars, double *cumul_bars, int bars_buffer_length)
{ NA_OUT_D(StartPos); NA_OUT_D(BarWidth); if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsParetoChart_GetCumulativeBarsCount(unsigned long long ChartID, int *NumberOfBars)
{ if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsParetoChart_GetHistogramBars_ForVar(unsigned long long ChartID, uint16_t *VarName, double *StartPos, double *BarWidth, int *NumberOfBars, double *bars, int bars_buffer_length)
{ NA_OUT_D(StartPos); NA_OUT_D(BarWidth); if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsParetoChart_GetHistogramBarsCount(unsigned long long ChartID, int *NumberOfBars)
{ if (NumberOfBars) *NumberOfBars = 0; return 0; }
int MRVarsParetoChart_GetRange(unsigned long long ChartID, double *Min, double *Max)
{ NA_OUT_D(Min); NA_OUT_D(Max); return 0; }
int MRVarsParetoChart_GetVarCount(unsigned long long ChartID, int *nVarsCount)
{ if (nVarsCount) *nVarsCount = 0; return 0; }
int MRVarsParetoChart_GetVarName(unsigned long long ChartID, int IndexOfVar, uint16_t *NameBuffer, int NameBufferSize)
{ return 0; }
int MRVarsParetoChart_GetVarNameLength(unsigned long long ChartID, int IndexOfVar, int *VarNameLength)
{ if (VarNameLength) *VarNameLength = 0; return 0; }
int MRVarsParetoChart_RecalculateBars(unsigned long long ObjPtr)
{ return 0; }
int MRVarsParetoChartClose(unsigned long long ObjPtr)
{ return 0; }
unsigned long long MRVarsParetoChartCreate(uint16_t *ProfileName)
{ return 0; }
int MRVarsPreparePercentiles(unsigned long long idProfile, uint16_t *VarName)
{ return 0; }
int MRVarsPrepareStatistics(unsigned long long idProfile, uint16_t *VarName)
{ return 0; }
int MRVarsProfileIsValid(unsigned long long idProfile)
{ return 0; }
int MRVarsSaveSamples(unsigned long long idProfile, uint16_t *VarName, double *samples, int count)
{ return 0; }
int MRVarsSetCacheSize(unsigned long long idProfile, int idExpression, int nCacheSize)
{ return 0; }
int MRVarsSetProfilePath(unsigned long long idProfile, uint16_t *ProfilePath)
{ return 0; }
int MRVarsSpiderChart_AddVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsSpiderChart_AddVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsSpiderChart_CalculateBars(unsigned long long ObjPtr, int nMode, int nTranches, double dbP)
{ return 0; }
int MRVarsSpiderChart_ClearCache(unsigned long long ChartID)
{ return 0; }
int MRVarsSpiderChart_DeleteVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsSpiderChart_DeleteVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsSpiderChart_GetMedian(unsigned long long ChartID, double *dbMedian)
{ NA_OUT_D(dbMedian); return 0; }
int MRVarsSpiderChart_GetP(unsigned long long ChartID, double *P)
{ NA_OUT_D(P); return 0; }
int MRVarsSpiderChart_GetTranches(unsigned long long ChartID, int *nTranches)
{ if (nTranches) *nTranches = 0; return 0; }
int MRVarsSpiderChart_GetTranches_BySeriesIndex(unsigned long long ChartID, int IndexOfBar, int *IndexOfVar, double *Tranches, int Tranches_buffer_length)
{ if (IndexOfVar) *IndexOfVar = 0; return 0; }
int MRVarsSpiderChart_GetTranches_ByVarIndex(unsigned long long ChartID, int IndexOfVar, int *IndexOfBar, double *Tranches, int Tranches_buffer_length)
{ if (IndexOfBar) *IndexOfBar = 0; return 0; }
int MRVarsSpiderChart_GetVarCount(unsigned long long ChartID, int *nVarsCount)
{ if (nVarsCount) *nVarsCount = 0; return 0; }
int MRVarsSpiderChart_GetVarName(unsigned long long ChartID, int IndexOfVar, uint16_t *NameBuffer, int NameBufferSize)
{ return 0; }
int MRVarsSpiderChart_GetVarNameLength(unsigned long long ChartID, int IndexOfVar, int *VarNameLength)
{ if (VarNameLength) *VarNameLength = 0; return 0; }
int MRVarsSpiderChart_RecalculateBars(unsigned long long ObjPtr)
{ return 0; }
int MRVarsSpiderChart_SetBaseVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsSpiderChartClose(unsigned long long ObjPtr)
{ return 0; }
unsigned long long MRVarsSpiderChartCreate(uint16_t *ProfileName)
{ return 0; }
int MRVarsSumFiles(int FilesCount, uint16_t **FileNames, uint16_t *Summary_FileName)
{ return 0; }
int MRVarsSumFiles_ToArray(int FilesCount, uint16_t **FileNames, double *result_array, int result_array_size)
{ return 0; }
int MRVarsTornadoChart_AddVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsTornadoChart_AddVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsTornadoChart_CalculateBars(unsigned long long ObjPtr, int nMode, int nTranches, double dbP)
{ return 0; }
int MRVarsTornadoChart_ClearCache(unsigned long long ChartID)
{ return 0; }
int MRVarsTornadoChart_DeleteVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsTornadoChart_DeleteVarAndRecalculate(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsTornadoChart_GetBarInfo_ByBarIndex(unsigned long long ChartID, int IndexOfBar, int *IndexOfVar, double *left, double *right)
{ if (IndexOfVar) *IndexOfVar = 0; NA_OUT_D(left); NA_OUT_D(right); return 0; }
int MRVarsTornadoChart_GetBarInfo_ByVarIndex(unsigned long long ChartID, int IndexOfVar, int *IndexOfBar, double *left, double *right)
{ if (IndexOfBar) *IndexOfBar = 0; NA_OUT_D(left); NA_OUT_D(right); return 0; }
int MRVarsTornadoChart_GetMedian(unsigned long long ChartID, double *dbMedian)
{ NA_OUT_D(dbMedian); return 0; }
int MRVarsTornadoChart_GetP(unsigned long long ChartID, double *P)
{ NA_OUT_D(P); return 0; }
int MRVarsTornadoChart_GetTranches(unsigned long long ChartID, int *nTranches)
{ if (nTranches) *nTranches = 0; return 0; }
int MRVarsTornadoChart_GetVarCount(unsigned long long ChartID, int *nVarsCount)
{ if (nVarsCount) *nVarsCount = 0; return 0; }
int MRVarsTornadoChart_GetVarName(unsigned long long ChartID, int IndexOfVar, uint16_t *NameBuffer, int NameBufferSize)
{ return 0; }
int MRVarsTornadoChart_GetVarNameLength(unsigned long long ChartID, int IndexOfVar, int *VarNameLength)
{ if (VarNameLength) *VarNameLength = 0; return 0; }
int MRVarsTornadoChart_RecalculateBars(unsigned long long ObjPtr)
{ return 0; }
int MRVarsTornadoChart_SetBaseVar(unsigned long long ObjPtr, uint16_t *VarName)
{ return 0; }
int MRVarsTornadoChartClose(unsigned long long ObjPtr)
{ return 0; }
unsigned long long MRVarsTornadoChartCreate(uint16_t *ProfileName)
{ return 0; }
int MRVarsUnlockExpressionVariables(unsigned long long idProfile, int idExpression)
{ return 0; }
void OnEndCellEdit_LIBCore(uint16_t *strCell)
{ }
int RV_AddModelVariable(unsigned long long ModelPtr, int bInput, uint16_t *name, uint16_t *units, uint16_t *range_name, int position_in_range, uint16_t *Category)
{ return 0; }
void RV_AddSpecialEmbeddedReportsRange(uint16_t *ModelRiskRef, uint16_t *Name)
{ }
int RV_Axis_CalculateScalingFactors(unsigned long long AxisOptionsPtr, double DataMin, double DataMax, int TicksCount, double *axis_left, double *axis_right, double *axis_step, double *scale_unit, int *Decimals, int *StepOrder)
{ NA_OUT_D(axis_left); NA_OUT_D(axis_right); NA_OUT_D(axis_step); NA_OUT_D(scale_unit); if (Decimals) *Decimals = 0; if (StepOrder) *StepOrder = 0; return 0; }
double RV_Axis_CustomRange_GetMax(unsigned long long AxisOptionsPtr)
{ return NAN; }
double RV_Axis_CustomRange_GetMin(unsigned long long AxisOptionsPtr)
{ return NAN; }
double RV_Axis_CustomRange_GetStep(unsigned long long AxisOptionsPtr)
{ return NAN; }
double RV_Axis_GetCustom_Angle(unsigned long long AxisOptionsPtr)
{ return NAN; }
int RV_Axis_GetCustom_Decimals(unsigned long long AxisOptionsPtr)
{ return 0; }
void RV_Axis_GetCustom_FormatString(unsigned long long AxisOptionsPtr, unsigned long long *FormatStringPtr)
{ if (FormatStringPtr) *FormatStringPtr = 0; }
int RV_Axis_GetCustom_FormatType(unsigned long long AxisOptionsPtr)
{ return 0; }
double RV_Axis_GetCustom_ScaleFactor(unsigned long long AxisOptionsPtr)
{ return NAN; }
void RV_Axis_GetCustom_Title(unsigned long long AxisOptionsPtr, unsigned long long *TitlePtr)
{ if (TitlePtr) *TitlePtr = 0; }
int RV_Axis_IsAutoAngle(unsigned long long AxisOptionsPtr)
{ return 0; }
int RV_Axis_IsAutoDecimals(unsigned long long AxisOptionsPtr)
{ return 0; }
int RV_Axis_IsAutoRange(unsigned long long AxisOptionsPtr)
{ return 0; }
int RV_Axis_IsAutoScaleFactor(unsigned long long AxisOptionsPtr)
{ return 0; }
int RV_Axis_IsAutoTitle(unsigned long long AxisOptionsPtr)
{ return 0; }
int RV_BuildEsaChartTemplate(unsigned long long ModelPtr, uint16_t *outputRef)
{ return 0; }
int RV_Chart_AddSimulation(unsigned long long ChartPtr, int Simulation)
{ return 0; }
int RV_Chart_AddVar(unsigned long long ChartPtr, int VarID)
{ return 0; }
int RV_Chart_AddVarRange(unsigned long long ChartPtr, uint16_t *RangeName)
{ return 0; }
int RV_Chart_GetAxisOptions(unsigned long long ChartPtr, int AxisType, unsigned long long *AxisOptionsPtr)
{ if (AxisOptionsPtr) *AxisOptionsPtr = 0; return 0; }
int RV_Chart_GetAxisXOptions(unsigned long long ChartPtr, unsigned long long *AxisOptionsPtr)
{ if (AxisOptionsPtr) *AxisOptionsPtr = 0; return 0; }
int RV_Chart_GetAxisY2Options(unsigned long long ChartPtr, unsigned long long *AxisOptionsPtr)
{ if (AxisOptionsPtr) *AxisOptionsPtr = 0; return 0; }
int RV_Chart_GetAxisYOptions(unsigned long long ChartPtr, unsigned long long *AxisOptionsPtr)
{ if (AxisOptionsPtr) *AxisOptionsPtr = 0; return 0; }
int RV_Chart_GetColorBackground(unsigned long long ChartPtr, unsigned int *BackgroundColor)
{ if (BackgroundColor) *BackgroundColor = 0; return 0; }
int RV_Chart_GetColorChartbox(unsigned long long ChartPtr, unsigned int *ChartboxColor)
{ if (ChartboxColor) *ChartboxColor = 0; return 0; }
int RV_Chart_GetCumulativeSliderP(unsigned long long ChartPtr, int idSlider, double *p)
{ NA_OUT_D(p); return 0; }
int RV_Chart_GetCumulativeSliderProbType(unsigned long long ChartPtr, int idSlider, int *ProbabilityType)
{ if (ProbabilityType) *ProbabilityType = 0; return 0; }
int RV_Chart_GetCumulativeSlidersCount(unsigned long long ChartPtr)
{ return 0; }
int RV_Chart_GetCumulativeSliderX(unsigned long long ChartPtr, int idSlider, double *x)
{ NA_OUT_D(x); return 0; }
int RV_Chart_GetHistogramCountOfBars(unsigned long long ChartPtr, int *CountOfBars)
{ if (CountOfBars) *CountOfBars = 0; return 0; }
int RV_Chart_GetHistogramSliderP(unsigned long long ChartPtr, int idSlider, double *p)
{ NA_OUT_D(p); return 0; }
int RV_Chart_GetHistogramSliderX(unsigned long long ChartPtr, int idSlider, double *x)
{ NA_OUT_D(x); return 0; }
void RV_Chart_GetName(unsigned long long ChartPtr, unsigned long long *ChartNamePtr)
{ if (ChartNamePtr) *ChartNamePtr = 0; }
int RV_Chart_GetOption(unsigned long long ChartPtr, int Pos, unsigned long long *ChartOptionPtr)
{ if (ChartOptionPtr) *ChartOptionPtr = 0; return 0; }
int RV_Chart_GetOptionsCount(unsigned long long ChartPtr)
{ return 0; }
int RV_Chart_GetScatter_PointsCount(unsigned long long ChartPtr, int *PointsCount)
{ if (PointsCount) *PointsCount = 0; return 0; }
int RV_Chart_GetScatterMode(unsigned long long ChartPtr, int *ScatterMode)
{ if (ScatterMode) *ScatterMode = 0; return 0; }
int RV_Chart_GetScatterSlidersPosP(unsigned long long ChartPtr, double *leftP, double *rightP, double *topP, double *bottomP)
{ NA_OUT_D(leftP); NA_OUT_D(rightP); NA_OUT_D(topP); NA_OUT_D(bottomP); return 0; }
int RV_Chart_GetSelectionsContainer(unsigned long long ChartPtr, unsigned long long *SelectionsContainerPtr)
{ if (SelectionsContainerPtr) *SelectionsContainerPtr = 0; return 0; }
int RV_Chart_GetShowLegend(unsigned long long ChartPtr, int *ShowLegend)
{ if (ShowLegend) *ShowLegend = 0; return 0; }
int RV_Chart_GetSpiderCumulativePercentile(unsigned long long ChartPtr, double *P)
{ NA_OUT_D(P); return 0; }
int RV_Chart_GetSpiderMode(unsigned long long ChartPtr, int *Mode)
{ if (Mode) *Mode = 0; return 0; }
int RV_Chart_GetSpiderNumberOfTranches(unsigned long long ChartPtr, int *NumberOfTranches)
{ if (NumberOfTranches) *NumberOfTranches = 0; return 0; }
int RV_Chart_GetTornadoCumulativePercentile(unsigned long long ChartPtr, double *P)
{ NA_OUT_D(P); return 0; }
int RV_Chart_GetTornadoMode(unsigned long long ChartPtr, int *Mode)
{ if (Mode) *Mode = 0; return 0; }
int RV_Chart_GetTornadoNumberOfTranches(unsigned long long ChartPtr, int *NumberOfTranches)
{ if (NumberOfTranches) *NumberOfTranches = 0; return 0; }
int RV_Chart_GetTrend_PercentilesP(unsigned long long ChartPtr, double *PercentilesP, int *MiddleIsMean)
{ if (MiddleIsMean) *MiddleIsMean = 0; return 0; }
int RV_Chart_GetType(unsigned long long ChartPtr)
{ return 0; }
void RV_Chart_GetTypeName(int nChartType, unsigned long long *ChartTypeNamePtr)
{ if (ChartTypeNamePtr) *ChartTypeNamePtr = 0; }
int RV_Chart_IsActive(unsigned long long ChartPtr)
{ return 0; }
void RV_Chart_RemoveAllVars(unsigned long long ChartPtr)
{ }
int RV_Chart_RemoveSimulation(unsigned long long ChartPtr, int Simulation)
{ return 0; }
int RV_Chart_RemoveVar(unsigned long long ChartPtr, int VarID)
{ return 0; }
int RV_Chart_SetActive(unsigned long long ChartPtr)
{ return 0; }
int RV_Chart_SetActiveSimulation(unsigned long long ChartPtr, int Simulation)
{ return 0; }
int RV_Chart_SetActiveVar(unsigned long long ChartPtr, int VarID)
{ return 0; }
void RV_Chart_SetName(unsigned long long ChartPtr, uint16_t *ChartName)
{ }
void RV_ChartOption_GetName(unsigned long long ChartOptionPtr, unsigned long long *NamePtr)
{ if (NamePtr) *NamePtr = 0; }
void RV_ChartOption_GetOptionValue(unsigned long long ChartOptionPtr, unsigned long long *OptionValuePtr)
{ if (OptionValuePtr) *OptionValuePtr = 0; }
int RV_Charts_AddChart(unsigned long long ModelPtr, int nChartType, unsigned long long *ChartPtr)
{ if (ChartPtr) *ChartPtr = 0; return 0; }
int RV_Charts_DeleteAllCharts(unsigned long long ModelPtr)
{ return 0; }
int RV_Charts_DeleteChart(unsigned long long ModelPtr, int nChartPos)
{ return 0; }
int RV_Charts_GetChart(unsigned long long ModelPtr, int nChartPos, unsigned long long *ChartPtr)
{ if (ChartPtr) *ChartPtr = 0; return 0; }
int RV_Charts_GetCount(unsigned long long ModelPtr)
{ return 0; }
void RV_CloseSimulationData(unsigned long long ModelPtr)
{ }
void RV_CloseSimulationModel(unsigned long long ModelPtr)
{ }
void RV_CloseSimulationModel_Safe(unsigned long long *ModelPtr)
{ }
int RV_CreateSimulationModel(uint16_t *ModelName, unsigned long long *ModelPtr)
{ if (ModelPtr) *ModelPtr = 0; return 0; }
void RV_EnableRegistrySignals(int bEnable)
{ }
int RV_EndSample(unsigned long long ModelPtr)
{ return 0; }
int RV_EndSimulation(unsigned long long ModelPtr)
{ return 0; }
int RV_EndSimulationModel(unsigned long long ModelPtr)
{ return 0; }
void RV_Free(void)
{ }
int RV_GetModelData(unsigned long long ModelPtr, int Simulation, int VarID, double *data, int data_length, int SamplesToRead, int bCheckFilterAndErrors, long long *nFilteredNumber, long long *nErrorsNumber)
{ if (nFilteredNumber) *nFilteredNumber = 0; if (nErrorsNumber) *nErrorsNumber = 0; return 0; }
int RV_GetModelDataLength(unsigned long long ModelPtr, int Simulation)
{ return 0; }
int RV_GetModelVarID(unsigned long long ModelPtr, uint16_t *name, int *ModelVarID)
{ if (ModelVarID) *ModelVarID = 0; return 0; }
int RV_IsInput(unsigned long long SelectionPtr)
{ return 0; }
int RV_Model_ExportToSID(unsigned long long ModelPtr, uint16_t *SIDFilePath, uint16_t *ShortDescription, uint16_t *Author)
{ return 0; }
int RV_Model_ExportToSIDEx(unsigned long long ModelPtr, uint16_t *SIDFilePath, uint16_t *ShortDescription, uint16_t *Author, int idSimul)
{ return 0; }
int RV_Model_GetIteration(unsigned long long ModelPtr, int Simulation, int *Samples)
{ if (Samples) *Samples = 0; return 0; }
void *RV_Model_GetPathOfTemporarySimulationResultsFile(unsigned long long ModelPtr)
{ return NULL; }
int RV_Model_GetSimulations(unsigned long long ModelPtr, int *Simulations)
{ if (Simulations) *Simulations = 0; return 0; }
int RV_Model_GetVar(unsigned long long ModelPtr, int ModelVarID, unsigned long long *ModelVarPtr)
{ if (ModelVarPtr) *ModelVarPtr = 0; return 0; }
int RV_Model_GetVarsCount(unsigned long long ModelPtr)
{ return 0; }
int RV_Model_SaveChartsOptions(unsigned long long ModelPtr)
{ return 0; }
int RV_Model_SaveSimulationResultsToFile(unsigned long long ModelPtr, uint16_t *lpstrFilePath)
{ return 0; }
int RV_Model_SaveSimulationResultsToFileEx(uint16_t *lpstrDMRFilePath, uint16_t *lpstrVMRSFilePath)
{ return 0; }
void RV_ModelRange_GetName(unsigned long long ModelRangePtr, unsigned long long *RangeNamePtr)
{ if (RangeNamePtr) *RangeNamePtr = 0; }
int RV_ModelRange_GetVarID(unsigned long long ModelRangePtr, int Pos, int *ModelVarID)
{ if (ModelVarID) *ModelVarID = 0; return 0; }
int RV_ModelRange_GetVarsCount(unsigned long long ModelRangePtr)
{ return 0; }
int RV_ModelVar_GetCustomDecimals(unsigned long long ModelVarPtr)
{ return 0; }
void RV_ModelVar_GetCustomFormatString(unsigned long long ModelVarPtr, unsigned long long *CustomFormatStringPtr)
{ if (CustomFormatStringPtr) *CustomFormatStringPtr = 0; }
int RV_ModelVar_GetCustomVarType(unsigned long long ModelVarPtr)
{ return 0; }
void RV_ModelVar_GetLocation(unsigned long long ModelVarPtr, unsigned long long *LocationPtr)
{ if (LocationPtr) *LocationPtr = 0; }
void RV_ModelVar_GetName(unsigned long long ModelVarPtr, unsigned long long *NamePtr)
{ if (NamePtr) *NamePtr = 0; }
void RV_ModelVar_GetRangeName(unsigned long long ModelVarPtr, unsigned long long *RangeNamePtr)
{ if (RangeNamePtr) *RangeNamePtr = 0; }
void RV_ModelVar_GetUnitName(unsigned long long ModelVarPtr, unsigned long long *UnitNamePtr)
{ if (UnitNamePtr) *UnitNamePtr = 0; }
int RV_ModelVar_IsInput(unsigned long long ModelVarPtr)
{ return 0; }
int RV_ModelVar_IsOutput(unsigned long long ModelVarPtr)
{ return 0; }
void RV_OpenSimulationData(unsigned long long ModelPtr)
{ }
unsigned long long RV_OpenSimulationModel(uint16_t *lpModelPath, unsigned long long *ModelPtr)
{ if (ModelPtr) *ModelPtr = 0; return 0; }
int RV_OptionValue_GetDouble(unsigned long long OptionValuePtr, double *dbVal)
{ NA_OUT_D(dbVal); return 0; }
int RV_OptionValue_GetInt(unsigned long long OptionValuePtr, int *nVal)
{ if (nVal) *nVal = 0; return 0; }
int RV_OptionValue_GetString(unsigned long long OptionValuePtr, unsigned long long *StringValPtr)
{ if (StringValPtr) *StringValPtr = 0; return 0; }
int RV_OptionValue_IsDouble(unsigned long long OptionValuePtr)
{ return 0; }
int RV_OptionValue_IsInt(unsigned long long OptionValuePtr)
{ return 0; }
int RV_OptionValue_IsString(unsigned long long OptionValuePtr)
{ return 0; }
int RV_RunSimulationModel(unsigned long long ModelPtr)
{ return 0; }
int RV_SaveVariableSample(unsigned long long ModelPtr, long long idVar, double sample)
{ return 0; }
int RV_SaveVariablesSamples(unsigned long long ModelPtr, double *samples, long long samples_count)
{ return 0; }
unsigned int RV_Selection_GetColor(unsigned long long SelectionPtr)
{ return 0; }
int RV_Selection_GetModelRange(unsigned long long SelectionPtr, unsigned long long *ModelRangePtr)
{ if (ModelRangePtr) *ModelRangePtr = 0; return 0; }
int RV_Selection_GetModelVarID(unsigned long long SelectionPtr, int *ModelVarID)
{ if (ModelVarID) *ModelVarID = 0; return 0; }
int RV_Selection_GetOption(unsigned long long SelectionPtr, int Pos, unsigned long long *SelOptionPtr)
{ if (SelOptionPtr) *SelOptionPtr = 0; return 0; }
int RV_Selection_GetSimulationID(unsigned long long SelectionPtr)
{ return 0; }
int RV_Selection_GetTransparency(unsigned long long SelectionPtr)
{ return 0; }
int RV_Selection_IsOutput(unsigned long long SelectionPtr)
{ return 0; }
int RV_Selection_IsRange(unsigned long long SelectionPtr)
{ return 0; }
int RV_Selection_IsVar(unsigned long long SelectionPtr)
{ return 0; }
int RV_Selection_OptionsCount(unsigned long long SelectionPtr)
{ return 0; }
int RV_SelectionOption_GetID(unsigned long long SelOptionPtr)
{ return 0; }
void RV_SelectionOption_GetOptionValue(unsigned long long SelOptionPtr, unsigned long long *OptionValuePtr)
{ if (OptionValuePtr) *OptionValuePtr = 0; }
int RV_SelectionsContainer_GetActiveSelection(unsigned long long SelectionsContainerPtr, unsigned long long *SelectionPtr)
{ if (SelectionPtr) *SelectionPtr = 0; return 0; }
int RV_SelectionsContainer_GetActiveSelectionPos(unsigned long long SelectionsContainerPtr, int *SelectionPos)
{ if (SelectionPos) *SelectionPos = 0; return 0; }
int RV_SelectionsContainer_GetCount(unsigned long long SelectionsContainerPtr)
{ return 0; }
int RV_SelectionsContainer_GetSelection(unsigned long long SelectionsContainerPtr, int SelectionPos, unsigned long long *SelectionPtr)
{ if (SelectionPtr) *SelectionPtr = 0; return 0; }
void RV_SetChartOptionFile(uint16_t *ChartOptionsFile)
{ }
void RV_SetEmbeddedReportsOptionsFile(uint16_t *EmbeddedReportsOptionsFile)
{ }
int RV_SetForceFirstSimulationContext(int bForce)
{ return 0; }
int RV_SetSimulationNames(unsigned long long ModelPtr, uint16_t **Names, int Count)
{ return 0; }
int RV_SetSimulationOptions(unsigned long long ModelPtr, int Samples, int Simulations)
{ return 0; }
int RV_SetSimulationOptionsAndSeeds(unsigned long long ModelPtr, int Samples, int Simulations, int bUseFixedSeed, int SeedMode, unsigned int *simulations_seeds)
{ return 0; }
int RV_SimulOptions_GetCheckPrecisionAfter(void)
{ return 0; }
unsigned char RV_SimulOptions_GetFixedSeed(void)
{ return 0; }
int RV_SimulOptions_GetMultiplySeedsType(void)
{ return 0; }
unsigned char RV_SimulOptions_GetRefreshExcel(void)
{ return 0; }
int RV_SimulOptions_GetRefreshRate(void)
{ return 0; }
int RV_SimulOptions_GetSamples(void)
{ return 0; }
unsigned int RV_SimulOptions_GetSeed(int SeedIndex)
{ return 0; }
int RV_SimulOptions_GetSeedsCount(void)
{ return 0; }
unsigned char RV_SimulOptions_GetShowResultsAtEnd(void)
{ return 0; }
void *RV_SimulOptions_GetSimulationName(int SimulIndex)
{ return NULL; }
int RV_SimulOptions_GetSimulationNamesCount(void)
{ return 0; }
int RV_SimulOptions_GetSimulations(void)
{ return 0; }
unsigned char RV_SimulOptions_GetStopOnOutputError(void)
{ return 0; }
unsigned char RV_SimulOptions_GetUseGotoSample(void)
{ return 0; }
unsigned char RV_SimulOptions_LoadFromWorkbook(void)
{ return 0; }
unsigned char RV_SimulOptions_SaveToWorkbook(void)
{ return 0; }
void RV_SimulOptions_SetCheckPrecisionAfter(int SamplesToCheck)
{ }
void RV_SimulOptions_SetFixedSeed(unsigned char UseFixedSeed)
{ }
void RV_SimulOptions_SetMultiplySeedsType(int MultiplySeedsType)
{ }
void RV_SimulOptions_SetRefreshExcel(unsigned char RefreshExcel)
{ }
void RV_SimulOptions_SetRefreshRate(int RefreshRate)
{ }
void RV_SimulOptions_SetSamples(int SamplesCount)
{ }
void RV_SimulOptions_SetSeeds(unsigned int *Seeds, int SeedsCount)
{ }
void RV_SimulOptions_SetSeedsCount(int SeedsCount)
{ }
void RV_SimulOptions_SetShowResultsAtEnd(unsigned char ShowResultsAtEnd)
{ }
void RV_SimulOptions_SetSimulationNames(uint16_t **Names, int SimulNamesCount)
{ }
void RV_SimulOptions_SetSimulationNamesCount(int SimulNamesCount)
{ }
void RV_SimulOptions_SetSimulations(int SimulationsCount)
{ }
void RV_SimulOptions_SetStopOnOutputError(unsigned char StopOnOutputError)
{ }
void RV_SimulOptions_SetUseGotoSample(unsigned char UseGotoSample)
{ }
int RV_StartSample(unsigned long long ModelPtr)
{ return 0; }
int RV_StartSimulation(unsigned long long ModelPtr)
{ return 0; }
void SetAllowSimStop_LIBCore(unsigned char bAllowSimStop)
{ }
void SetDelimiters(uint16_t *ListSeparator, uint16_t *DecimalSeparator)
{ }
int SIDFile_GetAuthor(void **AuthorPtr, uint16_t *FullPath)
{ if (AuthorPtr) *AuthorPtr = 0; return 0; }
int SIDFile_GetDate(void **DateStringPtr, uint16_t *FullPath)
{ if (DateStringPtr) *DateStringPtr = 0; return 0; }
int SIDFile_GetSamplesNumber(int *Samples, uint16_t *FullPath)
{ if (Samples) *Samples = 0; return 0; }
int SIDFile_GetVarData(double *buffer, int buffer_length, uint16_t *FullPath)
{ return 0; }
int SIDFile_GetVarFormats(unsigned long long *FormatsPtr, uint16_t *FullPath)
{ if (FormatsPtr) *FormatsPtr = 0; return 0; }
int SIDFile_GetVarNames(unsigned long long *NamesPtr, uint16_t *FullPath)
{ if (NamesPtr) *NamesPtr = 0; return 0; }
void SIDFile_GetVarsNumber(int *VarCount, uint16_t *FilePath)
{ if (VarCount) *VarCount = 0; }
int SIDFile_GetVarUnits(unsigned long long *UnitsPtr, uint16_t *FullPath)
{ if (UnitsPtr) *UnitsPtr = 0; return 0; }
int SIDFile_SetVarData(uint16_t *FullPath, int nVars, int nSamples, uint16_t **VarNames, uint16_t *Description, uint16_t *strAuthor, double *data)
{ return 0; }
int SIDFile_SetVarData_FromFileVars(uint16_t *SIDFilePath, int nVars, int nSamples, uint16_t **VarNames, uint16_t **FileNames, uint16_t *Description)
{ return 0; }
int SIDFile_SetVarData_FromFileVarsEx(uint16_t *SIDFilePath, int nVars, int nSamples, uint16_t **VarNames, uint16_t **FileNames, uint16_t *Description, uint16_t *strAuthor, uint16_t **pUnits, uint16_t **pFormats)
{ return 0; }
int SIDLibrary_GetXMLFileName(unsigned long long *FileNamePtr)
{ if (FileNamePtr) *FileNamePtr = 0; return 0; }
int SIDLibrary_ImportSIDFile(uint16_t *SeedFileName)
{ return 0; }
unsigned char SIM_GetCurrentSimulationContainer(void **pSC)
{ if (pSC) *pSC = 0; return 0; }
unsigned char SIM_GetVarName(void *pSC, int IndexVar, void **pVarName)
{ if (pVarName) *pVarName = 0; return 0; }
int SIM_StopControl_IsUsed(void)
{ return 0; }
void SIM_StopControl_Reset(int idSimul)
{ }
unsigned char TangentPortfolio_Core(double *rc, int rc_len, double *exp_return, int exp_size, double *deviation, int dev_size, double *corr_mat, int mat_dim, double Rate, unsigned char *error_buffer)
{ NA_ERR(error_buffer, -1); return 0; }
void Test(void)
{ }
unsigned char VosejkProduct_LIBCore(double *Sum, uint16_t *strDist, double jStart, double jFinish, double kStart, uint16_t *strkParamStart, double kFinish, uint16_t *strkParamFinish, double jIncrement, double kIncrement, unsigned char *error_buffer)
{ NA_OUT_D(Sum); NA_ERR(error_buffer, -1); return 0; }
unsigned char VosejkSum_LIBCore(double *Sum, uint16_t *strDist, double jStart, double jFinish, double kStart, uint16_t *strkParamStart, double kFinish, uint16_t *strkParamFinish, double jIncrement, double kIncrement, unsigned char *error_buffer)
{ NA_OUT_D(Sum); NA_ERR(error_buffer, -1); return 0; }
unsigned char VosejProduct_LIBCore(double *Sum, uint16_t *strDist, double jStart, double jFinish, double jIncrement, unsigned char *error_buffer)
{ NA_OUT_D(Sum); NA_ERR(error_buffer, -1); return 0; }
unsigned char VosejSum_LIBCore(double *Sum, uint16_t *strDist, double jStart, double jFinish, double jIncrement, unsigned char *error_buffer)
{ NA_OUT_D(Sum); NA_ERR(error_buffer, -1); return 0; }
unsigned char VosejSumInf_LIBCore(double *Sum, uint16_t *strDist, double jStart, double Accuracy, double jIncrement, int NoTimeOut, unsigned char *error_buffer)
{ NA_OUT_D(Sum); NA_ERR(error_buffer, -1); return 0; }
