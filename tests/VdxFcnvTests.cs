// Part 004 (vdxFcnv): its SketchUp export helpers, run against the native library replacement
// (stubs/SketchUpAPI) built next to this assembly; the model is read back through the same binding.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using RenderFormats;
using VectorDraw.Geometry;
using VectorDraw.Render;
using Xunit;
using static vdxFcnv.SKUPAPI;

/// <summary>
/// Each test gets a new model from the SketchUp binding, together with its entities and a global
/// geometry face. Dispose releases them again, in reverse order.
/// </summary>
public class VdxFcnvTests : IDisposable
{
    /// <summary>
    /// API_Save is the loader all helpers call through. A test below checks that it is the same
    /// instance as API_Load.
    /// </summary>
    readonly DllLoad api = API_Save;
    IntPtr model, entities, geometry;

    public VdxFcnvTests()
    {
        api.SUModelCreate(ref model);
        // Entities come from the model, so the model is created first.
        api.SUModelGetEntities(model, ref entities);
        geometry = api.CreateGlobalGeometryFace();
    }

    public void Dispose()
    {
        api.ReleaseGlobalGeometryFace(ref geometry);
        api.SUModelRelease(ref model);
    }

    /// <summary>A 2 x 2 square in the plane z = 0, with the given face list.</summary>
    static PrimitiveRender3d.MESH Square(params int[] faceList)
    {
        var mesh = new PrimitiveRender3d.MESH();
        mesh.VertexList.AddRange(new[] { new gPoint(0, 0, 0), new gPoint(2, 0, 0), new gPoint(2, 2, 0), new gPoint(0, 2, 0) });
        // Each face takes five entries: four 1-based vertex indices and a 0. A negative index
        // marks the edge from that vertex to the next as hidden, as the first theory shows.
        mesh.FaceList.AddRange(faceList);
        // One normal is added per five entries, that is, one per face.
        for (int i = 0; i < faceList.Length; i += 5) mesh.FaceNormals.Add(new Vector(0, 0, 1));
        return mesh;
    }

    /// <summary>Writes the meshes into the model through CreateMesh; returns the model's faces.</summary>
    IntPtr[] Fill(IntPtr material, ref int counter, params PrimitiveRender3d.MESH[] meshes)
    {
        // counter is shared, so each mesh numbers its vertices after those of the meshes before
        // it.
        foreach (var mesh in meshes) api.CreateMesh(mesh, entities, material, geometry, ref counter);
        return Faces();
    }

    IntPtr[] Faces()
    {
        // The collected geometry goes into the entities before the faces are counted.
        api.SUEntitiesFill(entities, geometry, true);
        IntPtr n = IntPtr.Zero;
        api.SUEntitiesGetNumFaces(entities, ref n);
        var faces = new IntPtr[n.ToInt32()];
        // n goes in as the array's capacity and comes back as the count filled.
        api.SUEntitiesGetFaces(entities, n, faces, ref n);
        return faces;
    }

    IntPtr[] LoopParts(IntPtr face, bool edges)
    {
        IntPtr loop = IntPtr.Zero, n = IntPtr.Zero;
        api.SUFaceGetOuterLoop(face, ref loop);
        api.SULoopGetNumVertices(loop, ref n);
        var parts = new IntPtr[n.ToInt32()];
        // A loop has as many vertices as edges, so n sizes either array.
        if (edges) api.SULoopGetEdges(loop, n, parts, ref n);
        else api.SULoopGetVertices(loop, n, parts, ref n);
        return parts;
    }

    /// <summary>One character per edge of the face's loop: 1 hidden, 0 shown.</summary>
    string Hidden(IntPtr face) => string.Concat(LoopParts(face, true).Select(e =>
    {
        bool hidden = false;
        api.SUDrawingElementGetHidden(api.SUEdgeToDrawingElement(e), ref hidden);
        return hidden ? '1' : '0';
    }));

    gPoint[] Corners(IntPtr face) => LoopParts(face, false).Select(v =>
    {
        var p = new SUPoint3D();
        api.SUVertexGetPosition(v, ref p);
        return new gPoint(p.x, p.y, p.z);
    }).ToArray();

    string Name(IntPtr material)
    {
        IntPtr name = IntPtr.Zero;
        api.SUStringCreate(ref name);
        api.SUMaterialGetName(material, ref name);
        string text = api.GetSUString(name);
        api.SUStringRelease(ref name);
        return text;
    }

    static void AssertPoint(double x, double y, double z, gPoint p)
    {
        Assert.Equal(x, p.x, 9);
        Assert.Equal(y, p.y, 9);
        Assert.Equal(z, p.z, 9);
    }

    [Theory]
    [InlineData(new[] { 1, -2, 3, 4, 0 }, "011 100")]
    [InlineData(new[] { -1, 2, 3, -4, 0 }, "101 101")]
    [InlineData(new[] { 1, 2, -3, 4, 0 }, "001 110")]
    public void CreateMesh_SplitsQuadAlongHiddenDiagonal_KeepingTheQuadsHiddenEdges(int[] faceList, string hidden)
    {
        int counter = 0;
        // For {1, -2, 3, 4, 0}, edge 2→3 is hidden. The quad splits along the hidden diagonal 1–3
        // into (1, 2, 3), with 1-2 shown and 2-3 and 3-1 hidden, giving "011". The other triangle
        // is (1, 3, 4), with the diagonal hidden and 3-4 and 4-1 shown, giving "100".
        Assert.Equal(hidden, string.Join(" ", Fill(IntPtr.Zero, ref counter, Square(faceList)).Select(Hidden)));
        // The four vertices of the square advance counter to 4.
        Assert.Equal(4, counter);
    }

    [Fact]
    public void CreateMesh_AdvancesSharedVertexCounter_SoEachMeshUsesItsOwnVertices()
    {
        var raised = Square(1, 2, 3, 4, 0);
        raised.object2view = new Matrix();
        // A[2, 3] = 5 translates the second square by 5 in z.
        raised.object2view.A[2, 3] = 5;
        int counter = 0;
        IntPtr[] faces = Fill(IntPtr.Zero, ref counter, Square(1, 2, 3, 4, 0), raised);
        // Two meshes of four vertices leave counter at 8. Faces 2 and 3 come from the raised
        // square, and face 3 is its triangle (1, 3, 4).
        Assert.Equal(8, counter);
        Assert.Equal(new[] { 0.0, 0, 5, 5 }, faces.Select(f => Corners(f).Max(p => p.z)));
        Assert.Equal(new[] { new gPoint(0, 0, 5), new gPoint(2, 2, 5), new gPoint(0, 2, 5) }, Corners(faces[3]));
    }

    [Theory]
    [InlineData(new[] { 1, 2, 3, 3, 0 }, 1)]
    [InlineData(new[] { 1, 1, 2, 3, 0 }, 1)]
    [InlineData(new[] { 1, 1, 1, 2, 0 }, 0)]
    public void CreateMesh_SkipsDegenerateTriangles(int[] faceList, int faces)
    {
        // For {1, 2, 3, 3}, triangle (1, 3, 3) repeats an index and is dropped, leaving one face.
        // For {1, 1, 1, 2}, both (1, 1, 1) and (1, 1, 2) are dropped.
        int counter = 0;
        Assert.Equal(faces, Fill(IntPtr.Zero, ref counter, Square(faceList)).Length);
    }

    [Fact]
    public void CreateFace_SkipsTriangleWithRepeatedIndex()
    {
        int counter = 0;
        // A mesh with an empty face list goes in first and adds no faces.
        api.CreateMesh(Square(), entities, IntPtr.Zero, geometry, ref counter);
        var p = new gPoint(0, 0, 0);
        var triangle = new PrimitiveRender3d.TRIANGLE(p, p, p, new Vector(0, 0, 1), null, null, null, null, null, null, 0, false, 0);
        int offset = 0;
        // Triangles whose indices repeat make no face.
        api.CreateFace(triangle, 0, 2, 2, entities, IntPtr.Zero, geometry, ref offset);
        api.CreateFace(triangle, 1, 0, 1, entities, IntPtr.Zero, geometry, ref offset);
        Assert.Empty(Faces());
        // All three corners are the same point, yet indices 0, 1, 2 give a face: the check goes by
        // index, not by position.
        api.CreateFace(triangle, 0, 1, 2, entities, IntPtr.Zero, geometry, ref offset);
        Assert.Single(Faces());
    }

    [Fact]
    public void CreateMesh_GivesBothSidesTheMaterial_WithUVsFromTheMaterialMatrix()
    {
        // A material made from pen style Id 3 is named Material_3.
        IntPtr material = api.CreateMaterial(new PrimitiveRender3d.PENSTYLE { Id = 3 }, IntPtr.Zero);
        var mesh = Square(1, 2, 3, 4, 0);
        mesh.materialMatrix = new Matrix();
        // With scale 0.5 in x and y, the point (0.5, 1.5) maps to UV (0.25, 0.75) with q = 1, on
        // the front and back alike.
        mesh.materialMatrix.A[0, 0] = mesh.materialMatrix.A[1, 1] = 0.5;
        int counter = 0;
        IntPtr face = Fill(material, ref counter, mesh)[1], front = IntPtr.Zero, back = IntPtr.Zero, uv = IntPtr.Zero;
        api.SUFaceGetFrontMaterial(face, ref front);
        api.SUFaceGetBackMaterial(face, ref back);
        Assert.Equal(new[] { "Material_3", "Material_3" }, new[] { Name(front), Name(back) });
        api.SUFaceGetUVHelper(face, true, true, IntPtr.Zero, ref uv);
        AssertPoint(0.25, 0.75, 1, api.SUUVHelperGetFrontBackUV(1, uv, new gPoint(0.5, 1.5, 0)));
        AssertPoint(0.25, 0.75, 1, api.SUUVHelperGetFrontBackUV(0, uv, new gPoint(0.5, 1.5, 0)));
        api.SUUVHelperRelease(ref uv);
        // The square lies in z = 0, so its face normal points up along z.
        AssertPoint(0, 0, 1, api.getFaceNormal(face));
    }

    [Fact]
    public void CreateMesh_WithoutMaterialMatrix_SendsNoUVs()
    {
        int counter = 0;
        IntPtr face = Fill(IntPtr.Zero, ref counter, Square(1, 2, 3, 4, 0))[0], uv = IntPtr.Zero;
        api.SUFaceGetUVHelper(face, true, true, IntPtr.Zero, ref uv);
        // With no material matrix there is no UV data, which reads back as null.
        Assert.Null(api.SUUVHelperGetFrontBackUV(1, uv, new gPoint(1, 0.5, 0)));
        api.SUUVHelperRelease(ref uv);
    }

    [Theory]
    [InlineData(7)]
    [InlineData(1234567)] // 16 bytes: without the NUL that CreateMaterial now appends, a first call read past them
    public void CreateMaterial_NamesAndColoursTheMaterial(int id)
    {
        // The colour's own alpha of 9 is not used. The material takes red, green and blue from the
        // colour and alpha 128 from the style's alpha field.
        var style = new PrimitiveRender3d.PENSTYLE { Id = id, color = Color.FromArgb(9, 10, 20, 30), alpha = 128 };
        IntPtr material = api.CreateMaterial(style, IntPtr.Zero), texture = IntPtr.Zero;
        var colour = new SUColor();
        api.SUMaterialGetColor(material, ref colour);
        Assert.Equal("Material_" + id, Name(material));
        Assert.Equal(new byte[] { 10, 20, 30, 128 }, new[] { colour.red, colour.green, colour.blue, colour.alpha });
        // No texture was given, so asking for one reports SU_ERROR_NO_DATA.
        Assert.Equal(SUResult.SU_ERROR_NO_DATA, api.SUMaterialGetTexture(material, ref texture));
        api.SUMaterialRelease(ref material);
        // Release clears the handle to zero.
        Assert.Equal(IntPtr.Zero, material);
    }

    [Fact]
    public void CreateTexture_CopiesThePixels_AndCreateMaterialAttachesIt()
    {
        IntPtr texture;
        using (var bitmap = new Bitmap(2, 1))
        {
            bitmap.SetPixel(0, 0, Color.FromArgb(44, 11, 22, 33));
            bitmap.SetPixel(1, 0, Color.FromArgb(255, 1, 2, 3));
            // The bitmap is disposed before the material is made, so the texture has to hold its
            // own copy of the pixels.
            texture = api.CreateTexture(new ImageBind(bitmap));
        }
        IntPtr material = api.CreateMaterial(new PrimitiveRender3d.PENSTYLE(), texture), attached = IntPtr.Zero;
        IntPtr width = IntPtr.Zero, height = IntPtr.Zero, size = IntPtr.Zero, bits = IntPtr.Zero;
        double s = 0, t = 0;
        api.SUMaterialGetTexture(material, ref attached);
        api.SUTextureGetDimensions(attached, ref width, ref height, ref s, ref t);
        api.SUTextureGetImageDataSize(attached, ref size, ref bits);
        var pixels = new byte[size.ToInt32()];
        IntPtr buffer = Marshal.AllocHGlobal(pixels.Length);
        api.SUTextureGetImageData(attached, size, buffer);
        Marshal.Copy(buffer, pixels, 0, pixels.Length);
        Marshal.FreeHGlobal(buffer);
        api.SUMaterialRelease(ref material);
        Assert.Equal(texture, attached);
        Assert.Equal("2 x 1, 32 bits", $"{width} x {height}, {bits} bits");
        // Pixels come out as 4 bytes each, in blue, green, red, alpha order: ARGB (44, 11, 22, 33)
        // becomes 33, 22, 11, 44.
        Assert.Equal(new byte[] { 33, 22, 11, 44, 3, 2, 1, 255 }, pixels);
    }

    [Fact]
    public void CreateMaterial_ReleasesTheMaterial_WhenAStepFails()
    {
        IntPtr notATexture = api.CreateMaterial(new PrimitiveRender3d.PENSTYLE(), IntPtr.Zero);
        // Passing a material handle as the texture makes attaching fail, and CreateMaterial then
        // returns zero.
        Assert.Equal(IntPtr.Zero, api.CreateMaterial(new PrimitiveRender3d.PENSTYLE(), notATexture));
        // The first material is still owned here, so it is released.
        api.SUMaterialRelease(ref notATexture);
    }

    [Fact]
    public void CreateTexture_RejectsNullAndNonBitmapImages()
    {
        // Null, an ImageBind holding null and a metafile all give zero. Only the bitmap case above
        // yields a texture.
        Assert.Equal(IntPtr.Zero, api.CreateTexture(null));
        Assert.Equal(IntPtr.Zero, api.CreateTexture(new ImageBind(null)));
        using (var bitmap = new Bitmap(1, 1))
        using (var graphics = Graphics.FromImage(bitmap))
        {
            // The metafile is made from a device context, which is released after the metafile is
            // disposed.
            IntPtr hdc = graphics.GetHdc();
            using (var metafile = new Metafile(hdc, EmfType.EmfPlusOnly))
                Assert.Equal(IntPtr.Zero, api.CreateTexture(new ImageBind(metafile)));
            graphics.ReleaseHdc(hdc);
        }
    }

    [Fact]
    public void SetModelUnits_ThenGetModelUnits_RoundTripsEveryUnit()
    {
        var units = SULengthUnitType.SU_LUNIT_METER;
        Assert.Equal(SUResult.SU_ERROR_NONE, api.GetModelUnits(model, ref units));
        // A new model starts in inches.
        Assert.Equal(SULengthUnitType.SU_LUNIT_INCHES, units);
        // Every unit in the enum is set and read back, last value first.
        foreach (SULengthUnitType set in Enum.GetValues(typeof(SULengthUnitType)).Cast<SULengthUnitType>().Reverse())
        {
            Assert.Equal(SUResult.SU_ERROR_NONE, api.SetModelUnits(model, set));
            Assert.Equal(SUResult.SU_ERROR_NONE, api.GetModelUnits(model, ref units));
            Assert.Equal(set, units);
        }
    }

    [Fact]
    public void ResourcesEx_FindsTheEmbeddedPlotStyleTable() => Assert.NotNull(vdxFcnv.Resources.ResourcesEx.acad_ctb);

    [Fact]
    public void ApiLoadAndApiSave_PickTheLoaderThatLoaded()
    {
        // With the library beside the assembly, the newer loader is picked, and both properties
        // give the same valid instance.
        Assert.IsType<DllLoad_NewAPI2>(API_Load);
        Assert.Same(API_Load, API_Save);
        Assert.True(API_Save.IsValid());
    }
}

/// <summary>Alone, because it changes the working directory, where the loader also looks.</summary>
[CollectionDefinition(nameof(VdxFcnvLoaderTests), DisableParallelization = true)]
[Collection(nameof(VdxFcnvLoaderTests))]
public class VdxFcnvLoaderTests
{
    [Fact]
    public void WithoutTheLibrary_ApiLoadAndApiSave_FallBackToLoadersThatAreNotValid()
    {
        // The folder gets copies of just the assemblies holding Probe, DllLoad and gPoint, and no
        // SketchUpAPI.dll.
        string folder = Path.Combine(Path.GetTempPath(), "vdxfcnv-" + Guid.NewGuid().ToString("N")), current = Environment.CurrentDirectory;
        Directory.CreateDirectory(folder);
        foreach (var type in new[] { typeof(Probe), typeof(DllLoad), typeof(gPoint) })
            File.Copy(type.Assembly.Location, Path.Combine(folder, Path.GetFileName(type.Assembly.Location)));
        // A new application domain based on that folder loads its own copies, so the loaders'
        // static state is built afresh there.
        AppDomain domain = AppDomain.CreateDomain("without SketchUpAPI", null, new AppDomainSetup { ApplicationBase = folder });
        try
        {
            // The working directory also moves to the folder, so the loader finds no library there
            // either.
            Environment.CurrentDirectory = folder;
            // Probe derives from MarshalByRefObject, so Loaders runs inside the new domain and
            // only its string comes back.
            var probe = (Probe)domain.CreateInstanceAndUnwrap(typeof(Probe).Assembly.FullName, typeof(Probe).FullName);
            Assert.Equal("DllLoad_OldAPI False, DllLoad_NewAPI2 False", probe.Loaders());
        }
        finally
        {
            // The directory is restored, and the domain is unloaded before the folder whose
            // assemblies it loaded is deleted.
            Environment.CurrentDirectory = current;
            AppDomain.Unload(domain);
            Directory.Delete(folder, true);
        }
    }

    /// <summary>Reads the loaders in a second application domain, whose folder has no SketchUpAPI.dll.</summary>
    public class Probe : MarshalByRefObject
    {
        /// <summary>
        /// The type name and validity of both loaders, as one string.
        /// </summary>
        public string Loaders() => $"{API_Load.GetType().Name} {API_Load.IsValid()}, {API_Save.GetType().Name} {API_Save.IsValid()}";
    }
}
