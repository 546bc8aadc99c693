// Stand-in for the Pocket PC's backlight, a device that can't be had here (the Basic4ppc Hardware
// library): it only records what it is told.
namespace Dbasic
{
    public class Hardware
    {
        public bool Backlight;
    }
}
