// Example for part 004 (vdxFcnv): loads the SketchUp library through SKUPAPI.API_Save, writes a mesh
// of two squares (the edge between them hidden) with a coloured material into a new model through
// CreateMesh, and prints what the model then holds.
using System;
using System.Drawing;
using System.Linq;
using RenderFormats;
using VectorDraw.Geometry;
using static vdxFcnv.SKUPAPI;

static class Program
{
    static int Main()
    {
        // Every call below goes through api, so when the native library fails to load the program
        // stops here with exit code 1 before touching any handle.
        DllLoad api = API_Save;
        if (!api.IsValid()) { Console.WriteLine("SketchUpAPI.dll could not be loaded."); return 1; }
        Console.WriteLine($"Library loaded by {api.GetType().Name}");

        var mesh = new PrimitiveRender3d.MESH();
        // The points fill the rows y=0 and y=1 as 1..6 in order, so vertex 2 (1,0) and vertex 5
        // (1,1) are the corners both squares share: face one is 1,2,5,6 and face two is 2,3,4,5.
        mesh.VertexList.AddRange(new[] { P(0, 0), P(1, 0), P(2, 0), P(2, 1), P(1, 1), P(0, 1) });
        // Groups of five: four 1-based vertex numbers and an unused entry. -2 hides the edge from
        // vertex 2 to the next corner (5): the edge the two squares share.
        mesh.FaceList.AddRange(new[] { 1, -2, 5, 6, 0, 2, 3, 4, 5, 0 });
        // One normal per face, in face order, both pointing up the Z axis because every point lies
        // at z=0.
        mesh.FaceNormals.AddRange(new[] { new Vector(0, 0, 1), new Vector(0, 0, 1) });
        mesh.penstyle = new PrimitiveRender3d.PENSTYLE { Id = 1, color = Color.SteelBlue, alpha = 255 };

        IntPtr model = IntPtr.Zero, entities = IntPtr.Zero;
        api.SUModelCreate(ref model);
        api.SUModelGetEntities(model, ref entities);
        api.SetModelUnits(model, SULengthUnitType.SU_LUNIT_METER);
        IntPtr material = api.CreateMaterial(mesh.penstyle, IntPtr.Zero);
        // The geometry object collects the faces CreateMesh writes; SUEntitiesFill then copies
        // them into the model's entities, so the fill has to come before the release on the next
        // lines.
        IntPtr geometry = api.CreateGlobalGeometryFace();
        int vertices = 0;
        api.CreateMesh(mesh, entities, material, geometry, ref vertices);
        api.SUEntitiesFill(entities, geometry, true);
        api.ReleaseGlobalGeometryFace(ref geometry);
        Console.WriteLine($"Vertices written: {vertices}");

        // The face count is read first so the array can be sized; the same count variable then
        // receives how many faces were actually written.
        IntPtr count = IntPtr.Zero;
        api.SUEntitiesGetNumFaces(entities, ref count);
        var faces = new IntPtr[count.ToInt32()];
        api.SUEntitiesGetFaces(entities, count, faces, ref count);
        Console.WriteLine($"Faces: {faces.Length}");
        foreach (IntPtr face in faces)
        {
            IntPtr loop = IntPtr.Zero, n = IntPtr.Zero, front = IntPtr.Zero;
            api.SUFaceGetOuterLoop(face, ref loop);
            api.SULoopGetNumVertices(loop, ref n);
            // The same n sizes both arrays because a closed loop has as many edges as corners.
            IntPtr[] corners = new IntPtr[n.ToInt32()], edges = new IntPtr[n.ToInt32()];
            api.SULoopGetVertices(loop, n, corners, ref n);
            api.SULoopGetEdges(loop, n, edges, ref n);
            string points = string.Join(" ", corners.Select(v =>
            {
                var p = new SUPoint3D();
                api.SUVertexGetPosition(v, ref p);
                return $"({p.x:0},{p.y:0},{p.z:0})";
            }));
            string hidden = string.Join(" ", edges.Select(e =>
            {
                bool h = false;
                api.SUDrawingElementGetHidden(api.SUEdgeToDrawingElement(e), ref h);
                return h ? "hidden" : "shown";
            }));
            Vector normal = api.getFaceNormal(face);
            api.SUFaceGetFrontMaterial(face, ref front);
            Console.WriteLine($"  {points}  edges: {hidden}  normal ({normal.x},{normal.y},{normal.z})  material {Name(api, front)}");
        }

        var colour = new SUColor();
        api.SUMaterialGetColor(material, ref colour);
        Console.WriteLine($"Material: {Name(api, material)}, colour {colour.red},{colour.green},{colour.blue},{colour.alpha}");
        SULengthUnitType units = SULengthUnitType.SU_LUNIT_INCHES;
        api.GetModelUnits(model, ref units);
        Console.WriteLine($"Units: {units}");
        // The model is released last, after every read from its entities, faces and material.
        api.SUModelRelease(ref model);
        return 0;
    }

    /// <summary>
    /// The points lie on the z=0 plane, which matches the up-pointing face normals.
    /// </summary>
    static gPoint P(double x, double y) => new gPoint(x, y, 0);

    /// <summary>
    /// Each call creates its own SketchUp string, fills it with the material's name, converts it to
    /// text and releases it before returning.
    /// </summary>
    static string Name(DllLoad api, IntPtr material)
    {
        IntPtr name = IntPtr.Zero;
        api.SUStringCreate(ref name);
        api.SUMaterialGetName(material, ref name);
        string text = api.GetSUString(name);
        api.SUStringRelease(ref name);
        return text;
    }
}
