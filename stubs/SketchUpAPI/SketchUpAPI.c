/* A small working replacement for the SketchUp C API library (SketchUpAPI.dll), which can't be had
 * here: only what part 004 (vdxFcnv) calls. SketchUpAPI.targets has gcc build it into a shared
 * object literally named SketchUpAPI.dll next to the binaries that load it; 004 finds the file by that
 * name and binds 147 exports by name (all of them are here; one missing makes its binding unusable).
 *
 * Written from the callers: the delegate declarations in 004's SKUPAPI.cs and their uses in
 * SKUPAPI_dynamic.cs. Real work, on an in-memory model: geometry input (vertices, loops with hidden
 * edges, faces with front/back material and UVs), materials (name, colour, texture), textures (pixels
 * copied during the call), strings, attribute dictionaries, the length formatter and model units; and,
 * to read a model back: model, entities, faces with their loop, edges, vertices, normal, materials and
 * UVs. Every other export answers SU_ERROR_GENERIC (the *ToDrawingElement ones a null element).
 *
 * Layouts are those of the C# declarations on 64-bit: a handle and a size_t are one pointer; points,
 * vectors and UVQ three doubles; SUColor four bytes r, g, b, a; SUMaterialInput 112 bytes; a C# bool
 * argument arrives as a 4-byte int and a C# ref bool points at one. A handle points at one of the
 * objects below; a release frees the object and zeroes the caller's handle.
 */
#include <math.h>
#include <stdlib.h>
#include <string.h>

typedef enum { SU_ERROR_NONE, SU_ERROR_NULL_POINTER_INPUT, SU_ERROR_INVALID_INPUT, SU_ERROR_NULL_POINTER_OUTPUT,
    SU_ERROR_INVALID_OUTPUT, SU_ERROR_OVERWRITE_VALID, SU_ERROR_GENERIC, SU_ERROR_SERIALIZATION,
    SU_ERROR_OUT_OF_RANGE, SU_ERROR_NO_DATA, SU_ERROR_INSUFFICIENT_SIZE } SUResult;

typedef struct { double x, y, z; } Point;  /* SUPointskp, SUPoint3D, SUVector; SUUVQ as U, V, Q */
typedef struct { unsigned char r, g, b, a; } Color;
typedef struct { size_t num_uv_coords; double uv[4][2]; size_t vertex_indices[4]; void *material; } MaterialInput;

/* Every object starts with this header: a tag saying what it is, so that a handle of the wrong kind is
   refused rather than followed, and the attribute dictionaries attached to it as an entity. */
enum { MODEL = 1, ENTITIES, FACE, LOOP, EDGE, VERTEX, UVHELPER, GEOMETRY, LOOPINPUT, MATERIAL, TEXTURE, STRING,
    DICTIONARY, FORMATTER };
#define TAG 0x53556f62u
typedef struct Object { unsigned tag, kind; size_t ndicts; struct Dictionary **dicts; } Object;

typedef struct Dictionary { Object o; char *name; size_t nkeys; } Dictionary;
typedef struct { Object o; char *text; } String;
typedef struct Model Model;
typedef struct Texture Texture;
typedef struct { Object o; char *name; Color color; Texture *texture; Model *owner; } Material;
struct Texture { Object o; size_t width, height, bpp; unsigned char *pixels; Material *owner; };
/* A loop input: vertex indices into the geometry input; edge i runs from corner i to corner i + 1. */
typedef struct { size_t index; int hidden; } Corner;
typedef struct { Object o; size_t n, cap; Corner *corners; } LoopInput;
typedef struct { LoopInput *loop; MaterialInput side[2]; } FaceInput;  /* side 0 front, 1 back */
typedef struct { Object o; size_t nvertices, capv, nfaces, capf; Point *vertices; FaceInput *faces; } Geometry;
/* A face keeps its own corner points; its loop, edges and vertices are parts of it. */
typedef struct Face Face;
typedef struct { Object o; Face *face; size_t i; } Part;
typedef struct { Material *material; size_t nuv; Point at[3]; double uv[3][2]; } Side;
struct Face { Object o; size_t n; Point *points; int *hidden; Part loop, *edges, *vertices; Side side[2]; };
typedef struct { Object o; Face *face; int wanted[2]; } UVHelper;
typedef struct { Object o; size_t n, cap; Face **faces; Model *model; } Entities;
/* The model's materials are those its faces use (adopted when the faces are made). */
struct Model { Object o; Entities entities; int units, format; size_t nmaterials, capm; Material **materials; };
/* A formatter filled by SUModelGetLengthFormatter stays bound to that model: its units and format are
   the model's own, so SULengthFormatterSetUnits on it sets the model's units and GetUnits reads them
   (004's SetModelUnits and GetModelUnits work that way). A formatter not yet filled keeps its own,
   inches and decimal. Release a bound formatter before its model. */
typedef struct { Object o; int units, format; Model *model; } Formatter;

static void *is(const void *h, unsigned kind)
{
    const Object *o = h;
    return o && o->tag == TAG && (!kind || o->kind == kind) ? (void *)o : NULL;
}

/* Makes room for one more element in a growing array; 0 when out of memory. */
static int room(void *array, size_t *cap, size_t n, size_t size)
{
    void **p = array;
    if (n < *cap) return 1;
    size_t c = *cap ? 2 * *cap : 8;
    void *q = realloc(*p, c * size);
    if (!q) return 0;
    *p = q;
    *cap = c;
    return 1;
}

static SUResult create(void *out, unsigned kind, size_t size)
{
    Object **h = out;
    if (!h) return SU_ERROR_NULL_POINTER_OUTPUT;
    if (*h) return SU_ERROR_OVERWRITE_VALID;
    if (!(*h = calloc(1, size))) return SU_ERROR_GENERIC;
    (*h)->tag = TAG;
    (*h)->kind = kind;
    return SU_ERROR_NONE;
}

static void destroy(void *h)
{
    Object *o = h;
    switch (o->kind) {
    case DICTIONARY: free(((Dictionary *)o)->name); break;
    case STRING: free(((String *)o)->text); break;
    case MATERIAL: free(((Material *)o)->name); if (((Material *)o)->texture) destroy(((Material *)o)->texture); break;
    case TEXTURE: free(((Texture *)o)->pixels); break;
    case LOOPINPUT: free(((LoopInput *)o)->corners); break;
    case GEOMETRY: {
        Geometry *g = h;
        for (size_t i = 0; i < g->nfaces; i++) destroy(g->faces[i].loop);
        free(g->vertices); free(g->faces);
        break;
    }
    case FACE: {
        Face *f = h;
        free(f->points); free(f->hidden); free(f->edges); free(f->vertices);
        break;
    }
    case MODEL: {
        Model *m = h;
        for (size_t i = 0; i < m->entities.n; i++) destroy(m->entities.faces[i]);
        for (size_t i = 0; i < m->nmaterials; i++) destroy(m->materials[i]);
        free(m->entities.faces); free(m->materials);
        break;
    }
    }
    for (size_t i = 0; i < o->ndicts; i++) destroy(o->dicts[i]);
    free(o->dicts);
    o->tag = 0;
    free(o);
}

static SUResult release(void *handle, unsigned kind)
{
    void **h = handle;
    if (!h) return SU_ERROR_NULL_POINTER_INPUT;
    if (!is(*h, kind)) return SU_ERROR_INVALID_INPUT;
    destroy(*h);
    *h = NULL;
    return SU_ERROR_NONE;
}

/* Writes text into a string the caller created before. */
static SUResult set_text(String **out, const char *text)
{
    if (!out) return SU_ERROR_NULL_POINTER_OUTPUT;
    if (!is(*out, STRING)) return SU_ERROR_INVALID_OUTPUT;
    char *copy = strdup(text ? text : "");
    if (!copy) return SU_ERROR_GENERIC;
    free((*out)->text);
    (*out)->text = copy;
    return SU_ERROR_NONE;
}

/* ---- strings ---- */

SUResult SUStringCreate(String **out) { return create(out, STRING, sizeof(String)); }
SUResult SUStringRelease(String **s) { return release(s, STRING); }

SUResult SUStringGetUTF8Length(String *s, size_t *length)
{
    if (!is(s, STRING)) return SU_ERROR_INVALID_INPUT;
    if (!length) return SU_ERROR_NULL_POINTER_OUTPUT;
    *length = s->text ? strlen(s->text) : 0;
    return SU_ERROR_NONE;
}

/* The capacity counts the terminating NUL, which is always written: at most capacity - 1 bytes of
   text are copied, so a buffer of the UTF-8 length alone loses the last byte. */
SUResult SUStringGetUTF8(String *s, size_t capacity, char *out, size_t *copied)
{
    if (!is(s, STRING)) return SU_ERROR_INVALID_INPUT;
    if (!out || !copied) return SU_ERROR_NULL_POINTER_OUTPUT;
    size_t n = s->text ? strlen(s->text) : 0;
    if (n >= capacity) n = capacity ? capacity - 1 : 0;
    if (n) memcpy(out, s->text, n);
    if (capacity) out[n] = 0;
    *copied = n;
    return SU_ERROR_NONE;
}

/* ---- attribute dictionaries (no export that 004 binds attaches one, so entities made here have none) ---- */

SUResult SUEntityGetNumAttributeDictionaries(Object *entity, size_t *count)
{
    if (!is(entity, 0)) return SU_ERROR_INVALID_INPUT;
    if (!count) return SU_ERROR_NULL_POINTER_OUTPUT;
    *count = entity->ndicts;
    return SU_ERROR_NONE;
}

SUResult SUEntityGetAttributeDictionaries(Object *entity, size_t len, Dictionary **out, size_t *count)
{
    if (!is(entity, 0)) return SU_ERROR_INVALID_INPUT;
    if (!out || !count) return SU_ERROR_NULL_POINTER_OUTPUT;
    for (*count = 0; *count < len && *count < entity->ndicts; ++*count) out[*count] = entity->dicts[*count];
    return SU_ERROR_NONE;
}

SUResult SUAttributeDictionaryGetName(Dictionary *d, String **name)
{
    return is(d, DICTIONARY) ? set_text(name, d->name) : SU_ERROR_INVALID_INPUT;
}

SUResult SUAttributeDictionaryGetNumKeys(Dictionary *d, size_t *count)
{
    if (!is(d, DICTIONARY)) return SU_ERROR_INVALID_INPUT;
    if (!count) return SU_ERROR_NULL_POINTER_OUTPUT;
    *count = d->nkeys;
    return SU_ERROR_NONE;
}

/* ---- textures and materials ---- */

/* Copies the pixels (rows of width * bits_per_pixel / 8 bytes; 24 or 32 bits) before returning. */
SUResult SUTextureCreateFromImageData(Texture **out, size_t width, size_t height, size_t bits_per_pixel,
    const unsigned char *pixels)
{
    if (!pixels) return SU_ERROR_NULL_POINTER_INPUT;
    if (!width || !height || (bits_per_pixel != 24 && bits_per_pixel != 32)) return SU_ERROR_INVALID_INPUT;
    size_t size = width * height * (bits_per_pixel / 8);
    unsigned char *copy = malloc(size);
    if (!copy) return SU_ERROR_GENERIC;
    SUResult r = create(out, TEXTURE, sizeof(Texture));
    if (r != SU_ERROR_NONE) { free(copy); return r; }
    memcpy(copy, pixels, size);
    Texture *t = *out;
    t->width = width; t->height = height; t->bpp = bits_per_pixel; t->pixels = copy;
    return SU_ERROR_NONE;
}

/* The scales are written as 1: this library keeps no texture size in model units. */
SUResult SUTextureGetDimensions(Texture *t, size_t *width, size_t *height, double *s_scale, double *t_scale)
{
    if (!is(t, TEXTURE)) return SU_ERROR_INVALID_INPUT;
    if (!width || !height || !s_scale || !t_scale) return SU_ERROR_NULL_POINTER_OUTPUT;
    *width = t->width; *height = t->height; *s_scale = *t_scale = 1;
    return SU_ERROR_NONE;
}

SUResult SUTextureGetImageDataSize(Texture *t, size_t *size, size_t *bits_per_pixel)
{
    if (!is(t, TEXTURE)) return SU_ERROR_INVALID_INPUT;
    if (!size || !bits_per_pixel) return SU_ERROR_NULL_POINTER_OUTPUT;
    *size = t->width * t->height * (t->bpp / 8);
    *bits_per_pixel = t->bpp;
    return SU_ERROR_NONE;
}

SUResult SUTextureGetImageData(Texture *t, size_t size, unsigned char *pixels)
{
    if (!is(t, TEXTURE)) return SU_ERROR_INVALID_INPUT;
    if (!pixels) return SU_ERROR_NULL_POINTER_OUTPUT;
    if (size < t->width * t->height * (t->bpp / 8)) return SU_ERROR_INSUFFICIENT_SIZE;
    memcpy(pixels, t->pixels, t->width * t->height * (t->bpp / 8));
    return SU_ERROR_NONE;
}

/* A new material is opaque white, unnamed, without texture. */
SUResult SUMaterialCreate(Material **out)
{
    SUResult r = create(out, MATERIAL, sizeof(Material));
    if (r == SU_ERROR_NONE) (*out)->color = (Color){ 255, 255, 255, 255 };
    return r;
}

/* A material that faces of a model use belongs to that model: releasing it only zeroes the handle. */
SUResult SUMaterialRelease(Material **m)
{
    if (m && is(*m, MATERIAL) && (*m)->owner) { *m = NULL; return SU_ERROR_NONE; }
    return release(m, MATERIAL);
}

SUResult SUMaterialSetName(Material *m, const char *name)
{
    if (!is(m, MATERIAL)) return SU_ERROR_INVALID_INPUT;
    if (!name) return SU_ERROR_NULL_POINTER_INPUT;
    char *copy = strdup(name);
    if (!copy) return SU_ERROR_GENERIC;
    free(m->name);
    m->name = copy;
    return SU_ERROR_NONE;
}

SUResult SUMaterialGetName(Material *m, String **name)
{
    return is(m, MATERIAL) ? set_text(name, m->name) : SU_ERROR_INVALID_INPUT;
}

SUResult SUMaterialSetColor(Material *m, const Color *color)
{
    if (!is(m, MATERIAL)) return SU_ERROR_INVALID_INPUT;
    if (!color) return SU_ERROR_NULL_POINTER_INPUT;
    m->color = *color;
    return SU_ERROR_NONE;
}

SUResult SUMaterialGetColor(Material *m, Color *color)
{
    if (!is(m, MATERIAL)) return SU_ERROR_INVALID_INPUT;
    if (!color) return SU_ERROR_NULL_POINTER_OUTPUT;
    *color = m->color;
    return SU_ERROR_NONE;
}

/* The material takes the texture over (one material a texture); a previous one is freed. */
SUResult SUMaterialSetTexture(Material *m, Texture *t)
{
    if (!is(m, MATERIAL) || !is(t, TEXTURE) || (t->owner && t->owner != m)) return SU_ERROR_INVALID_INPUT;
    if (m->texture && m->texture != t) destroy(m->texture);
    m->texture = t;
    t->owner = m;
    return SU_ERROR_NONE;
}

SUResult SUMaterialGetTexture(Material *m, Texture **t)
{
    if (!is(m, MATERIAL)) return SU_ERROR_INVALID_INPUT;
    if (!t) return SU_ERROR_NULL_POINTER_OUTPUT;
    if (!m->texture) return SU_ERROR_NO_DATA;
    *t = m->texture;
    return SU_ERROR_NONE;
}

/* ---- geometry input ---- */

SUResult SUGeometryInputCreate(Geometry **out) { return create(out, GEOMETRY, sizeof(Geometry)); }
SUResult SUGeometryInputRelease(Geometry **g) { return release(g, GEOMETRY); }

SUResult SUGeometryInputAddVertex(Geometry *g, const Point *p)
{
    if (!is(g, GEOMETRY)) return SU_ERROR_INVALID_INPUT;
    if (!p) return SU_ERROR_NULL_POINTER_INPUT;
    if (!room(&g->vertices, &g->capv, g->nvertices, sizeof(Point))) return SU_ERROR_GENERIC;
    g->vertices[g->nvertices++] = *p;
    return SU_ERROR_NONE;
}

SUResult SULoopInputCreate(LoopInput **out) { return create(out, LOOPINPUT, sizeof(LoopInput)); }

SUResult SULoopInputAddVertexIndex(LoopInput *l, size_t index)
{
    if (!is(l, LOOPINPUT)) return SU_ERROR_INVALID_INPUT;
    if (!room(&l->corners, &l->cap, l->n, sizeof(Corner))) return SU_ERROR_GENERIC;
    l->corners[l->n++] = (Corner){ index, 0 };
    return SU_ERROR_NONE;
}

SUResult SULoopInputEdgeSetHidden(LoopInput *l, size_t edge, int hidden)
{
    if (!is(l, LOOPINPUT)) return SU_ERROR_INVALID_INPUT;
    if (edge >= l->n) return SU_ERROR_OUT_OF_RANGE;
    l->corners[edge].hidden = hidden != 0;
    return SU_ERROR_NONE;
}

/* Takes the loop over (the caller's handle is zeroed) and returns the new face's index. */
SUResult SUGeometryInputAddFace(Geometry *g, LoopInput **loop, size_t *index)
{
    if (!is(g, GEOMETRY) || !loop || !is(*loop, LOOPINPUT) || (*loop)->n < 3) return SU_ERROR_INVALID_INPUT;
    if (!index) return SU_ERROR_NULL_POINTER_OUTPUT;
    for (size_t i = 0; i < (*loop)->n; i++)
        if ((*loop)->corners[i].index >= g->nvertices) return SU_ERROR_OUT_OF_RANGE;
    if (!room(&g->faces, &g->capf, g->nfaces, sizeof(FaceInput))) return SU_ERROR_GENERIC;
    g->faces[g->nfaces] = (FaceInput){ *loop };
    *index = g->nfaces++;
    *loop = NULL;
    return SU_ERROR_NONE;
}

static SUResult set_material(Geometry *g, size_t face, const MaterialInput *in, int side)
{
    if (!is(g, GEOMETRY) || (in && in->material && !is(in->material, MATERIAL))) return SU_ERROR_INVALID_INPUT;
    if (!in) return SU_ERROR_NULL_POINTER_INPUT;
    if (face >= g->nfaces || in->num_uv_coords > 4) return SU_ERROR_OUT_OF_RANGE;
    for (size_t i = 0; i < in->num_uv_coords; i++)
        if (in->vertex_indices[i] >= g->nvertices) return SU_ERROR_OUT_OF_RANGE;
    g->faces[face].side[side] = *in;
    return SU_ERROR_NONE;
}

SUResult SUGeometryInputFaceSetFrontMaterial(Geometry *g, size_t face, const MaterialInput *in) { return set_material(g, face, in, 0); }
SUResult SUGeometryInputFaceSetBackMaterial(Geometry *g, size_t face, const MaterialInput *in) { return set_material(g, face, in, 1); }

/* ---- model, entities, faces ---- */

SUResult SUModelCreate(Model **out)
{
    SUResult r = create(out, MODEL, sizeof(Model));
    if (r == SU_ERROR_NONE) (*out)->entities = (Entities){ .o = { TAG, ENTITIES }, .model = *out };
    return r;
}

SUResult SUModelRelease(Model **m) { return release(m, MODEL); }

SUResult SUModelGetEntities(Model *m, Entities **entities)
{
    if (!is(m, MODEL)) return SU_ERROR_INVALID_INPUT;
    if (!entities) return SU_ERROR_NULL_POINTER_OUTPUT;
    *entities = &m->entities;
    return SU_ERROR_NONE;
}

static void adopt(Model *m, Material *material)
{
    if (material && !material->owner && room(&m->materials, &m->capm, m->nmaterials, sizeof(Material *))) {
        material->owner = m;
        m->materials[m->nmaterials++] = material;
    }
}

/* Makes one face for each face of the input, with its points, hidden edges, materials and the first
   three UVs of each side. Faces keep their own points, so welding the vertices changes nothing here. */
SUResult SUEntitiesFill(Entities *e, Geometry *g, int weld_vertices)
{
    if (!is(e, ENTITIES) || !is(g, GEOMETRY)) return SU_ERROR_INVALID_INPUT;
    for (size_t i = 0; i < g->nfaces; i++) {
        LoopInput *l = g->faces[i].loop;
        size_t n = l->n;
        Face *f = NULL;
        if (create(&f, FACE, sizeof(Face)) != SU_ERROR_NONE) return SU_ERROR_GENERIC;
        f->points = calloc(n, sizeof(Point)); f->hidden = calloc(n, sizeof(int));
        f->edges = calloc(n, sizeof(Part)); f->vertices = calloc(n, sizeof(Part));
        if (!f->points || !f->hidden || !f->edges || !f->vertices || !room(&e->faces, &e->cap, e->n, sizeof(Face *))) {
            destroy(f);
            return SU_ERROR_GENERIC;
        }
        f->n = n;
        f->loop = (Part){ { TAG, LOOP }, f, 0 };
        for (size_t k = 0; k < n; k++) {
            f->points[k] = g->vertices[l->corners[k].index];
            f->hidden[k] = l->corners[k].hidden;
            f->edges[k] = (Part){ { TAG, EDGE }, f, k };
            f->vertices[k] = (Part){ { TAG, VERTEX }, f, k };
        }
        for (int s = 0; s < 2; s++) {
            const MaterialInput *in = &g->faces[i].side[s];
            Side *side = &f->side[s];
            side->material = is(in->material, MATERIAL);
            adopt(e->model, side->material);
            if (in->num_uv_coords < 3) continue;
            side->nuv = 3;
            for (int k = 0; k < 3; k++) {
                side->at[k] = g->vertices[in->vertex_indices[k]];
                side->uv[k][0] = in->uv[k][0];
                side->uv[k][1] = in->uv[k][1];
            }
        }
        e->faces[e->n++] = f;
    }
    return SU_ERROR_NONE;
}

SUResult SUEntitiesGetNumFaces(Entities *e, size_t *count)
{
    if (!is(e, ENTITIES)) return SU_ERROR_INVALID_INPUT;
    if (!count) return SU_ERROR_NULL_POINTER_OUTPUT;
    *count = e->n;
    return SU_ERROR_NONE;
}

SUResult SUEntitiesGetFaces(Entities *e, size_t len, Face **faces, size_t *count)
{
    if (!is(e, ENTITIES)) return SU_ERROR_INVALID_INPUT;
    if (!faces || !count) return SU_ERROR_NULL_POINTER_OUTPUT;
    for (*count = 0; *count < len && *count < e->n; ++*count) faces[*count] = e->faces[*count];
    return SU_ERROR_NONE;
}

/* The unit normal, from the face's points (Newell's method): counter-clockwise seen from its front. */
SUResult SUFaceGetNormal(Face *f, Point *normal)
{
    if (!is(f, FACE)) return SU_ERROR_INVALID_INPUT;
    if (!normal) return SU_ERROR_NULL_POINTER_OUTPUT;
    Point n = { 0, 0, 0 };
    for (size_t k = 0; k < f->n; k++) {
        Point a = f->points[k], b = f->points[(k + 1) % f->n];
        n.x += (a.y - b.y) * (a.z + b.z);
        n.y += (a.z - b.z) * (a.x + b.x);
        n.z += (a.x - b.x) * (a.y + b.y);
    }
    double length = sqrt(n.x * n.x + n.y * n.y + n.z * n.z);
    if (length == 0) return SU_ERROR_GENERIC;
    *normal = (Point){ n.x / length, n.y / length, n.z / length };
    return SU_ERROR_NONE;
}

static SUResult face_material(Face *f, Material **material, int side)
{
    if (!is(f, FACE)) return SU_ERROR_INVALID_INPUT;
    if (!material) return SU_ERROR_NULL_POINTER_OUTPUT;
    if (!f->side[side].material) return SU_ERROR_NO_DATA;
    *material = f->side[side].material;
    return SU_ERROR_NONE;
}

SUResult SUFaceGetFrontMaterial(Face *f, Material **material) { return face_material(f, material, 0); }
SUResult SUFaceGetBackMaterial(Face *f, Material **material) { return face_material(f, material, 1); }

SUResult SUFaceGetOuterLoop(Face *f, Part **loop)
{
    if (!is(f, FACE)) return SU_ERROR_INVALID_INPUT;
    if (!loop) return SU_ERROR_NULL_POINTER_OUTPUT;
    *loop = &f->loop;
    return SU_ERROR_NONE;
}

SUResult SULoopGetNumVertices(Part *loop, size_t *count)
{
    if (!is(loop, LOOP)) return SU_ERROR_INVALID_INPUT;
    if (!count) return SU_ERROR_NULL_POINTER_OUTPUT;
    *count = loop->face->n;
    return SU_ERROR_NONE;
}

/* Edge i runs from vertex i to vertex i + 1 of the loop. */
SUResult SULoopGetEdges(Part *loop, size_t len, Part **edges, size_t *count)
{
    if (!is(loop, LOOP)) return SU_ERROR_INVALID_INPUT;
    if (!edges || !count) return SU_ERROR_NULL_POINTER_OUTPUT;
    for (*count = 0; *count < len && *count < loop->face->n; ++*count) edges[*count] = &loop->face->edges[*count];
    return SU_ERROR_NONE;
}

SUResult SULoopGetVertices(Part *loop, size_t len, Part **vertices, size_t *count)
{
    if (!is(loop, LOOP)) return SU_ERROR_INVALID_INPUT;
    if (!vertices || !count) return SU_ERROR_NULL_POINTER_OUTPUT;
    for (*count = 0; *count < len && *count < loop->face->n; ++*count) vertices[*count] = &loop->face->vertices[*count];
    return SU_ERROR_NONE;
}

SUResult SUVertexGetPosition(Part *v, Point *position)
{
    if (!is(v, VERTEX)) return SU_ERROR_INVALID_INPUT;
    if (!position) return SU_ERROR_NULL_POINTER_OUTPUT;
    *position = v->face->points[v->i];
    return SU_ERROR_NONE;
}

/* Edges are the only drawing elements handed out here; an edge is its own drawing element. */
void *SUEdgeToDrawingElement(Part *edge) { return is(edge, EDGE); }

SUResult SUDrawingElementGetHidden(Part *element, int *hidden)
{
    if (!is(element, EDGE)) return SU_ERROR_INVALID_INPUT;
    if (!hidden) return SU_ERROR_NULL_POINTER_OUTPUT;
    *hidden = element->face->hidden[element->i];
    return SU_ERROR_NONE;
}

/* ---- UV helper: a point's texture coordinates on a face side, from its three UV points ---- */

SUResult SUFaceGetUVHelper(Face *f, int front, int back, void *texture_writer, UVHelper **out)
{
    if (!is(f, FACE)) return SU_ERROR_INVALID_INPUT;
    SUResult r = create(out, UVHELPER, sizeof(UVHelper));
    if (r != SU_ERROR_NONE) return r;
    (*out)->face = f;
    (*out)->wanted[0] = front != 0;
    (*out)->wanted[1] = back != 0;
    return SU_ERROR_NONE;
}

SUResult SUUVHelperRelease(UVHelper **h) { return release(h, UVHELPER); }

static double dot(Point a, Point b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
static Point minus(Point a, Point b) { return (Point){ a.x - b.x, a.y - b.y, a.z - b.z }; }

/* The UV mapping is affine: p, projected onto the plane of the three UV points, is written as
   at0 + s (at1 - at0) + t (at2 - at0), and its UV is uv0 + s (uv1 - uv0) + t (uv2 - uv0); Q is 1. */
static SUResult uvq(UVHelper *h, const Point *p, Point *out, int s)
{
    if (!is(h, UVHELPER) || !p) return SU_ERROR_INVALID_INPUT;
    if (!out) return SU_ERROR_NULL_POINTER_OUTPUT;
    const Side *side = &h->face->side[s];
    if (!h->wanted[s] || side->nuv < 3) return SU_ERROR_NO_DATA;
    Point e1 = minus(side->at[1], side->at[0]), e2 = minus(side->at[2], side->at[0]), d = minus(*p, side->at[0]);
    double a = dot(e1, e1), b = dot(e1, e2), c = dot(e2, e2), det = a * c - b * b;
    if (det == 0) return SU_ERROR_GENERIC;
    double u = (c * dot(d, e1) - b * dot(d, e2)) / det, v = (a * dot(d, e2) - b * dot(d, e1)) / det;
    out->x = side->uv[0][0] + u * (side->uv[1][0] - side->uv[0][0]) + v * (side->uv[2][0] - side->uv[0][0]);
    out->y = side->uv[0][1] + u * (side->uv[1][1] - side->uv[0][1]) + v * (side->uv[2][1] - side->uv[0][1]);
    out->z = 1;
    return SU_ERROR_NONE;
}

SUResult SUUVHelperGetFrontUVQ(UVHelper *h, const Point *p, Point *out) { return uvq(h, p, out, 0); }
SUResult SUUVHelperGetBackUVQ(UVHelper *h, const Point *p, Point *out) { return uvq(h, p, out, 1); }

/* ---- length formatter and model units (units 0..5: inches, feet, mm, cm, m, yards; formats 0..3) ---- */

SUResult SULengthFormatterCreate(Formatter **out) { return create(out, FORMATTER, sizeof(Formatter)); }
SUResult SULengthFormatterRelease(Formatter **f) { return release(f, FORMATTER); }

SUResult SUModelGetLengthFormatter(Model *m, Formatter **f)
{
    if (!is(m, MODEL)) return SU_ERROR_INVALID_INPUT;
    if (!f) return SU_ERROR_NULL_POINTER_OUTPUT;
    if (!is(*f, FORMATTER)) return SU_ERROR_INVALID_OUTPUT;
    (*f)->model = m;
    return SU_ERROR_NONE;
}

static int *units(Formatter *f) { return f->model ? &f->model->units : &f->units; }
static int *format(Formatter *f) { return f->model ? &f->model->format : &f->format; }

SUResult SULengthFormatterGetUnits(Formatter *f, int *u)
{
    if (!is(f, FORMATTER)) return SU_ERROR_INVALID_INPUT;
    if (!u) return SU_ERROR_NULL_POINTER_OUTPUT;
    *u = *units(f);
    return SU_ERROR_NONE;
}

SUResult SULengthFormatterSetUnits(Formatter *f, int u)
{
    if (!is(f, FORMATTER)) return SU_ERROR_INVALID_INPUT;
    if (u < 0 || u > 5) return SU_ERROR_OUT_OF_RANGE;
    *units(f) = u;
    return SU_ERROR_NONE;
}

SUResult SULengthFormatterGetFormat(Formatter *f, int *fmt)
{
    if (!is(f, FORMATTER)) return SU_ERROR_INVALID_INPUT;
    if (!fmt) return SU_ERROR_NULL_POINTER_OUTPUT;
    *fmt = *format(f);
    return SU_ERROR_NONE;
}

SUResult SULengthFormatterSetFormat(Formatter *f, int fmt)
{
    if (!is(f, FORMATTER)) return SU_ERROR_INVALID_INPUT;
    if (fmt < 0 || fmt > 3) return SU_ERROR_OUT_OF_RANGE;
    *format(f) = fmt;
    return SU_ERROR_NONE;
}

/* ---- the rest: bound by 004, not implemented. Their arguments are not read. ---- */

void SUInitialize(void) { }
void SUTerminate(void) { }

#define GENERIC(name) SUResult name(void) { return SU_ERROR_GENERIC; }
#define NO_ELEMENT(name) void *name(void) { return NULL; }
NO_ELEMENT(SUComponentInstanceToDrawingElement) NO_ELEMENT(SUFaceToDrawingElement)
NO_ELEMENT(SUGroupToDrawingElement) NO_ELEMENT(SUImageToDrawingElement)
GENERIC(SUModelGetUnits) GENERIC(SUModelGetVersion) GENERIC(SUModelCreateFromFile)
GENERIC(SUModelGetNumComponentDefinitions) GENERIC(SUModelGetComponentDefinitions) GENERIC(SUModelGetNumLayers)
GENERIC(SUModelGetLayers) GENERIC(SUModelGetCamera) GENERIC(SUModelGetNumMaterials) GENERIC(SUModelGetMaterials)
GENERIC(SUModelSaveToFileWithVersion) GENERIC(SUModelAddMaterials) GENERIC(SUModelAddLayers)
GENERIC(SUCameraGetOrientation) GENERIC(SUCameraGetPerspective) GENERIC(SUCameraGetOrthographicFrustumHeight)
GENERIC(SUCameraGetPerspectiveFrustumFOV) GENERIC(SUCameraSetOrientation) GENERIC(SUCameraSetOrthographicFrustumHeight)
GENERIC(SUCameraSetPerspective) GENERIC(SUCameraSetPerspectiveFrustumFOV) GENERIC(SUModelGetNumScenes)
GENERIC(SUModelGetScenes) GENERIC(SUSceneGetCamera) GENERIC(SUSceneGetName) GENERIC(SUMaterialGetType)
GENERIC(SUMaterialGetOpacity) GENERIC(SULayerCreate) GENERIC(SULayerGetName) GENERIC(SULayerGetMaterial)
GENERIC(SULayerGetVisibility) GENERIC(SULayerSetName) GENERIC(SULayerSetVisibility) GENERIC(SUEntitiesGetNumInstances)
GENERIC(SUEntitiesGetInstances) GENERIC(SUEntitiesGetCurves) GENERIC(SUEntitiesGetNumCurves)
GENERIC(SUEntitiesGetNumEdges) GENERIC(SUEntitiesGetEdges) GENERIC(SUEntitiesGetNumGroups) GENERIC(SUEntitiesGetGroups)
GENERIC(SUEntitiesAddCurves) GENERIC(SUComponentInstanceGetDefinition) GENERIC(SUComponentDefinitionGetEntities)
GENERIC(SUComponentDefinitionGetName) GENERIC(SUComponentInstanceGetTransform) GENERIC(SUComponentDefinitionCreate)
GENERIC(SUComponentDefinitionSetName) GENERIC(SUComponentDefinitionCreateInstance) GENERIC(SUModelAddComponentDefinitions)
GENERIC(SUComponentInstanceSetTransform) GENERIC(SUEntitiesAddInstance) GENERIC(SUGroupGetEntities)
GENERIC(SUGroupGetTransform) GENERIC(SUStringGetUTF16Length) GENERIC(SUStringGetUTF16) GENERIC(SUFaceGetNumInnerLoops)
GENERIC(SUFaceGetInnerLoops) GENERIC(SUEntitiesGetNumImages) GENERIC(SUEntitiesGetImages) GENERIC(SUImageGetFileName)
GENERIC(SUImageGetDimensions) GENERIC(SUImageGetTransform) GENERIC(SUImageGetName) GENERIC(SUCurveGetEdges)
GENERIC(SUCurveCreateWithEdges) GENERIC(SUCurveGetNumEdges) GENERIC(SUMeshHelperCreate) GENERIC(SUMeshHelperGetNumVertices)
GENERIC(SUMeshHelperGetVertices) GENERIC(SUMeshHelperGetNumTriangles) GENERIC(SUMeshHelperGetVertexIndices)
GENERIC(SUMeshHelperRelease) GENERIC(SUEdgeGetStartVertex) GENERIC(SUEdgeGetEndVertex) GENERIC(SUEdgeCreate)
GENERIC(SUDrawingElementSetHidden) GENERIC(SUDrawingElementGetLayer) GENERIC(SUDrawingElementSetLayer)
GENERIC(SUDrawingElementGetMaterial) GENERIC(SUDrawingElementSetMaterial) GENERIC(SUGeometryInputFaceSetLayer)
GENERIC(SUImageGetDataSize) GENERIC(SUImageGetData) GENERIC(SUImageGetPixelDimensions)
