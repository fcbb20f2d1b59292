// The SketchUp binding (SKUPAPI) is internal; its tests and example use it directly.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("SkpExample")]
