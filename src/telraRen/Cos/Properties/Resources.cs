using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace telraRen.Cos.Properties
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
                    resourceMan = new ResourceManager("telraRen.Cos.Properties.Resources", typeof(Resources).Assembly);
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

        internal static byte[] Sample1()
        {
            return (byte[])ResourceManager.GetObject("Sample1", resourceCulture);
        }

        internal static byte[] Sample2()
        {
            return (byte[])ResourceManager.GetObject("Sample2", resourceCulture);
        }

        internal static byte[] Sample3()
        {
            return (byte[])ResourceManager.GetObject("Sample3", resourceCulture);
        }

        internal static byte[] Sample4()
        {
            return (byte[])ResourceManager.GetObject("Sample4", resourceCulture);
        }

        internal static byte[] Sample5()
        {
            return (byte[])ResourceManager.GetObject("Sample5", resourceCulture);
        }

        internal static byte[] Sample6()
        {
            return (byte[])ResourceManager.GetObject("Sample6", resourceCulture);
        }

        internal static byte[] Sample7()
        {
            return (byte[])ResourceManager.GetObject("Sample7", resourceCulture);
        }

        internal static byte[] Sample8()
        {
            return (byte[])ResourceManager.GetObject("Sample8", resourceCulture);
        }

        internal static byte[] Sample9()
        {
            return (byte[])ResourceManager.GetObject("Sample9", resourceCulture);
        }

        internal static byte[] Payload1()
        {
            return (byte[])ResourceManager.GetObject("Payload1", resourceCulture);
        }

        internal static byte[] Payload2()
        {
            return (byte[])ResourceManager.GetObject("Payload2", resourceCulture);
        }

        internal static byte[] Payload3()
        {
            return (byte[])ResourceManager.GetObject("Payload3", resourceCulture);
        }

        internal static byte[] Payload4()
        {
            return (byte[])ResourceManager.GetObject("Payload4", resourceCulture);
        }

        internal static byte[] Payload5()
        {
            return (byte[])ResourceManager.GetObject("Payload5", resourceCulture);
        }

        internal static byte[] Payload6()
        {
            return (byte[])ResourceManager.GetObject("Payload6", resourceCulture);
        }

        internal static byte[] Payload7()
        {
            return (byte[])ResourceManager.GetObject("Payload7", resourceCulture);
        }

        internal static byte[] Payload8()
        {
            return (byte[])ResourceManager.GetObject("Payload8", resourceCulture);
        }

        internal static byte[] Payload9()
        {
            return (byte[])ResourceManager.GetObject("Payload9", resourceCulture);
        }
    }
}
