// Stand-in for the skin library's SkinEngine: it keeps the disable tag and the skin stream that the
// program hands it, and skins nothing.
using System.ComponentModel;
using System.IO;

namespace Sunisoft.IrisSkin
{
    public class SkinEngine
    {
        public SkinEngine(Component component)
        {
        }

        public int DisableTag { get; set; }

        public Stream SkinStream { get; set; }
    }
}
