/*
 * Loads a native SU library at run time and binds its exports to the delegate types declared in
 * the other part of this partial class. Two loaders share one lock: one probes a 64-bit library
 * and one a 32-bit library, so in any given process at most one of them can hold a module.
 * API_Load and API_Save pick whichever loader succeeded, preferring opposite loaders when both are
 * valid. Each loader also carries helpers that feed triangles and meshes into a geometry-input
 * object, build textures and materials, read native strings, and get or set model length units
 * through a formatter.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;

using VectorDraw.Geometry;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VectorDraw.Serialize;
using System.Resources;
using VectorDraw.Render;
using VectorDraw.Generics;
using RenderFormats;
using VectorDraw.Professional.vdCollections;
using VectorDraw.WinMessages;
using VectorDraw.Professional.vdObjects;

namespace vdxFcnv
{
    [SuppressUnmanagedCodeSecurity]
    internal static partial class SKUPAPI
    {
        /// <summary>
        /// Shared by both loaders, so module probing and loading never run in parallel.
        /// </summary>
        private static object lockThreadObj = new object();
        /// <summary>
        /// Both loaders are created when the class is first used; each constructor immediately
        /// tries to load its module and bind the exports.
        /// </summary>
        private static DllLoad API2 = new DllLoad_NewAPI2();
        private static DllLoad API = new DllLoad_OldAPI();

        /// <summary>
        /// Meters per unit, indexed by drawing insertion-unit code. For example, index 2 (feet)
        /// gives 0.3048, so 10 feet scale to 3.048 meters.
        /// </summary>
        internal static double[] InsUnitScale = new double[] 
            {
                1.0,                //INSUNITS_UNITLESS
                0.0254,             //INSUNITS_INCHES
                0.3048,             //INSUNITS_FEET
                1609.344,           //INSUNITS_MILES
                0.001,              //INSUNITS_MILLIMETERS
                0.01,               //INSUNITS_CENTIMETERS
                1.0,                //INSUNITS_METERS
                1000.0,             //INSUNITS_KILOMETERS
                2.54e-08,           //INSUNITS_MICROINCHES
                2.54e-05,           //INSUNITS_MILS
                0.9144,             //INSUNITS_YARDS
                1e-10,              //INSUNITS_ANGSTROMS
                1e-09,              //INSUNITS_NANOMETERS
                1e-06,              //INSUNITS_MICRONS
                0.1,                //INSUNITS_DECIMETERS
                10.0,               //INSUNITS_DECAMETERS
                100.0,              //INSUNITS_HECTOMETERS
                1e+09,              //INSUNITS_GIGAMETERS
                1.49597871e+11,     //INSUNITS_ASTRONOMICAL_UNITS
                9.46073e+15,        //INSUNITS_LIGHT_YEARS
                3.0856776e+16       //INSUNITS_PARSECS
            };

        /// <summary>
        /// Prefers the 64-bit loader for reading models and falls back to the 32-bit one. When
        /// neither is valid, the 32-bit loader is returned anyway, so callers should check IsValid.
        /// </summary>
        public static DllLoad API_Load
        {
            get
            {
                if (API2.IsValid()) return API2;

                return API;
            }
        }
        /// <summary>
        /// Prefers the 32-bit loader for saving, the reverse of API_Load; when neither is valid the
        /// 64-bit loader is returned.
        /// </summary>
        public static DllLoad API_Save
        {
            get
            {
                if (API.IsValid()) return API;

                return API2;
            }
        }
        /// <summary>
        /// Loader for the 64-bit library; it only ever loads a module when IntPtr.Size is 8.
        /// </summary>
        internal class DllLoad_NewAPI2 : DllLoad
        {
            /// <summary>
            /// Sentinel value 1 marks a load that was already attempted and failed; it can never be
            /// a real module handle.
            /// </summary>
            private IntPtr errormoduleptr = new IntPtr(1);
            /// <summary>
            /// Zero means no attempt yet. C# runs this initializer before the base DllLoad
            /// constructor calls GetSkpModule, so the override sees the right starting state.
            /// </summary>
            private IntPtr module=IntPtr.Zero;

            protected override IntPtr GetSkpModule()
            {
                lock (lockThreadObj)
                {
                    // A failed attempt is remembered, so later calls return zero at once instead
                    // of probing the disk again.
                    if (module == errormoduleptr) return IntPtr.Zero;
                    if (module != IntPtr.Zero) return module;
                    // The failure sentinel is stored before the attempt, so any path that does not
                    // reach a successful LoadLibrary leaves the loader marked as failed.
                    module = errormoduleptr;

                    if (IntPtr.Size == 8)
                    {
                        // Looks for the library by its plain name first and, if no file exists
                        // there, under the 64-bit subfolder.
                        string filename = VectorDraw.Serialize.Activator.FindFile("SketchUpAPI.dll");
                        if (!File.Exists(filename)) filename = VectorDraw.Serialize.Activator.FindFile("\\VDF_x64\\SketchUpAPI.dll");

                        if (File.Exists(filename))
                        {
                            // Only a nonzero handle replaces the sentinel; a zero result leaves
                            // module at the failure value.
                            module = Kernel32.LoadLibrary(filename, ".");
                            if (module != IntPtr.Zero) return module;
                        }
                    }

                    return IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// Loader for the 32-bit library; it only loads a module when IntPtr.Size is 4.
        /// </summary>
        internal class DllLoad_OldAPI : DllLoad
        {
            private IntPtr errormoduleptr = new IntPtr(1);
            private IntPtr module = IntPtr.Zero;

            protected override IntPtr GetSkpModule()
            {
                lock (lockThreadObj)
                {
                    // Same three-state scheme as the 64-bit loader: zero for untried, the sentinel
                    // for failed, anything else for a loaded module.
                    if (module == errormoduleptr) return IntPtr.Zero;
                    if (module != IntPtr.Zero) return module;
                    module = errormoduleptr;

                    if (IntPtr.Size == 4)
                    {
                        string filename = "slapi.dll";
                        string filepath = VectorDraw.Serialize.Activator.FindFile(filename);
                        // Falls back to the 32-bit subfolder when the file is not found by plain
                        // name.
                        if (!File.Exists(filepath)) filepath = VectorDraw.Serialize.Activator.FindFile("\\VDF_x86\\" + filename);

                        // Unlike the 64-bit loader, there is no File.Exists check before this
                        // call, so a missing file is left for LoadLibrary to report.
                        module = Kernel32.LoadLibrary(filepath, @"Microsoft.VC100.CRT");
                        if (module != IntPtr.Zero) return module;
                    }

                    return IntPtr.Zero;
                }
            }
        }


        /// <summary>
        /// Holds one delegate field per native export plus helper methods that call through them.
        /// The constructor binds the fields once, and none are rebound later.
        /// </summary>
        internal abstract class DllLoad
        {
            /// <summary>
            /// Every field below stays null until load_delegates binds it; after an early failure,
            /// the fields not yet reached remain null.
            /// </summary>
            public SUInitialize_delegate SUInitialize;
            public SUTerminate_delegate SUTerminate;
            public SUModelGetUnits_delegate SUModelGetUnits;
            public SUModelGetVersion_delegate SUModelGetVersion;
            public SUModelRelease_delegate SUModelRelease;
            public SUModelCreateFromFile_delegate SUModelCreateFromFile;
            public SUModelGetEntities_delegate SUModelGetEntities;
            public SUModelGetNumComponentDefinitions_delegate SUModelGetNumComponentDefinitions;
            public SUModelGetComponentDefinitions_delegate SUModelGetComponentDefinitions;
            public SUModelGetNumLayers_delegate SUModelGetNumLayers;
            public SUModelGetLayers_delegate SUModelGetLayers;
            public SUModelGetCamera_delegate SUModelGetCamera;
            public SUModelGetNumMaterials_delegate SUModelGetNumMaterials;
            public SUModelGetMaterials_delegate SUModelGetMaterials;
            public SUModelCreate_delegate SUModelCreate;
            public SUModelSaveToFileWithVersion_delegate SUModelSaveToFileWithVersion;
            public SUModelAddMaterials_delegate SUModelAddMaterials;
            public SUModelAddLayers_delegate SUModelAddLayers;
            public SUCameraGetOrientation_delegate SUCameraGetOrientation;
            public SUCameraGetPerspective_delegate SUCameraGetPerspective;
            public SUCameraGetOrthographicFrustumHeight_delegate SUCameraGetOrthographicFrustumHeight;
            public SUCameraGetPerspectiveFrustumFOV_delegate SUCameraGetPerspectiveFrustumFOV;
            public SUCameraSetOrientation_delegate SUCameraSetOrientation;
            public SUCameraSetOrthographicFrustumHeight_delegate SUCameraSetOrthographicFrustumHeight;
            public SUCameraSetPerspective_delegate SUCameraSetPerspective;
            public SUCameraSetPerspectiveFrustumFOV_delegate SUCameraSetPerspectiveFrustumFOV;
            public SUModelGetNumScenes_delegate SUModelGetNumScenes;
            public SUModelGetScenes_delegate SUModelGetScenes;
            public SUSceneGetCamera_delegate SUSceneGetCamera;
            public SUSceneGetName_delegate SUSceneGetName;
            public SUMaterialGetName_delegate SUMaterialGetName;
            public SUMaterialGetTexture_delegate SUMaterialGetTexture;
            public SUMaterialGetColor_delegate SUMaterialGetColor;
            public SUMaterialGetType_delegate SUMaterialGetType;
            public SUMaterialCreate_delegate SUMaterialCreate;
            public SUMaterialRelease_delegate SUMaterialRelease;
            public SUMaterialSetName_delegate SUMaterialSetName;
            public SUMaterialSetColor_delegate SUMaterialSetColor;
            public SUMaterialSetTexture_delegate SUMaterialSetTexture;
            public SUMaterialGetOpacity_delegate SUMaterialGetOpacity;
            public SUTextureGetImageDataSize_delegate SUTextureGetImageDataSize;
            public SUTextureGetImageData_delegate SUTextureGetImageData;
            public SUTextureGetDimensions_delegate SUTextureGetDimensions;
            public SUTextureCreateFromImageData_delegate SUTextureCreateFromImageData;
            public SULayerCreate_delegate SULayerCreate;
            public SULayerGetName_delegate SULayerGetName;
            public SULayerGetMaterial_delegate SULayerGetMaterial;
            public SULayerGetVisibility_delegate SULayerGetVisibility;
            public SULayerSetName_delegate SULayerSetName;
            public SULayerSetVisibility_delegate SULayerSetVisibility;
            public SUEntitiesGetNumInstances_delegate SUEntitiesGetNumInstances;
            public SUEntitiesGetNumFaces_delegate SUEntitiesGetNumFaces;
            public SUEntitiesGetFaces_delegate SUEntitiesGetFaces;
            public SUEntitiesGetInstances_delegate SUEntitiesGetInstances;
            public SUEntitiesGetCurves_delegate SUEntitiesGetCurves;
            public SUEntitiesGetNumCurves_delegate SUEntitiesGetNumCurves;
            public SUEntitiesGetNumEdges_delegate SUEntitiesGetNumEdges;
            public SUEntitiesGetEdges_delegate SUEntitiesGetEdges;
            public SUEntitiesGetNumGroups_delegate SUEntitiesGetNumGroups;
            public SUEntitiesGetGroups_delegate SUEntitiesGetGroups;
            public SUEntitiesAddCurves_delegate SUEntitiesAddCurves;
            public SUEntitiesFill_delegate SUEntitiesFill;
            public SUComponentInstanceGetDefinition_delegate SUComponentInstanceGetDefinition;
            public SUComponentDefinitionGetEntities_delegate SUComponentDefinitionGetEntities;
            public SUComponentDefinitionGetName_delegate SUComponentDefinitionGetName;
            public SUComponentInstanceGetTransform_delegate SUComponentInstanceGetTransform;
            public SUComponentInstanceToDrawingElement_delegate SUComponentInstanceToDrawingElement;
            public SUComponentDefinitionCreate_delegate SUComponentDefinitionCreate;
            public SUComponentDefinitionSetName_delegate SUComponentDefinitionSetName;
            public SUComponentDefinitionCreateInstance_delegate SUComponentDefinitionCreateInstance;
            public SUModelAddComponentDefinitions_delegate SUModelAddComponentDefinitions;
            public SUComponentInstanceSetTransform_delegate SUComponentInstanceSetTransform;
            public SUEntitiesAddInstance_delegate SUEntitiesAddInstance;
            public SUGroupGetEntities_delegate SUGroupGetEntities;
            public SUGroupGetTransform_delegate SUGroupGetTransform;
            public SUGroupToDrawingElement_delegate SUGroupToDrawingElement;
            public SUStringGetUTF16Length_delegate SUStringGetUTF16Length;
            public SUStringGetUTF16_delegate SUStringGetUTF16;
            public SUStringGetUTF8Length_delegate SUStringGetUTF8Length;
            public SUStringGetUTF8_delegate SUStringGetUTF8;
            public SUStringCreate_delegate SUStringCreate;
            public SUStringRelease_delegate SUStringRelease;
            public SULoopInputCreate_delegate SULoopInputCreate;
            public SULoopInputAddVertexIndex_delegate SULoopInputAddVertexIndex;
            public SULoopInputEdgeSetHidden_delegate SULoopInputEdgeSetHidden;
            public SULoopGetEdges_delegate SULoopGetEdges;
            public SUFaceGetOuterLoop_delegate SUFaceGetOuterLoop;
            public SUFaceGetNumInnerLoops_delegate SUFaceGetNumInnerLoops;
            public SUFaceGetInnerLoops_delegate SUFaceGetInnerLoops;
            public SUFaceGetFrontMaterial_delegate SUFaceGetFrontMaterial;
            public SUFaceGetBackMaterial_delegate SUFaceGetBackMaterial;
            public SUFaceToDrawingElement_delegate SUFaceToDrawingElement;
            public SUFaceGetNormal_delegate SUFaceGetNormal;
            public SUFaceGetUVHelper_delegate SUFaceGetUVHelper;
            public SUUVHelperGetFrontUVQ_delegate SUUVHelperGetFrontUVQ;
            public SUUVHelperGetBackUVQ_delegate SUUVHelperGetBackUVQ;
            public SUEntitiesGetNumImages_delegate SUEntitiesGetNumImages;
            public SUEntitiesGetImages_delegate SUEntitiesGetImages;
            public SUImageGetFileName_delegate SUImageGetFileName;
            public SUImageGetDimensions_delegate SUImageGetDimensions;
            public SUImageGetTransform_delegate SUImageGetTransform;
            public SUImageToDrawingElement_delegate SUImageToDrawingElement;
            public SUImageGetName_delegate SUImageGetName;
            public SUCurveGetEdges_delegate SUCurveGetEdges;
            public SUCurveCreateWithEdges_delegate SUCurveCreateWithEdges;
            public SUCurveGetNumEdges_delegate SUCurveGetNumEdges;
            public SUMeshHelperCreate_delegate SUMeshHelperCreate;
            public SUMeshHelperGetNumVertices_delegate SUMeshHelperGetNumVertices;
            public SUMeshHelperGetVertices_delegate SUMeshHelperGetVertices;
            public SUMeshHelperGetNumTriangles_delegate SUMeshHelperGetNumTriangles;
            public SUMeshHelperGetVertexIndices_delegate SUMeshHelperGetVertexIndices;
            public SUMeshHelperRelease_delegate SUMeshHelperRelease;
            public SUEdgeGetStartVertex_delegate SUEdgeGetStartVertex;
            public SUEdgeGetEndVertex_delegate SUEdgeGetEndVertex;
            public SUEdgeToDrawingElement_delegate SUEdgeToDrawingElement;
            public SUEdgeCreate_delegate SUEdgeCreate;
            public SUVertexGetPosition_delegate SUVertexGetPosition;
            public SUDrawingElementGetHidden_delegate SUDrawingElementGetHidden;
            public SUDrawingElementSetHidden_delegate SUDrawingElementSetHidden;
            public SUDrawingElementGetLayer_delegate SUDrawingElementGetLayer;
            public SUDrawingElementSetLayer_delegate SUDrawingElementSetLayer;
            public SUDrawingElementGetMaterial_delegate SUDrawingElementGetMaterial;
            public SUDrawingElementSetMaterial_delegate SUDrawingElementSetMaterial;
            public SUGeometryInputCreate_delegate SUGeometryInputCreate;
            public SUGeometryInputAddVertex_delegate SUGeometryInputAddVertex;
            public SUGeometryInputAddFace_delegate SUGeometryInputAddFace;
            public SUGeometryInputFaceSetFrontMaterial_delegate SUGeometryInputFaceSetFrontMaterial;
            public SUGeometryInputFaceSetBackMaterial_delegate SUGeometryInputFaceSetBackMaterial;
            public SUGeometryInputFaceSetLayer_delegate SUGeometryInputFaceSetLayer;
            public SUUVHelperRelease_delegate SUUVHelperRelease;
            public SUEntityGetNumAttributeDictionaries_delegate SUEntityGetNumAttributeDictionaries;
            public SUEntityGetAttributeDictionaries_delegate SUEntityGetAttributeDictionaries;
            public SUAttributeDictionaryGetName_delegate SUAttributeDictionaryGetName;
            public SUAttributeDictionaryGetNumKeys_delegate SUAttributeDictionaryGetNumKeys;
            public SUGeometryInputRelease_delegate SUGeometryInputRelease;
            public SULoopGetNumVertices_delegate SULoopGetNumVertices;
            public SULoopGetVertices_delegate SULoopGetVertices;
            /// <summary>
            /// The field names drop the "Rep" of their delegate type names and are bound to the
            /// exports SUImageGetDataSize, SUImageGetData and SUImageGetPixelDimensions.
            /// </summary>
            public SUImageRepGetDataSize_delegate SUImageGetDataSize;
            public SUImageRepGetData_delegate SUImageGetData;
            public SUImageRepGetPixelDimensions_delegate SUImageGetPixelDimensions;
            public SUModelGetLengthFormatter_delegate SUModelGetLengthFormatter;
            public SULengthFormatterCreate_delegate SULengthFormatterCreate;
            public SULengthFormatterRelease_delegate SULengthFormatterRelease;
            public SULengthFormatterSetFormat_delegate SULengthFormatterSetFormat;
            public SULengthFormatterGetFormat_delegate SULengthFormatterGetFormat;
            public SULengthFormatterSetUnits_delegate SULengthFormatterSetUnits;
            public SULengthFormatterGetUnits_delegate SULengthFormatterGetUnits;

            /// <summary>
            /// Stays zero unless load_delegates received a nonzero module.
            /// </summary>
            private IntPtr SkpModule = IntPtr.Zero;

            /// <summary>
            /// Calls the virtual GetSkpModule, which resolves to the subclass override because
            /// derived field initializers have already run by this point.
            /// </summary>
            public DllLoad()
            {
                load_delegates(GetSkpModule());
            }

            /// <summary>
            /// Reports only that a module handle was stored, not that every export was bound.
            /// </summary>
            public bool IsValid()
            {
                return SkpModule != IntPtr.Zero;
            }

            /// <summary>
            /// The base version returns zero, so a loader that does not override it never becomes
            /// valid.
            /// </summary>
            protected virtual IntPtr GetSkpModule()
            {
                return IntPtr.Zero;
            }

            /// <summary>
            /// Binds exports in a fixed order and returns false at the first one that comes back
            /// null. The return value is not read by the constructor.
            /// </summary>
            private bool load_delegates(IntPtr appmodule)
            {
                // A zero module, whether untried or failed, leaves SkpModule at zero, so IsValid
                // stays false.
                if (appmodule == IntPtr.Zero) return false;

                // Stored before any export is bound, so IsValid becomes true even if a later
                // binding fails.
                SkpModule = appmodule;

                // Each export is looked up by its exact native name and wrapped in a delegate of
                // the matching type; the export name string must match the library's symbol
                // exactly.
                SUInitialize = (SUInitialize_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUInitialize"), typeof(SUInitialize_delegate));
                if (SUInitialize == null) return false;
                SUTerminate = (SUTerminate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUTerminate"), typeof(SUTerminate_delegate));
                if (SUTerminate == null) return false;
                SUModelGetUnits = (SUModelGetUnits_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetUnits"), typeof(SUModelGetUnits_delegate));
                if (SUModelGetUnits == null) return false;
                SUModelGetVersion = (SUModelGetVersion_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetVersion"), typeof(SUModelGetVersion_delegate));
                if (SUModelGetVersion == null) return false;
                SUModelRelease = (SUModelRelease_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelRelease"), typeof(SUModelRelease_delegate));
                if (SUModelRelease == null) return false;
                SUModelCreateFromFile = (SUModelCreateFromFile_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelCreateFromFile"), typeof(SUModelCreateFromFile_delegate));
                if (SUModelCreateFromFile == null) return false;
                SUModelGetEntities = (SUModelGetEntities_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetEntities"), typeof(SUModelGetEntities_delegate));
                if (SUModelGetEntities == null) return false;
                SUModelGetNumComponentDefinitions = (SUModelGetNumComponentDefinitions_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetNumComponentDefinitions"), typeof(SUModelGetNumComponentDefinitions_delegate));
                if (SUModelGetNumComponentDefinitions == null) return false;
                SUModelGetComponentDefinitions = (SUModelGetComponentDefinitions_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetComponentDefinitions"), typeof(SUModelGetComponentDefinitions_delegate));
                if (SUModelGetComponentDefinitions == null) return false;
                SUModelGetNumLayers = (SUModelGetNumLayers_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetNumLayers"), typeof(SUModelGetNumLayers_delegate));
                if (SUModelGetNumLayers == null) return false;
                SUModelGetLayers = (SUModelGetLayers_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetLayers"), typeof(SUModelGetLayers_delegate));
                if (SUModelGetLayers == null) return false;
                SUModelGetCamera = (SUModelGetCamera_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetCamera"), typeof(SUModelGetCamera_delegate));
                if (SUModelGetCamera == null) return false;
                SUModelGetNumMaterials = (SUModelGetNumMaterials_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetNumMaterials"), typeof(SUModelGetNumMaterials_delegate));
                if (SUModelGetNumMaterials == null) return false;
                SUModelGetMaterials = (SUModelGetMaterials_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetMaterials"), typeof(SUModelGetMaterials_delegate));
                if (SUModelGetMaterials == null) return false;
                SUModelCreate = (SUModelCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelCreate"), typeof(SUModelCreate_delegate));
                if (SUModelCreate == null) return false;
                SUModelSaveToFileWithVersion = (SUModelSaveToFileWithVersion_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelSaveToFileWithVersion"), typeof(SUModelSaveToFileWithVersion_delegate));
                if (SUModelSaveToFileWithVersion == null) return false;
                SUModelAddMaterials = (SUModelAddMaterials_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelAddMaterials"), typeof(SUModelAddMaterials_delegate));
                if (SUModelAddMaterials == null) return false;
                SUModelAddLayers = (SUModelAddLayers_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelAddLayers"), typeof(SUModelAddLayers_delegate));
                if (SUModelAddLayers == null) return false;
                SUCameraGetOrientation = (SUCameraGetOrientation_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCameraGetOrientation"), typeof(SUCameraGetOrientation_delegate));
                if (SUCameraGetOrientation == null) return false;
                SUCameraGetPerspective = (SUCameraGetPerspective_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCameraGetPerspective"), typeof(SUCameraGetPerspective_delegate));
                if (SUCameraGetPerspective == null) return false;
                SUCameraGetOrthographicFrustumHeight = (SUCameraGetOrthographicFrustumHeight_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCameraGetOrthographicFrustumHeight"), typeof(SUCameraGetOrthographicFrustumHeight_delegate));
                if (SUCameraGetOrthographicFrustumHeight == null) return false;
                SUCameraGetPerspectiveFrustumFOV = (SUCameraGetPerspectiveFrustumFOV_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCameraGetPerspectiveFrustumFOV"), typeof(SUCameraGetPerspectiveFrustumFOV_delegate));
                if (SUCameraGetPerspectiveFrustumFOV == null) return false;
                SUCameraSetOrientation = (SUCameraSetOrientation_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCameraSetOrientation"), typeof(SUCameraSetOrientation_delegate));
                if (SUCameraSetOrientation == null) return false;
                SUCameraSetOrthographicFrustumHeight = (SUCameraSetOrthographicFrustumHeight_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCameraSetOrthographicFrustumHeight"), typeof(SUCameraSetOrthographicFrustumHeight_delegate));
                if (SUCameraSetOrthographicFrustumHeight == null) return false;
                SUCameraSetPerspective = (SUCameraSetPerspective_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCameraSetPerspective"), typeof(SUCameraSetPerspective_delegate));
                if (SUCameraSetPerspective == null) return false;
                SUCameraSetPerspectiveFrustumFOV = (SUCameraSetPerspectiveFrustumFOV_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCameraSetPerspectiveFrustumFOV"), typeof(SUCameraSetPerspectiveFrustumFOV_delegate));
                if (SUCameraSetPerspectiveFrustumFOV == null) return false;
                SUModelGetNumScenes = (SUModelGetNumScenes_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetNumScenes"), typeof(SUModelGetNumScenes_delegate));
                if (SUModelGetNumScenes == null) return false;
                SUModelGetScenes = (SUModelGetScenes_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetScenes"), typeof(SUModelGetScenes_delegate));
                if (SUModelGetScenes == null) return false;
                SUSceneGetCamera = (SUSceneGetCamera_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUSceneGetCamera"), typeof(SUSceneGetCamera_delegate));
                if (SUSceneGetCamera == null) return false;
                SUSceneGetName = (SUSceneGetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUSceneGetName"), typeof(SUSceneGetName_delegate));
                if (SUSceneGetName == null) return false;
                SUMaterialGetName = (SUMaterialGetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialGetName"), typeof(SUMaterialGetName_delegate));
                if (SUMaterialGetName == null) return false;
                SUMaterialGetTexture = (SUMaterialGetTexture_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialGetTexture"), typeof(SUMaterialGetTexture_delegate));
                if (SUMaterialGetTexture == null) return false;
                SUMaterialGetColor = (SUMaterialGetColor_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialGetColor"), typeof(SUMaterialGetColor_delegate));
                if (SUMaterialGetColor == null) return false;
                SUMaterialGetType = (SUMaterialGetType_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialGetType"), typeof(SUMaterialGetType_delegate));
                if (SUMaterialGetType == null) return false;
                SUMaterialCreate = (SUMaterialCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialCreate"), typeof(SUMaterialCreate_delegate));
                if (SUMaterialCreate == null) return false;
                SUMaterialRelease = (SUMaterialRelease_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialRelease"), typeof(SUMaterialRelease_delegate));
                if (SUMaterialRelease == null) return false;
                SUMaterialSetName = (SUMaterialSetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialSetName"), typeof(SUMaterialSetName_delegate));
                if (SUMaterialSetName == null) return false;
                SUMaterialSetColor = (SUMaterialSetColor_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialSetColor"), typeof(SUMaterialSetColor_delegate));
                if (SUMaterialSetColor == null) return false;
                SUMaterialSetTexture = (SUMaterialSetTexture_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialSetTexture"), typeof(SUMaterialSetTexture_delegate));
                if (SUMaterialSetTexture == null) return false;
                SUMaterialGetOpacity = (SUMaterialGetOpacity_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMaterialGetOpacity"), typeof(SUMaterialGetOpacity_delegate));
                if (SUMaterialGetOpacity == null) return false;
                SUTextureGetImageDataSize = (SUTextureGetImageDataSize_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUTextureGetImageDataSize"), typeof(SUTextureGetImageDataSize_delegate));
                if (SUTextureGetImageDataSize == null) return false;
                SUTextureGetImageData = (SUTextureGetImageData_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUTextureGetImageData"), typeof(SUTextureGetImageData_delegate));
                if (SUTextureGetImageData == null) return false;
                SUTextureGetDimensions = (SUTextureGetDimensions_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUTextureGetDimensions"), typeof(SUTextureGetDimensions_delegate));
                if (SUTextureGetDimensions == null) return false;
                SUTextureCreateFromImageData = (SUTextureCreateFromImageData_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUTextureCreateFromImageData"), typeof(SUTextureCreateFromImageData_delegate));
                if (SUTextureCreateFromImageData == null) return false;
                SULayerCreate = (SULayerCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULayerCreate"), typeof(SULayerCreate_delegate));
                if (SULayerCreate == null) return false;
                SULayerGetName = (SULayerGetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULayerGetName"), typeof(SULayerGetName_delegate));
                if (SULayerGetName == null) return false;
                SULayerGetMaterial = (SULayerGetMaterial_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULayerGetMaterial"), typeof(SULayerGetMaterial_delegate));
                if (SULayerGetMaterial == null) return false;
                SULayerGetVisibility = (SULayerGetVisibility_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULayerGetVisibility"), typeof(SULayerGetVisibility_delegate));
                if (SULayerGetVisibility == null) return false;
                SULayerSetName = (SULayerSetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULayerSetName"), typeof(SULayerSetName_delegate));
                if (SULayerSetName == null) return false;
                SULayerSetVisibility = (SULayerSetVisibility_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULayerSetVisibility"), typeof(SULayerSetVisibility_delegate));
                if (SULayerSetVisibility == null) return false;
                SUEntitiesGetNumInstances = (SUEntitiesGetNumInstances_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetNumInstances"), typeof(SUEntitiesGetNumInstances_delegate));
                if (SUEntitiesGetNumInstances == null) return false;
                SUEntitiesGetNumFaces = (SUEntitiesGetNumFaces_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetNumFaces"), typeof(SUEntitiesGetNumFaces_delegate));
                if (SUEntitiesGetNumFaces == null) return false;
                SUEntitiesGetFaces = (SUEntitiesGetFaces_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetFaces"), typeof(SUEntitiesGetFaces_delegate));
                if (SUEntitiesGetFaces == null) return false;
                SUEntitiesGetInstances = (SUEntitiesGetInstances_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetInstances"), typeof(SUEntitiesGetInstances_delegate));
                if (SUEntitiesGetInstances == null) return false;
                SUEntitiesGetCurves = (SUEntitiesGetCurves_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetCurves"), typeof(SUEntitiesGetCurves_delegate));
                if (SUEntitiesGetCurves == null) return false;
                SUEntitiesGetNumCurves = (SUEntitiesGetNumCurves_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetNumCurves"), typeof(SUEntitiesGetNumCurves_delegate));
                if (SUEntitiesGetNumCurves == null) return false;
                SUEntitiesGetNumEdges = (SUEntitiesGetNumEdges_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetNumEdges"), typeof(SUEntitiesGetNumEdges_delegate));
                if (SUEntitiesGetNumEdges == null) return false;
                SUEntitiesGetEdges = (SUEntitiesGetEdges_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetEdges"), typeof(SUEntitiesGetEdges_delegate));
                if (SUEntitiesGetEdges == null) return false;
                SUEntitiesGetNumGroups = (SUEntitiesGetNumGroups_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetNumGroups"), typeof(SUEntitiesGetNumGroups_delegate));
                if (SUEntitiesGetNumGroups == null) return false;
                SUEntitiesGetGroups = (SUEntitiesGetGroups_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetGroups"), typeof(SUEntitiesGetGroups_delegate));
                if (SUEntitiesGetGroups == null) return false;
                SUEntitiesAddCurves = (SUEntitiesAddCurves_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesAddCurves"), typeof(SUEntitiesAddCurves_delegate));
                if (SUEntitiesAddCurves == null) return false;
                SUEntitiesFill = (SUEntitiesFill_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesFill"), typeof(SUEntitiesFill_delegate));
                if (SUEntitiesFill == null) return false;
                SUComponentInstanceGetDefinition = (SUComponentInstanceGetDefinition_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentInstanceGetDefinition"), typeof(SUComponentInstanceGetDefinition_delegate));
                if (SUComponentInstanceGetDefinition == null) return false;
                SUComponentDefinitionGetEntities = (SUComponentDefinitionGetEntities_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentDefinitionGetEntities"), typeof(SUComponentDefinitionGetEntities_delegate));
                if (SUComponentDefinitionGetEntities == null) return false;
                SUComponentDefinitionGetName = (SUComponentDefinitionGetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentDefinitionGetName"), typeof(SUComponentDefinitionGetName_delegate));
                if (SUComponentDefinitionGetName == null) return false;
                SUComponentInstanceGetTransform = (SUComponentInstanceGetTransform_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentInstanceGetTransform"), typeof(SUComponentInstanceGetTransform_delegate));
                if (SUComponentInstanceGetTransform == null) return false;
                SUComponentInstanceToDrawingElement = (SUComponentInstanceToDrawingElement_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentInstanceToDrawingElement"), typeof(SUComponentInstanceToDrawingElement_delegate));
                if (SUComponentInstanceToDrawingElement == null) return false;
                SUComponentDefinitionCreate = (SUComponentDefinitionCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentDefinitionCreate"), typeof(SUComponentDefinitionCreate_delegate));
                if (SUComponentDefinitionCreate == null) return false;
                SUComponentDefinitionSetName = (SUComponentDefinitionSetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentDefinitionSetName"), typeof(SUComponentDefinitionSetName_delegate));
                if (SUComponentDefinitionSetName == null) return false;
                SUComponentDefinitionCreateInstance = (SUComponentDefinitionCreateInstance_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentDefinitionCreateInstance"), typeof(SUComponentDefinitionCreateInstance_delegate));
                if (SUComponentDefinitionCreateInstance == null) return false;
                SUModelAddComponentDefinitions = (SUModelAddComponentDefinitions_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelAddComponentDefinitions"), typeof(SUModelAddComponentDefinitions_delegate));
                if (SUModelAddComponentDefinitions == null) return false;
                SUComponentInstanceSetTransform = (SUComponentInstanceSetTransform_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUComponentInstanceSetTransform"), typeof(SUComponentInstanceSetTransform_delegate));
                if (SUComponentInstanceSetTransform == null) return false;
                SUEntitiesAddInstance = (SUEntitiesAddInstance_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesAddInstance"), typeof(SUEntitiesAddInstance_delegate));
                if (SUEntitiesAddInstance == null) return false;
                SUGroupGetEntities = (SUGroupGetEntities_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGroupGetEntities"), typeof(SUGroupGetEntities_delegate));
                if (SUGroupGetEntities == null) return false;
                SUGroupGetTransform = (SUGroupGetTransform_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGroupGetTransform"), typeof(SUGroupGetTransform_delegate));
                if (SUGroupGetTransform == null) return false;
                SUGroupToDrawingElement = (SUGroupToDrawingElement_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGroupToDrawingElement"), typeof(SUGroupToDrawingElement_delegate));
                if (SUGroupToDrawingElement == null) return false;
                SUStringGetUTF16Length = (SUStringGetUTF16Length_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUStringGetUTF16Length"), typeof(SUStringGetUTF16Length_delegate));
                if (SUStringGetUTF16Length == null) return false;
                SUStringGetUTF16 = (SUStringGetUTF16_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUStringGetUTF16"), typeof(SUStringGetUTF16_delegate));
                if (SUStringGetUTF16 == null) return false;
                SUStringGetUTF8Length = (SUStringGetUTF8Length_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUStringGetUTF8Length"), typeof(SUStringGetUTF8Length_delegate));
                if (SUStringGetUTF8Length == null) return false;
                SUStringGetUTF8 = (SUStringGetUTF8_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUStringGetUTF8"), typeof(SUStringGetUTF8_delegate));
                if (SUStringGetUTF8 == null) return false;
                SUStringCreate = (SUStringCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUStringCreate"), typeof(SUStringCreate_delegate));
                if (SUStringCreate == null) return false;
                SUStringRelease = (SUStringRelease_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUStringRelease"), typeof(SUStringRelease_delegate));
                if (SUStringRelease == null) return false;
                SULoopInputCreate = (SULoopInputCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULoopInputCreate"), typeof(SULoopInputCreate_delegate));
                if (SULoopInputCreate == null) return false;
                SULoopInputAddVertexIndex = (SULoopInputAddVertexIndex_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULoopInputAddVertexIndex"), typeof(SULoopInputAddVertexIndex_delegate));
                if (SULoopInputAddVertexIndex == null) return false;
                SULoopInputEdgeSetHidden = (SULoopInputEdgeSetHidden_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULoopInputEdgeSetHidden"), typeof(SULoopInputEdgeSetHidden_delegate));
                if (SULoopInputEdgeSetHidden == null) return false;
                SULoopGetEdges = (SULoopGetEdges_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULoopGetEdges"), typeof(SULoopGetEdges_delegate));
                if (SULoopGetEdges == null) return false;
                SUFaceGetOuterLoop = (SUFaceGetOuterLoop_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUFaceGetOuterLoop"), typeof(SUFaceGetOuterLoop_delegate));
                if (SUFaceGetOuterLoop == null) return false;
                SUFaceGetNumInnerLoops = (SUFaceGetNumInnerLoops_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUFaceGetNumInnerLoops"), typeof(SUFaceGetNumInnerLoops_delegate));
                if (SUFaceGetNumInnerLoops == null) return false;
                SUFaceGetInnerLoops = (SUFaceGetInnerLoops_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUFaceGetInnerLoops"), typeof(SUFaceGetInnerLoops_delegate));
                if (SUFaceGetInnerLoops == null) return false;
                SUFaceGetFrontMaterial = (SUFaceGetFrontMaterial_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUFaceGetFrontMaterial"), typeof(SUFaceGetFrontMaterial_delegate));
                if (SUFaceGetFrontMaterial == null) return false;
                SUFaceGetBackMaterial = (SUFaceGetBackMaterial_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUFaceGetBackMaterial"), typeof(SUFaceGetBackMaterial_delegate));
                if (SUFaceGetBackMaterial == null) return false;
                SUFaceToDrawingElement = (SUFaceToDrawingElement_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUFaceToDrawingElement"), typeof(SUFaceToDrawingElement_delegate));
                if (SUFaceToDrawingElement == null) return false;
                SUFaceGetNormal = (SUFaceGetNormal_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUFaceGetNormal"), typeof(SUFaceGetNormal_delegate));
                if (SUFaceGetNormal == null) return false;
                SUFaceGetUVHelper = (SUFaceGetUVHelper_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUFaceGetUVHelper"), typeof(SUFaceGetUVHelper_delegate));
                if (SUFaceGetUVHelper == null) return false;
                SUUVHelperGetFrontUVQ = (SUUVHelperGetFrontUVQ_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUUVHelperGetFrontUVQ"), typeof(SUUVHelperGetFrontUVQ_delegate));
                if (SUUVHelperGetFrontUVQ == null) return false;
                SUUVHelperGetBackUVQ = (SUUVHelperGetBackUVQ_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUUVHelperGetBackUVQ"), typeof(SUUVHelperGetBackUVQ_delegate));
                if (SUUVHelperGetBackUVQ == null) return false;
                SUEntitiesGetNumImages = (SUEntitiesGetNumImages_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetNumImages"), typeof(SUEntitiesGetNumImages_delegate));
                if (SUEntitiesGetNumImages == null) return false;
                SUEntitiesGetImages = (SUEntitiesGetImages_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntitiesGetImages"), typeof(SUEntitiesGetImages_delegate));
                if (SUEntitiesGetImages == null) return false;
                SUImageGetFileName = (SUImageGetFileName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUImageGetFileName"), typeof(SUImageGetFileName_delegate));
                if (SUImageGetFileName == null) return false;
                SUImageGetDimensions = (SUImageGetDimensions_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUImageGetDimensions"), typeof(SUImageGetDimensions_delegate));
                if (SUImageGetDimensions == null) return false;
                SUImageGetTransform = (SUImageGetTransform_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUImageGetTransform"), typeof(SUImageGetTransform_delegate));
                if (SUImageGetTransform == null) return false;
                SUImageToDrawingElement = (SUImageToDrawingElement_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUImageToDrawingElement"), typeof(SUImageToDrawingElement_delegate));
                if (SUImageToDrawingElement == null) return false;
                SUImageGetName = (SUImageGetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUImageGetName"), typeof(SUImageGetName_delegate));
                if (SUImageGetName == null) return false;
                SUCurveGetEdges = (SUCurveGetEdges_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCurveGetEdges"), typeof(SUCurveGetEdges_delegate));
                if (SUCurveGetEdges == null) return false;
                SUCurveCreateWithEdges = (SUCurveCreateWithEdges_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCurveCreateWithEdges"), typeof(SUCurveCreateWithEdges_delegate));
                if (SUCurveCreateWithEdges == null) return false;
                SUCurveGetNumEdges = (SUCurveGetNumEdges_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUCurveGetNumEdges"), typeof(SUCurveGetNumEdges_delegate));
                if (SUCurveGetNumEdges == null) return false;
                SUMeshHelperCreate = (SUMeshHelperCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMeshHelperCreate"), typeof(SUMeshHelperCreate_delegate));
                if (SUMeshHelperCreate == null) return false;
                SUMeshHelperGetNumVertices = (SUMeshHelperGetNumVertices_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMeshHelperGetNumVertices"), typeof(SUMeshHelperGetNumVertices_delegate));
                if (SUMeshHelperGetNumVertices == null) return false;
                SUMeshHelperGetVertices = (SUMeshHelperGetVertices_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMeshHelperGetVertices"), typeof(SUMeshHelperGetVertices_delegate));
                if (SUMeshHelperGetVertices == null) return false;
                SUMeshHelperGetNumTriangles = (SUMeshHelperGetNumTriangles_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMeshHelperGetNumTriangles"), typeof(SUMeshHelperGetNumTriangles_delegate));
                if (SUMeshHelperGetNumTriangles == null) return false;
                SUMeshHelperGetVertexIndices = (SUMeshHelperGetVertexIndices_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMeshHelperGetVertexIndices"), typeof(SUMeshHelperGetVertexIndices_delegate));
                if (SUMeshHelperGetVertexIndices == null) return false;
                SUMeshHelperRelease = (SUMeshHelperRelease_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUMeshHelperRelease"), typeof(SUMeshHelperRelease_delegate));
                if (SUMeshHelperRelease == null) return false;
                SUEdgeGetStartVertex = (SUEdgeGetStartVertex_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEdgeGetStartVertex"), typeof(SUEdgeGetStartVertex_delegate));
                if (SUEdgeGetStartVertex == null) return false;
                SUEdgeGetEndVertex = (SUEdgeGetEndVertex_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEdgeGetEndVertex"), typeof(SUEdgeGetEndVertex_delegate));
                if (SUEdgeGetEndVertex == null) return false;
                SUEdgeToDrawingElement = (SUEdgeToDrawingElement_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEdgeToDrawingElement"), typeof(SUEdgeToDrawingElement_delegate));
                if (SUEdgeToDrawingElement == null) return false;
                SUEdgeCreate = (SUEdgeCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEdgeCreate"), typeof(SUEdgeCreate_delegate));
                if (SUEdgeCreate == null) return false;
                SUVertexGetPosition = (SUVertexGetPosition_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUVertexGetPosition"), typeof(SUVertexGetPosition_delegate));
                if (SUVertexGetPosition == null) return false;
                SUDrawingElementGetHidden = (SUDrawingElementGetHidden_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUDrawingElementGetHidden"), typeof(SUDrawingElementGetHidden_delegate));
                if (SUDrawingElementGetHidden == null) return false;
                SUDrawingElementSetHidden = (SUDrawingElementSetHidden_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUDrawingElementSetHidden"), typeof(SUDrawingElementSetHidden_delegate));
                if (SUDrawingElementSetHidden == null) return false;
                SUDrawingElementGetLayer = (SUDrawingElementGetLayer_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUDrawingElementGetLayer"), typeof(SUDrawingElementGetLayer_delegate));
                if (SUDrawingElementGetLayer == null) return false;
                SUDrawingElementSetLayer = (SUDrawingElementSetLayer_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUDrawingElementSetLayer"), typeof(SUDrawingElementSetLayer_delegate));
                if (SUDrawingElementSetLayer == null) return false;
                SUDrawingElementGetMaterial = (SUDrawingElementGetMaterial_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUDrawingElementGetMaterial"), typeof(SUDrawingElementGetMaterial_delegate));
                if (SUDrawingElementGetMaterial == null) return false;
                SUDrawingElementSetMaterial = (SUDrawingElementSetMaterial_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUDrawingElementSetMaterial"), typeof(SUDrawingElementSetMaterial_delegate));
                if (SUDrawingElementSetMaterial == null) return false;
                SUGeometryInputCreate = (SUGeometryInputCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGeometryInputCreate"), typeof(SUGeometryInputCreate_delegate));
                if (SUGeometryInputCreate == null) return false;
                SUGeometryInputAddVertex = (SUGeometryInputAddVertex_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGeometryInputAddVertex"), typeof(SUGeometryInputAddVertex_delegate));
                if (SUGeometryInputAddVertex == null) return false;
                SUGeometryInputAddFace = (SUGeometryInputAddFace_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGeometryInputAddFace"), typeof(SUGeometryInputAddFace_delegate));
                if (SUGeometryInputAddFace == null) return false;
                SUGeometryInputFaceSetFrontMaterial = (SUGeometryInputFaceSetFrontMaterial_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGeometryInputFaceSetFrontMaterial"), typeof(SUGeometryInputFaceSetFrontMaterial_delegate));
                if (SUGeometryInputFaceSetFrontMaterial == null) return false;
                SUGeometryInputFaceSetBackMaterial = (SUGeometryInputFaceSetBackMaterial_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGeometryInputFaceSetBackMaterial"), typeof(SUGeometryInputFaceSetBackMaterial_delegate));
                if (SUGeometryInputFaceSetBackMaterial == null) return false;
                SUGeometryInputFaceSetLayer = (SUGeometryInputFaceSetLayer_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGeometryInputFaceSetLayer"), typeof(SUGeometryInputFaceSetLayer_delegate));
                if (SUGeometryInputFaceSetLayer == null) return false;
                SUUVHelperRelease = (SUUVHelperRelease_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUUVHelperRelease"), typeof(SUUVHelperRelease_delegate));
                if (SUUVHelperRelease == null) return false;
                SUEntityGetNumAttributeDictionaries = (SUEntityGetNumAttributeDictionaries_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntityGetNumAttributeDictionaries"), typeof(SUEntityGetNumAttributeDictionaries_delegate));
                if (SUEntityGetNumAttributeDictionaries == null) return false;
                SUEntityGetAttributeDictionaries = (SUEntityGetAttributeDictionaries_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUEntityGetAttributeDictionaries"), typeof(SUEntityGetAttributeDictionaries_delegate));
                if (SUEntityGetAttributeDictionaries == null) return false;
                SUAttributeDictionaryGetName = (SUAttributeDictionaryGetName_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUAttributeDictionaryGetName"), typeof(SUAttributeDictionaryGetName_delegate));
                if (SUAttributeDictionaryGetName == null) return false;
                SUAttributeDictionaryGetNumKeys = (SUAttributeDictionaryGetNumKeys_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUAttributeDictionaryGetNumKeys"), typeof(SUAttributeDictionaryGetNumKeys_delegate));
                if (SUAttributeDictionaryGetNumKeys == null) return false;
                SUGeometryInputRelease = (SUGeometryInputRelease_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUGeometryInputRelease"), typeof(SUGeometryInputRelease_delegate));
                if (SUGeometryInputRelease == null) return false;
                SULoopGetNumVertices = (SULoopGetNumVertices_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULoopGetNumVertices"), typeof(SULoopGetNumVertices_delegate));
                if (SULoopGetNumVertices == null) return false;
                SULoopGetVertices = (SULoopGetVertices_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULoopGetVertices"), typeof(SULoopGetVertices_delegate));
                if (SULoopGetVertices == null) return false;
                // The three image-data exports are bound inside a try whose catch is empty, so an
                // exception leaves them null while loading continues with the formatter exports.
                try
                {
                    SUImageGetDataSize = (SUImageRepGetDataSize_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUImageGetDataSize"), typeof(SUImageRepGetDataSize_delegate));
                    if (SUImageGetDataSize == null) return false;
                    SUImageGetData = (SUImageRepGetData_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUImageGetData"), typeof(SUImageRepGetData_delegate));
                    if (SUImageGetData == null) return false;
                    SUImageGetPixelDimensions = (SUImageRepGetPixelDimensions_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUImageGetPixelDimensions"), typeof(SUImageRepGetPixelDimensions_delegate));
                    if (SUImageGetPixelDimensions == null) return false;
                }
                catch { }
                // For each length-formatter export, an exception while binding substitutes a local
                // stub that returns SU_ERROR_GENERIC. Unit queries then fail with an error code
                // instead of stopping the whole load.
                try
                {
                    SUModelGetLengthFormatter = (SUModelGetLengthFormatter_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SUModelGetLengthFormatter"), typeof(SUModelGetLengthFormatter_delegate));
                }
                catch
                {
                    SUModelGetLengthFormatter = (SUModelGetLengthFormatter_NULL);
                }
                // Reached after either a successful bind or a stub assignment, so it fails only if
                // the bind returned null without throwing.
                if (SUModelGetLengthFormatter == null) return false;
                try
                {
                    SULengthFormatterCreate = (SULengthFormatterCreate_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULengthFormatterCreate"), typeof(SULengthFormatterCreate_delegate));
                }
                catch
                {
                    SULengthFormatterCreate = (SULengthFormatterCreate_NULL);
                }
                if (SULengthFormatterCreate == null) return false;
                try
                {
                    SULengthFormatterRelease = (SULengthFormatterRelease_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULengthFormatterRelease"), typeof(SULengthFormatterRelease_delegate));
                }
                catch
                {
                    SULengthFormatterRelease = (SULengthFormatterRelease_NULL);
                }
                if (SULengthFormatterRelease == null) return false;
                try
                {
                    SULengthFormatterSetFormat = (SULengthFormatterSetFormat_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULengthFormatterSetFormat"), typeof(SULengthFormatterSetFormat_delegate));
                }
                catch
                {
                    SULengthFormatterSetFormat = (SULengthFormatterSetFormat_NULL);
                }
                if (SULengthFormatterSetFormat == null) return false;
                try
                {
                    SULengthFormatterGetFormat = (SULengthFormatterGetFormat_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULengthFormatterGetFormat"), typeof(SULengthFormatterGetFormat_delegate));
                }
                catch
                {
                    SULengthFormatterGetFormat = (SULengthFormatterGetFormat_NULL);
                }
                if (SULengthFormatterGetFormat == null) return false;
                try
                {
                    SULengthFormatterSetUnits = (SULengthFormatterSetUnits_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULengthFormatterSetUnits"), typeof(SULengthFormatterSetUnits_delegate));
                }
                catch
                {
                    SULengthFormatterSetUnits = (SULengthFormatterSetUnits_NULL);
                }
                if (SULengthFormatterSetUnits == null) return false;
                try
                {
                    SULengthFormatterGetUnits = (SULengthFormatterGetUnits_delegate)Marshal.GetDelegateForFunctionPointer(Kernel32.GetProcAddress(appmodule, "SULengthFormatterGetUnits"), typeof(SULengthFormatterGetUnits_delegate));
                }
                catch
                {
                    SULengthFormatterGetUnits = (SULengthFormatterGetUnits_NULL);
                }
                if (SULengthFormatterGetUnits == null) return false;

                // True only when every required export and each formatter entry, real or stub, is
                // non-null.
                return true;
            }


            #region delegate methods

            /// <summary>
            /// Returns null when the native call fails, so callers must check before using the
            /// vector.
            /// </summary>
            public Vector getFaceNormal(IntPtr face)
            {
                SUVector normal = new SUVector();
                if (SUFaceGetNormal(face, ref normal) != SUResult.SU_ERROR_NONE)
                    return null;

                return new Vector(normal.x, normal.y, normal.z);
            }

            /// <summary>
            /// BackFrontTest equal to 1 selects the front side; any other value selects the back.
            /// </summary>
            public gPoint SUUVHelperGetFrontBackUV(int BackFrontTest, IntPtr uvhelper, gPoint orgn)
            {
                SUPointskp point = new SUPointskp(orgn.x, orgn.y, orgn.z);
                SUUVQ uvq = new SUUVQ();
                SUResult res = SUResult.SU_ERROR_NONE;
                if (BackFrontTest == 1)
                {
                    res = SUUVHelperGetFrontUVQ(uvhelper, ref point, ref uvq);
                }
                else
                {
                    res = SUUVHelperGetBackUVQ(uvhelper, ref point, ref uvq);
                }

                if (res != SUResult.SU_ERROR_NONE)
                    return null;

                // Q is kept as the z component rather than divided out. For example, UVQ (2, 4, 2)
                // comes back as (2, 4, 2), not (1, 2).
                return new gPoint(uvq.U, uvq.V, uvq.Q);
            }

            /// <summary>
            /// Converts the point to the input record before appending it; vertex indices follow
            /// the order of these calls.
            /// </summary>
            public SUResult SUGeometryInputAddVertexRef(IntPtr geom_input, gPoint pt)
            {
                SUPointskp point = new SUPointskp(pt);
                return SUGeometryInputAddVertex(geom_input, ref point);
            }

            /// <summary>
            /// Skips the release for a zero handle; after a release, the variable holds whatever
            /// the native call wrote back through ref.
            /// </summary>
            public void ReleaseGlobalGeometryFace(ref IntPtr geom_input)
            {
                if (geom_input != IntPtr.Zero)
                    SUGeometryInputRelease(ref geom_input);
            }

            /// <summary>
            /// The status of the create call is not checked, so callers get whatever handle the
            /// native side wrote, or zero if it wrote nothing.
            /// </summary>
            public IntPtr CreateGlobalGeometryFace()
            {
                IntPtr geom_in = IntPtr.Zero;
                SUGeometryInputCreate(ref geom_in);
                return geom_in;
            }

            /// <summary>
            /// Adds one triangle to the shared geometry input. The indices are local to the current
            /// mesh and are offset by global_vertex_count, the number of vertices earlier meshes
            /// already added to the same input.
            /// </summary>
            public void CreateFace(RenderFormats.PrimitiveRender3d.TRIANGLE triangle, int index1, int index2, int index3, IntPtr entities, IntPtr material, IntPtr geom_input, ref int global_vertex_count)
            {
                // A triangle with two equal corner indices is degenerate and is skipped without
                // adding a loop or face.
                if (index1 == index2 || index1 == index3 || index2 == index3)
                    return;

                IntPtr loop_input = IntPtr.Zero;
                SULoopInputCreate(ref loop_input);

                // With global_vertex_count 4 and local index 1, the loop refers to vertex 5 of the
                // geometry input.
                SULoopInputAddVertexIndex(loop_input, (IntPtr)(global_vertex_count + index1));
                SULoopInputAddVertexIndex(loop_input, (IntPtr)(global_vertex_count + index2));
                SULoopInputAddVertexIndex(loop_input, (IntPtr)(global_vertex_count + index3));

                //visibility of edge: 0-based numbering; 0=index1-index2, 1=index2-index3, 2=index3-index1
                SULoopInputEdgeSetHidden(loop_input, (IntPtr)0, (triangle.visibility & 1) != 0);
                // For example, visibility 5 (bits 1 and 4) hides edges 0 and 2 and leaves edge 1
                // visible.
                SULoopInputEdgeSetHidden(loop_input, (IntPtr)1, (triangle.visibility & 2) != 0);
                SULoopInputEdgeSetHidden(loop_input, (IntPtr)2, (triangle.visibility & 4) != 0);

                // Receives the index of the newly added face, which addresses that face in the two
                // material calls below.
                IntPtr added_face_index = (IntPtr)0;
                SUGeometryInputAddFace(geom_input, ref loop_input, ref added_face_index);

                // A default record has num_uv_coords 0, so an untextured triangle gets only the
                // material.
                SUMaterialInput matinput = new SUMaterialInput();
                matinput.material = material;

                // Only tp1 is tested; when it is set, tp2 and tp3 are read as well, so all three
                // texture points must be present together.
                if (triangle.tp1 != null)
                {
                    // The UV vertex indices use the same global offset as the loop, so coordinates
                    // attach to the vertices just referenced.
                    matinput.num_uv_coords = (IntPtr)3;
                    matinput.vertex_indice_1 = (IntPtr)(global_vertex_count + index1);
                    matinput.vertex_indice_2 = (IntPtr)(global_vertex_count + index2);
                    matinput.vertex_indice_3 = (IntPtr)(global_vertex_count + index3);
                    matinput.uv_coords_1_x = triangle.tp1.x;
                    matinput.uv_coords_1_y = triangle.tp1.y;
                    matinput.uv_coords_2_x = triangle.tp2.x;
                    matinput.uv_coords_2_y = triangle.tp2.y;
                    matinput.uv_coords_3_x = triangle.tp3.x;
                    matinput.uv_coords_3_y = triangle.tp3.y;
                }

                // The same record, with the same material and UVs, is applied to both sides of the
                // face.
                SUGeometryInputFaceSetFrontMaterial(geom_input, added_face_index, ref matinput);
                SUGeometryInputFaceSetBackMaterial(geom_input, added_face_index, ref matinput);
            }

            /// <summary>
            /// Appends every mesh vertex to the shared geometry input, then splits each four-index
            /// face into up to two triangles that refer to those vertices by local index.
            /// </summary>
            public void CreateMesh(RenderFormats.PrimitiveRender3d.MESH mesh, IntPtr entities, IntPtr material, IntPtr geom_input, ref int global_vertex_count)
            {
                // Vertices are transformed to view space when object2view is set; otherwise they
                // are added as stored.
                foreach (gPoint pt in mesh.VertexList)
                {
                    gPoint newpoint = mesh.object2view != null ? mesh.object2view.Transform(pt) : pt;
                    SUGeometryInputAddVertexRef(geom_input, newpoint);
                }

                // FaceList holds five entries per face. The first four are one-based vertex
                // indices, with a negative sign marking an edge flag, and the fifth is not read
                // here.
                for (int i = 0; i < mesh.FaceList.Count; i += 5)
                {
                    // Bit k of flags records that index k was negative. For example, the face [1,
                    // -2, 3, 4, x] gives flags 2.
                    int flags = 0;
                    if (mesh.FaceList[i] < 0) flags++;
                    if (mesh.FaceList[i + 1] < 0) flags += 2;
                    if (mesh.FaceList[i + 2] < 0) flags += 4;
                    if (mesh.FaceList[i + 3] < 0) flags += 8;

                    // Face number, used to pick the normal; for example, i = 10 gives j = 2.
                    int j = i / 5;
                    // Strips the sign and converts to zero-based indices, so entries 1, -2, 3, 4
                    // become 0, 1, 2, 3.
                    int p1 = Math.Abs(mesh.FaceList[i]) - 1;
                    int p2 = Math.Abs(mesh.FaceList[i + 1]) - 1;
                    int p3 = Math.Abs(mesh.FaceList[i + 2]) - 1;
                    int p4 = Math.Abs(mesh.FaceList[i + 3]) - 1;

                    gPoint pt1 = mesh.VertexList[p1];
                    gPoint pt2 = mesh.VertexList[p2];
                    gPoint pt3 = mesh.VertexList[p3];
                    gPoint pt4 = mesh.VertexList[p4];

                    Vector normal = new Vector(mesh.FaceNormals[j]);
                    // The first triangle uses corners 1, 2 and 3 and is built only when they are
                    // three distinct vertices.
                    if (p1 != p2 && p1 != p3 && p2 != p3)
                    {
                        // Edge bits for the first triangle: bit 1 (p1-p2) and bit 2 (p2-p3) come
                        // from the face flags, and bit 4 marks the p3-p1 diagonal shared with the
                        // second triangle. For flags 2 this gives 0 | 2 | 4 = 6.
                        PrimitiveRender3d.TRIANGLE tr1 = new PrimitiveRender3d.TRIANGLE(pt1, pt2, pt3, normal, mesh.object2view, mesh.materialMatrix, null, null, null, null, 0, !mesh.penstyle.IsImageRepeated, (flags & 1) | (flags & 2) | 4);
                        CreateFace(tr1, p1, p2, p3, entities, material, geom_input, ref global_vertex_count);
                    }

                    // The second triangle uses corners 1, 3 and 4; a face whose fourth index
                    // repeats the third is a triangle, and this half is skipped.
                    if (p1 != p3 && p1 != p4 && p3 != p4)
                    {
                        // Here + binds before |, so the value is 1 | (a + b); a and b are 2 and 4
                        // and never overlap, so the sum equals an OR. Bit 1 marks the p1-p3
                        // diagonal, bit 2 comes from flag 4 (edge p3-p4), and bit 4 comes from
                        // flag 8 (edge p4-p1).
                        PrimitiveRender3d.TRIANGLE tr2 = new PrimitiveRender3d.TRIANGLE(pt1, pt3, pt4, normal, mesh.object2view, mesh.materialMatrix, null, null, null, null, 0, !mesh.penstyle.IsImageRepeated, 1 | ((flags & 4) == 4 ? 2 : 0) + ((flags & 8) == 8 ? 4 : 0));
                        CreateFace(tr2, p1, p3, p4, entities, material, geom_input, ref global_vertex_count);
                    }
                }

                // Advances the offset by this mesh's vertex count after all its faces are added.
                // For example, after a 4-vertex mesh the next mesh's vertex 0 becomes global index
                // 4.
                global_vertex_count += mesh.VertexList.Count;
            }

            /// <summary>
            /// Thin entry point that only forwards to CreateMesh with the same arguments.
            /// </summary>
            public void CreateFaces(RenderFormats.PrimitiveRender3d.MESH mesh, IntPtr entities, IntPtr material, IntPtr geom_input, ref int global_vertex_count)
            {
                CreateMesh(mesh, entities, material, geom_input, ref global_vertex_count);
            }


            /// <summary>
            /// Builds a native texture from a bound bitmap. It returns zero for a null binding, an
            /// invalid or missing image, a non-bitmap image, or a failed native call.
            /// </summary>
            public IntPtr CreateTexture(ImageBind image)
            {
                if (image == null)
                    return IntPtr.Zero;

                if (image.Image == null || !image.IsValid())
                    return IntPtr.Zero;

                Image img = image.Image as Image;
                if (img == null)
                    return IntPtr.Zero;

                IntPtr texture = IntPtr.Zero;

                Bitmap nbitmap = img as Bitmap;
                if (nbitmap == null)
                    return IntPtr.Zero;

                // Locking with Format32bppArgb converts the pixels to four bytes each, in the
                // layout that the 32 bits-per-pixel argument below describes.
                BitmapData bd = nbitmap.LockBits(new Rectangle(0, 0, nbitmap.Width, nbitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                // At 32 bits per pixel the stride in bytes divided by 4 gives the row width in
                // pixels; for example, a stride of 400 gives 100.
                SUResult res = SUTextureCreateFromImageData(ref texture, (IntPtr)(bd.Stride / 4),
                                                    (IntPtr)bd.Height, (IntPtr)32, bd.Scan0);

                // Unlocked before the result is checked, so the bitmap is released on both the
                // success and the failure path.
                nbitmap.UnlockBits(bd);

                if (res != SUResult.SU_ERROR_NONE)
                    return IntPtr.Zero;

                return texture;
            }

            /// <summary>
            /// Creates a named, colored material, optionally textured; a zero texture handle means
            /// color only.
            /// </summary>
            public IntPtr CreateMaterial(RenderFormats.PrimitiveRender3d.PENSTYLE penstyle, IntPtr texture)
            {
                IntPtr material = IntPtr.Zero;
                if (SUMaterialCreate(ref material) != SUResult.SU_ERROR_NONE)
                    return IntPtr.Zero;

                // Names take the form Material_ followed by the pen style Id, so two pen styles
                // with the same Id produce the same material name.
                string matname = string.Format("Material_{0}", penstyle.Id.ToString());
                // The library reads the name up to a NUL: the bytes must carry one.
                if (SUMaterialSetName(material, Encoding.UTF8.GetBytes(matname + "\0")) != SUResult.SU_ERROR_NONE)
                {
                    // On any failure the material is released, and the handle variable, as the
                    // release call leaves it, is returned.
                    SUMaterialRelease(ref material);
                    return material;
                }

                SUColor skpcol = new SUColor();
                skpcol.red = penstyle.color.R;
                skpcol.green = penstyle.color.G;
                skpcol.blue = penstyle.color.B;
                // Alpha comes from the pen style's own alpha rather than from the color's alpha
                // channel.
                skpcol.alpha = penstyle.alpha;
                if (SUMaterialSetColor(material, ref skpcol) != SUResult.SU_ERROR_NONE)
                {
                    SUMaterialRelease(ref material);
                    return material;
                }

                // A texture is attached only when one was created; otherwise the material is
                // returned with color alone.
                if (texture != IntPtr.Zero)
                {
                    if (SUMaterialSetTexture(material, texture) != SUResult.SU_ERROR_NONE)
                    {
                        SUMaterialRelease(ref material);
                        return material;
                    }
                }

                return material;
            }

            /// <summary>
            /// Returns "" if either native call fails. The length query sizes the buffer, with one
            /// byte more for the terminator that the copy writes; the same variable then receives
            /// the number of bytes copied.
            /// </summary>
            public string GetSUString(IntPtr SUstring)
            {
                IntPtr length = IntPtr.Zero;
                if (SUStringGetUTF8Length(SUstring, ref length) != SUResult.SU_ERROR_NONE)
                    return "";

                byte[] bytes = new byte[length.ToInt32() + 1];
                if (SUStringGetUTF8(SUstring, (IntPtr)bytes.Length, bytes, ref length) != SUResult.SU_ERROR_NONE)
                    return "";

                // Decodes all bytes but the terminator slot, which is exactly the length from the
                // first query. For example, a reported length of 5 allocates 6 bytes and decodes
                // 5.
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length - 1);
            }

            /// <summary>
            /// Walks an entity's attribute dictionaries, reading each one's name and key count.
            /// </summary>
            public void EnumEntityDictionaries(IntPtr entity)
            {
                IntPtr numdict = IntPtr.Zero;
                SUResult result = SUEntityGetNumAttributeDictionaries(entity, ref numdict);

                // Returns early when the count is zero, including when the count query leaves it
                // unchanged at zero.
                if (numdict.ToInt32() == 0)
                    return;

                IntPtr[] dictionaries = new IntPtr[numdict.ToInt32()];
                // numdict serves both as the array capacity and as the output count, so the loop
                // below uses the number actually written back.
                result = SUEntityGetAttributeDictionaries(entity, numdict, dictionaries, ref numdict);


                // Null handles in the array are skipped.
                for (int i = 0; i < numdict.ToInt32(); i++)
                {
                    if (dictionaries[i] == IntPtr.Zero)
                        continue;

                    // A native string object must exist before the name call writes into it, and
                    // it is released once the name has been copied to managed memory.
                    IntPtr dictionary_name = IntPtr.Zero;
                    SUStringCreate(ref dictionary_name);
                    result = SUAttributeDictionaryGetName(dictionaries[i], ref dictionary_name);
                    string dictname = GetSUString(dictionary_name);
                    SUStringRelease(ref dictionary_name);

                    IntPtr keys = IntPtr.Zero;
                    result = SUAttributeDictionaryGetNumKeys(dictionaries[i], ref keys);
                }
            }


            #endregion

            #region NULL FUNCTIONS

            private SUResult SUModelGetLengthFormatter_NULL(IntPtr model, ref IntPtr formatter)
            {
                // Clears the handle so a later release call receives zero.
                formatter = IntPtr.Zero;
                return SUResult.SU_ERROR_GENERIC;
            }

            private SUResult SULengthFormatterCreate_NULL(ref IntPtr formatter)
            {
                return SUResult.SU_ERROR_GENERIC;
            }

            private SUResult SULengthFormatterRelease_NULL(ref IntPtr formatter)
            {
                return SUResult.SU_ERROR_GENERIC;
            }

            private SUResult SULengthFormatterSetFormat_NULL(IntPtr formatter, SULengthFormatType format)
            {
                return SUResult.SU_ERROR_GENERIC;
            }

            /// <summary>
            /// Writes a defined format value even though it reports failure, so callers that ignore
            /// the result still read a valid enum value.
            /// </summary>
            private SUResult SULengthFormatterGetFormat_NULL(IntPtr formatter, ref SULengthFormatType format)
            {
                format = SULengthFormatType.SU_LFORMAT_ARCHITECTURAL;
                return SUResult.SU_ERROR_GENERIC;
            }

            private SUResult SULengthFormatterSetUnits_NULL(IntPtr formatter, SULengthUnitType units)
            {
                return SUResult.SU_ERROR_GENERIC;
            }

            /// <summary>
            /// Reports inches along with the failure, matching the preset in GetModelUnits.
            /// </summary>
            private SUResult SULengthFormatterGetUnits_NULL(IntPtr formatter, ref SULengthUnitType units)
            {
                units = SULengthUnitType.SU_LUNIT_INCHES;
                return SUResult.SU_ERROR_GENERIC;
            }

            /// <summary>
            /// The units are preset to inches, so any early failure still leaves a defined value.
            /// The formatter is released whether or not the fetch from the model succeeds.
            /// </summary>
            public SUResult GetModelUnits(IntPtr model, ref SULengthUnitType units)
            {
                units = SULengthUnitType.SU_LUNIT_INCHES;
                SUResult res = SUResult.SU_ERROR_NONE;
                IntPtr fmt = IntPtr.Zero;
                // A formatter is created first; if that fails, the preset inches value is returned
                // with the error code.
                res = SULengthFormatterCreate(ref fmt);
                if (res != SUResult.SU_ERROR_NONE) return res;
                // Writes the model's formatter through the same variable, replacing the handle
                // created above.
                res = SUModelGetLengthFormatter(model, ref fmt);
                if (res == SUResult.SU_ERROR_NONE)
                {
                    res = SULengthFormatterGetUnits(fmt, ref units);
                }
                // Releases whatever handle fmt holds at this point, which after a successful model
                // call is the one the model wrote.
                SULengthFormatterRelease(ref fmt);
                return res;
            }

            /// <summary>
            /// Same create, fetch and release sequence as GetModelUnits, but it writes units
            /// instead of reading them. It returns the first failing result, or the result of the
            /// set call.
            /// </summary>
            public SUResult SetModelUnits(IntPtr model, SULengthUnitType units)
            {
                SUResult res = SUResult.SU_ERROR_NONE;
                IntPtr fmt = IntPtr.Zero;
                // If the formatter cannot be created, the model is left untouched.
                res = SULengthFormatterCreate(ref fmt);
                if (res != SUResult.SU_ERROR_NONE) return res;
                // Units are written only when the model's formatter was fetched successfully.
                res = SUModelGetLengthFormatter(model, ref fmt);
                if (res == SUResult.SU_ERROR_NONE)
                {
                    res = SULengthFormatterSetUnits(fmt, units);
                }
                // The release runs on both the success and failure paths after the formatter was
                // created.
                SULengthFormatterRelease(ref fmt);
                return res;
            }

            #endregion

        }


    }
}
