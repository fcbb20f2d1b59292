/*
 * Declares the managed side of a native SU modelling library's C interface: one delegate type per
 * exported function, the enums whose values cross the boundary as integers, and sequential-layout
 * structs that mirror the native records. DllLoad, declared in the other part of this partial
 * class, binds each delegate type to an export of a loaded module at run time, so every signature
 * here must match its native function exactly. Handles to native objects and all counts and
 * lengths are passed as pointer-sized IntPtr values, and most functions report status as an
 * SUResult, where SU_ERROR_NONE means success.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using VectorDraw.Geometry;
using System.Drawing.Imaging;
using System.Windows.Forms;
using VectorDraw.Serialize;
using System.Resources;
using VectorDraw.Render;
using VectorDraw.Generics;
using RenderFormats;
using VectorDraw.WinMessages;
using VectorDraw.Professional.vdObjects;

namespace vdxFcnv
{
    [SuppressUnmanagedCodeSecurity]
    internal static partial class SKUPAPI
    {
        #region delegates

        /// <summary>
        /// Each handle-returning function writes through a ref IntPtr, so the caller passes a
        /// variable that the native side fills in. Counts use IntPtr because the native side works
        /// with pointer-sized sizes, whose width differs between 32-bit and 64-bit processes.
        /// </summary>
        public delegate SKUPAPI.SUResult SUAttributeDictionaryGetName_delegate(System.IntPtr dictionary, ref System.IntPtr name);
		/// <summary>
		/// The key count comes back as a pointer-sized integer; EnumEntityDictionaries reads it but
		/// does not convert it further.
		/// </summary>
		public delegate SKUPAPI.SUResult SUAttributeDictionaryGetNumKeys_delegate(System.IntPtr dictionary, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUCameraGetPerspective_delegate(System.IntPtr camera, ref bool perspective);
		/// <summary>
		/// The getter receives positions as SUPoint3D, while the setter below takes SUPointskp;
		/// both are three sequential doubles, so either struct fits the same native record.
		/// </summary>
		public delegate SKUPAPI.SUResult SUCameraGetOrientation_delegate(System.IntPtr camera, ref SKUPAPI.SUPoint3D position, ref SKUPAPI.SUPoint3D target, ref SKUPAPI.SUVector up_vector);
		public delegate SKUPAPI.SUResult SUCameraGetOrthographicFrustumHeight_delegate(System.IntPtr camera, ref double height);
		public delegate SKUPAPI.SUResult SUCameraGetPerspectiveFrustumFOV_delegate(System.IntPtr camera, ref double LensAngle);
		public delegate SKUPAPI.SUResult SUCameraSetPerspective_delegate(System.IntPtr camera, bool perspective);
		public delegate SKUPAPI.SUResult SUCameraSetOrientation_delegate(System.IntPtr camera, ref SKUPAPI.SUPointskp position, ref SKUPAPI.SUPointskp target, ref SKUPAPI.SUVector up_vector);
		public delegate SKUPAPI.SUResult SUCameraSetOrthographicFrustumHeight_delegate(System.IntPtr camera, double height);
		public delegate SKUPAPI.SUResult SUCameraSetPerspectiveFrustumFOV_delegate(System.IntPtr camera, double fov);
		/// <summary>
		/// The new instance handle is written into instance; nothing is added to any entities
		/// collection by this call alone.
		/// </summary>
		public delegate SKUPAPI.SUResult SUComponentDefinitionCreateInstance_delegate(System.IntPtr comp_def, ref System.IntPtr instance);
		public delegate SKUPAPI.SUResult SUComponentDefinitionGetEntities_delegate(System.IntPtr comp_def, ref System.IntPtr entities);
		public delegate SKUPAPI.SUResult SUComponentDefinitionGetName_delegate(System.IntPtr comp_def, ref System.IntPtr name);
		/// <summary>
		/// The name is passed as raw bytes; as with SUMaterialSetName in CreateMaterial, the native
		/// side reads up to a NUL, so the byte array must end with one.
		/// </summary>
		public delegate SKUPAPI.SUResult SUComponentDefinitionSetName_delegate(System.IntPtr comp_def, byte[] name);
		public delegate SKUPAPI.SUResult SUComponentDefinitionCreate_delegate(ref System.IntPtr comp_def);
		public delegate SKUPAPI.SUResult SUComponentInstanceGetDefinition_delegate(System.IntPtr instance, ref System.IntPtr component);
		/// <summary>
		/// The transform array is allocated by the caller and filled by the native call, so it must
		/// already be large enough before the call.
		/// </summary>
		public delegate SKUPAPI.SUResult SUComponentInstanceGetTransform_delegate(System.IntPtr instance, double[] transform);
		public delegate SKUPAPI.SUResult SUComponentInstanceSetTransform_delegate(System.IntPtr instance, double[] transform);
		/// <summary>
		/// Conversion functions return the drawing-element handle directly rather than an SUResult,
		/// so there is no status to check, only the returned pointer.
		/// </summary>
		public delegate System.IntPtr SUComponentInstanceToDrawingElement_delegate(System.IntPtr instance);
		/// <summary>
		/// The edges array is passed with its element count in len; the native side reads only that
		/// many handles.
		/// </summary>
		public delegate SKUPAPI.SUResult SUCurveCreateWithEdges_delegate(ref System.IntPtr curve, System.IntPtr[] edges, System.IntPtr len);
		/// <summary>
		/// List getters follow one pattern: the caller allocates an array, passes its capacity in
		/// len, and receives the number actually written in count. The matching GetNum function is
		/// normally called first to size the array.
		/// </summary>
		public delegate SKUPAPI.SUResult SUCurveGetEdges_delegate(System.IntPtr curve, System.IntPtr len, System.IntPtr[] edges, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUCurveGetNumEdges_delegate(System.IntPtr curve, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUDrawingElementGetHidden_delegate(System.IntPtr elem, ref bool hide_flag);
		public delegate SKUPAPI.SUResult SUDrawingElementGetLayer_delegate(System.IntPtr elem, ref System.IntPtr layer);
		public delegate SKUPAPI.SUResult SUDrawingElementGetMaterial_delegate(System.IntPtr elem, ref System.IntPtr material);
		public delegate SKUPAPI.SUResult SUDrawingElementSetHidden_delegate(System.IntPtr elem, bool hide_flag);
		public delegate SKUPAPI.SUResult SUDrawingElementSetLayer_delegate(System.IntPtr elem, System.IntPtr layer);
		public delegate SKUPAPI.SUResult SUDrawingElementSetMaterial_delegate(System.IntPtr elem, System.IntPtr material);
		public delegate SKUPAPI.SUResult SUEdgeCreate_delegate(ref System.IntPtr edge, ref SKUPAPI.SUPointskp start, ref SKUPAPI.SUPointskp end);
		public delegate SKUPAPI.SUResult SUEdgeGetEndVertex_delegate(System.IntPtr edge, ref System.IntPtr vertex);
		public delegate SKUPAPI.SUResult SUEdgeGetStartVertex_delegate(System.IntPtr edge, ref System.IntPtr vertex);
		public delegate System.IntPtr SUEdgeToDrawingElement_delegate(System.IntPtr edge);
		/// <summary>
		/// Curves are added as an array plus its length; the array must hold at least len handles.
		/// </summary>
		public delegate SKUPAPI.SUResult SUEntitiesAddCurves_delegate(System.IntPtr entities, System.IntPtr len, System.IntPtr[] curves);
		public delegate SKUPAPI.SUResult SUEntitiesAddInstance_delegate(System.IntPtr entities, System.IntPtr instance, System.IntPtr name);
		/// <summary>
		/// Pushes everything collected in a geometry-input object into an entities collection in
		/// one call; weld_vertices is a plain flag forwarded to the native side.
		/// </summary>
		public delegate SKUPAPI.SUResult SUEntitiesFill_delegate(System.IntPtr entities, System.IntPtr geom_input, bool weld_vertices);
		public delegate SKUPAPI.SUResult SUEntitiesGetCurves_delegate(System.IntPtr entities, System.IntPtr len, System.IntPtr[] curves, ref System.IntPtr count);
		/// <summary>
		/// standalone_only must have the same value here as in the SUEntitiesGetNumEdges call used
		/// to size the array, or the capacity may not match.
		/// </summary>
		public delegate SKUPAPI.SUResult SUEntitiesGetEdges_delegate(System.IntPtr entities, bool standalone_only, System.IntPtr len, System.IntPtr[] edges, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetFaces_delegate(System.IntPtr entities, System.IntPtr len, System.IntPtr[] faces, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetGroups_delegate(System.IntPtr entities, System.IntPtr len, System.IntPtr[] groups, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetImages_delegate(System.IntPtr entities, System.IntPtr len, System.IntPtr[] images, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetInstances_delegate(System.IntPtr entities, System.IntPtr len, System.IntPtr[] instances, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetNumCurves_delegate(System.IntPtr entities, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetNumEdges_delegate(System.IntPtr entities, bool standalone_only, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetNumFaces_delegate(System.IntPtr entities, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetNumGroups_delegate(System.IntPtr entities, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetNumImages_delegate(System.IntPtr entities, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntitiesGetNumInstances_delegate(System.IntPtr entities, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntityGetAttributeDictionaries_delegate(System.IntPtr entity, System.IntPtr len, System.IntPtr[] dictionaries, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUEntityGetNumAttributeDictionaries_delegate(System.IntPtr entity, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUFaceGetBackMaterial_delegate(System.IntPtr face, ref System.IntPtr material);
		public delegate SKUPAPI.SUResult SUFaceGetFrontMaterial_delegate(System.IntPtr face, ref System.IntPtr material);
		/// <summary>
		/// Inner loops use the same capacity/count pattern as the other list getters, sized by
		/// SUFaceGetNumInnerLoops.
		/// </summary>
		public delegate SKUPAPI.SUResult SUFaceGetInnerLoops_delegate(System.IntPtr face, System.IntPtr len, System.IntPtr[] loops, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUFaceGetNormal_delegate(System.IntPtr face, ref SKUPAPI.SUVector normal);
		public delegate SKUPAPI.SUResult SUFaceGetNumInnerLoops_delegate(System.IntPtr face, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUFaceGetOuterLoop_delegate(System.IntPtr face, ref System.IntPtr loop);
		/// <summary>
		/// front and back select which sides the returned UV helper covers; the helper must later
		/// be released with SUUVHelperRelease.
		/// </summary>
		public delegate SKUPAPI.SUResult SUFaceGetUVHelper_delegate(System.IntPtr face, bool front, bool back, System.IntPtr texture_writer, ref System.IntPtr uv_helper);
		public delegate System.IntPtr SUFaceToDrawingElement_delegate(System.IntPtr face);
		/// <summary>
		/// The loop-input handle is passed by ref and the index of the new face in the geometry
		/// input is written to added_face_index; CreateFace then uses that index to set the face
		/// materials.
		/// </summary>
		public delegate SKUPAPI.SUResult SUGeometryInputAddFace_delegate(System.IntPtr geom_input, ref System.IntPtr outer_loop, ref System.IntPtr added_face_index);
		/// <summary>
		/// Each call appends one vertex; the order of these calls defines the vertex indices that
		/// loop inputs refer to, starting at zero.
		/// </summary>
		public delegate SKUPAPI.SUResult SUGeometryInputAddVertex_delegate(System.IntPtr geom_input, ref SKUPAPI.SUPointskp point);
		public delegate SKUPAPI.SUResult SUGeometryInputCreate_delegate(ref System.IntPtr geom_input);
		/// <summary>
		/// The material record is passed by reference so the native side reads the struct in place,
		/// including its UV coordinates and vertex indices.
		/// </summary>
		public delegate SKUPAPI.SUResult SUGeometryInputFaceSetBackMaterial_delegate(System.IntPtr geom_input, System.IntPtr face_index, ref SKUPAPI.SUMaterialInput material_input);
		public delegate SKUPAPI.SUResult SUGeometryInputFaceSetFrontMaterial_delegate(System.IntPtr geom_input, System.IntPtr face_index, ref SKUPAPI.SUMaterialInput material_input);
		public delegate SKUPAPI.SUResult SUGeometryInputFaceSetLayer_delegate(System.IntPtr geom_input, System.IntPtr face_index, System.IntPtr layer);
		public delegate SKUPAPI.SUResult SUGeometryInputRelease_delegate(ref System.IntPtr geom_input);
		public delegate SKUPAPI.SUResult SUGroupGetEntities_delegate(System.IntPtr group, ref System.IntPtr entities);
		public delegate SKUPAPI.SUResult SUGroupGetTransform_delegate(System.IntPtr group, double[] transform);
		public delegate System.IntPtr SUGroupToDrawingElement_delegate(System.IntPtr group);
		public delegate SKUPAPI.SUResult SUImageGetDimensions_delegate(System.IntPtr image, ref double width, ref double height);
		public delegate SKUPAPI.SUResult SUImageGetFileName_delegate(System.IntPtr image, ref System.IntPtr file_name);
		/// <summary>
		/// These image functions use out rather than ref, so no initial value has to be supplied.
		/// </summary>
		public delegate SKUPAPI.SUResult SUImageRepGetDataSize_delegate(System.IntPtr image, out System.IntPtr data_size, out System.IntPtr bits_per_pixel);
		/// <summary>
		/// pixel_data is a managed buffer that must hold at least data_size bytes, as reported by
		/// SUImageRepGetDataSize.
		/// </summary>
		public delegate SKUPAPI.SUResult SUImageRepGetData_delegate(System.IntPtr image, System.IntPtr data_size, byte[] pixel_data);
		public delegate SKUPAPI.SUResult SUImageRepGetPixelDimensions_delegate(System.IntPtr image, out System.IntPtr width, out System.IntPtr height);
		public delegate SKUPAPI.SUResult SUImageGetTransform_delegate(System.IntPtr image, double[] transform);
		public delegate System.IntPtr SUImageToDrawingElement_delegate(System.IntPtr image);
		public delegate SKUPAPI.SUResult SUImageGetName_delegate(System.IntPtr image, ref System.IntPtr name);
		public delegate SKUPAPI.SUResult SULayerCreate_delegate(ref System.IntPtr layer);
		public delegate SKUPAPI.SUResult SULayerGetMaterial_delegate(System.IntPtr layer, ref System.IntPtr material);
		public delegate SKUPAPI.SUResult SULayerGetName_delegate(System.IntPtr layer, ref System.IntPtr name);
		public delegate SKUPAPI.SUResult SULayerGetVisibility_delegate(System.IntPtr layer, ref bool visible);
		public delegate SKUPAPI.SUResult SULayerSetName_delegate(System.IntPtr layer, byte[] name);
		public delegate SKUPAPI.SUResult SULayerSetVisibility_delegate(System.IntPtr layer, bool visible);
		public delegate SKUPAPI.SUResult SULengthFormatterCreate_delegate(ref System.IntPtr formatter);
		public delegate SKUPAPI.SUResult SULengthFormatterGetFormat_delegate(System.IntPtr formatter, ref SKUPAPI.SULengthFormatType format);
		public delegate SKUPAPI.SUResult SULengthFormatterGetUnits_delegate(System.IntPtr formatter, ref SKUPAPI.SULengthUnitType units);
		public delegate SKUPAPI.SUResult SULengthFormatterRelease_delegate(ref System.IntPtr formatter);
		public delegate SKUPAPI.SUResult SULengthFormatterSetFormat_delegate(System.IntPtr formatter, SKUPAPI.SULengthFormatType format);
		public delegate SKUPAPI.SUResult SULengthFormatterSetUnits_delegate(System.IntPtr formatter, SKUPAPI.SULengthUnitType units);
		public delegate SKUPAPI.SUResult SULoopGetEdges_delegate(System.IntPtr loop, System.IntPtr len, System.IntPtr[] edges, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SULoopGetNumVertices_delegate(System.IntPtr loop, ref System.IntPtr count);
        public delegate SKUPAPI.SUResult SULoopGetVertices_delegate(System.IntPtr loop, System.IntPtr len, System.IntPtr[] vertices, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SULoopInputAddVertexIndex_delegate(System.IntPtr loop_input, System.IntPtr vertex_index);
		public delegate SKUPAPI.SUResult SULoopInputCreate_delegate(ref System.IntPtr loop_input);
		public delegate SKUPAPI.SUResult SULoopInputEdgeSetHidden_delegate(System.IntPtr loop_input, System.IntPtr edge_index, bool hidden);
		public delegate SKUPAPI.SUResult SUMaterialCreate_delegate(ref System.IntPtr material);
		public delegate SKUPAPI.SUResult SUMaterialGetColor_delegate(System.IntPtr material, ref SKUPAPI.SUColor color);
		public delegate SKUPAPI.SUResult SUMaterialGetName_delegate(System.IntPtr material, ref System.IntPtr name);
		public delegate SKUPAPI.SUResult SUMaterialGetOpacity_delegate(System.IntPtr material, ref double alpha);
		public delegate SKUPAPI.SUResult SUMaterialGetTexture_delegate(System.IntPtr material, ref System.IntPtr texture);
		public delegate SKUPAPI.SUResult SUMaterialGetType_delegate(System.IntPtr material, ref SKUPAPI.SUMaterialType type);
		public delegate SKUPAPI.SUResult SUMaterialRelease_delegate(ref System.IntPtr material);
		public delegate SKUPAPI.SUResult SUMaterialSetColor_delegate(System.IntPtr material, ref SKUPAPI.SUColor color);
		public delegate SKUPAPI.SUResult SUMaterialSetName_delegate(System.IntPtr material, byte[] name);
		public delegate SKUPAPI.SUResult SUMaterialSetTexture_delegate(System.IntPtr material, System.IntPtr texture);
		public delegate SKUPAPI.SUResult SUMeshHelperCreate_delegate(ref System.IntPtr mesh_ref, System.IntPtr face_ref);
		public delegate SKUPAPI.SUResult SUMeshHelperGetNumTriangles_delegate(System.IntPtr mesh_ref, ref System.IntPtr count);
        public delegate SKUPAPI.SUResult SUMeshHelperGetNumVertices_delegate(System.IntPtr mesh_ref, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUMeshHelperGetVertexIndices_delegate(System.IntPtr mesh_ref, System.IntPtr len, System.IntPtr[] indices, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUMeshHelperGetVertices_delegate(System.IntPtr mesh_ref, System.IntPtr len, double[] vertices, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUMeshHelperRelease_delegate(ref System.IntPtr mesh_ref);
		/// <summary>
		/// Unlike the other Add functions, the definitions are passed as a single ref IntPtr rather
		/// than an array.
		/// </summary>
		public delegate SKUPAPI.SUResult SUModelAddComponentDefinitions_delegate(System.IntPtr model, System.IntPtr len, ref System.IntPtr components);
		public delegate SKUPAPI.SUResult SUModelAddLayers_delegate(System.IntPtr model, System.IntPtr len, System.IntPtr[] layers);
		public delegate SKUPAPI.SUResult SUModelAddMaterials_delegate(System.IntPtr model, System.IntPtr len, System.IntPtr[] materials);
		public delegate SKUPAPI.SUResult SUModelCreate_delegate(ref System.IntPtr model);
		/// <summary>
		/// The file path is passed as raw bytes, so the caller chooses the encoding and must append
		/// the terminating NUL.
		/// </summary>
		public delegate SKUPAPI.SUResult SUModelCreateFromFile_delegate(ref System.IntPtr model, byte[] file_path);
		public delegate SKUPAPI.SUResult SUModelGetCamera_delegate(System.IntPtr model, ref System.IntPtr camera);
		public delegate SKUPAPI.SUResult SUModelGetComponentDefinitions_delegate(System.IntPtr model, System.IntPtr len, System.IntPtr[] components, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUModelGetEntities_delegate(System.IntPtr model, ref System.IntPtr entities);
		public delegate SKUPAPI.SUResult SUModelGetLayers_delegate(System.IntPtr model, System.IntPtr len, System.IntPtr[] layers, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUModelGetLengthFormatter_delegate(System.IntPtr model, ref System.IntPtr formatter);
		public delegate SKUPAPI.SUResult SUModelGetMaterials_delegate(System.IntPtr model, System.IntPtr len, System.IntPtr[] materials, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUModelGetNumComponentDefinitions_delegate(System.IntPtr model, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUModelGetNumLayers_delegate(System.IntPtr model, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUModelGetNumMaterials_delegate(System.IntPtr model, ref System.IntPtr count);
        public delegate SKUPAPI.SUResult SUModelGetNumScenes_delegate(System.IntPtr model, ref System.IntPtr num_scenes);
		public delegate SKUPAPI.SUResult SUModelGetScenes_delegate(System.IntPtr model, System.IntPtr len, System.IntPtr[] scenes, ref System.IntPtr count);
		public delegate SKUPAPI.SUResult SUModelGetUnits_delegate(System.IntPtr model, ref SKUPAPI.SUModelUnits units);
		public delegate SKUPAPI.SUResult SUModelGetVersion_delegate(System.IntPtr model, ref int major, ref int minor, ref int build);
		public delegate SKUPAPI.SUResult SUModelRelease_delegate(ref System.IntPtr model);
		/// <summary>
		/// The version is passed as the integer value of SUModelVersion, which is its position in
		/// that enum.
		/// </summary>
		public delegate SKUPAPI.SUResult SUModelSaveToFileWithVersion_delegate(System.IntPtr model, byte[] file_path, SKUPAPI.SUModelVersion version);
		public delegate SKUPAPI.SUResult SUSceneGetCamera_delegate(System.IntPtr scene, ref System.IntPtr camera);
		public delegate SKUPAPI.SUResult SUSceneGetName_delegate(System.IntPtr scene, ref System.IntPtr name);
		public delegate SKUPAPI.SUResult SUStringCreate_delegate(ref System.IntPtr out_string_ref);
		public delegate SKUPAPI.SUResult SUStringGetUTF16Length_delegate(System.IntPtr string_ref, ref System.IntPtr out_length);
		/// <summary>
		/// SizeParamIndex=1 makes the marshaler take the array length from char_array_length, and
		/// each element is marshalled as an unsigned 16-bit value.
		/// </summary>
		public delegate SKUPAPI.SUResult SUStringGetUTF16_delegate(System.IntPtr string_ref, System.IntPtr char_array_length, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U2, SizeParamIndex=1), In] char[] out_char_array, ref System.IntPtr out_number_of_chars_copied);
		public delegate SKUPAPI.SUResult SUStringGetUTF8Length_delegate(System.IntPtr string_ref, ref System.IntPtr out_length);
		/// <summary>
		/// Same layout as the UTF-16 form but with single-byte elements; GetSUString uses this
		/// variant with a buffer one byte longer than the reported length.
		/// </summary>
		public delegate SKUPAPI.SUResult SUStringGetUTF8_delegate(System.IntPtr string_ref, System.IntPtr char_array_length, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=1), In] byte[] out_char_array, ref System.IntPtr out_number_of_chars_copied);
		public delegate SKUPAPI.SUResult SUStringRelease_delegate(ref System.IntPtr string_ref);
		/// <summary>
		/// pixel_data is an unmanaged pointer rather than a managed array; CreateTexture passes the
		/// Scan0 of a locked bitmap here, so the bits must stay locked for the duration of the
		/// call.
		/// </summary>
		public delegate SKUPAPI.SUResult SUTextureCreateFromImageData_delegate(ref System.IntPtr texture, System.IntPtr width, System.IntPtr height, System.IntPtr bits_per_pixel, System.IntPtr pixel_data);
		public delegate SKUPAPI.SUResult SUTextureGetDimensions_delegate(System.IntPtr texture, ref System.IntPtr width, ref System.IntPtr height, ref double s_scale, ref double t_scale);
		public delegate SKUPAPI.SUResult SUTextureGetImageDataSize_delegate(System.IntPtr texture, ref System.IntPtr data_size, ref System.IntPtr bits_per_pixel);
		/// <summary>
		/// The caller provides an unmanaged buffer of data_size bytes, sized by a prior
		/// SUTextureGetImageDataSize call.
		/// </summary>
		public delegate SKUPAPI.SUResult SUTextureGetImageData_delegate(System.IntPtr texture, System.IntPtr data_size, System.IntPtr pixel_data);
		/// <summary>
		/// The point is passed by ref as input; the UVQ result is written back into uvq.
		/// </summary>
		public delegate SKUPAPI.SUResult SUUVHelperGetBackUVQ_delegate(System.IntPtr uvhelper, ref SKUPAPI.SUPointskp point, ref SKUPAPI.SUUVQ uvq);
		public delegate SKUPAPI.SUResult SUUVHelperGetFrontUVQ_delegate(System.IntPtr uvhelper, ref SKUPAPI.SUPointskp point, ref SKUPAPI.SUUVQ uvq);
		public delegate SKUPAPI.SUResult SUUVHelperRelease_delegate(ref System.IntPtr uvhelper);
		public delegate SKUPAPI.SUResult SUVertexGetPosition_delegate(System.IntPtr vertex, ref SKUPAPI.SUPoint3D position);

		/// <summary>
		/// The two lifecycle functions return nothing, so their success cannot be checked from
		/// managed code.
		/// </summary>
		public delegate void SUInitialize_delegate();
		public delegate void SUTerminate_delegate();

        #endregion

        #region constants

        /// <summary>
        /// Enum members take the values 0, 1, 2 in declaration order and are exchanged with native
        /// code as those integers, so reordering or inserting members changes what the native side
        /// sees.
        /// </summary>
        public enum SUMaterialType
        {
            SUMaterialType_Colored,
            SUMaterialType_Textured,
            SUMaterialType_ColorizedTexture
        }

        /// <summary>
        /// Values run from 0 in declaration order and must stay aligned with the native numbering.
        /// </summary>
        public enum SUModelUnits
        {
            SUModelUnits_Inches,
            SUModelUnits_Feet,
            SUModelUnits_Millimeters,
            SUModelUnits_Centimeters,
            SUModelUnits_Meters
        }

        /// <summary>
        /// Each member's integer value is its position in the list, starting at 0, and that integer
        /// is what SUModelSaveToFileWithVersion sends; new members can only be appended at the end
        /// without shifting the existing values.
        /// </summary>
        public enum SUModelVersion
        {
            SUModelVersion_SU3,
            SUModelVersion_SU4,
            SUModelVersion_SU5,
            SUModelVersion_SU6,
            SUModelVersion_SU7,
            SUModelVersion_SU8,
            SUModelVersion_SU2013,
            SUModelVersion_SU2014,
            SUModelVersion_SU2015,
            SUModelVersion_SU2016,
            SUModelVersion_SU2017,
            SUModelVersion_SU2018,
            SUModelVersion_SU2019,
            SUModelVersion_SU2020,
            SUModelVersion_SU2021
        }


        /// <summary>
        /// Passed by value to SULengthFormatterSetFormat and written by SULengthFormatterGetFormat;
        /// the fallback getter reports SU_LFORMAT_ARCHITECTURAL.
        /// </summary>
        public enum SULengthFormatType
        {
            SU_LFORMAT_DECIMAL,
            SU_LFORMAT_ARCHITECTURAL,
            SU_LFORMAT_ENGINEERING,
            SU_LFORMAT_FRACTIONAL
        }

        /// <summary>
        /// GetModelUnits presets units to SU_LUNIT_INCHES, the first member (value 0), before
        /// asking the formatter.
        /// </summary>
        public enum SULengthUnitType
        {
            SU_LUNIT_INCHES,
            SU_LUNIT_FEET,
            SU_LUNIT_MILLIMETER,
            SU_LUNIT_CENTIMETER,
            SU_LUNIT_METER,
            SU_LUNIT_YARD
        }

        /// <summary>
        /// Every SUResult-returning delegate is checked against SU_ERROR_NONE (value 0) as the
        /// single success value; all other members are failures.
        /// </summary>
        public enum SUResult
        {
            SU_ERROR_NONE,
            SU_ERROR_NULL_POINTER_INPUT,
            SU_ERROR_INVALID_INPUT,
            SU_ERROR_NULL_POINTER_OUTPUT,
            SU_ERROR_INVALID_OUTPUT,
            SU_ERROR_OVERWRITE_VALID,
            SU_ERROR_GENERIC,
            SU_ERROR_SERIALIZATION,
            SU_ERROR_OUT_OF_RANGE,
            SU_ERROR_NO_DATA,
            SU_ERROR_INSUFFICIENT_SIZE,
            SU_ERROR_UNKNOWN_EXCEPTION
        }

        #endregion

        #region structs and class

        /// <summary>
        /// Declaring the fields in this order with sequential layout makes the struct the native
        /// minimum point followed by the maximum point, six doubles in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SUBoundingBox3D
        {
            private SUPoint3D min_point;
            private SUPoint3D max_point;
            public SUPoint3D MinPoint { get { return min_point; } set { min_point = value; } }
            public SUPoint3D MaxPoint { get { return max_point; } set { max_point = value; } }
        }

        /// <summary>
        /// Four single-byte channels in the order red, green, blue, alpha; CreateMaterial fills the
        /// first three from a color and alpha from the pen style.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SUColor
        {
            public byte red;
            public byte green;
            public byte blue;
            public byte alpha;
        }

        /// <summary>
        /// Mirrors the native per-face material record: a UV-coordinate count, four UV pairs, four
        /// vertex indices and a material handle, in exactly this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
		public struct SUMaterialInput
		{
			/// <summary>
			/// Only the first num_uv_coords UV pairs and vertex indices are meaningful. CreateFace
			/// sets this to 3 for textured triangles and leaves it at 0 otherwise, in which case
			/// only the material applies.
			/// </summary>
			public System.IntPtr num_uv_coords;
			public double uv_coords_1_x;
			public double uv_coords_1_y;
			public double uv_coords_2_x;
			public double uv_coords_2_y;
			public double uv_coords_3_x;
			public double uv_coords_3_y;
			public double uv_coords_4_x;
			public double uv_coords_4_y;
            /// <summary>
            /// Vertex indices refer to positions in the geometry input's vertex list, so they must
            /// include the offset of any vertices added before the current mesh.
            /// </summary>
            public System.IntPtr vertex_indice_1;
            public System.IntPtr vertex_indice_2;
            public System.IntPtr vertex_indice_3;
            public System.IntPtr vertex_indice_4;
            /// <summary>
            /// Handle of the material to apply; a zero handle is passed through unchanged.
            /// </summary>
            public System.IntPtr material;
		}

        /// <summary>
        /// Input-side point record of three sequential doubles, used wherever managed code passes a
        /// position into the library.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SUPointskp
        {
            public double x;
            public double y;
            public double z;
            /// <summary>
            /// Copies only x, y and z from the geometry point.
            /// </summary>
            public SUPointskp(VectorDraw.Geometry.gPoint pt)
                : this(pt.x, pt.y, pt.z)
            {
            }
            public SUPointskp(double px, double py, double pz)
            {
                x = px;
                y = py;
                z = pz;
            }

            /// <summary>
            /// Formats each coordinate with the pattern 0.0000 and joins them with a comma and a
            /// space.
            /// </summary>
            public override string ToString()
            {
                return Serializer.DoubleToString(x, "0.0000") + ", " + Serializer.DoubleToString(y, "0.0000") + ", " + Serializer.DoubleToString(z, "0.0000");
            }
        }

		/// <summary>
		/// Output-side point record; its read-only properties keep values written by native calls
		/// from being altered in managed code.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
        public struct SUPoint3D
        {
            private double _x;
            private double _y;
            private double _z;

            /// <summary>
            /// The constants do not take part in the struct layout, so the native record is still
            /// three doubles.
            /// </summary>
            public const double inchesToMeters = 0.0254;
            /// <summary>
            /// Reciprocal of inchesToMeters, about 39.37 inches per meter.
            /// </summary>
            public const double MeterToInches = 1.0 / inchesToMeters;

            public SUPoint3D(double px, double py, double pz)
            {
                _x = px;
                _y = py;
                _z = pz;
            }
            /// <summary>
            /// The getters expose the private fields, which only the constructor and native writes
            /// set.
            /// </summary>
            public double x { get { return _x; } }
            public double y { get { return _y; } }
            public double z { get { return _z; } }
		}

		/// <summary>
		/// Three sequential doubles, used both to receive face normals and to pass camera up
		/// vectors.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SUVector
		{
			public double x;
			public double y;
            public double z;

            /// <summary>
            /// Copies the three components from a managed vector.
            /// </summary>
            public SUVector(Vector v)
            {
                x = v.x;
                y = v.y;
                z = v.z;
            }
		}

        /// <summary>
        /// Texture coordinate record with a third homogeneous component Q, written by the UV-helper
        /// getters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SUUVQ
        {
            public double U;
            public double V;
            public double Q;
            /// <summary>
            /// All three parameters default to zero, so a default-constructed value is the origin
            /// with Q equal to 0.
            /// </summary>
            public SUUVQ(double u = 0, double v = 0, double q = 0)
            {
                U = u; V = v; Q = q;
            }
            public override string ToString()
            {
                return Serializer.DoubleToString(U, "0.0000") + ", " + Serializer.DoubleToString(V, "0.0000") + ", " + Serializer.DoubleToString(Q, "0.0000");
            }

            /// <summary>
            /// Drops Q, so the result is correct only when Q is 1; SUUVHelperGetFrontBackUV instead
            /// keeps Q as the z value.
            /// </summary>
            public VectorDraw.Geometry.gPoint AsPoint2d()
            {
                return new VectorDraw.Geometry.gPoint(U, V, 0);
            }
        }

        #endregion
    }
}
