/*
 * Exposes a static flag that reads as true whatever is assigned to it.
 */
namespace vdScrollableControl
{
    static public class Dump
    {
        static public bool StartUp { get { return true; } set { } }
    }
}
