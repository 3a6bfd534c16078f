/*
 * Stand-in for the native face tracker and its camera (libVisageTrackerUnityPlugin.so and
 * libVisageVision.so). No camera and no face detection: it exports what DalraVexTrackerNative
 * imports and reports a face that a run describes in a plain text file. It has no licence
 * handling of its own.
 *
 * Which file: the environment variable TRACKER_FACE, else "face.txt" in the folder of the config
 * path given to _initTracker, looked up when _initTracker runs. When neither names an existing
 * file, the built-in face (pose 0 0 0.5 0 0 0) is in view for good. A named file is read again on
 * every _track, so a run can move the face, or remove it (face lost).
 *
 * Face file, one statement a line, '#' starts a comment:
 *   pose tx ty tz rx ry rz   head pose: camera-space metres (z away from the camera) and radians
 *                            (pitch, yaw, roll); a file with no pose line has no face in view
 *   fp2d g i u v             sets 2D feature point g.i (normalised image coordinates, 0..1)
 *   fp3d g i x y z           sets 3D feature point g.i (camera space, metres)
 * Feature points not set come from a built-in face template placed at the pose and projected
 * through the camera. The camera image is 640x480, or the size _openCamera asks for; its focal
 * length is one image height, the view's vertical field of view of 53.13 degrees (focus, the
 * focal length in half image widths, is 1.5 at 640x480). _openCamera opens no camera: it takes the
 * size and writes one line to standard error naming the device (0 back-facing, 1 front-facing),
 * size, orientation and mirroring.
 *
 * Spaces: camera space has x toward the image's right, y up and z forward, the axes of the view
 * the plug-in draws (it puts the image's right, and so the pose's +x, at +x). Face space (the
 * template and _getFaceModel's vertices) has x to the face's left, y up, z out of the face; the
 * pose turns it by roll, then pitch, then yaw (R = Ry * Rx * Rz) with z reversed, so a face with
 * no rotation looks into the camera. 2D points are (0,0) at the image's bottom left.
 */
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

void EXPORT _loadVisageVision(void) {}

#ifndef VISAGE_VISION_ONLY

enum { TRACK_OFF = 0, TRACK_OK = 1, TRACK_RECOVERING = 2, TRACK_INIT = 3 };
enum { MAX_OVERRIDES = 256, GRID = 5 };
static int image_w = 640, image_h = 480;

/* Template: group, index, x (to the face's left), y (up), z (out of the face), metres. */
typedef struct { int g, i; float x, y, z; } point;
static const point template_points[] = {
    /* eyes: pupils, corners, lids (group 3) and the lid points between them (group 12) */
    {3, 5, 0.032f, 0.035f, 0}, {3, 6, -0.032f, 0.035f, 0},
    {3, 11, 0.018f, 0.035f, 0}, {3, 7, 0.046f, 0.035f, 0}, {3, 1, 0.032f, 0.041f, 0}, {3, 3, 0.032f, 0.029f, 0},
    {12, 9, 0.022f, 0.039f, 0}, {12, 5, 0.042f, 0.039f, 0}, {12, 7, 0.042f, 0.031f, 0}, {12, 11, 0.022f, 0.031f, 0},
    {3, 12, -0.018f, 0.035f, 0}, {3, 8, -0.046f, 0.035f, 0}, {3, 2, -0.032f, 0.041f, 0}, {3, 4, -0.032f, 0.029f, 0},
    {12, 10, -0.022f, 0.039f, 0}, {12, 6, -0.042f, 0.039f, 0}, {12, 8, -0.042f, 0.031f, 0}, {12, 12, -0.022f, 0.031f, 0},
    /* outer lip (group 8) */
    {8, 3, 0.025f, -0.045f, 0}, {8, 4, -0.025f, -0.045f, 0}, {8, 1, 0, -0.035f, 0}, {8, 2, 0, -0.057f, 0},
    {8, 5, 0.015f, -0.037f, 0}, {8, 6, -0.015f, -0.037f, 0}, {8, 9, -0.006f, -0.033f, 0}, {8, 10, 0.006f, -0.033f, 0},
    {8, 7, 0.015f, -0.055f, 0}, {8, 8, -0.015f, -0.055f, 0},
    /* inner lip and jaw (group 2), nose tip (group 9) */
    {2, 4, 0.02f, -0.045f, 0}, {2, 5, -0.02f, -0.045f, 0}, {2, 2, 0, -0.044f, 0}, {2, 3, 0, -0.046f, 0},
    {2, 6, 0.01f, -0.044f, 0}, {2, 7, -0.01f, -0.044f, 0}, {2, 8, 0.01f, -0.046f, 0}, {2, 9, -0.01f, -0.046f, 0},
    {2, 11, 0.055f, -0.05f, -0.02f}, {2, 12, -0.055f, -0.05f, -0.02f}, {2, 13, 0.045f, -0.075f, -0.01f}, {2, 14, -0.045f, -0.075f, -0.01f},
    {2, 1, 0, -0.085f, 0}, {9, 3, 0, 0, 0.03f},
    /* brows (group 4) and the points between them (group 14) */
    {4, 1, 0.015f, 0.055f, 0}, {4, 3, 0.032f, 0.062f, 0}, {4, 5, 0.05f, 0.055f, 0}, {14, 1, 0.024f, 0.06f, 0}, {14, 3, 0.042f, 0.06f, 0},
    {4, 2, -0.015f, 0.055f, 0}, {4, 4, -0.032f, 0.062f, 0}, {4, 6, -0.05f, 0.055f, 0}, {14, 2, -0.024f, 0.06f, 0}, {14, 4, -0.042f, 0.06f, 0},
};
#define TEMPLATE_COUNT ((int)(sizeof(template_points) / sizeof(template_points[0])))

typedef struct { int g, i, dims; float v[3]; } override;

static int initialised, had_face, has_face;
static char face_path[4096];
static float pose[6];
static override overrides[MAX_OVERRIDES];
static int override_count;

static void builtin_face(void)
{
    has_face = 1;
    override_count = 0;
    memset(pose, 0, sizeof pose);
    pose[2] = 0.5f;
}

static void read_face(void)
{
    if (!face_path[0]) { builtin_face(); return; }
    has_face = 0;
    override_count = 0;
    FILE *f = fopen(face_path, "r");
    if (!f) return;
    char line[512];
    while (fgets(line, sizeof line, f)) {
        char *hash = strchr(line, '#');
        if (hash) *hash = 0;
        override o;
        float p[6];
        if (sscanf(line, " pose %f %f %f %f %f %f", &p[0], &p[1], &p[2], &p[3], &p[4], &p[5]) == 6) {
            memcpy(pose, p, sizeof pose);
            has_face = 1;
        } else if (sscanf(line, " fp2d %d %d %f %f", &o.g, &o.i, &o.v[0], &o.v[1]) == 4 && override_count < MAX_OVERRIDES) {
            o.dims = 2;
            overrides[override_count++] = o;
        } else if (sscanf(line, " fp3d %d %d %f %f %f", &o.g, &o.i, &o.v[0], &o.v[1], &o.v[2]) == 5 && override_count < MAX_OVERRIDES) {
            o.dims = 3;
            overrides[override_count++] = o;
        }
    }
    fclose(f);
}

/* Face space to camera space: rotate by pitch, yaw, roll (R = Ry * Rx * Rz), then translate.
   The face looks into the camera, so its z (out of the face) is the camera's -z. */
static void to_camera(const float *local, float *out)
{
    float x = local[0], y = local[1], z = -local[2];
    float cx = cosf(pose[3]), sx = sinf(pose[3]), cy = cosf(pose[4]), sy = sinf(pose[4]), cz = cosf(pose[5]), sz = sinf(pose[5]);
    float x1 = x * cz - y * sz, y1 = x * sz + y * cz, z1 = z;
    float y2 = y1 * cx - z1 * sx, z2 = y1 * sx + z1 * cx, x2 = x1;
    out[0] = x2 * cy + z2 * sy + pose[0];
    out[1] = y2 + pose[1];
    out[2] = -x2 * sy + z2 * cy + pose[2];
}

static void project(const float *cam, float *uv)
{
    float f = (float)image_h, z = cam[2] > 1e-4f ? cam[2] : 1e-4f;
    uv[0] = (image_w / 2.0f + f * cam[0] / z) / image_w;
    uv[1] = (image_h / 2.0f + f * cam[1] / z) / image_h;
}

static const point *find_template(int g, int i)
{
    for (int k = 0; k < TEMPLATE_COUNT; k++)
        if (template_points[k].g == g && template_points[k].i == i) return &template_points[k];
    return NULL;
}

static const override *find_override(int g, int i, int dims)
{
    for (int k = override_count - 1; k >= 0; k--)
        if (overrides[k].g == g && overrides[k].i == i && overrides[k].dims == dims) return &overrides[k];
    return NULL;
}

/* kind 2: normalised image point; 3: camera space; 4: face space (relative). */
static int feature_points(int number, const int *groups, const int *indices, float *positions, int kind)
{
    if (!initialised || !has_face) return 0;
    int all = 1;
    for (int n = 0; n < number; n++) {
        int dims = kind == 2 ? 2 : 3;
        float *out = positions + n * dims;
        const override *o = kind == 4 ? NULL : find_override(groups[n], indices[n], kind);
        const point *t = find_template(groups[n], indices[n]);
        float local[3], cam[3];
        if (o) { memcpy(out, o->v, dims * sizeof(float)); continue; }
        if (!t) { memset(out, 0, dims * sizeof(float)); all = 0; continue; }
        local[0] = t->x; local[1] = t->y; local[2] = t->z;
        if (kind == 4) { memcpy(out, local, sizeof local); continue; }
        to_camera(local, cam);
        if (kind == 3) memcpy(out, cam, sizeof cam); else project(cam, out);
    }
    return all;
}

void EXPORT _initTracker(const char *config, const char *license)
{
    (void)license;
    const char *env = getenv("TRACKER_FACE");
    face_path[0] = 0;
    if (env && env[0]) {
        snprintf(face_path, sizeof face_path, "%s", env);
    } else if (config) {
        const char *slash = strrchr(config, '/');
        int dir = slash ? (int)(slash - config) : 0;
        snprintf(face_path, sizeof face_path, "%.*s%sface.txt", dir, config, slash ? "/" : "");
        FILE *f = fopen(face_path, "r");
        if (f) fclose(f); else face_path[0] = 0;
    }
    initialised = 1;
    had_face = 0;
    read_face();
}

void EXPORT _getCameraInfo(float *focus, int *width, int *height)
{
    *focus = 2.0f * image_h / image_w;
    *width = image_w;
    *height = image_h;
}

void EXPORT _openCamera(int orientation, int device, int width, int height, int mirrored)
{
    if (width > 0 && height > 0) { image_w = width; image_h = height; }
    fprintf(stderr, "tracker: opened camera %d (%s) %dx%d, orientation %d, mirrored %d\n", device,
            device == 1 ? "front-facing" : device == 0 ? "back-facing" : "no such device", image_w, image_h, orientation, mirrored);
}

void EXPORT _grabFrame(void) {}
void EXPORT _bindTexture(int texID) { (void)texID; }
void EXPORT _bindTextureMetal(void *texID) { (void)texID; }

int EXPORT _track(void)
{
    if (!initialised) return TRACK_OFF;
    read_face();
    if (has_face) { had_face = 1; return TRACK_OK; }
    return had_face ? TRACK_RECOVERING : TRACK_INIT;
}

/* The string result is left null (the caller frees what it gets). */
EXPORT char *_get3DData(float *tx, float *ty, float *tz, float *rx, float *ry, float *rz)
{
    *tx = pose[0]; *ty = pose[1]; *tz = pose[2];
    *rx = pose[3]; *ry = pose[4]; *rz = pose[5];
    return NULL;
}

/* A GRID x GRID sheet over the face in face space; texture coordinates are where each vertex
   falls in the image. */
int EXPORT _getFaceModel(int *vertexNumber, float *vertices, int *triangleNumber, int *triangles, float *texCoords)
{
    *vertexNumber = 0;
    *triangleNumber = 0;
    if (!initialised || !has_face) return 0;
    int v = 0, t = 0;
    for (int r = 0; r < GRID; r++)
        for (int c = 0; c < GRID; c++, v++) {
            float local[3] = {-0.07f + 0.14f * c / (GRID - 1), -0.09f + 0.17f * r / (GRID - 1), 0}, cam[3];
            memcpy(vertices + v * 3, local, sizeof local);
            to_camera(local, cam);
            project(cam, texCoords + v * 2);
        }
    for (int r = 0; r + 1 < GRID; r++)
        for (int c = 0; c + 1 < GRID; c++) {
            int a = r * GRID + c;
            int tri[6] = {a, a + GRID, a + 1, a + 1, a + GRID, a + GRID + 1};
            memcpy(triangles + t * 3, tri, sizeof tri);
            t += 2;
        }
    *vertexNumber = v;
    *triangleNumber = t;
    return 1;
}

int EXPORT _isAutoStopped(void) { return 0; }
int EXPORT _getActionUnitCount(void) { return 0; }
EXPORT char *_getActionUnitName(int index) { (void)index; return NULL; }
int EXPORT _getActionUnitUsed(int index) { (void)index; return 0; }

int EXPORT _getGazeDirection(float *direction)
{
    direction[0] = direction[1] = 0;
    return initialised && has_face;
}

int EXPORT _getFeaturePoints2D(int number, int *groups, int *indices, float *positions)
{
    return feature_points(number, groups, indices, positions, 2);
}

int EXPORT _getFeaturePoints3D(int number, int *groups, int *indices, float *positions)
{
    return feature_points(number, groups, indices, positions, 3);
}

int EXPORT _getFeaturePoints3DRel(int number, int *groups, int *indices, float *positions)
{
    return feature_points(number, groups, indices, positions, 4);
}

#endif
