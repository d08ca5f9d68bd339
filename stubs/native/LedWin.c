/* Stand-in for LedWin.dll, the display's window: emulator view, 2D overlay, input and timing, headless.
   2D calls draw into an owned 32-bit page: between lw_startdirectdraw and lw_stopdirectdraw straight into it (the
   buffer handed out, where vxl_rend2d draws the volume), otherwise into an overlay laid over it at lw_nextpage.
   lw_nextpage writes the page to LedWin.ppm and the texts drawn on it to LedWin.txt in the current folder.
   Keyboard, mouse and joysticks are read from LedInput.txt (see vxl.h) at each lw_breath. */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "vxl.h"

#define LEDWIN_VERSION 100
#define LEDWIN_BUILD 1
#define FLAG_ESCQUIT 4 /* LW_FLAGS.LW_FLAG_VX_SDK_ESCQUIT */
#define KEY_ESCAPE 0x01
#define MAXNAV 4
#define MAXJOY 4

typedef struct { int but, obut, lt, rt, axis[4], inv[4]; float orient, vibl, vibr; } joy_t;

static int xres = 1024, yres = 768, w, h, inited, quit, flags, direct, vxlversion;
static char progname[256];
static uint32_t *page, *overlay; /* overlay pixels carry 0xFF000000; 0 is see-through */
static char *texts;
static size_t textlen;
static float emuhang = 0.0f, emuvang = 0.5f, emudist = 1.5f;
static int winx, winy, winxres, winyres;
static double t0, tlast, tdelta;
static int key[256], okey[256];
static vxl_mou_t mou;
static int mouraw;
static joy_t joy[MAXJOY];
static int joyapi;
static float joydead = 0.1f;
static vxl_nav_t nav[MAXNAV], onav[MAXNAV];
static int navcount, navcoord;
static float navdead, navorient[MAXNAV];

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec * 1e-9;
}

static void pix(int x, int y, int col)
{
    uint32_t *buf = direct ? page : overlay;
    if (buf && x >= 0 && y >= 0 && x < w && y < h)
        buf[y * w + x] = (col & 0xFFFFFF) | (direct ? 0 : 0xFF000000u);
}

static void hline(int x0, int x1, int y, int col)
{
    int x;
    for (x = x0 < x1 ? x0 : x1; x <= (x0 < x1 ? x1 : x0); x++)
        pix(x, y, col);
}

static void rect(int x0, int y0, int x1, int y1, int col)
{
    int y;
    for (y = y0 < y1 ? y0 : y1; y <= (y0 < y1 ? y1 : y0); y++)
        hline(x0, x1, y, col);
}

/* lines of text: the page's text log, and a 5x7 block a letter (6x10 cell) on the picture */
static void text(int x, int y, int fg, int bg, const char *s)
{
    size_t n = strlen(s ? s : "");
    int i;

    texts = realloc(texts, textlen + n + 32);
    textlen += sprintf(texts + textlen, "%d %d %06X %s\n", x, y, fg & 0xFFFFFF, s ? s : "");
    for (i = 0; i < (int)n; i++)
    {
        if (bg != -1)
            rect(x + i * 6, y, x + i * 6 + 5, y + 9, bg);
        if (s[i] != ' ')
            rect(x + i * 6, y + 1, x + i * 6 + 4, y + 7, fg);
    }
}

static void input(const char *kind, const double *v, int n)
{
    joy_t *j;
    if (strcmp(kind, "key") == 0 && n >= 1 && v[0] >= 0 && v[0] < 256)
        key[(int)v[0]] = 1;
    else if (strcmp(kind, "mouse") == 0 && n >= 2)
    {
        mou.xPos = (int)v[0];
        mou.yPos = (int)v[1];
        mou.deltaZ = n >= 3 ? (int)v[2] : 0;
        mou.butState = n >= 4 ? (int)v[3] : 0;
        mou.location = n >= 5 ? (int)v[4] : 1;
    }
    else if (strcmp(kind, "joy") == 0 && n >= 8 && v[0] >= 0 && v[0] < MAXJOY)
    {
        j = &joy[(int)v[0]];
        j->but = (int)v[1];
        j->lt = (int)v[2];
        j->rt = (int)v[3];
        j->axis[0] = (int)v[4];
        j->axis[1] = (int)v[5];
        j->axis[2] = (int)v[6];
        j->axis[3] = (int)v[7];
    }
}

/* window and lifecycle */
void lw_setxres(int x) { xres = x; }
void lw_setyres(int y) { yres = y; }
void lw_setprogname(const char *name) { snprintf(progname, sizeof progname, "%s", name ? name : ""); }
void lw_setvxlversion(int version) { vxlversion = version; }
int lw_getversion(void) { return LEDWIN_VERSION; }
int lw_getbuildversion(void) { return LEDWIN_BUILD; }
void lw_testhandle(void) { /* the headless window always has its handle */ }
int lw_iswindowfocused(void) { return inited; }
void lw_movewindow(int x, int y) { winx = x; winy = y; }
void lw_setwindowres(int x, int y) { winxres = x; winyres = y; }
void lw_quitloop(void) { quit = 1; }

void lw_getwindowinfo(int *x, int *y, int *xr, int *yr)
{
    *x = winx;
    *y = winy;
    *xr = winxres;
    *yr = winyres;
}

void lw_uninitwindow(void)
{
    free(page);
    free(overlay);
    free(texts);
    page = overlay = 0;
    texts = 0;
    textlen = 0;
    inited = direct = 0;
}

void lw_initwindow(void)
{
    lw_uninitwindow();
    w = xres > 0 ? xres : 1;
    h = yres > 0 ? yres : 1;
    page = calloc((size_t)w * h, 4);
    overlay = calloc((size_t)w * h, 4);
    winxres = w;
    winyres = h;
    inited = 1;
    quit = 0;
    t0 = tlast = now();
    tdelta = 0;
}

/* one frame of the window's loop: 0 while running, -1 once told to quit (or escape with LW_FLAG_VX_SDK_ESCQUIT) */
int lw_breath(void)
{
    int i, ox = mou.xPos, oy = mou.yPos;
    double t;

    if (!inited || quit)
        return -1;
    t = now();
    tdelta = t - tlast;
    tlast = t;
    memcpy(okey, key, sizeof key);
    memset(key, 0, sizeof key);
    mou.prevButState = mou.butState;
    mou.butState = mou.deltaZ = mou.location = 0;
    for (i = 0; i < MAXJOY; i++)
    {
        joy[i].obut = joy[i].but;
        joy[i].but = joy[i].lt = joy[i].rt = 0;
        memset(joy[i].axis, 0, sizeof joy[i].axis);
    }
    vxl_read_input(input);
    mou.deltaX = mou.xPos - ox;
    mou.deltaY = mou.yPos - oy;
    if ((flags >> FLAG_ESCQUIT & 1) && key[KEY_ESCAPE] && !okey[KEY_ESCAPE])
        quit = 1;
    return quit ? -1 : 0;
}

/* 2D drawing */
int lw_startdirectdraw(tiletype *tt)
{
    if (!page)
        return 0;
    tt->f = (intptr_t)page;
    tt->p = w * 4;
    tt->x = w;
    tt->y = h;
    direct = 1;
    return 1;
}

void lw_stopdirectdraw(void) { direct = 0; }

void lw_nextpage(void)
{
    FILE *f;
    int i;

    if (!page)
        return;
    for (i = 0; i < w * h; i++)
        if (overlay[i])
            page[i] = overlay[i] & 0xFFFFFF;
    if ((f = fopen("LedWin.ppm", "wb")))
    {
        fprintf(f, "P6\n%d %d\n255\n", w, h);
        for (i = 0; i < w * h; i++)
        {
            fputc(page[i] >> 16 & 255, f);
            fputc(page[i] >> 8 & 255, f);
            fputc(page[i] & 255, f);
        }
        fclose(f);
    }
    if ((f = fopen("LedWin.txt", "w")))
    {
        fwrite(texts ? texts : "", 1, textlen, f);
        fclose(f);
    }
    memset(overlay, 0, (size_t)w * h * 4);
    textlen = 0;
}

void lw_drawpixel(int x, int y, int col) { pix(x, y, col); }
void lw_drawhline(int x0, int x1, int y, int col) { hline(x0, x1, y, col); }
void lw_drawrectfill(int x0, int y0, int x1, int y1, int col) { rect(x0, y0, x1, y1, col); }
void lw_drawtxt(int x, int y, int fg, int bg, const char *s) { text(x, y, fg, bg, s); }

void lw_drawline(int x0, int y0, int x1, int y1, int col)
{
    int i, n = abs(x1 - x0) > abs(y1 - y0) ? abs(x1 - x0) : abs(y1 - y0);
    for (i = 0; i <= n; i++)
        pix(x0 + (n ? (x1 - x0) * i / n : 0), y0 + (n ? (y1 - y0) * i / n : 0), col);
}

void lw_drawcircle(int xc, int yc, int r, int col)
{
    int i, n = 8 * r + 8;
    for (i = 0; i < n; i++)
        pix(xc + (int)lrint(r * cos(i * 2 * M_PI / n)), yc + (int)lrint(r * sin(i * 2 * M_PI / n)), col);
}

void lw_drawcirclefill(int xc, int yc, int r, int col)
{
    int y, dx;
    for (y = -r; y <= r; y++)
    {
        dx = (int)sqrt((double)r * r - y * y);
        hline(xc - dx, xc + dx, yc + y, col);
    }
}

void lw_drawtile(tiletype *tt, int x, int y)
{
    int i, j;
    for (j = 0; j < tt->y; j++)
        for (i = 0; i < tt->x; i++)
            pix(x + i, y + j, ((int32_t *)(tt->f + j * tt->p))[i]);
}

/* loads a binary PPM (P6, 255) into a tile: 1 when loaded, else 0 */
int lw_extklibkpzload(const char *file, tiletype *tt)
{
    FILE *f = file ? fopen(file, "rb") : 0;
    int x, y, max, i, c[3];
    uint32_t *pic;

    if (!f)
        return 0;
    if (fscanf(f, "P6 %d %d %d", &x, &y, &max) != 3 || x <= 0 || y <= 0 || max != 255 || fgetc(f) == EOF)
    {
        fclose(f);
        return 0;
    }
    pic = malloc((size_t)x * y * 4);
    for (i = 0; i < x * y; i++)
    {
        c[0] = fgetc(f);
        c[1] = fgetc(f);
        c[2] = fgetc(f);
        pic[i] = (uint32_t)(c[0] << 16 | c[1] << 8 | c[2]);
        if (c[2] == EOF)
            break;
    }
    fclose(f);
    if (i < x * y)
    {
        free(pic);
        return 0;
    }
    tt->f = (intptr_t)pic;
    tt->p = x * 4;
    tt->x = x;
    tt->y = y;
    return 1;
}

/* flags: bit numbers of LW_FLAGS */
void lw_setflag(int bit, int value) { flags = value ? flags | 1 << bit : flags & ~(1 << bit); }
void lw_setflags(int f) { flags = f; }
int lw_getflags(void) { return flags; }
int lw_isflagset(int bit) { return flags >> bit & 1; }

/* emulator camera */
float lw_getemuhang(void) { return emuhang; }
float lw_getemuvang(void) { return emuvang; }
float lw_getemudist(void) { return emudist; }
void lw_setemuhang(float a) { emuhang = a; }
void lw_setemuvang(float a) { emuvang = a; }
void lw_setemudist(float d) { emudist = d; }

/* keyboard: scan codes; state 0 up, 1 pressed this frame, 3 held, 2 released this frame */
static int keyok(int k) { return k >= 0 && k < 256; }
int lw_getkeystatus(int k) { return keyok(k) && key[k]; }
int lw_getkeyondown(int k) { return keyok(k) && key[k] && !okey[k]; }
int lw_getkeyonup(int k) { return keyok(k) && !key[k] && okey[k]; }
int lw_getkeystate(int k) { return keyok(k) ? key[k] | okey[k] << 1 : 0; }

/* mouse */
int lw_getmoubuttonisdown(int b) { return mou.butState >> b & 1; }
int lw_getmoubuttonondown(int b) { return (mou.butState & ~mou.prevButState) >> b & 1; }
int lw_getmoubuttononup(int b) { return (~mou.butState & mou.prevButState) >> b & 1; }
int lw_getmoudeltax(void) { return mou.deltaX; }
int lw_getmoudeltay(void) { return mou.deltaY; }
int lw_getmoudeltaz(void) { return mou.deltaZ; }
int lw_getmouposx(void) { return mou.xPos; }
int lw_getmouposy(void) { return mou.yPos; }
int lw_getmoulocation(void) { return mou.location; }
void lw_getmoustruct(vxl_mou_t *m) { *m = mou; }
void lw_setmourawinputmode(int enable) { mouraw = enable; }
int lw_ismourawinputmode(void) { return mouraw; }

/* space navs: handed in each frame by the bridge (from LedHost's vxl_navread) */
static int navok(int id) { return id >= 0 && id < MAXNAV; }
void lw_setnavcount(int n) { navcount = n; }
void lw_setnavdeadzone(float d) { navdead = d; }
float lw_getnavdeadzone(void) { return navdead; }
void lw_setnavcoordinatesystem(int c) { navcoord = c; }
int lw_getnavcoordinatesystem(void) { return navcoord; }
int lw_setnavorientation(int id, float deg) { return navok(id) ? (navorient[id] = deg, 1) : 0; }
float lw_getnavorientation(int id) { return navok(id) ? navorient[id] : 0.0f; }
int lw_getnavbuttonisdown(int id, int b) { return navok(id) && nav[id].but >> b & 1; }
int lw_getnavbuttonondown(int id, int b) { return navok(id) && (nav[id].but & ~onav[id].but) >> b & 1; }
int lw_getnavbuttononup(int id, int b) { return navok(id) && (~nav[id].but & onav[id].but) >> b & 1; }

void lw_replacenavinputstruct(int id, vxl_nav_t *n)
{
    if (!navok(id))
        return;
    onav[id] = nav[id];
    nav[id] = *n;
}

void lw_sendmouseinputtonav(int id)
{
    if (!navok(id))
        return;
    nav[id].dx = (float)mou.deltaX;
    nav[id].dy = (float)mou.deltaY;
    nav[id].dz = (float)mou.deltaZ;
    nav[id].but = mou.butState;
}

/* axes 0-2 summed translation, 3-5 its direction (-1, 0, 1 past the dead zone), 6-8 rotation */
float lw_getnavaxisvalue(int id, int axis)
{
    float v[3];
    if (!navok(id) || axis < 0 || axis > 8)
        return 0.0f;
    v[0] = nav[id].dx;
    v[1] = nav[id].dy;
    v[2] = nav[id].dz;
    if (axis < 3)
        return v[axis];
    if (axis < 6)
        return fabsf(v[axis - 3]) > navdead ? (v[axis - 3] > 0 ? 1.0f : -1.0f) : 0.0f;
    return axis == 6 ? nav[id].ax : axis == 7 ? nav[id].ay : nav[id].az;
}

/* joysticks: axes 0-3 sticks (-1..1, dead zone, inversion), 4-5 triggers (0..1) */
static int joyok(int id) { return id >= 0 && id < MAXJOY; }
int lw_getjoybuttonisdown(int id, int b) { return joyok(id) && joy[id].but >> b & 1; }
int lw_getjoybuttonondown(int id, int b) { return joyok(id) && (joy[id].but & ~joy[id].obut) >> b & 1; }
int lw_getjoybuttononup(int id, int b) { return joyok(id) && (~joy[id].but & joy[id].obut) >> b & 1; }
int lw_setjoyorientation(int id, float deg) { return joyok(id) ? (joy[id].orient = deg, 1) : 0; }
float lw_getjoyorientation(int id) { return joyok(id) ? joy[id].orient : 0.0f; }
int lw_setjoyapitype(int type) { joyapi = type; return 1; }
int lw_getjoyapitype(void) { return joyapi; }
int lw_setjoydeadzone(float d) { joydead = d; return 1; }
float lw_getjoydeadzone(void) { return joydead; }
int lw_setjoyvibration(int id, float l, float r) { return joyok(id) ? (joy[id].vibl = l, joy[id].vibr = r, 1) : 0; }
int lw_getjoyaxisinversion(int id, int a) { return joyok(id) && a >= 0 && a < 4 ? joy[id].inv[a] : 0; }

void lw_setjoyaxisinversion(int id, int a, int value)
{
    if (joyok(id) && a >= 0 && a < 4)
        joy[id].inv[a] = value;
}

float lw_getjoytriggervalue(int id, int trigger)
{
    if (!joyok(id))
        return 0.0f;
    return trigger == 4 ? joy[id].lt / 255.0f : trigger == 5 ? joy[id].rt / 255.0f : 0.0f;
}

float lw_getjoyaxisvalue(int id, int a)
{
    float v;
    if (!joyok(id) || a < 0 || a > 3)
        return 0.0f;
    v = joy[id].axis[a] / 32767.0f;
    if (fabsf(v) < joydead)
        return 0.0f;
    return joy[id].inv[a] ? -v : v;
}

/* time */
double lw_gettime(void) { return inited ? now() - t0 : 0.0; }
double lw_getdeltatime(void) { return tdelta; }

/* maths: one coordinate system, VX_NAV_COORDINATE_SYSTEM_CENTRE_OF_LED (0) */
int lw_vxlmath_transformcoordinates(int from, int to, point3d *p) { return from == 0 && to == 0; }

float lw_vxlmath_transformgetaxis(int dir, int sys, point3d *p)
{
    if (sys != 0 || dir < 0 || dir > 2)
        return 0.0f;
    return dir == 0 ? p->x : dir == 1 ? p->y : p->z;
}

/* turns r and d by ang about their common normal */
void lw_vxlmath_rotatevectors(float ang, point3d *r, point3d *d, int flag)
{
    float c = cosf(ang), s = sinf(ang);
    point3d a = *r;
    r->x = a.x * c + d->x * s;
    r->y = a.y * c + d->y * s;
    r->z = a.z * c + d->z * s;
    d->x = d->x * c - a.x * s;
    d->y = d->y * c - a.y * s;
    d->z = d->z * c - a.z * s;
}

/* report panels (LW_REPORTS) as lines of text */
void lw_report(int type, int x, int y, vxl_state_t *vs)
{
    char s[256];
    int i, n;

    switch (type)
    {
    case 0:
        n = snprintf(s, sizeof s, "Keyboard:");
        for (i = 0; i < 256 && n < (int)sizeof s - 4; i++)
            if (key[i])
                n += snprintf(s + n, sizeof s - n, " %02X", i);
        text(x, y, 0xFFFFFF, -1, s);
        break;
    case 1:
        snprintf(s, sizeof s, "Mouse: x %d y %d dx %d dy %d dz %d buttons %d location %d", mou.xPos, mou.yPos,
                 mou.deltaX, mou.deltaY, mou.deltaZ, mou.butState, mou.location);
        text(x, y, 0xFFFFFF, -1, s);
        break;
    case 2:
        for (i = 0; i < MAXNAV && (i == 0 || i < navcount); i++)
        {
            snprintf(s, sizeof s, "Nav %d: d %g %g %g a %g %g %g buttons %d", i, nav[i].dx, nav[i].dy, nav[i].dz,
                     nav[i].ax, nav[i].ay, nav[i].az, nav[i].but);
            text(x, y + i * 10, 0xFFFFFF, -1, s);
        }
        break;
    case 4:
        snprintf(s, sizeof s, "VxlState: size %dx%dx%d rpm %d/%d gamma %g dither %d/%d", vs->xsiz, vs->ysiz, vs->zsiz,
                 vs->rpm, vs->maxrpm, vs->gammapow, vs->dithmode, vs->dithresh);
        text(x, y, 0xFFFFFF, -1, s);
        break;
    case 6:
        snprintf(s, sizeof s, "VPS: %.1f", tdelta > 0 ? 1.0 / tdelta : 0.0);
        text(x, y, 0xFFFFFF, -1, s);
        break;
    case 7:
        for (i = 0; i < MAXJOY; i++)
        {
            snprintf(s, sizeof s, "Joy %d: buttons %d triggers %d %d axes %d %d %d %d", i, joy[i].but, joy[i].lt,
                     joy[i].rt, joy[i].axis[0], joy[i].axis[1], joy[i].axis[2], joy[i].axis[3]);
            text(x, y + i * 10, 0xFFFFFF, -1, s);
        }
        break;
    default:
        snprintf(s, sizeof s, "Report %d: not on this window", type);
        text(x, y, 0xFFFFFF, -1, s);
    }
}
