// Stand-in for the Basic4ppc runtime's helper object Other, which ships with every compiled
// Basic4ppc program and can't be had: only the member that Main.cs calls.
namespace Dbasic
{
    using System.Drawing;

    public class Other
    {
        // The bitmap embedded in the program under that manifest name.
        public Bitmap GetBitmapFromResource(string name)
        {
            return new Bitmap(typeof(Other).Assembly.GetManifestResourceStream(name));
        }
    }
}
