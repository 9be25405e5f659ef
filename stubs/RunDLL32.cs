// Stands in for Windows' RunDLL32.exe: `RunDLL32.exe "<dll path>",<entry> <rest>` loads that
// assembly and calls its public static method of the entry's name with the rest of the command
// line. Under Mono the caller's main module is the mono binary, so the path it gives names mono's
// folder: where no file stands at that path, the same file name is loaded from this folder.
using System;
using System.IO;
using System.Reflection;

public static class RunDLL32
{
    public static void Main(String[] args)
    {
        Int32 comma = args[0].LastIndexOf(',');
        String path = args[0].Substring(0, comma);
        if (!File.Exists(path))
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(path));
        String rest = String.Join(" ", args, 1, args.Length - 1);
        foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
        {
            MethodInfo entry = type.GetMethod(args[0].Substring(comma + 1), BindingFlags.Public | BindingFlags.Static);
            if (entry != null)
            {
                entry.Invoke(null, new Object[] { rest });
                return;
            }
        }
    }
}
