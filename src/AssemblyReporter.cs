/*
 * Returns the assembly name of an object's runtime type: the full display name by default, or the
 * version only.
 */
using System;
using System.Reflection;

public class AssemblyReporter {
    public string Describe(object target)
    {
        return Describe(target, "full");
    }

    public string Describe(object target, string format) { 
        // eg 1.2.3

        Assembly assembly = Assembly.GetAssembly(target.GetType());

        string r = "";
        if (format == "full") {
            r += assembly.GetName().FullName;
        } else if (format == "ver") {
            r += assembly.GetName().Version.ToString();
        }
        // Formats other than "full" or "ver", including ones that differ only in case, return an
        // empty string.
        return r;
    }


}
