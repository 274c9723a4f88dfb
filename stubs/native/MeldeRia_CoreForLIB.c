/*
 * Stand-in for MeldeRia_CoreForLIB.dll, a native engine library of the program, which can't be
 * had. Built by native.targets into libMeldeRia_CoreForLIB.so (Mono maps the DllImport name
 * X.dll to libX.so). It exports the entry points the C# DllImports name from this library (the
 * combined-distribution engine); each is a plain refusal: 0 / NaN, and the message
 * "native engine not available" in its error buffer. The bodies are generated below the marker.
 */
#define NATIVE_REFUSALS_ONLY 1
#include "native_common.h"

/* ==== generated: engine entry points, each a plain refusal ==== */

unsigned char LantarioCombined_Array_LIBCore(double *rc, int rc_len, uint16_t **lpstrDistributionArray, double *Weights, int DistributionsCount, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCombined_LIBCore(double *rc, uint16_t **lpstrDistributionArray, double *Weights, int DistributionsCount, double *pU, int idTwister, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioCombinedProb_LIBCore(double *rc, double *x, int x_count, uint16_t **lpstrDistributionArray, double *Weights, int DistributionsCount, int *pCumulative, unsigned char *error_bufer, int UseLog10)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
unsigned char LantarioZTPolyaProb_Core(double *rc, double *x, int x_count, double alpha, double beta, int *pCumulative, int *pBoundsMode, double *pMin, double *pMax, double *pShiftValue, unsigned char *error_bufer)
{ NA_OUT_D(rc); NA_ERR(error_bufer, -1); return 0; }
