/* Stand-in for LedHost.dll, the rotating-LED display device. Headless: what each frame draws is recorded as voxels
   (x, y, z, colour; polar calls at x = depth*cos(angle), y = depth*sin(angle), z = height, angle 0..65535 a turn),
   vxl_saveply writes them as a PLY file and vxl_rend2d projects them into LedWin's 2D buffer for the emulator view.
   Space navs are read from LedInput.txt (see vxl.h). vxl_init reads the LedHost.ini beside this LedHost.dll, else the
   one in the current folder. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <math.h>
#include <stddef.h>
#include <stdlib.h>
#include <string.h>
#include "vxl.h"

#define LEDHOST_VERSION 100
#define TURN 65536.0f

typedef struct { float x, y, z; int col; } voxel_t;

static voxel_t *voxels;
static int voxeln, voxelmax;

static void add(float x, float y, float z, int col)
{
    if (voxeln == voxelmax)
    {
        voxelmax = voxelmax ? voxelmax * 2 : 4096;
        voxels = realloc(voxels, voxelmax * sizeof *voxels);
    }
    voxels[voxeln++] = (voxel_t){ x, y, z, col };
}

static void addpolar(float depth, float height, float angle, int col)
{
    float a = angle * 2.0f * (float)M_PI / TURN;
    add(depth * cosf(a), depth * sinf(a), height, col);
}

static void line(float x0, float y0, float z0, float x1, float y1, float z1, int col)
{
    float dx = x1 - x0, dy = y1 - y0, dz = z1 - z0;
    int i, n = (int)ceilf(fmaxf(fabsf(dx), fmaxf(fabsf(dy), fabsf(dz))));

    if (n < 1)
        n = 1;
    for (i = 0; i <= n; i++)
        add(x0 + dx * i / n, y0 + dy * i / n, z0 + dz * i / n, col);
}

/* colours 0..7 (the polar calls' col % 8) are 3-bit RGB; others 0xRRGGBB */
static int rgb(int col)
{
    if (col >= 0 && col < 8)
        return ((col & 4) ? 0xFF0000 : 0) | ((col & 2) ? 0x00FF00 : 0) | ((col & 1) ? 0x0000FF : 0);
    return col & 0xFFFFFF;
}

/* LedHost.ini's key=value; pairs (several a line, // comments) that set a vxl_state_t field: defrpm sets rpm,
   mod[i].x0/y0/xs/ys/rot/rbswap module i */
#define INIKEY(key, field, type) { key, offsetof(vxl_state_t, field), type }
static const struct { const char *key; size_t at; char type; } inikeys[] = {
    INIKEY("xsiz", xsiz, 'i'), INIKEY("ysiz", ysiz, 'i'), INIKEY("minrpm", minrpm, 'i'), INIKEY("defrpm", rpm, 'i'),
    INIKEY("maxrpm", maxrpm, 'i'), INIKEY("stprpm", stprpm, 'i'), INIKEY("gammapow", gammapow, 'f'),
    INIKEY("dithmode", dithmode, 'i'), INIKEY("dithresh", dithresh, 'i'), INIKEY("drawbord", drawbord, 'i'),
    INIKEY("drawbilin", drawbilin, 'i'), INIKEY("wireframe", wireframe, 'i'), INIKEY("offaxdist", offaxdist, 'f'),
    INIKEY("hub75per", hub75per, 's'), INIKEY("ft_presc", ft_presc, 'i'), INIKEY("badslicemode", badslicemode, 'i'),
};
static const char *modkeys[] = { "x0", "y0", "xs", "ys", "rot", "rbswap" };

static FILE *openini(void)
{
    Dl_info dl;
    char path[4096], *slash;
    FILE *f = 0;

    if (dladdr((void *)openini, &dl) && dl.dli_fname && strlen(dl.dli_fname) + 12 < sizeof path)
    {
        strcpy(path, dl.dli_fname);
        slash = strrchr(path, '/');
        strcpy(slash ? slash + 1 : path, "LedHost.ini");
        f = fopen(path, "r");
    }
    return f ? f : fopen("LedHost.ini", "r");
}

static void readini(vxl_state_t *vs)
{
    FILE *f = openini();
    char line[1024], key[32], name[8], *at, *field;
    double v;
    int i, m;

    if (!f)
        return;
    while (fgets(line, sizeof line, f))
    {
        if ((at = strstr(line, "//")))
            *at = 0;
        for (at = strtok(line, ";"); at; at = strtok(0, ";"))
        {
            if (sscanf(at, " %31[^= \t] = %lf", key, &v) != 2)
                continue;
            if (sscanf(key, "mod[%d].%7s", &m, name) == 2 && m >= 0 && m < 16)
                for (i = 0; i < 6; i++)
                    if (strcmp(name, modkeys[i]) == 0)
                    {
                        ((int *)&vs->module[m])[i] = (int)v;
                        if (vs->modulen <= m)
                            vs->modulen = m + 1;
                    }
            for (i = 0; i < (int)(sizeof inikeys / sizeof *inikeys); i++)
                if (strcmp(key, inikeys[i].key) == 0)
                {
                    field = (char *)vs + inikeys[i].at;
                    if (inikeys[i].type == 'f')
                        *(float *)field = (float)v;
                    else if (inikeys[i].type == 's')
                        *(short *)field = (short)v;
                    else
                        *(int *)field = (int)v;
                }
        }
    }
    fclose(f);
}

int vxl_init(vxl_state_t *vs)
{
    memset(vs, 0, sizeof *vs);
    vs->size = sizeof *vs;
    vs->xsiz = 160;
    vs->ysiz = 160;
    vs->zsiz = 256;
    vs->minrpm = 300;
    vs->maxrpm = 1200;
    vs->rpm = 900;
    vs->gammapow = 2.2f;
    readini(vs);
    vs->xres = vs->xsiz;
    vs->yres = vs->ysiz;
    vs->xysiz = vs->xsiz * vs->ysiz;
    vs->xsiz4 = vs->xsiz * 4;
    vs->xysiz4 = vs->xysiz * 4;
    vs->xsizm1 = vs->xsiz - 1;
    vs->ysizm1 = vs->ysiz - 1;
    vs->zsizm1 = vs->zsiz - 1;
    vs->hxsizm1 = -0.5f + vs->xsiz * 0.5f;
    vs->boundr = sqrtf(0.25f + vs->xsiz * vs->xsiz * 0.25f);
    vs->boundr2 = vs->boundr + 1.0f;
    vs->boundz = vs->zsiz / vs->boundr;
    vs->draw3d = 1;
    if (vs->modulen == 0)
        vs->module[vs->modulen++] = (module_t){ 0, 0, vs->xsiz, vs->ysiz, 0, 0 };
    voxeln = 0;
    return 1;
}

void vxl_uninit(void)
{
    free(voxels);
    voxels = 0;
    voxeln = voxelmax = 0;
}

int vxl_getver(void)
{
    return LEDHOST_VERSION;
}

void vxl_frame_start(vxl_state_t *vs)
{
    voxeln = 0;
}

void vxl_frame_end(vxl_state_t *vs)
{
    /* the frame is shown; its voxels stay until the next vxl_frame_start */
}

void vxl_setrpm(vxl_state_t *vs, int rpm)
{
    vs->rpm = rpm;
}

void vxl_drawvox(vxl_state_t *vs, float x, float y, float z, int col)
{
    add(x, y, z, col);
}

void vxl_drawvox_batch(vxl_state_t *vs, float *x, float *y, float *z, int *col, int n, int type)
{
    int i;
    for (i = 0; i < n; i++)
        add(x[i], y[i], z[i], col[i]);
}

void vxl_drawlin(vxl_state_t *vs, float x0, float y0, float z0, float x1, float y1, float z1, int col)
{
    line(x0, y0, z0, x1, y1, z1, col);
}

void vxl_drawsph(vxl_state_t *vs, float x, float y, float z, float r, int issol, int col)
{
    int dx, dy, dz, ir = (int)ceilf(r + 0.5f);
    float d;

    for (dz = -ir; dz <= ir; dz++)
        for (dy = -ir; dy <= ir; dy++)
            for (dx = -ir; dx <= ir; dx++)
            {
                d = sqrtf((float)(dx * dx + dy * dy + dz * dz));
                if (issol ? d <= r : fabsf(d - r) <= 0.5f)
                    add(x + dx, y + dy, z + dz, col);
            }
}

/* the polygon's outline */
void vxl_drawpol(vxl_state_t *vs, tiletype *texture, poltex *pt, int n, int col)
{
    int i, j;
    for (i = 0; i < n; i++)
    {
        j = (i + 1) % n;
        line(pt[i].x, pt[i].y, pt[i].z, pt[j].x, pt[j].y, pt[j].z, col);
    }
}

void vxl_drawpvox(vxl_state_t *vs, int depth, int height, int angle, int col)
{
    addpolar(depth, height, angle, col);
}

/* the polar box's eight corners */
void vxl_drawpbox(vxl_state_t *vs, int d0, int h0, int a0, int d1, int h1, int a1, int col)
{
    int i;
    for (i = 0; i < 8; i++)
        addpolar((i & 1) ? d1 : d0, (i & 2) ? h1 : h0, (i & 4) ? a1 : a0, col);
}

/* one voxel a letter, letters size voxels apart along the arc */
void vxl_drawptxt(vxl_state_t *vs, tiletype *font, int depth, int height, int angle, int size, int col, const char *msg)
{
    float step = depth > 0 ? size * TURN / (2.0f * (float)M_PI * depth) : 0.0f;
    int i;

    for (i = 0; msg && msg[i]; i++)
        if (msg[i] != ' ')
            addpolar(depth, height, angle + i * step, col);
}

/* a sprite file that can be opened is drawn as its centre voxel */
int vxl_drawspr(vxl_state_t *vs, const char *file, point3d *pos, point3d *r, point3d *d, point3d *f, int col, float forcescale)
{
    FILE *fp = file ? fopen(file, "rb") : 0;
    if (!fp)
        return -1;
    fclose(fp);
    add(pos->x, pos->y, pos->z, col);
    return 1;
}

/* the frame's voxels seen from the emulator camera: turned hang about the vertical, tilted vang, the volume filling the view at dist 1 */
void vxl_rend2d(vxl_state_t *vs, tiletype *dd, float hang, float vang, float dist)
{
    int i, px, py, w = (int)dd->x, h = (int)dd->y;
    float r = (vs->xsiz > vs->ysiz ? vs->xsiz : vs->ysiz) * 0.5f, s, x1, y1, z2;

    if (!dd->f || w <= 0 || h <= 0)
        return;
    s = (w < h ? w : h) * 0.5f / ((r > 1 ? r : 1) * (dist > 0 ? dist : 1));
    for (i = 0; i < voxeln; i++)
    {
        x1 = voxels[i].x * cosf(hang) - voxels[i].y * sinf(hang);
        y1 = voxels[i].x * sinf(hang) + voxels[i].y * cosf(hang);
        z2 = y1 * sinf(vang) + voxels[i].z * cosf(vang);
        px = w / 2 + (int)lrintf(x1 * s);
        py = h / 2 - (int)lrintf(z2 * s);
        if (px >= 0 && py >= 0 && px < w && py < h)
            ((int32_t *)(dd->f + py * dd->p))[px] = rgb(voxels[i].col);
    }
}

/* 0 when written, 1 when the file can't be written */
int vxl_saveply(vxl_state_t *vs, const char *file)
{
    FILE *f = file ? fopen(file, "w") : 0;
    int i, c;

    if (!f)
        return 1;
    fprintf(f, "ply\nformat ascii 1.0\nelement vertex %d\nproperty float x\nproperty float y\nproperty float z\n"
               "property uchar red\nproperty uchar green\nproperty uchar blue\nend_header\n", voxeln);
    for (i = 0; i < voxeln; i++)
    {
        c = rgb(voxels[i].col);
        fprintf(f, "%g %g %g %d %d %d\n", voxels[i].x, voxels[i].y, voxels[i].z, (c >> 16) & 255, (c >> 8) & 255, c & 255);
    }
    fclose(f);
    return 0;
}

static int navid, navfound;
static vxl_nav_t *navout;

static void navinput(const char *kind, const double *v, int n)
{
    if (strcmp(kind, "nav") == 0 && n >= 8 && (int)v[0] == navid)
    {
        *navout = (vxl_nav_t){ v[1], v[2], v[3], v[4], v[5], v[6], (int)v[7] };
        navfound = 1;
    }
}

/* 1 when space nav id is there (its state in *nav), else 0 */
int vxl_navread(int id, vxl_nav_t *nav)
{
    memset(nav, 0, sizeof *nav);
    navid = id;
    navout = nav;
    navfound = 0;
    vxl_read_input(navinput);
    return navfound;
}
