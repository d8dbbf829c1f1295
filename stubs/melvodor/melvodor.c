/* Stand-in for the native MELVODOR function library, which is not to be had: its table of function
   descriptions, read by the bridge melvodor64.dll, and two functions that compute from their input.
   Each function writes its result through the first pointer and returns 0, or an error code: low
   16 bits the error number, high 16 bits the argument at fault. */

typedef struct { double re, im; } COMPLEX;

typedef struct tagFUNCTIONINFO {
    const char *lpstrName;          /* function name */
    const char *lpstrParameters;    /* function parameters separated by commas */
    const char *lpstrDescription;   /* function description */
    void *lpfnMyCFunction;          /* function address */
    unsigned int returnType;
    unsigned int nArgs;
    unsigned int argType[10];
} FUNCTIONINFO;

enum { SCALAR = 1 };

static int csum(COMPLEX *result, const COMPLEX *a, const COMPLEX *b)
{
    result->re = a->re + b->re;
    result->im = a->im + b->im;
    return 0;
}

static int cinv(COMPLEX *result, const COMPLEX *z)
{
    double d = z->re * z->re + z->im * z->im;
    if (d == 0)
        return 1 | 1 << 16;
    result->re = z->re / d;
    result->im = -z->im / d;
    return 0;
}

static FUNCTIONINFO functions[] = {
    { "csum", "a,b", "Complex sum a + b", (void *)csum, SCALAR, 2, { SCALAR, SCALAR } },
    { "cinv", "z", "Complex inverse 1/z", (void *)cinv, SCALAR, 1, { SCALAR } },
};

FUNCTIONINFO *GetFunctionTable(int *count)
{
    *count = sizeof functions / sizeof functions[0];
    return functions;
}
