/* Stand-in for the CalteLix plate reading engine (CalteLix.dll, used by 059): the exports on 058's path. It loads an
   image file into an 8-bit grey buffer (Debian's leptonica) and reads the plate from the buffer with Debian's
   tesseract (its C API, a block of capital letters and digits); the licence record is filled from what tesseract
   reads. Codes: SLPR_BAD_IMAGE when the file can't be read or nothing is read, SLPR_NOT_INITIALIZED without a handle,
   SLPR_BAD_PARAMETERS for a buffer or record that doesn't fit, SLPR_MIXER_FILE_NOT_FOUND without tesseract's data. */
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

enum { SLPR_OK = 0, SLPR_NOT_INITIALIZED = 0x1003, SLPR_BAD_IMAGE = 0x1004, SLPR_BAD_PARAMETERS = 0x1005,
       SLPR_MIXER_FILE_NOT_FOUND = 0x1006 };
enum { RIL_SYMBOL = 4, PSM_SINGLE_BLOCK = 6, MAX_CHARS = 16 };

/* Debian ships tesseract and leptonica without their headers: the few calls used here */
typedef struct TessBaseAPI TessBaseAPI;
typedef struct TessResultIterator TessResultIterator;
typedef struct TessPageIterator TessPageIterator;
typedef struct Pix PIX;
TessBaseAPI *TessBaseAPICreate(void);
int TessBaseAPIInit3(TessBaseAPI *, const char *, const char *);
int TessBaseAPISetVariable(TessBaseAPI *, const char *, const char *);
void TessBaseAPISetPageSegMode(TessBaseAPI *, int);
void TessBaseAPISetImage(TessBaseAPI *, const unsigned char *, int, int, int, int);
int TessBaseAPIRecognize(TessBaseAPI *, void *);
TessResultIterator *TessBaseAPIGetIterator(TessBaseAPI *);
int TessResultIteratorNext(TessResultIterator *, int);
char *TessResultIteratorGetUTF8Text(const TessResultIterator *, int);
float TessResultIteratorConfidence(const TessResultIterator *, int);
const TessPageIterator *TessResultIteratorGetPageIterator(const TessResultIterator *);
int TessPageIteratorBoundingBox(const TessPageIterator *, int, int *, int *, int *, int *);
void TessResultIteratorDelete(TessResultIterator *);
void TessDeleteText(const char *);
void TessBaseAPIEnd(TessBaseAPI *);
void TessBaseAPIDelete(TessBaseAPI *);
PIX *pixRead(const char *);
PIX *pixConvertTo8(PIX *, int);
int pixGetWidth(const PIX *);
int pixGetHeight(const PIX *);
int pixGetPixel(PIX *, int, int, unsigned int *);
void pixDestroy(PIX **);
int setMsgSeverity(int);

#pragma pack(push, 1)
typedef struct { int Len; unsigned char *Data; int Height, Width, LineWidth; } Image;
typedef struct { int X, Y; } Point;
typedef struct { Point TopLeft, BottomRight; } Rect;
typedef struct {
  int Size;
  char License[MAX_CHARS];
  int NumberOfChars;
  char Chars[MAX_CHARS];
  double Qualities[MAX_CHARS];
  char IsGrammarOk;
  double AvgQuality;
  int NumberOfUnknownChars;
  char Country[16];
  int Roi[4];
  Image PlateImage;
  Point BoundingBox[4];
  Rect CharBoxes[MAX_CHARS];
  char CodePage[MAX_CHARS];
  int BestImage;
} License;
#pragma pack(pop)

static TessBaseAPI *api;

int CalteLixInitialize(int *handle)
{
  if (!api) {
    api = TessBaseAPICreate();
    if (TessBaseAPIInit3(api, NULL, "eng")) {
      TessBaseAPIDelete(api);
      api = NULL;
      return SLPR_MIXER_FILE_NOT_FOUND;
    }
    TessBaseAPISetVariable(api, "tessedit_char_whitelist", "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
    TessBaseAPISetPageSegMode(api, PSM_SINGLE_BLOCK);
  }
  *handle = 1;
  return SLPR_OK;
}

int CalteLixTerminate(int handle)
{
  if (handle != 1 || !api) return SLPR_NOT_INITIALIZED;
  TessBaseAPIEnd(api);
  TessBaseAPIDelete(api);
  api = NULL;
  return SLPR_OK;
}

int CalteLixCreateImage(Image *image, int width, int height)
{
  if (width < 0 || height < 0) return SLPR_BAD_PARAMETERS;
  image->Len = width * height;
  image->Data = image->Len ? calloc(image->Len, 1) : NULL;
  image->Width = image->LineWidth = width;
  image->Height = height;
  return SLPR_OK;
}

int CalteLixDestroyImage(Image *image)
{
  free(image->Data);
  memset(image, 0, sizeof *image);
  return SLPR_OK;
}

int CalteLixLoadImage(const char *file, Image *image)
{
  unsigned int v;
  PIX *pix, *grey;
  setMsgSeverity(7); /* no leptonica messages: an unreadable file is told by the code only */
  if (!(pix = pixRead(file))) return SLPR_BAD_IMAGE;
  grey = pixConvertTo8(pix, 0);
  pixDestroy(&pix);
  if (!grey) return SLPR_BAD_IMAGE;
  CalteLixDestroyImage(image);
  CalteLixCreateImage(image, pixGetWidth(grey), pixGetHeight(grey));
  for (int y = 0; y < image->Height; y++)
    for (int x = 0; x < image->Width; x++)
      image->Data[y * image->LineWidth + x] = pixGetPixel(grey, x, y, &v) ? 0 : v;
  pixDestroy(&grey);
  return SLPR_OK;
}

int CalteLixReadLicense(int handle, int height, int width, int lineWidth, const unsigned char *data, License *lic)
{
  int n = 0, l, t, r, b;
  double sum = 0;
  TessResultIterator *it;
  if (handle != 1 || !api) return SLPR_NOT_INITIALIZED;
  if (!data || height <= 0 || width <= 0 || lineWidth < width || lic->Size != sizeof(License)) return SLPR_BAD_PARAMETERS;
  memset(lic->License, 0, MAX_CHARS);
  memset(lic->Chars, 0, MAX_CHARS);
  lic->Roi[0] = lic->Roi[1] = 1 << 30;
  lic->Roi[2] = lic->Roi[3] = 0;
  TessBaseAPISetImage(api, data, width, height, 1, lineWidth);
  if (TessBaseAPIRecognize(api, NULL) == 0 && (it = TessBaseAPIGetIterator(api))) {
    do {
      char *s = TessResultIteratorGetUTF8Text(it, RIL_SYMBOL);
      if (s && isalnum((unsigned char)s[0]) && n < MAX_CHARS - 1 &&
          TessPageIteratorBoundingBox(TessResultIteratorGetPageIterator(it), RIL_SYMBOL, &l, &t, &r, &b)) {
        lic->License[n] = lic->Chars[n] = s[0];
        lic->Qualities[n] = TessResultIteratorConfidence(it, RIL_SYMBOL) * 10;
        sum += lic->Qualities[n];
        lic->CharBoxes[n] = (Rect){ { l, t }, { r, b } };
        if (l < lic->Roi[0]) lic->Roi[0] = l;
        if (t < lic->Roi[1]) lic->Roi[1] = t;
        if (r > lic->Roi[2]) lic->Roi[2] = r;
        if (b > lic->Roi[3]) lic->Roi[3] = b;
        n++;
      }
      TessDeleteText(s);
    } while (TessResultIteratorNext(it, RIL_SYMBOL));
    TessResultIteratorDelete(it);
  }
  lic->NumberOfChars = n;
  lic->NumberOfUnknownChars = 0;
  if (!n) {
    memset(lic->Roi, 0, sizeof lic->Roi);
    return SLPR_BAD_IMAGE;
  }
  lic->AvgQuality = sum / n;
  lic->IsGrammarOk = 1;
  lic->BoundingBox[0] = (Point){ lic->Roi[0], lic->Roi[1] };
  lic->BoundingBox[1] = (Point){ lic->Roi[2], lic->Roi[1] };
  lic->BoundingBox[2] = (Point){ lic->Roi[2], lic->Roi[3] };
  lic->BoundingBox[3] = (Point){ lic->Roi[0], lic->Roi[3] };
  return SLPR_OK;
}
