using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace telraRen.Free_Desktop.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    [CompilerGenerated]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("telraRen.Free_Desktop.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static Icon icon
        {
            get
            {
                return (Icon)ResourceManager.GetObject("icon", resourceCulture);
            }
        }

        /// <summary>The main desktop's preview picture.</summary>
        internal static Bitmap MainImage()
        {
            return (Bitmap)ResourceManager.GetObject("main", resourceCulture);
        }

        /// <summary>A virtual desktop's preview picture.</summary>
        internal static Bitmap DeskImage()
        {
            return (Bitmap)ResourceManager.GetObject("desk", resourceCulture);
        }
    }
}
