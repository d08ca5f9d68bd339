/* Stand-in for the C interface of the display device (LedHost.dll, LedWin.dll): the structs the C# bridge passes,
   packed as Sollarex declares them, and the device input file both stand-ins read. */
#ifndef VXL_STANDIN_H
#define VXL_STANDIN_H

#include <stdint.h>
#include <stdio.h>

#pragma pack(push, 1)
typedef struct { int x0, y0, xs, ys, rot, rbswap; } module_t;
typedef struct { float x, y, z; } point3d;
typedef struct { float x, y, z, u, v; int col; } poltex;
typedef struct { intptr_t f, p, x, y; } tiletype; /* first pixel, pitch (bytes), width, height */
typedef struct { float dx, dy, dz, ax, ay, az; int but; } vxl_nav_t;
typedef struct { int xPos, yPos, deltaX, deltaY, deltaZ, butState, prevButState, location; } vxl_mou_t;
typedef struct {
    int size;
    short hub75per, hub75wid, hub75off, rpm3don;
    int ft_presc, xsiz, ysiz, zsiz, rotoffs16;
    float offaxdist;
    int badslicemode, reserved[6];
    int stprpm, flags, colchip, rowchip, xres, yres, xysiz, xsiz4, xysiz4, xsizm1, xsizo6, xysizo6, ysizm1, zsizm1;
    float hxsizm1, boundr, boundr2, boundz;
    int minrpm, maxrpm, rpm, dithmode, dithresh;
    float gammapow;
    int drawbord, bppmode, draw3d, drawbilin, wireframe;
    int64_t rbsaplut;
    int modulen;
    module_t module[16];
} vxl_state_t;
#pragma pack(pop)

_Static_assert(sizeof(module_t) == 24, "module_t");
_Static_assert(sizeof(point3d) == 12, "point3d");
_Static_assert(sizeof(poltex) == 24, "poltex");
_Static_assert(sizeof(tiletype) == 32, "tiletype");
_Static_assert(sizeof(vxl_nav_t) == 28, "vxl_nav_t");
_Static_assert(sizeof(vxl_mou_t) == 32, "vxl_mou_t");
_Static_assert(sizeof(vxl_state_t) == 576, "vxl_state_t");

/* The devices' input: LedInput.txt in the current folder, one line per held state, read once a frame:
     key <scancode>
     mouse <x> <y> [<wheel delta> [<buttons> [<location>]]]
     joy <id> <buttons> <left trigger> <right trigger> <lx> <ly> <rx> <ry>
     nav <id> <dx> <dy> <dz> <ax> <ay> <az> <buttons>            */
static void vxl_read_input(void (*fn)(const char *kind, const double *v, int n))
{
    FILE *f = fopen("LedInput.txt", "r");
    char line[256], kind[16];
    double v[10];
    int n, pos, used;

    if (!f)
        return;
    while (fgets(line, sizeof line, f))
    {
        if (sscanf(line, "%15s%n", kind, &pos) != 1)
            continue;
        for (n = 0; n < 10 && sscanf(line + pos, "%lf%n", &v[n], &used) == 1; n++)
            pos += used;
        fn(kind, v, n);
    }
    fclose(f);
}

#endif
