/* Stand-in for the DAQ device maker's two native libraries that 004_EvbeTix reaches:
 *  - the driver library (cbw64.dll / cbw32.dll): the exports CbwApi.cs P/Invokes, under the
 *    driver's C names (cb plus the method's name, without _noncls), each returning the driver's
 *    int error code;
 *  - the device-info library (daqdevinfo64.dll / daqdevinfo.dll): the exports DaqDevInfoApi.cs
 *    binds through LoadLibrary/GetProcAddress (kernel32.c maps those names to this library).
 * Written from how the project's code calls them, over simulated devices (the models below). The
 * installed boards are the "Board N" blocks of the configuration file cb.cfg beside this library
 * (or the file given to LoadConfig). Time is the machine's clock: background scans fill the
 * caller's buffer (from StdBufAlloc) with one scan per 1/rate seconds of real time.
 * Wiring inside each simulated board:
 *  - analog input k reads analog output k mod (number of outputs); temperature input k is a
 *    sensor of 100 degC per volt on the same analog output;
 *  - a digital port reads back its own output latch (the value last written to it); paced scans
 *    of FirstPortA with the word option move FirstPortA and FirstPortB as one 16-bit value;
 *  - counter k counts the pulses of pulse output k where there is one, otherwise lines
 *    2j and 2j+1 of FirstPortB (j = k - number of pulse outputs) as edge input and
 *    quadrature A/B; the external trigger input is line 7 of FirstPortB. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <math.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include "daqsim.h"

#define API __attribute__((visibility("default")))
#define MAXB 16
#define MAXQ 64
#define MAXCH 8
#define MAXRES 512

/* Error codes (the numbers stubs/MccDaq gives the same errors where it has them). */
enum {
    NOERRORS = 0, BADBOARD = 1, NOTSUPPORTED = 2, ALREADYACTIVE = 3, BADTRIGTYPE = 4, BADCHAN = 6,
    BADCOUNT = 7, BADCONFIGITEM = 11, CFGFILE = 12, BADRATE = 60, BADBUFFER = 140, BADRANGE = 401,
    BADCHANTYPE = 402
};
static const struct { int code; const char *text; } messages[] = {
    { NOERRORS, "No error has occurred." }, { BADBOARD, "Invalid board number." },
    { NOTSUPPORTED, "The board does not support this function." },
    { ALREADYACTIVE, "A background operation of this type is already running." },
    { BADTRIGTYPE, "Invalid trigger type." }, { BADCHAN, "Invalid channel, port or counter number." },
    { BADCOUNT, "Invalid sample count." }, { BADCONFIGITEM, "Invalid configuration item." },
    { CFGFILE, "Cannot read the configuration file." }, { BADRATE, "Scan rate not supported." },
    { BADBUFFER, "Invalid memory buffer." }, { BADRANGE, "Unsupported range." },
    { BADCHANTYPE, "Unsupported channel type." },
};

/* GalsarenDaq.FunctionType numbers; the slots of the background operations. */
enum { FT_AI = 1, FT_AO, FT_DI, FT_DO, FT_CI, FT_COMPI, FT_COMPO, FT_CO, FT_TI };
/* GalsarenDaq.Options bits used here. */
enum { O_BACKGROUND = 1, O_CONTINUOUS = 2, O_SCALEDATA = 16, O_CTR32 = 256, O_DWORD = 512,
       O_CTR64 = 1024, O_EXTTRIGGER = 16384 };
/* GalsarenDaq.ResourceType values. */
enum { R_DEVICE = 1, R_TRIGRANGE = 4, R_AIRANGE = 8, R_AORANGE = 32, R_AICHAN = 512,
       R_TICHAN = 1024, R_DICHAN = 2048, R_CICHAN = 4096, R_AOCHAN = 8192, R_DOCHAN = 16384,
       R_COCHAN = 32768, R_DIPORT = 65536, R_DOPORT = 131072 };
#define FIRSTPORTA 10
#define CTRSCAN 6
#define PULSETIMER 9

/* Ranges (code, low, high); analog outputs have the first one only. */
static const struct { int code; float lo, hi; } ranges[] = {
    { 1, -10, 10 }, { 2, -5, 5 }, { 3, -1, 1 }, { 4, 0, 10 } };
#define NRANGES 4

typedef struct {
    const char *name;
    int type, nai, nao, nti, nports, nci, nco, composite;
} Model;
/* Device types outside the ones the controllers treat apart, so the generic paths run. */
static const Model models[] = {
    { "SIM-MF", 701, 8, 2, 2, 2, 2, 1, 0 },    /* multifunction: AI, AO, TI, DIO, CI, CO */
    { "SIM-COMP", 702, 4, 2, 2, 2, 2, 0, 1 },  /* composite input and output (DaqIn/OutScan) */
};
#define NMODELS (int)(sizeof models / sizeof *models)

/* Kinds of scan entries. */
enum { K_AI, K_TEMP, K_PORT, K_PORT16, K_NIBBLE, K_CTR, K_CTRLO, K_CTRHI, K_AO, K_DO, K_DO16 };
/* Trigger signal sources and conditions. */
enum { S_TTL, S_AI, S_PORT, S_CTR };
enum { H_ABOVE, H_BELOW, H_RISE, H_FALL, H_HIGH, H_LOW, H_EQ, H_NE, H_IN, H_OUT, H_HYSTP, H_HYSTN };

typedef struct { int src, num, how, gate; double lo, hi, last; unsigned mask; int open; } Trig;
typedef struct { int on; double t0, toff, freq, duty, delay; unsigned count; } Pulse;
typedef struct { int mode, edge, q; int64_t count; double tsync; } Counter;
typedef struct {
    int state;                  /* 0 idle, 1 waiting for the start trigger, 2 running */
    int input, nch, total, cont, width, scaled, pretrig;
    short kind[MAXQ], num[MAXQ], range[MAXQ];
    double rate, t0, tlast;
    int64_t done, trigAt;       /* samples transferred; sample at which a pretrigger scan triggered */
    void *buf;
    int hasTrig, hasStop;
    Trig trig, stop;
} Op;
typedef struct {
    const Model *m;
    double ao[MAXCH];
    unsigned port[MAXCH];
    Counter ctr[MAXCH];
    Pulse co[MAXCH];
    Op op[FT_COMPO + 1];
    int trigType; unsigned trigLo, trigHi;
    int daqSet[2]; int daqSrc[2], daqSense[2], daqChan[2]; float daqLevel[2];
    int nq; short qch[MAXQ], qrange[MAXQ];
    int ncfg, cfgItem[32], cfgVal[32];
} Board;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static Board boards[MAXB];
static ResourceInfo res[MAXRES];
static int nres, inited;
static char cfgPath[1024];

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec * 1e-9;
}

static int range_index(int code)
{
    for (int i = 0; i < NRANGES; i++)
        if (ranges[i].code == code) return i;
    return -1;
}

static unsigned to_raw(double v, int code)
{
    int i = range_index(code < 0 ? 1 : code);
    double x = (v - ranges[i].lo) / (ranges[i].hi - ranges[i].lo) * 65535.0;
    return x < 0 ? 0 : x > 65535 ? 65535 : (unsigned)lround(x);
}

static double from_raw(unsigned raw, int code)
{
    int i = range_index(code);
    return ranges[i].lo + raw * (ranges[i].hi - ranges[i].lo) / 65535.0;
}

/* ---- the board configuration and the resource list ---- */

static const Model *model_by(const char *name, int type)
{
    for (int i = 0; i < NMODELS; i++)
        if ((name && !strcmp(models[i].name, name)) || (!name && models[i].type == type)) return &models[i];
    return NULL;
}

static void add_res(int type, int dev, int mask, int code, float lo, float hi, int comp, const char *fmt, int n)
{
    if (nres >= MAXRES) return;
    ResourceInfo *r = &res[nres++];
    memset(r, 0, sizeof *r);
    r->type = type; r->deviceID = dev; r->mask = mask; r->code = code;
    r->lowerLimit = lo; r->upperLimit = hi;
    r->compositeChannel = r->compositeTrigger = (uint8_t)comp;
    r->bitwiseConfigurable = type == R_DIPORT || type == R_DOPORT;
    snprintf(r->name, sizeof r->name, fmt, n);
}

/* GalsarenDaq.SupportMask bits of a model. */
static int support_mask(const Model *m)
{
    return 1 | (m->nai ? 2 : 0) | (m->nti ? 4 : 0) | (m->nports ? 8 | 64 : 0) | (m->nci ? 16 : 0)
        | (m->nao ? 32 : 0) | (m->nco ? 128 : 0) | 256;
}

static void build_resources(void)
{
    nres = 0;
    for (int d = 0; d < MAXB; d++) {
        const Model *m = boards[d].m;
        if (!m) continue;
        int c = m->composite;
        add_res(R_DEVICE, d, support_mask(m), m->type, 0, 0, c, m->name, 0);
        add_res(R_TRIGRANGE, d, 1, ranges[0].code, ranges[0].lo, ranges[0].hi, c, "TrigRange", 0);
        for (int i = 0; i < NRANGES && m->nai; i++)
            add_res(R_AIRANGE, d, 0, ranges[i].code, ranges[i].lo, ranges[i].hi, c, "AiRange%d", i);
        if (m->nao) add_res(R_AORANGE, d, 0, ranges[0].code, ranges[0].lo, ranges[0].hi, c, "AoRange0", 0);
        for (int i = 0; i < m->nai; i++) add_res(R_AICHAN, d, 0, i, -10, 10, c, "Ai%d", i);
        for (int i = 0; i < m->nao; i++) add_res(R_AOCHAN, d, 0, i, -10, 10, c, "Ao%d", i);
        for (int i = 0; i < m->nti; i++) add_res(R_TICHAN, d, 0, i, 0, 0, c, "Ti%d", i);
        for (int p = 0; p < m->nports; p++) {
            char port[16];
            snprintf(port, sizeof port, "FirstPort%c", 'A' + p);
            add_res(R_DIPORT, d, 0xFF, FIRSTPORTA + p, 0, 0, c, port, 0);
            add_res(R_DOPORT, d, 0xFF, FIRSTPORTA + p, 0, 0, c, port, 0);
            for (int b = 0; b < 8; b++) {
                char line[32];
                snprintf(line, sizeof line, "%s/Di%%d", port);
                add_res(R_DICHAN, d, 1 << b, FIRSTPORTA + p, 0, 0, c, line, b);
                snprintf(line, sizeof line, "%s/Do%%d", port);
                add_res(R_DOCHAN, d, 1 << b, FIRSTPORTA + p, 0, 0, c, line, b);
            }
        }
        for (int i = 0; i < m->nci; i++) add_res(R_CICHAN, d, CTRSCAN, i, 0, 0, c, "Ci%d", i);
        for (int i = 0; i < m->nco; i++) add_res(R_COCHAN, d, PULSETIMER, i, 0, 0, c, "Co%d", i);
    }
}

static void install(int d, const Model *m)
{
    memset(&boards[d], 0, sizeof boards[d]);
    boards[d].m = m;
}

/* Reads the "Board N" / "Board Type: NAME" / "End Board" blocks of a configuration file. */
static int load_config(const char *path)
{
    FILE *f = fopen(path, "r");
    if (!f) return CFGFILE;
    for (int d = 0; d < MAXB; d++) boards[d].m = NULL;
    char line[256], name[64];
    int d = -1;
    while (fgets(line, sizeof line, f)) {
        int n;
        if (sscanf(line, " Board Type: %63s", name) == 1) {
            if (d >= 0 && d < MAXB && model_by(name, 0)) install(d, model_by(name, 0));
        } else if (sscanf(line, " Board %d", &n) == 1) {
            d = n;
        }
    }
    fclose(f);
    if (path != cfgPath) snprintf(cfgPath, sizeof cfgPath, "%s", path);
    build_resources();
    return NOERRORS;
}

static void init(void)
{
    if (inited) return;
    inited = 1;
    Dl_info info;
    if (dladdr((void *)init, &info) && info.dli_fname) {
        snprintf(cfgPath, sizeof cfgPath, "%s", info.dli_fname);
        char *slash = strrchr(cfgPath, '/');
        strcpy(slash ? slash + 1 : cfgPath, "cb.cfg");
        load_config(cfgPath);
    }
}

static Board *board(int d)
{
    return d >= 0 && d < MAXB && boards[d].m ? &boards[d] : NULL;
}

/* ---- signals ---- */

static unsigned op_raw(const Op *o, int64_t idx)
{
    idx %= o->total;
    switch (o->width) {
    case 4: return ((uint32_t *)o->buf)[idx];
    case 8: return o->scaled ? 0 : (unsigned)((uint64_t *)o->buf)[idx];
    default: return ((uint16_t *)o->buf)[idx];
    }
}

/* The entry j of a running output operation at time t, or -1 when it does not drive the output. */
static int64_t out_index(const Op *o, int j, double t)
{
    if (o->state != 2 || o->input || t < o->t0) return -1;
    int64_t scans = o->total / o->nch, k = (int64_t)floor((t - o->t0) * o->rate + 1e-6);
    if (!o->cont && k >= scans) k = scans - 1;
    return k * o->nch + j;
}

static double ao_at(Board *b, int ch, double t)
{
    for (int f = FT_AO; f <= FT_COMPO; f += FT_COMPO - FT_AO) {
        Op *o = &b->op[f];
        for (int j = 0; j < o->nch; j++) {
            int64_t i = o->kind[j] == K_AO && o->num[j] == ch ? out_index(o, j, t) : -1;
            if (i < 0) continue;
            if (o->scaled) return ((double *)o->buf)[i % o->total];
            return from_raw(op_raw(o, i), o->range[j]);
        }
    }
    return b->ao[ch];
}

static unsigned port_at(Board *b, int p, double t)
{
    for (int f = FT_DO; f <= FT_COMPO; f += FT_COMPO - FT_DO) {
        Op *o = &b->op[f];
        for (int j = 0; j < o->nch; j++) {
            int shift = o->kind[j] == K_DO && o->num[j] == p ? 0
                : o->kind[j] == K_DO16 && (o->num[j] == p || o->num[j] + 1 == p) ? 8 * (p - o->num[j]) : -1;
            int64_t i = shift >= 0 ? out_index(o, j, t) : -1;
            if (i >= 0) return (op_raw(o, i) >> shift) & 0xFF;
        }
    }
    return b->port[p];
}

static double ai_at(Board *b, int ch, double t) { return b->m->nao ? ao_at(b, ch % b->m->nao, t) : 0; }
static double temp_at(Board *b, int ch, double t) { return 100.0 * ai_at(b, ch, t); }
static int ttl_at(Board *b, double t) { return b->m->nports > 1 ? (port_at(b, 1, t) >> 7) & 1 : 0; }

/* ---- counters and pulse outputs ---- */

static int ctr_pulse(const Board *b, int k) { return k < b->m->nco ? k : -1; }
static int ctr_line(const Board *b, int k) { return 8 + 2 * (k - b->m->nco); }

/* Edges of a pulse train up to t: after the initial delay each period is low, then high for the
 * duty cycle (rising edge n at t0 + delay + (n + 1 - duty) / freq, falling edge n at
 * t0 + delay + (n + 1) / freq); a nonzero count stops it after that many pulses. */
static int64_t edges(const Pulse *p, double t, int falling)
{
    if (p->freq <= 0) return 0;
    if (!p->on && t > p->toff) t = p->toff;
    double first = p->t0 + p->delay + (falling ? 1.0 : 1.0 - p->duty) / p->freq;
    if (t < first) return 0;
    int64_t n = (int64_t)floor((t - first) * p->freq) + 1;
    return p->count && n > (int64_t)p->count ? (int64_t)p->count : n;
}

/* Quadrature steps per count: 4 for X1, 2 for X2, 1 for X4 (mode bits 0-1). */
static int quad_divisor(int mode)
{
    return 4 >> ((mode & 3) > 2 ? 2 : (mode & 3));
}

/* The counter's value at t. Mode (CConfigScan) as the library's GetScanCounterConfigMode builds it
 * from CounterMode: EncoderEnabled (0x500) makes it an encoder (then bits 0-1 give X1/X2/X4),
 * otherwise it counts edges, down with DecrementOn (32), cleared on each read with ClearOnRead (1). */
static int64_t ctr_at(Board *b, int k, double t)
{
    Counter *c = &b->ctr[k];
    int pk = ctr_pulse(b, k);
    if (((c->mode >> 8) & 7) == 5) return c->q / quad_divisor(c->mode);
    int64_t v = c->count;
    if (pk >= 0) {
        int64_t n = edges(&b->co[pk], t, c->edge == 1) - edges(&b->co[pk], c->tsync, c->edge == 1);
        v += c->mode & 32 ? -n : n;
    }
    return v;
}

static void ctr_commit(Board *b, int k, double t)
{
    if (((b->ctr[k].mode >> 8) & 7) == 0) b->ctr[k].count = ctr_at(b, k, t);
    b->ctr[k].tsync = t;
}

/* A port write: the counters wired to FirstPortB lines count the edges (or quadrature steps). */
static void port_write(Board *b, int p, unsigned v)
{
    static const int quad[16] = { 0, -1, 1, 0, 1, 0, 0, -1, -1, 0, 0, 1, 0, 1, -1, 0 };
    unsigned old = b->port[p];
    b->port[p] = v & 0xFF;
    for (int k = b->m->nco; k < b->m->nci && p == 1; k++) {
        int l = ctr_line(b, k) - 8;
        if (l > 6) break;
        int oa = old >> l & 1, ob = old >> (l + 1) & 1, na = v >> l & 1, nb = v >> (l + 1) & 1;
        Counter *c = &b->ctr[k];
        if (((c->mode >> 8) & 7) == 5) c->q += quad[(oa << 3 | ob << 2 | na << 1 | nb)];
        else if (c->edge == 1 ? oa && !na : !oa && na) c->count += c->mode & 32 ? -1 : 1;
    }
}

static void pulse_change(Board *b, double t)
{
    for (int k = 0; k < b->m->nci; k++) ctr_commit(b, k, t);
}

/* ---- triggers ---- */

static double trig_value(Board *b, const Trig *g, double t)
{
    switch (g->src) {
    case S_TTL: return ttl_at(b, t);
    case S_AI: return ai_at(b, g->num, t);
    case S_PORT: return port_at(b, g->num, t) & g->mask;
    default: return (double)(uint32_t)ctr_at(b, g->num, t);
    }
}

static int trig_cond(Board *b, Trig *g, double t)
{
    double v = trig_value(b, g, t), last = g->last;
    int r;
    g->last = v;
    switch (g->how) {
    case H_ABOVE: return v > g->hi;
    case H_BELOW: return v < g->lo;
    case H_RISE: return last < g->hi && v >= g->hi;
    case H_FALL: return last > g->lo && v <= g->lo;
    case H_HIGH: return v != 0;
    case H_LOW: return v == 0;
    case H_EQ: return v == g->hi;
    case H_NE: return v != g->hi;
    case H_IN: return v >= g->lo && v <= g->hi;
    case H_OUT: return v < g->lo || v > g->hi;
    case H_HYSTP: r = v > g->hi ? 1 : v < g->lo ? 0 : g->open; return g->open = r;
    default: r = v < g->lo ? 1 : v > g->hi ? 0 : g->open; return g->open = r;
    }
}

/* SetTrigger's types (0-19) for an operation whose first entry is j = 0: analog thresholds are
 * counts of that entry's range (or the trigger range) at 16 bits; patterns compare the port of
 * configuration item 345 under the mask in low with the pattern in high. */
static int make_trig(Board *b, Op *o, Trig *g)
{
    static const signed char how[20] = { H_ABOVE, H_BELOW, H_HYSTN, H_HYSTP, H_ABOVE, H_BELOW, H_IN,
        H_OUT, H_HIGH, H_LOW, H_HIGH, H_LOW, H_RISE, H_FALL, H_RISE, H_FALL, H_EQ, H_NE, H_ABOVE, H_BELOW };
    int type = b->trigType, code = o->kind[0] == K_AI ? o->range[0] : ranges[0].code;
    memset(g, 0, sizeof *g);
    g->how = how[type];
    g->gate = type >= 2 && type <= 9;
    if ((type >= 8 && type <= 13)) {
        g->src = S_TTL; g->hi = g->lo = 0.5;
    } else if (type >= 16) {
        int port = FIRSTPORTA;
        for (int i = 0; i < b->ncfg; i++) if (b->cfgItem[i] == 345) port = b->cfgVal[i];
        g->src = S_PORT; g->num = port - FIRSTPORTA; g->mask = b->trigLo; g->lo = g->hi = b->trigHi & b->trigLo;
        if (g->num < 0 || g->num >= b->m->nports) return BADCHAN;
    } else {
        int i = range_index(code);
        g->src = S_AI; g->num = o->kind[0] == K_AI ? o->num[0] : 0;
        g->lo = ranges[i].lo + b->trigLo * (ranges[i].hi - ranges[i].lo) / 65536.0;
        g->hi = ranges[i].lo + b->trigHi * (ranges[i].hi - ranges[i].lo) / 65536.0;
        if (type == 0) g->lo = g->hi;
        if (type == 1) g->hi = g->lo;
    }
    return NOERRORS;
}

/* DaqSetTrigger's sources (1 TTL, 2 and 3 analog, 4 pattern, 5 counter) and senses (0 rising,
 * 1 falling, 2 above, 3 below, 4 equal, 5 not equal, 6 high, 7 low). */
static int make_daq_trig(Board *b, int ev, Trig *g)
{
    static const signed char how[8] = { H_RISE, H_FALL, H_ABOVE, H_BELOW, H_EQ, H_NE, H_HIGH, H_LOW };
    int src = b->daqSrc[ev], sense = b->daqSense[ev];
    memset(g, 0, sizeof *g);
    if (sense < 0 || sense > 7) return BADTRIGTYPE;
    g->how = how[sense];
    g->lo = g->hi = b->daqLevel[ev];
    g->num = b->daqChan[ev];
    g->mask = 0xFF;
    switch (src) {
    case 1: g->src = S_TTL; g->lo = g->hi = 0.5; break;
    case 2: case 3: g->src = S_AI; if (g->num >= b->m->nai) return BADCHAN; break;
    case 4: g->src = S_PORT; g->num -= FIRSTPORTA; if (g->num < 0 || g->num >= b->m->nports) return BADCHAN; break;
    case 5: g->src = S_CTR; if (g->num >= b->m->nci) return BADCHAN; break;
    default: return BADTRIGTYPE;
    }
    return NOERRORS;
}

/* ---- background operations ---- */

static uint64_t entry_value(Board *b, Op *o, int j, double t)
{
    int n = o->num[j];
    uint32_t c;
    switch (o->kind[j]) {
    case K_AI: return to_raw(ai_at(b, n, t), o->range[j]);
    case K_TEMP: { long r = lround(temp_at(b, n, t) * 100) + 32768; return r < 0 ? 0 : r > 65535 ? 65535 : r; }
    case K_PORT: return port_at(b, n, t);
    case K_PORT16: return port_at(b, n, t) | (n + 1 < b->m->nports ? port_at(b, n + 1, t) << 8 : 0);
    case K_NIBBLE: return port_at(b, n, t) & 0xF;
    case K_CTR: c = (uint32_t)ctr_at(b, n, t); return o->width == 2 ? (c & 0xFFFF) : c;
    case K_CTRLO: return (uint32_t)ctr_at(b, n, t) & 0xFFFF;
    default: return (uint32_t)ctr_at(b, n, t) >> 16;
    }
}

static void put_scan(Board *b, Op *o, int64_t scan, double t)
{
    for (int j = 0; j < o->nch; j++) {
        int64_t i = (scan * o->nch + j) % o->total;
        if (o->scaled) { ((double *)o->buf)[i] = ai_at(b, o->num[j], t); continue; }
        uint64_t v = entry_value(b, o, j, t);
        if (o->width == 2) ((uint16_t *)o->buf)[i] = (uint16_t)v;
        else if (o->width == 4) ((uint32_t *)o->buf)[i] = (uint32_t)v;
        else ((uint64_t *)o->buf)[i] = v;
    }
}

/* Ends an operation; an output leaves its outputs at the values of its last scan. */
static void finish(Board *b, Op *o, double t)
{
    for (int j = 0; j < o->nch && !o->input; j++) {
        if (o->kind[j] == K_AO) b->ao[o->num[j]] = ao_at(b, o->num[j], t);
        else if (o->kind[j] == K_DO) b->port[o->num[j]] = port_at(b, o->num[j], t);
        else if (o->kind[j] == K_DO16) {
            b->port[o->num[j]] = port_at(b, o->num[j], t);
            if (o->num[j] + 1 < b->m->nports) b->port[o->num[j] + 1] = port_at(b, o->num[j] + 1, t);
        }
    }
    if (o->pretrig && o->trigAt >= 0 && o->done >= o->total) {
        /* The last total samples, oldest first: the pretrigger samples, then the rest. */
        int w = o->width, n = o->total;
        int64_t first = o->done % n;
        char *tmp = malloc((size_t)n * w);
        memcpy(tmp, (char *)o->buf + first * w, (n - first) * w);
        memcpy(tmp + (n - first) * w, o->buf, first * w);
        memcpy(o->buf, tmp, (size_t)n * w);
        free(tmp);
    }
    o->state = 0;
}

static void advance_op(Board *b, Op *o, double t)
{
    if (o->state == 1) {
        if (!trig_cond(b, &o->trig, t)) { o->tlast = t; return; }
        o->state = 2; o->t0 = t; o->done = 0;
    }
    if (o->state != 2) return;
    if (o->hasTrig && o->trig.gate && !trig_cond(b, &o->trig, t)) o->t0 += t - o->tlast;
    o->tlast = t;
    /* Scan k is taken (or put out) at t0 + k / rate. */
    int64_t scans = o->total / o->nch, due = (int64_t)floor((t - o->t0) * o->rate) + 1;
    if (o->input) {
        due = (int64_t)ceil((t - o->t0) * o->rate);
        int64_t k = o->done / o->nch;
        if (!o->cont && !o->pretrig && due > scans) due = scans;
        for (; k < due; k++) {
            double ts = o->t0 + k / o->rate;
            if (o->hasStop && trig_cond(b, &o->stop, ts)) { finish(b, o, t); return; }
            if (o->pretrig && o->trigAt < 0 && o->done >= o->pretrig && trig_cond(b, &o->trig, ts))
                o->trigAt = o->done;
            put_scan(b, o, k, ts);
            o->done += o->nch;
            if (o->pretrig && o->trigAt >= 0 && o->done >= o->trigAt + o->total - o->pretrig) break;
        }
        if (o->pretrig ? o->trigAt >= 0 && o->done >= o->trigAt + o->total - o->pretrig : !o->cont && o->done >= scans * o->nch)
            finish(b, o, t);
    } else {
        o->done = (o->cont || due < scans ? due : scans) * o->nch;
        if (!o->cont && due > scans) finish(b, o, o->t0 + (scans - 1) / o->rate);
    }
}

static void advance(Board *b, double t)
{
    for (int pass = 1; pass >= 0; pass--)   /* inputs first: they read the outputs' buffers */
        for (int f = FT_AI; f <= FT_COMPO; f++)
            if (b->op[f].input == pass) advance_op(b, &b->op[f], t);
}

/* Starts a background (or, without the Background option, a finished foreground) operation. */
static int start_op(Board *b, int f, Op *o, int count, int *rate, void *mem, int options, int maxRate)
{
    if (!mem) return BADBUFFER;
    if (count <= 0 || count < o->nch) return BADCOUNT;
    if (!rate || *rate <= 0 || (double)*rate * o->nch > maxRate) return BADRATE;
    if (b->op[f].state) return ALREADYACTIVE;
    double t = now();
    advance(b, t);
    o->total = count; o->buf = mem; o->rate = *rate;
    o->cont = (options & O_CONTINUOUS) != 0;
    o->t0 = o->tlast = t; o->trigAt = -1;
    o->state = 2;
    if (options & O_EXTTRIGGER) {
        int err = f == FT_COMPI || f == FT_COMPO ? make_daq_trig(b, 0, &o->trig) : make_trig(b, o, &o->trig);
        if (err) return err;
        o->hasTrig = 1;
        trig_cond(b, &o->trig, t);               /* the level now, so only a change triggers */
        o->trig.open = trig_cond(b, &o->trig, t);
        if (!o->trig.gate && !o->pretrig) o->state = 1;
    }
    b->op[f] = *o;
    if (!(options & O_BACKGROUND) && !o->cont) {
        while (b->op[f].state) {
            pthread_mutex_unlock(&mu);
            usleep(1000);
            pthread_mutex_lock(&mu);
            advance(b, now());
        }
    }
    return NOERRORS;
}

/* ---- entry points shared by the locking wrappers ---- */

#define ENTER(bd) Board *b; double t; pthread_mutex_lock(&mu); init(); \
    if (!(b = board(bd))) { pthread_mutex_unlock(&mu); return BADBOARD; } \
    t = now(); advance(b, t)
#define LEAVE(v) do { int r_ = (v); advance(b, now()); pthread_mutex_unlock(&mu); return r_; } while (0)

static int check_ai(Board *b, int ch, int range)
{
    return ch < 0 || ch >= b->m->nai ? BADCHAN : range_index(range) < 0 ? BADRANGE : NOERRORS;
}

static int port_index(Board *b, int portType)
{
    int p = portType - FIRSTPORTA;
    return p >= 0 && p < b->m->nports ? p : -1;
}

/* ==== driver library (cbw64.dll / cbw32.dll) ==== */

API int cbAIn(int bd, int ch, int range, uint16_t *v)
{
    ENTER(bd);
    int err = check_ai(b, ch, range);
    if (!err) *v = (uint16_t)to_raw(ai_at(b, ch, t), range);
    LEAVE(err);
}

API int cbAIn32(int bd, int ch, int range, uint32_t *v, int options)
{
    ENTER(bd);
    int err = check_ai(b, ch, range);
    if (!err) *v = to_raw(ai_at(b, ch, t), range);
    LEAVE(err);
}

API int cbVIn32(int bd, int ch, int range, double *v, int options)
{
    ENTER(bd);
    int err = check_ai(b, ch, range);
    if (!err) *v = ai_at(b, ch, t);
    LEAVE(err);
}

API int cbALoadQueue(int bd, short *chans, short *gains, int count)
{
    ENTER(bd);
    if (count < 0 || count > MAXQ || (count && (!chans || !gains))) LEAVE(BADCOUNT);
    for (int i = 0; i < count; i++)
        if (check_ai(b, chans[i], gains[i])) LEAVE(check_ai(b, chans[i], gains[i]));
    b->nq = count;
    if (count) { memcpy(b->qch, chans, count * sizeof *chans); memcpy(b->qrange, gains, count * sizeof *gains); }
    LEAVE(NOERRORS);
}

static int ai_op(Board *b, Op *o, int lo, int hi, int range, int options)
{
    memset(o, 0, sizeof *o);
    o->input = 1;
    o->scaled = (options & O_SCALEDATA) != 0;
    o->width = o->scaled ? 8 : 2;
    if (b->nq) {
        o->nch = b->nq;
        for (int i = 0; i < b->nq; i++) { o->kind[i] = K_AI; o->num[i] = b->qch[i]; o->range[i] = b->qrange[i]; }
        return NOERRORS;
    }
    if (lo > hi || check_ai(b, lo, range) || check_ai(b, hi, range)) return check_ai(b, lo, range) ? check_ai(b, lo, range) : BADCHAN;
    o->nch = hi - lo + 1;
    for (int i = 0; i < o->nch; i++) { o->kind[i] = K_AI; o->num[i] = lo + i; o->range[i] = range; }
    return NOERRORS;
}

API int cbAInScan(int bd, int lo, int hi, int count, int *rate, int range, void *mem, int options)
{
    ENTER(bd);
    Op o;
    int err = ai_op(b, &o, lo, hi, range, options);
    LEAVE(err ? err : start_op(b, FT_AI, &o, count, rate, mem, options, 100000));
}

API int cbAPretrig(int bd, int lo, int hi, int *pretrig, int *total, int *rate, int range, void *mem, int options)
{
    ENTER(bd);
    Op o;
    int err = ai_op(b, &o, lo, hi, range, 0);
    if (!err && (*pretrig <= 0 || *pretrig >= *total)) err = BADCOUNT;
    o.pretrig = *pretrig;
    LEAVE(err ? err : start_op(b, FT_AI, &o, *total, rate, mem, options | O_EXTTRIGGER, 100000));
}

API int cbAConvertPretrigData(int bd, int pretrig, int total, uint16_t *data, uint16_t *tags)
{
    ENTER(bd);   /* APretrig's buffer is already in order, oldest sample first */
    LEAVE(NOERRORS);
}

API int cbWinBufToArray(void *mem, uint16_t *data, int first, int count)
{
    if (!mem || !data || first < 0 || count < 0) return BADBUFFER;
    memcpy(data, (uint16_t *)mem + first, (size_t)count * 2);
    return NOERRORS;
}

API int cbAOut(int bd, int ch, int range, uint16_t v)
{
    ENTER(bd);
    if (ch < 0 || ch >= b->m->nao) LEAVE(BADCHAN);
    if (range != ranges[0].code) LEAVE(BADRANGE);
    b->ao[ch] = from_raw(v, range);
    LEAVE(NOERRORS);
}

API int cbAOutScan(int bd, int lo, int hi, int count, int *rate, int range, void *mem, int options)
{
    ENTER(bd);
    Op o;
    memset(&o, 0, sizeof o);
    if (lo < 0 || hi < lo || hi >= b->m->nao) LEAVE(BADCHAN);
    if (range != ranges[0].code) LEAVE(BADRANGE);
    o.nch = hi - lo + 1;
    for (int i = 0; i < o.nch; i++) { o.kind[i] = K_AO; o.num[i] = lo + i; o.range[i] = range; }
    o.scaled = (options & O_SCALEDATA) != 0;
    o.width = o.scaled ? 8 : 2;
    LEAVE(start_op(b, FT_AO, &o, count, rate, mem, options, 10000 * 2));
}

API int cbTIn(int bd, int ch, int scale, float *v, int options)
{
    ENTER(bd);
    if (ch < 0 || ch >= b->m->nti) LEAVE(BADCHAN);
    double c = temp_at(b, ch, t);
    *v = (float)(scale == 1 ? c * 1.8 + 32 : scale == 2 ? c + 273.15 : scale == 4 ? c / 100 : c);
    LEAVE(NOERRORS);
}

API int cbTInScan(int bd, int lo, int hi, int scale, float *data, int options)
{
    if (lo < 0 || hi < lo) return BADCHAN;
    for (int ch = lo; ch <= hi; ch++) {
        int err = cbTIn(bd, ch, scale, data + (ch - lo), options);
        if (err) return err;
    }
    return NOERRORS;
}

/* GalsarenDaq.Direction: 1 DigitalOut, 2 DigitalIn (SignalIn), 4 SignalOut. */
static int bad_direction(int direction)
{
    return direction != 1 && direction != 2 && direction != 4;
}

API int cbDConfigPort(int bd, int portType, int direction)
{
    ENTER(bd);
    LEAVE(port_index(b, portType) < 0 ? BADCHAN : bad_direction(direction) ? NOTSUPPORTED : NOERRORS);
}

API int cbDConfigBit(int bd, int portType, int bit, int direction)
{
    ENTER(bd);
    int p = port_index(b, portType);
    LEAVE(p < 0 || bit < 0 || p * 8 + bit >= b->m->nports * 8 ? BADCHAN
        : bad_direction(direction) ? NOTSUPPORTED : NOERRORS);
}

API int cbDIn(int bd, int portType, uint16_t *v)
{
    ENTER(bd);
    int p = port_index(b, portType);
    if (p < 0) LEAVE(BADCHAN);
    *v = (uint16_t)port_at(b, p, t);
    LEAVE(NOERRORS);
}

API int cbDIn32(int bd, int portType, uint32_t *v)
{
    ENTER(bd);
    int p = port_index(b, portType);
    if (p < 0) LEAVE(BADCHAN);
    *v = port_at(b, p, t);
    LEAVE(NOERRORS);
}

API int cbDBitIn(int bd, int portType, int bit, uint16_t *v)
{
    ENTER(bd);
    int p = port_index(b, portType);
    if (p < 0 || bit < 0 || p * 8 + bit >= b->m->nports * 8) LEAVE(BADCHAN);
    bit += p * 8;
    *v = (uint16_t)(port_at(b, bit / 8, t) >> (bit % 8) & 1);
    LEAVE(NOERRORS);
}

API int cbDOut(int bd, int portType, uint16_t v)
{
    ENTER(bd);
    int p = port_index(b, portType);
    if (p < 0) LEAVE(BADCHAN);
    port_write(b, p, v);
    LEAVE(NOERRORS);
}

API int cbDOut32(int bd, int portType, uint32_t v)
{
    return cbDOut(bd, portType, (uint16_t)(v & 0xFF));
}

API int cbDBitOut(int bd, int portType, int bit, uint16_t v)
{
    ENTER(bd);
    int p = port_index(b, portType);
    if (p < 0 || bit < 0 || p * 8 + bit >= b->m->nports * 8) LEAVE(BADCHAN);
    bit += p * 8;
    unsigned old = port_at(b, bit / 8, t), m = 1u << (bit % 8);
    port_write(b, bit / 8, v ? old | m : old & ~m);
    LEAVE(NOERRORS);
}

static int dio_scan(int bd, int f, int portType, int count, int *rate, void *mem, int options)
{
    ENTER(bd);
    Op o;
    memset(&o, 0, sizeof o);
    int p = port_index(b, portType);
    if (p < 0) LEAVE(BADCHAN);
    o.input = f == FT_DI;
    /* The word option (256, WordXfer) moves this port and the next as one value, this the low byte. */
    o.nch = 1; o.kind[0] = o.input ? (options & O_CTR32 ? K_PORT16 : K_PORT) : (options & O_CTR32 ? K_DO16 : K_DO);
    o.num[0] = p;
    o.width = options & O_DWORD ? 4 : 2;
    LEAVE(start_op(b, f, &o, count, rate, mem, options, 10000));
}

API int cbDInScan(int bd, int portType, int count, int *rate, void *mem, int options)
{
    return dio_scan(bd, FT_DI, portType, count, rate, mem, options);
}

API int cbDOutScan(int bd, int portType, int count, int *rate, void *mem, int options)
{
    return dio_scan(bd, FT_DO, portType, count, rate, mem, options);
}

API int cbCClear(int bd, int ctr)
{
    ENTER(bd);
    if (ctr < 0 || ctr >= b->m->nci) LEAVE(BADCHAN);
    b->ctr[ctr].count = 0; b->ctr[ctr].q = 0; b->ctr[ctr].tsync = t;
    LEAVE(NOERRORS);
}

API int cbCConfigScan(int bd, int ctr, int mode, int debounceTime, int debounceMode, int edge, int tickSize, int mapCounter)
{
    ENTER(bd);
    if (ctr < 0 || ctr >= b->m->nci) LEAVE(BADCHAN);
    ctr_commit(b, ctr, t);
    Counter *c = &b->ctr[ctr];
    if (((mode >> 8) & 7) != ((c->mode >> 8) & 7)) { c->count = 0; c->q = 0; }
    c->mode = mode; c->edge = edge;
    LEAVE(NOERRORS);
}

/* Registers: the counter number loads its count; 900, 1000, 1100 and 1200 plus the counter
 * number are its limit and output registers, which the simulated counters keep but do not use. */
static int cload(int bd, int reg, uint32_t v)
{
    ENTER(bd);
    int k = reg % 100, r = reg / 100;
    if (k >= b->m->nci || (r != 0 && (r < 9 || r > 12))) LEAVE(BADCHAN);
    if (r == 0) { ctr_commit(b, k, t); b->ctr[k].count = v; b->ctr[k].q = (int)v * quad_divisor(b->ctr[k].mode); }
    LEAVE(NOERRORS);
}

API int cbCLoad(int bd, int reg, uint32_t v) { return cload(bd, reg, v); }
API int cbCLoad32(int bd, int reg, uint32_t v) { return cload(bd, reg, v); }

API int cbCIn64(int bd, int ctr, int64_t *v)
{
    ENTER(bd);
    if (ctr < 0 || ctr >= b->m->nci) LEAVE(BADCHAN);
    *v = ctr_at(b, ctr, t);
    /* ClearOnRead (bit 0) of a counting counter; an encoder's bit 0 is its X2 decoding. */
    if ((b->ctr[ctr].mode & 1) && ((b->ctr[ctr].mode >> 8) & 7) != 5) { ctr_commit(b, ctr, t); b->ctr[ctr].count = 0; }
    LEAVE(NOERRORS);
}

API int cbCIn32(int bd, int ctr, int *v)
{
    int64_t v64 = 0;
    int err = cbCIn64(bd, ctr, &v64);
    *v = (int)(uint32_t)v64;
    return err;
}

API int cbCStatus(int bd, int ctr, uint32_t *bits)
{
    ENTER(bd);
    if (ctr < 0 || ctr >= b->m->nci) LEAVE(BADCHAN);
    *bits = 0;
    LEAVE(NOERRORS);
}

API int cbCInScan(int bd, int first, int last, int count, int *rate, void *mem, unsigned options)
{
    ENTER(bd);
    Op o;
    memset(&o, 0, sizeof o);
    if (first < 0 || last < first || last >= b->m->nci) LEAVE(BADCHAN);
    o.input = 1; o.nch = last - first + 1;
    for (int i = 0; i < o.nch; i++) { o.kind[i] = K_CTR; o.num[i] = first + i; }
    o.width = options & O_CTR64 ? 8 : options & O_CTR32 ? 4 : 2;
    LEAVE(start_op(b, FT_CI, &o, count, rate, mem, (int)options, 10000 * MAXCH));
}

API int cbCFreqIn(int bd, int source, int gateInterval, uint16_t *count, int *freq)
{
    ENTER(bd);   /* source n is counter n - 1; the frequency of its pulse input over the gate */
    int k = source - 1, pk;
    if (k < 0 || k >= b->m->nci || gateInterval <= 0) LEAVE(BADCHAN);
    pk = ctr_pulse(b, k);
    double f = pk >= 0 && b->co[pk].on ? b->co[pk].freq : 0;
    *freq = (int)lround(f);
    *count = (uint16_t)lround(f * gateInterval / 1000.0);
    LEAVE(NOERRORS);
}

API int cbC9513Config(int bd, int ctr, int a, int b_, int c, int d, int e, int f, int g, int h, int i)
{
    ENTER(bd);
    LEAVE(NOTSUPPORTED);
}

API int cbC7266Config(int bd, int ctr, int a, int b_, int c, int d, int e, int f, int g)
{
    ENTER(bd);
    LEAVE(NOTSUPPORTED);
}

static int pulse_start(int bd, int timer, double *freq, double *duty, unsigned count, double *delay, int idle)
{
    ENTER(bd);
    if (timer < 0 || timer >= b->m->nco) LEAVE(BADCHAN);
    if (*freq < 0.1 || *freq > 1e6) LEAVE(BADRATE);
    if (*duty <= 0 || *duty >= 1) *duty = 0.5;
    if (*delay < 0) *delay = 0;
    pulse_change(b, t);
    Pulse *p = &b->co[timer];
    p->on = 1; p->t0 = t; p->freq = *freq; p->duty = *duty; p->delay = *delay; p->count = count;
    LEAVE(NOERRORS);
}

static int pulse_stop(int bd, int timer)
{
    ENTER(bd);
    if (timer < 0 || timer >= b->m->nco) LEAVE(BADCHAN);
    pulse_change(b, t);
    b->co[timer].on = 0; b->co[timer].toff = t;
    LEAVE(NOERRORS);
}

API int cbPulseOutStart(int bd, int timer, double *freq, double *duty, uint32_t count, double *delay, int idle, int options)
{
    return pulse_start(bd, timer, freq, duty, count, delay, idle);
}

API int cbPulseOutStop(int bd, int timer) { return pulse_stop(bd, timer); }

API int cbTimerOutStart(int bd, int timer, double *freq)
{
    double duty = 0.5, delay = 0;
    return pulse_start(bd, timer, freq, &duty, 0, &delay, 0);
}

API int cbTimerOutStop(int bd, int timer) { return pulse_stop(bd, timer); }

API int cbSetTrigger(int bd, int type, uint16_t lo, uint16_t hi)
{
    ENTER(bd);
    if (type < 0 || type > 19) LEAVE(BADTRIGTYPE);
    b->trigType = type; b->trigLo = lo; b->trigHi = hi;
    LEAVE(NOERRORS);
}

API int cbDaqSetTrigger(int bd, int source, int sense, int chan, int chanType, int gain, float level, float variance, int event)
{
    ENTER(bd);
    if (event != 0 && event != 1) LEAVE(BADTRIGTYPE);
    b->daqSet[event] = source != 0 && source != 6;
    b->daqSrc[event] = source; b->daqSense[event] = sense; b->daqChan[event] = chan; b->daqLevel[event] = level;
    Trig g;
    LEAVE(b->daqSet[event] ? make_daq_trig(b, event, &g) : NOERRORS);
}

/* Composite scans: one 16-bit entry per channel of the lists, by channel type (0, 3 and 4 analog,
 * 1 port, 2 two ports, 7 nibble, 8 and 13 a counter's low 16 bits, 9 and 11 the low word and 10
 * and 12 the high word of a 32-bit counter, 5 and 6 a temperature in 1/100 degC + 32768, the
 * channel of a 5 being that of the 6 after it). */
API int cbDaqInScan(int bd, short *chans, short *types, short *gains, int n, int *rate, int *pretrig, int *total, void *mem, int options)
{
    ENTER(bd);
    static const signed char kinds[14] = { K_AI, K_PORT, K_PORT16, K_AI, K_AI, K_TEMP, K_TEMP, K_NIBBLE,
        K_CTR, K_CTRLO, K_CTRHI, K_CTRLO, K_CTRHI, K_CTR };
    Op o;
    memset(&o, 0, sizeof o);
    if (!b->m->composite) LEAVE(NOTSUPPORTED);
    if (n <= 0 || n > MAXQ) LEAVE(BADCOUNT);
    o.input = 1; o.nch = n; o.width = 2;
    for (int j = 0; j < n; j++) {
        if (types[j] < 0 || types[j] > 13) LEAVE(BADCHANTYPE);
        int k = kinds[types[j]], c = types[j] == 5 && j + 1 < n ? chans[j + 1] : chans[j];
        int bad = k == K_AI ? check_ai(b, c, gains[j])
            : k == K_TEMP ? (c < 0 || c >= b->m->nti ? BADCHAN : 0)
            : k >= K_CTR ? (c < 0 || c >= b->m->nci ? BADCHAN : 0) : (port_index(b, c) < 0 ? BADCHAN : 0);
        if (bad) LEAVE(bad);
        o.kind[j] = (short)k; o.range[j] = gains[j];
        o.num[j] = (short)(k == K_PORT || k == K_PORT16 || k == K_NIBBLE ? c - FIRSTPORTA : c);
    }
    if (b->daqSet[1]) {
        int err = make_daq_trig(b, 1, &o.stop);
        if (err) LEAVE(err);
        o.hasStop = 1;
        trig_cond(b, &o.stop, t);
    }
    if (!b->daqSet[0]) options &= ~O_EXTTRIGGER;
    LEAVE(start_op(b, FT_COMPI, &o, *total, rate, mem, options, 100000));
}

API int cbDaqOutScan(int bd, short *chans, short *types, short *gains, int n, int *rate, int count, void *mem, int options)
{
    ENTER(bd);
    Op o;
    memset(&o, 0, sizeof o);
    if (!b->m->composite) LEAVE(NOTSUPPORTED);
    if (n <= 0 || n > MAXQ) LEAVE(BADCOUNT);
    o.nch = n; o.width = 2;
    for (int j = 0; j < n; j++) {
        if (types[j] == 0) {
            if (chans[j] < 0 || chans[j] >= b->m->nao) LEAVE(BADCHAN);
            if (gains[j] != ranges[0].code) LEAVE(BADRANGE);
            o.kind[j] = K_AO; o.num[j] = chans[j]; o.range[j] = gains[j];
        } else if (types[j] == 1 || types[j] == 2) {
            if (port_index(b, chans[j]) < 0) LEAVE(BADCHAN);
            o.kind[j] = types[j] == 1 ? K_DO : K_DO16; o.num[j] = (short)port_index(b, chans[j]);
        } else {
            LEAVE(BADCHANTYPE);
        }
    }
    if (!b->daqSet[0]) options &= ~O_EXTTRIGGER;
    LEAVE(start_op(b, FT_COMPO, &o, count, rate, mem, options, 10000 * MAXCH));
}

API int cbGetTCValues(int bd, short *chans, short *types, int n, void *mem, int first, int count, int scale, float *temps)
{
    ENTER(bd);   /* one value per temperature channel (a type 5 entry) and scan, scan by scan */
    if (!mem || !temps || n <= 0 || first < 0 || count < 0) LEAVE(BADBUFFER);
    int total = b->op[FT_COMPI].total > 0 ? b->op[FT_COMPI].total : n * (first + count), out = 0;
    for (int s = first; s < first + count; s++)
        for (int j = 0; j < n; j++) {
            if (types[j] != 5) continue;
            double c = (((uint16_t *)mem)[((int64_t)s * n + j) % total] - 32768) / 100.0;
            temps[out++] = (float)(scale == 1 ? c * 1.8 + 32 : scale == 2 ? c + 273.15 : c);
        }
    LEAVE(NOERRORS);
}

/* Functions without background operations (counter output, temperature input) are idle. */
API int cbGetIOStatus(int bd, short *status, int *count, int *index, int function)
{
    ENTER(bd);
    static Op none;
    if (function < FT_AI || function > FT_TI) LEAVE(NOTSUPPORTED);
    Op *o = function <= FT_COMPO ? &b->op[function] : &none;
    int64_t done = o->done;
    if (o->pretrig) done = o->trigAt < 0 ? (done < o->pretrig ? done : o->pretrig)
        : o->pretrig + done - o->trigAt;
    *status = (short)(o->state != 0);
    *count = (int)done;
    *index = o->total && o->done >= o->nch ? (int)((o->done - o->nch) % o->total) : -1;
    LEAVE(NOERRORS);
}

API int cbStopIOBackground(int bd, int function)
{
    ENTER(bd);
    if (function < FT_AI || function > FT_TI) LEAVE(NOTSUPPORTED);
    if (function <= FT_COMPO && b->op[function].state) finish(b, &b->op[function], t);
    LEAVE(NOERRORS);
}

/* Board configuration items: 209 analog trigger source (1024 = first channel of the scan), 166
 * rate divisor (1), 270 rate setting (1); any other item keeps what SetConfig stored (0). */
API int cbGetConfig(int infoType, int bd, int dev, int item, int *v)
{
    ENTER(bd);
    if (infoType != 2) LEAVE(BADCONFIGITEM);
    *v = item == 209 ? 1024 : item == 166 || item == 270 ? 1 : 0;
    for (int i = 0; i < b->ncfg; i++) if (b->cfgItem[i] == item) *v = b->cfgVal[i];
    LEAVE(NOERRORS);
}

API int cbSetConfig(int infoType, int bd, int dev, int item, int v)
{
    ENTER(bd);
    if (infoType != 2) LEAVE(BADCONFIGITEM);
    int i = 0;
    while (i < b->ncfg && b->cfgItem[i] != item) i++;
    if (i == 32) LEAVE(BADCONFIGITEM);
    if (i == b->ncfg) b->ncfg++;
    b->cfgItem[i] = item; b->cfgVal[i] = v;
    LEAVE(NOERRORS);
}

/* Item 272 is the serial number, made of the device type and board number. */
API int cbGetConfigString(int infoType, int bd, int dev, int item, char *v, int *maxLen)
{
    ENTER(bd);
    if (infoType != 2 || item != 272) LEAVE(BADCONFIGITEM);
    char s[32];
    snprintf(s, sizeof s, "%04X%04X", b->m->type, bd);
    if (*maxLen > 0) snprintf(v, (size_t)*maxLen + 1, "%s", s);
    *maxLen = (int)strlen(s);
    LEAVE(NOERRORS);
}

API int cbGetErrMsg(int code, char *msg)
{
    const char *text = "Unknown error.";
    for (size_t i = 0; i < sizeof messages / sizeof *messages; i++)
        if (messages[i].code == code) text = messages[i].text;
    strcpy(msg, text);
    return NOERRORS;
}

API int cbGetSignal(int bd, int direction, int signal, int index, int *connection, int *polarity)
{
    ENTER(bd);
    LEAVE(NOTSUPPORTED);
}

API int cbSelectSignal(int bd, int direction, int signal, int connection, int polarity)
{
    ENTER(bd);
    LEAVE(NOTSUPPORTED);
}

API int cbInByte(int bd, int reg) { return 0; }

API int cbOutByte(int bd, int reg, int v)
{
    ENTER(bd);
    LEAVE(NOTSUPPORTED);
}

/* LoadConfig is an export of both libraries (the same arguments and result): the device-info
 * library's LoadConfig, the driver's cbLoadConfig. */
API int LoadConfig(const char *path)
{
    pthread_mutex_lock(&mu);
    init();
    int err = path ? load_config(path) : CFGFILE;
    pthread_mutex_unlock(&mu);
    return err;
}

API int cbLoadConfig(const char *path) { return LoadConfig(path); }

/* ==== device-info library (daqdevinfo64.dll / daqdevinfo.dll) ==== */

API unsigned char ULDetected(void) { return 1; }

API int GetNumberOfResources(int refresh)
{
    pthread_mutex_lock(&mu);
    init();
    if (refresh && cfgPath[0]) load_config(cfgPath);
    int n = nres;
    pthread_mutex_unlock(&mu);
    return n;
}

API ResourceInfo *GetResourceInfoPointer(int index)
{
    pthread_mutex_lock(&mu);
    init();
    ResourceInfo *r = index >= 0 && index < nres ? &res[index] : NULL;
    pthread_mutex_unlock(&mu);
    return r;
}

API void GetResourceInfo(int index, ResourceInfo *r)
{
    ResourceInfo *p = GetResourceInfoPointer(index);
    if (p) *r = *p;
}

static const Model *model_of(int dev)
{
    pthread_mutex_lock(&mu);
    init();
    const Model *m = board(dev) ? board(dev)->m : NULL;
    pthread_mutex_unlock(&mu);
    return m;
}

static void fill_function(const Model *m, int ft, FunctionInfo *fi)
{
    memset(fi, 0, sizeof *fi);
    if (!m) return;
    uint8_t *f = fi->flag;
    int n = ft == FT_AI ? m->nai : ft == FT_AO ? m->nao : ft == FT_DI || ft == FT_DO ? 8 * m->nports
        : ft == FT_CI ? m->nci : ft == FT_CO ? m->nco : ft == FT_TI ? m->nti
        : m->composite ? (ft == FT_COMPI ? m->nai + m->nti + m->nports + m->nci : ft == FT_COMPO ? m->nao + m->nports : 0) : 0;
    if (!n) return;
    fi->numberOfChannels = n;
    fi->numberOfRanges = ft == FT_AI || ft == FT_COMPI ? NRANGES : ft == FT_AO || ft == FT_COMPO ? 1 : 0;
    fi->maxCount = ft == FT_CI ? -1 : ft == FT_DI || ft == FT_DO ? 0xFF : 0xFFFF;
    fi->minBufferSize = 256; fi->packetSize = 32; fi->winBufAllocSize = 16;
    fi->minOutputSampleCount = ft == FT_AO || ft == FT_DO || ft == FT_COMPO;
    fi->maxThroughput = fi->maxHWPacedRate = ft == FT_AI || ft == FT_COMPI ? 100000 : ft == FT_CO ? 1e6 : 10000;
    fi->minHWPacedRate = ft == FT_CO ? 0.1f : 1;
    fi->maxSWPacedRate = ft == FT_TI ? 100 : 1000;
    fi->minSWPacedRate = 0.01f;
    fi->baseClock = ft == FT_CO ? 10e6f : ft == FT_CI ? 48e6f : 0;
    f[F_PACER] = ft != FT_TI && ft != FT_CO;
    f[F_TRIGGER] = f[F_BASIC_DIG_EDGE] = ft != FT_TI && ft != FT_CO;
    f[F_EXTCLOCK] = f[F_PACER];
    f[F_BASIC_DIG_LEVEL] = ft == FT_AI || ft == FT_DI || ft == FT_CI;
    f[F_BASIC_ANA_EDGE] = f[F_GATED_DIG_LEVEL] = f[F_GATED_ANA_LEVEL] = f[F_GATED_ANA_HYST]
        = f[F_GATED_ANA_WINDOW] = f[F_PRETRIG] = ft == FT_AI;
    f[F_BASIC_DIG_PATTERN] = ft == FT_DI;
    f[F_COMPOSITE_TRIG] = ft == FT_COMPI || ft == FT_COMPO;
    f[F_CHAN_QUEUE] = f[F_SCALE_QUEUE] = f[F_SINGLE_ENDED] = ft == FT_AI || ft == FT_COMPI;
    f[F_DUTY_CYCLE] = ft == FT_CO;
    f[F_COUNT_UP] = f[F_PROG_COUNTER_EDGE] = ft == FT_CI;
}

API void GetFunctionInfo(int dev, int ft, FunctionInfo *fi) { fill_function(model_of(dev), ft, fi); }

API void RefreshFunctionInfo(int dev, int ft) { (void)dev; (void)ft; }

/* The trigger capabilities of the device: its analog input's, plus composite triggering. */
API void GetTriggerInfo(int dev, FunctionInfo *fi)
{
    const Model *m = model_of(dev);
    fill_function(m, FT_AI, fi);
    fi->flag[F_BASIC_DIG_PATTERN] = 1;
    fi->flag[F_COMPOSITE_TRIG] = m && m->composite;
}

static int port_info(int dev, int index, PortInfo *pi)
{
    const Model *m = model_of(dev);
    int ok = m && index >= 0 && index < m->nports;
    pi->portNumber = ok ? FIRSTPORTA + index : -1;
    pi->startingBit = ok ? 8 * index : 0;
    return m ? NOERRORS : BADBOARD;
}

API int GetDiPortInfo(int dev, int index, PortInfo *pi) { return port_info(dev, index, pi); }
API int GetDoPortInfo(int dev, int index, PortInfo *pi) { return port_info(dev, index, pi); }

API void GetCounterOutputClockInfo(int dev, CounterOutputClockInfo *ci)
{
    const Model *m = model_of(dev);
    memset(ci, 0, sizeof *ci);
    for (int i = 0; m && i < m->nco && i < 20; i++) {
        ci->coBaseClock[i] = 10e6f; ci->coMaxHWPacedRate[i] = 1e6f; ci->coMinHWPacedRate[i] = 0.1f;
    }
}

API void *StdBufAlloc(int bytes) { return bytes > 0 ? calloc(1, (size_t)bytes) : NULL; }

/* A buffer that a background operation still fills is released from it first. */
API void StdBufFree(void *mem)
{
    pthread_mutex_lock(&mu);
    for (int d = 0; d < MAXB; d++)
        for (int f = FT_AI; f <= FT_COMPO; f++)
            if (boards[d].op[f].buf == mem) boards[d].op[f].state = 0, boards[d].op[f].buf = NULL;
    pthread_mutex_unlock(&mu);
    free(mem);
}

static const Model *model_of_type(int type) { return model_by(NULL, type); }

/* The simulated counters count edges and quadrature steps (the measurement CConfigScan's mode
 * selects: the encoder, else counting); they time nothing themselves, so frequency and period are
 * the library's own measurements of their counts. */
API unsigned char SupportsHardwareCounterMeasurements(int type) { return 0; }
API unsigned char SupportsEncoders(int type) { return model_of_type(type) != NULL; }
API unsigned char Supports16BitDioTransfers(int type) { return model_of_type(type) != NULL; }
API unsigned char VoltsSupportedByTempDevice(int type) { return model_of_type(type) != NULL; }
API unsigned char RequiresScanRateCalculation(int type) { return 0; }
API unsigned char RequiresScanRateLimitLookUpTable(int type) { return 0; }
API unsigned char IsRangeIgnored(int type) { return 0; }
API unsigned char SupportsTriggerChannelWithoutAuxSignalRouting(int type) { return 0; }
API unsigned char IsFPGA3000Design(int dev) { return 0; }
API int GetCompositeInputDeviceType(int type) { return 0; }
API int GetDACFifoSize(int type) { return 0; }
API int GetBurstIOFifoSize(int type, int nch, int nscans) { return 0; }
API float GetMaxBurstRate(int type, int nch) { return 0; }
API int GetDynamicPacketSize(int type, float rate) { return 32; }
API int GetWidthOfHighSpeedPort(int type, int port) { return 8; }

API double GetCalculatedScanRate(int type, int dev, int *chans, int n) { return n > 0 ? 100000.0 / n : 0; }

API float RefreshBurstIOScanRateLimits(int type, int mode, int nch, float maxRate, int samples) { return maxRate; }

API void GetScanRateLookupValues(int type, int *values)
{
    const Model *m = model_of_type(type);
    for (int i = 0; m && i < m->nai; i++) values[i] = 100000 / (i + 1);
}

API int PortConfiguration(int dev, int port, int controllerType)
{
    const Model *m = model_of(dev);
    return !m ? BADBOARD : port < FIRSTPORTA || port >= FIRSTPORTA + m->nports ? BADCHAN : NOERRORS;
}

API void EnableExtendedULConfigItems(int on) { (void)on; }

/* The simulated boards have scan counters only: the 8254 and 9513 chips are not there. */
API int Init9513Counter(int dev, int chip, int foutDiv, int foutSrc, int c1, int c2, int tod) { return NOTSUPPORTED; }
API int Config9513Counter(int dev, int ctr, int src, int outEn, int recycle) { return NOTSUPPORTED; }
API int Config8254Counter(int dev, int ctr) { return NOTSUPPORTED; }
API int Config8254CounterForSquareWave(int dev, int ctr) { return NOTSUPPORTED; }
API int Stop8254Counter(int dev, int ctr) { return NOTSUPPORTED; }

/* AddBoard installs a board of a simulated model (by device type), DeleteBoard removes one,
 * SaveConfig writes the installed boards as LoadConfig reads them. */
API int AddBoard(int bd, int type, int base, int irq, int dma, int clk, int se, int bip)
{
    pthread_mutex_lock(&mu);
    init();
    int err = bd < 0 || bd >= MAXB ? BADBOARD : !model_of_type(type) ? NOTSUPPORTED : NOERRORS;
    if (!err) { install(bd, model_of_type(type)); build_resources(); }
    pthread_mutex_unlock(&mu);
    return err;
}

API int DeleteBoard(int bd)
{
    pthread_mutex_lock(&mu);
    init();
    int err = board(bd) ? NOERRORS : BADBOARD;
    if (!err) { boards[bd].m = NULL; build_resources(); }
    pthread_mutex_unlock(&mu);
    return err;
}

API int SaveConfig(const char *path)
{
    pthread_mutex_lock(&mu);
    init();
    FILE *f = path ? fopen(path, "w") : NULL;
    for (int d = 0; f && d < MAXB; d++)
        if (boards[d].m) fprintf(f, "Board %d\n   Board Type: %s\nEnd Board\n", d, boards[d].m->name);
    int err = f && fclose(f) == 0 ? NOERRORS : CFGFILE;
    pthread_mutex_unlock(&mu);
    return err;
}

/* Fills up to *n descriptors of the installed boards and sets *n to their number. */
API int GetDaqDeviceInventory(DaqDeviceDescriptor *inv, int *n)
{
    pthread_mutex_lock(&mu);
    init();
    int k = 0;
    for (int d = 0; d < MAXB; d++) {
        if (!boards[d].m) continue;
        if (inv && k < *n) {
            DaqDeviceDescriptor *e = &inv[k];
            memset(e, 0, sizeof *e);
            snprintf(e->ProductName, sizeof e->ProductName, "%s", boards[d].m->name);
            e->ProductId = (uint32_t)boards[d].m->type; e->InterfaceType = 1;
            snprintf(e->DeviceString, sizeof e->DeviceString, "%s", boards[d].m->name);
            snprintf(e->UniqueId, sizeof e->UniqueId, "%04X%04X", boards[d].m->type, d);
            e->NUID = ((int64_t)boards[d].m->type << 16) | d;
        }
        k++;
    }
    *n = k;
    pthread_mutex_unlock(&mu);
    return NOERRORS;
}

/* Struct sizes for the build's check against Marshal.SizeOf (check-sizes.cs). */
API int daqsim_sizeof(int which)
{
    static const int sizes[] = { sizeof(ResourceInfo), sizeof(FunctionInfo), sizeof(PortInfo),
        sizeof(CounterOutputClockInfo), sizeof(DaqDeviceDescriptor) };
    return which >= 0 && which < 5 ? sizes[which] : -1;
}
