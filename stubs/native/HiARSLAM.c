/* Stand-in for libHiARSLAM, the native image-tracking library behind Zalravik.Slam.
 * Keeps a 16x16 grey thumbnail of each init image (JPEG via libjpeg), thumbnails each camera frame
 * the same way and reports the best match under a mean-absolute-difference threshold as SUCCESSFUL,
 * with a pose that puts the camera in front of the image. All calls return 0 on success. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <setjmp.h>
#include <jpeglib.h>

typedef struct { int width, height; float fx, fy, cx, cy; float k1, k2, k3, p1, p2; } zalravikSlamCameraIntrinsics;
typedef struct { float pSensor[12]; float pReserved[3]; } zalravikSlamImuData;
typedef struct { int state; float poseArray_CV[16]; } ZalravikSlamPose;
typedef struct { int width; int height; int format; void *color; int stride; } zalravikSlamImage;
typedef struct { unsigned major, minor, patch, build; } ZalravikSlamVersion;
typedef struct { float x, y, z; } tagZalravikSlamPoint3D;

enum { ST_WAIT_RECOG = 0, ST_SUCCESSFUL = 2, ST_LOST = 3 };
enum { E_ARG = 1, E_FILE = 2, E_DECODE = 3, E_MEM = 4 };
#define MATCH_THRESHOLD 20.0f /* mean absolute difference of the 256 thumbnail values, 0..255 */

typedef struct { float thumb[256]; int w, h; } InitImage;
typedef struct { int single, count, state, index; InitImage *imgs; } Slam;

/* 16x16 box average of the whole picture in grey; rows top-first unless flip (bottom-first). */
static void thumbnail(const unsigned char *p, int w, int h, int bpp, int stride,
                      int ri, int gi, int bi, int flip, float out[256])
{
    long sum[256] = {0}, cnt[256] = {0};
    for (int y = 0; y < h; y++) {
        const unsigned char *row = p + (size_t)(flip ? h - 1 - y : y) * stride;
        int cy = (int)((long)y * 16 / h);
        for (int x = 0; x < w; x++) {
            const unsigned char *px = row + (size_t)x * bpp;
            int g = bpp < 3 ? px[0] : (299 * px[ri] + 587 * px[gi] + 114 * px[bi] + 500) / 1000;
            int c = cy * 16 + (int)((long)x * 16 / w);
            sum[c] += g;
            cnt[c]++;
        }
    }
    for (int i = 0; i < 256; i++) out[i] = cnt[i] ? (float)sum[i] / cnt[i] : 0.0f;
}

typedef struct { struct jpeg_error_mgr pub; jmp_buf jb; } JpegErr;
static void jpeg_fail(j_common_ptr c) { longjmp(((JpegErr *)c->err)->jb, 1); }
static void jpeg_quiet(j_common_ptr c) { (void)c; }

static int load_jpeg(const char *path, InitImage *im)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f) return E_FILE;
    struct jpeg_decompress_struct d;
    JpegErr e;
    unsigned char *volatile buf = NULL;
    d.err = jpeg_std_error(&e.pub);
    e.pub.error_exit = jpeg_fail;
    e.pub.output_message = jpeg_quiet;
    if (setjmp(e.jb)) {
        jpeg_destroy_decompress(&d);
        fclose(f);
        free(buf);
        return E_DECODE;
    }
    jpeg_create_decompress(&d);
    jpeg_stdio_src(&d, f);
    jpeg_read_header(&d, TRUE);
    d.out_color_space = JCS_GRAYSCALE;
    jpeg_start_decompress(&d);
    int w = (int)d.output_width, h = (int)d.output_height;
    if (!(buf = malloc((size_t)w * h))) longjmp(e.jb, 1);
    while (d.output_scanline < d.output_height) {
        JSAMPROW row = buf + (size_t)d.output_scanline * w;
        jpeg_read_scanlines(&d, &row, 1);
    }
    jpeg_finish_decompress(&d);
    jpeg_destroy_decompress(&d);
    fclose(f);
    thumbnail(buf, w, h, 1, w, 0, 0, 0, 0, im->thumb);
    im->w = w;
    im->h = h;
    free(buf);
    return 0;
}

static Slam *new_slam(int single, int count)
{
    Slam *s = calloc(1, sizeof *s);
    if (!s) return NULL;
    s->single = single;
    s->count = count;
    s->index = -1;
    s->state = ST_WAIT_RECOG;
    if (count > 0 && !(s->imgs = calloc((size_t)count, sizeof(InitImage)))) { free(s); return NULL; }
    return s;
}

int zalravikSlamDestroy(void *slam)
{
    Slam *s = slam;
    if (!s) return E_ARG;
    free(s->imgs);
    free(s);
    return 0;
}

int zalravikSlamCreate(int initType, const char *initFilePath, int slamMode,
                       zalravikSlamCameraIntrinsics *ins, void **slam)
{
    (void)slamMode; (void)ins;
    if (!slam) return E_ARG;
    *slam = NULL;
    Slam *s;
    if (initType == 0 || initType == 2) {
        if (initType == 2) {
            FILE *f = initFilePath ? fopen(initFilePath, "r") : NULL;
            if (!f) return E_FILE;
            fclose(f);
        }
        if (!(s = new_slam(1, 0))) return E_MEM;
    } else if (initType == 1 || initType == 3) {
        if (!(s = new_slam(0, 1))) return E_MEM;
        int r = load_jpeg(initFilePath, &s->imgs[0]);
        if (r) { zalravikSlamDestroy(s); return r; }
    } else return E_ARG;
    *slam = s;
    printf("HiARSLAM create %d %s\n", initType, initFilePath && *initFilePath ? initFilePath : "-");
    fflush(stdout);
    return 0;
}

int zalravikSlamCreateWithMultiImages(int initType, const char **files, int count, int mode,
                                      zalravikSlamCameraIntrinsics *ins, void **slam)
{
    (void)initType; (void)mode; (void)ins;
    if (!slam || count < 0 || (count > 0 && !files)) return E_ARG;
    *slam = NULL;
    Slam *s = new_slam(0, count);
    if (!s) return E_MEM;
    for (int i = 0; i < count; i++) {
        int r = load_jpeg(files[i], &s->imgs[i]);
        if (r) { zalravikSlamDestroy(s); return r; }
    }
    *slam = s;
    printf("HiARSLAM create %d images\n", count);
    fflush(stdout);
    return 0;
}

int zalravikSlamProcessFrame(void *slam, zalravikSlamImage *image, zalravikSlamImuData *imu,
                             ZalravikSlamPose *pose)
{
    static const int bpps[10] = { 1, 1, 3, 4, 3, 4, 3, 4, 3, 4 };
    Slam *s = slam;
    float dist = 1000.0f;
    (void)imu;
    if (!s || !image || !pose) return E_ARG;
    if (s->single) {
        s->state = ST_SUCCESSFUL;
    } else {
        int f = image->format, w = image->width, h = image->height;
        if (!image->color || w <= 0 || h <= 0 || f < 0 || f > 9) return E_ARG;
        int bpp = bpps[f], bgr = f == 2 || f == 3 || f == 8 || f == 9;
        float t[256], best = MATCH_THRESHOLD;
        thumbnail(image->color, w, h, bpp, image->stride ? image->stride : w * bpp,
                  bgr ? 2 : 0, 1, bgr ? 0 : 2, f >= 6, t);
        int found = -1;
        for (int i = 0; i < s->count; i++) {
            float d = 0;
            for (int k = 0; k < 256; k++) {
                float v = t[k] - s->imgs[i].thumb[k];
                d += v < 0 ? -v : v;
            }
            d /= 256;
            if (d < best) { best = d; found = i; }
        }
        if (found >= 0) {
            s->state = ST_SUCCESSFUL;
            s->index = found;
            InitImage *im = &s->imgs[found];
            dist = (float)(im->w > im->h ? im->w : im->h);
        } else {
            s->state = (s->state == ST_SUCCESSFUL || s->state == ST_LOST) ? ST_LOST : ST_WAIT_RECOG;
            s->index = -1;
        }
    }
    pose->state = s->state;
    memset(pose->poseArray_CV, 0, sizeof pose->poseArray_CV);
    for (int i = 0; i < 4; i++) pose->poseArray_CV[i * 5] = 1.0f;
    if (s->state == ST_SUCCESSFUL) pose->poseArray_CV[11] = dist;
    return 0;
}

int zalravikSlamGetInitImageIndex(void *slam, int *index)
{
    Slam *s = slam;
    if (!s || !index) return E_ARG;
    *index = s->index;
    return 0;
}

int zalravikSlamConvertCameraIntrinsicsToGL(float nearPlane, float farPlane,
                                            zalravikSlamCameraIntrinsics *in, float *projGL16)
{
    if (!in || !projGL16 || in->width <= 0 || in->height <= 0 || farPlane == nearPlane) return E_ARG;
    float w = (float)in->width, h = (float)in->height;
    memset(projGL16, 0, 16 * sizeof(float));
    projGL16[0] = 2 * in->fx / w;                                  /* m00 */
    projGL16[5] = 2 * in->fy / h;                                  /* m11 */
    projGL16[8] = 1 - 2 * in->cx / w;                              /* m02 */
    projGL16[9] = 2 * in->cy / h - 1;                              /* m12 */
    projGL16[10] = -(farPlane + nearPlane) / (farPlane - nearPlane); /* m22 */
    projGL16[14] = -2 * farPlane * nearPlane / (farPlane - nearPlane); /* m23 */
    projGL16[11] = -1;                                             /* m32 */
    return 0;
}

int zalravikSlamConvertCameraExtrinsicsToGL(float *extrinsicsCV16, float *poseGL16)
{
    static const float sign[4] = { 1, -1, -1, 1 };
    if (!extrinsicsCV16 || !poseGL16) return E_ARG;
    for (int r = 0; r < 4; r++)
        for (int c = 0; c < 4; c++) poseGL16[r + 4 * c] = sign[r] * extrinsicsCV16[r * 4 + c];
    return 0;
}

int zalravikSlamGetVersion(ZalravikSlamVersion *v)
{
    if (!v) return E_ARG;
    v->major = 1; v->minor = 0; v->patch = 0; v->build = 0;
    return 0;
}

int zalravikSlamGetSystemCameraIntrinsics(int index, zalravikSlamCameraIntrinsics *out)
{
    (void)index;
    if (!out) return E_ARG;
    memset(out, 0, sizeof *out);
    out->width = 640; out->height = 480;
    out->fx = out->fy = 470; out->cx = 320; out->cy = 240;
    return 0;
}

/* Map points: the recognised image's corners (a 1000x1000 square for SINGLE/USEMAP). */
static int map_points(Slam *s, tagZalravikSlamPoint3D pts[4])
{
    float w = 1000, h = 1000;
    if (!s->single) {
        if (s->state != ST_SUCCESSFUL || s->index < 0) return 0;
        w = (float)s->imgs[s->index].w;
        h = (float)s->imgs[s->index].h;
    }
    const float sx[4] = { -1, 1, 1, -1 }, sy[4] = { -1, -1, 1, 1 };
    for (int i = 0; i < 4; i++) {
        pts[i].x = sx[i] * w / 2;
        pts[i].y = sy[i] * h / 2;
        pts[i].z = 0;
    }
    return 4;
}

int zalravikSlamSaveAreaDesc(void *slam, const char *path)
{
    tagZalravikSlamPoint3D p[4];
    if (!slam || !path) return E_ARG;
    FILE *f = fopen(path, "w");
    if (!f) return E_FILE;
    int n = map_points(slam, p);
    for (int i = 0; i < n; i++) fprintf(f, "%g %g %g\n", p[i].x, p[i].y, p[i].z);
    return fclose(f) ? E_FILE : 0;
}

int _sub_hsgpcpc_(void *slam, int *count)
{
    tagZalravikSlamPoint3D p[4];
    if (!slam || !count) return E_ARG;
    *count = map_points(slam, p);
    return 0;
}

int _sub_hsgpcps_(void *slam, tagZalravikSlamPoint3D *pts, int count)
{
    tagZalravikSlamPoint3D p[4];
    if (!slam || (count > 0 && !pts)) return E_ARG;
    int n = map_points(slam, p);
    for (int i = 0; i < n && i < count; i++) pts[i] = p[i];
    return 0;
}
