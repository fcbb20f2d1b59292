using VectorDraw.Serialize;

namespace vdxFcnv.Resources
{
    internal static class ResourcesEx
    {
        #region create resources

        /// <summary>
        /// Resource lookup expects this namespace prefix with no trailing backslash and no
        /// extension.
        /// </summary>
        const string ResourcePath = "vdxFcnv.Resources"; //must end without \ and no extension
        /// <summary>
        /// Loaded once when the class is first touched; the bytes come from the embedded acad.ctb
        /// under ResourcePath.
        /// </summary>
        public static byte[] acad_ctb = vdResourceManager.GetResourceBytes(typeof(ResourcesEx), "acad.ctb", ResourcePath, "", false);
        #endregion

        }
    }
