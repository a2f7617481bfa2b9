// Stand-in for the maker's updater program Soft_Update.exe, which can't be had here. The program starts it as
// "Soft_Update.exe -run \"<update file>\"" (SoftwareUpdate2.UpdateChecker2.RunUpdater) and ends; the file is the
// catalogue entry <xr><Product><ver/><name/>...</Product><path/><exec/></xr>. This reads the file and prints
// the product and version it names, and updates nothing.
using System;
using System.IO;
using System.Xml;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2 || args[0] != "-run")
        {
            Console.Error.WriteLine("usage: Soft_Update.exe -run <update file>");
            return 1;
        }
        // The program's folder paths end in "\", which is "/" here.
        string file = args[1].Replace('\\', '/');
        var doc = new XmlDocument();
        doc.Load(file);
        foreach (XmlNode product in doc.DocumentElement.ChildNodes)
        {
            if (product.Name == "path" || product.Name == "exec" || product.SelectSingleNode("ver") == null) continue;
            Console.WriteLine("Soft_Update stand-in: product " + product.Name + " (" + product.SelectSingleNode("name")?.InnerText
                + ") version " + product.SelectSingleNode("ver").InnerText);
        }
        Console.WriteLine("Soft_Update stand-in: path " + doc.SelectSingleNode("xr/path")?.InnerText
            + ", exec " + doc.SelectSingleNode("xr/exec")?.InnerText + "; nothing updated.");
        return 0;
    }
}
