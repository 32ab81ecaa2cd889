// STAND-IN: the maker's licence component reads a USB key, which cannot be had here.
// This replacement always refuses: Sirial_Numbers returns 0 and leaves the serial number as
// it is, so the program runs as the trial version. No key, setting, argument or date makes it
// answer 1.
namespace SirialNumbers
{
    public class clsSirialNumbers
    {
        /// <summary>
        /// Licence check for aGroup. Returns 1 for a licensed key; this stand-in has no key and
        /// always returns 0.
        /// </summary>
        public int Sirial_Numbers(string aGroup, ref string aSirialNumber, string aCompany, bool aCpuFlag)
        {
            return 0;
        }
    }
}
