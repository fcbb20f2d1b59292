using System.Drawing;

namespace Anaqsim.Properties
{
    /// <summary>The program's images, embedded in the assembly.</summary>
    internal static class Resources
    {
        /// <summary>The student-licence watermark (a blank placeholder image, 1401 x 261).</summary>
        internal static Image Watermark3 => Image.FromStream(typeof(Resources).Assembly.GetManifestResourceStream("Anaqsim.Properties.Watermark3.png"));
    }
}
