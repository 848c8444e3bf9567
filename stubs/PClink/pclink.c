/* Stand-in for the Toledo PCLINK 6 / PCLINK 7 native libraries (PClink6.dll, PClink7.dll with -DPCLINK7): the I/O
   board and the RFID reader ports behind them. Each board is a file of key=value lines named after its address, in
   $PCLINK_DIR (default /tmp/pclink), so every process that opens the same address sees the same board; no file means
   no board. Keys: "in" the input word (set by the run), "out" the output word, "portaN" the tag in front of the reader
   on port N (PCLINK 7). The folder stands for the LMP server that WInicializa checks. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static char ips[64][128];
static int nips;

static const char *dir(void) { const char *d = getenv("PCLINK_DIR"); return d && *d ? d : "/tmp/pclink"; }

static int path(int h, char *p, int n)
{
  if (h < 0 || h >= nips) return 0;
  snprintf(p, n, "%s/%s", dir(), ips[h]);
  return 1;
}

/* -1: no board, 0: no such key, 1: value copied */
static int get(int h, const char *key, char *val, int n)
{
  char p[512], line[512];
  int k = strlen(key), found = 0;
  FILE *f = path(h, p, sizeof p) ? fopen(p, "r") : NULL;
  if (!f) return -1;
  while (!found && fgets(line, sizeof line, f))
    if (!strncmp(line, key, k) && line[k] == '=') {
      line[strcspn(line, "\r\n")] = 0;
      snprintf(val, n, "%s", line + k + 1);
      found = 1;
    }
  fclose(f);
  return found;
}

/* rewrites the board's file whole (a new file renamed over it), so a reader never sees it half written */
static int set(int h, const char *key, int val)
{
  char p[512], tmp[540], line[512];
  int k = strlen(key);
  FILE *f = path(h, p, sizeof p) ? fopen(p, "r") : NULL, *t;
  if (!f) return 0;
  snprintf(tmp, sizeof tmp, "%s.%d", p, getpid());
  if (!(t = fopen(tmp, "w"))) { fclose(f); return 0; }
  while (fgets(line, sizeof line, f))
    if (strncmp(line, key, k) || line[k] != '=') fputs(line, t);
  fprintf(t, "%s=%d\n", key, val);
  fclose(f);
  fclose(t);
  return rename(tmp, p) == 0;
}

int Seta_Ip(const char *ip)
{
  for (int i = 0; i < nips; i++)
    if (!strcmp(ips[i], ip)) return i;
  if (nips == 64 || strlen(ip) >= sizeof ips[0] || strchr(ip, '/')) return -1;
  strcpy(ips[nips], ip);
  return nips++;
}

int DIO_InPort(int h)
{
  char v[32];
  return get(h, "in", v, sizeof v) > 0 ? atoi(v) : -1;
}

/* 1 when the output was set, 0 when the board or the output doesn't exist */
int DIO_OutBit(int h, int saida, int estado)
{
  char v[32] = "0";
  if (saida < 0 || saida > 7 || get(h, "out", v, sizeof v) < 0) return 0;
  int out = atoi(v);
  return set(h, "out", estado ? out | 1 << saida : out & ~(1 << saida));
}

#ifdef PCLINK7
static struct { int used, board, porta, selected; } canais[64];

static int canal(int c) { return c >= 0 && c < 64 && canais[c].used; }

static int tag(int c, char *val, int n)
{
  char key[32];
  snprintf(key, sizeof key, "porta%d", canais[c].porta);
  return get(canais[c].board, key, val, n);
}

int WInicializa(int tipoCom, int porta, int portaServer, const char *ipServidor, const char *chave)
{
  return access(dir(), W_OK) == 0;
}

/* a new channel on board h, or -1 when there is no such board */
int WMarkTrace(int h, const char *nome)
{
  char v[32];
  if (get(h, "in", v, sizeof v) < 0) return -1;
  for (int c = 0; c < 64; c++)
    if (!canais[c].used) {
      canais[c].used = 1; canais[c].board = h; canais[c].porta = -1; canais[c].selected = 0;
      return c;
    }
  return -1;
}

/* 1 ok, 0 the board has no such port, 2 no such channel */
int Seta_Porta_Canal(int c, int porta)
{
  char v[256];
  if (!canal(c)) return 2;
  canais[c].porta = porta;
  if (tag(c, v, sizeof v) > 0) return 1;
  canais[c].porta = -1;
  return 0;
}

int Select_Canal(int c) { return canal(c) && canais[c].porta >= 0 ? (canais[c].selected = 1) : 0; }

/* 0 when the reader has a tag to give */
int Update_Canal(int c)
{
  char v[256];
  return canal(c) && canais[c].selected && tag(c, v, sizeof v) > 0 && *v ? 0 : 1;
}

/* malloc'd: the marshaller frees the returned string */
char *Tag_Canal(int c)
{
  char v[256] = "";
  if (canal(c) && canais[c].selected) tag(c, v, sizeof v);
  return strdup(v);
}

void Close_Canal(int c) { if (canal(c)) canais[c].selected = 0; }

void Deleta_Canal(int c) { if (canal(c)) canais[c].used = 0; }
#endif
