// Stand-in for the maker's licence library RkLicenseManager, which no package registry serves.
// It holds only the members PolygonEditor calls and keeps the licence in force: it decodes
// nothing and always refuses.
using System;

namespace RkLicenseManager
{
    public class RkLicense
    {
        public string Decrypt(string encrypted)
        {
            throw new InvalidOperationException("No licence is available here: RkLicenseManager is a stand-in that always refuses.");
        }
    }
}
