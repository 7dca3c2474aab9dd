using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit.Sdk;

[assembly: ProgramFolder]

/// <summary>
/// Before every test, puts the shipped data files, which the test project copies to its output,
/// into the program's folder, the folder of the running executable (under Mono the mono
/// binary's), as an installer would; so a file one test damaged is back for the next.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public class ProgramFolderAttribute : BeforeAfterTestAttribute
{
    internal static readonly string Folder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

    public override void Before(MethodInfo methodUnderTest)
    {
        Install();
    }

    internal static void Install()
    {
        string shipped = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);
        foreach (string file in Directory.GetFiles(Path.Combine(shipped, "ResourceIncluded"), "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(Folder, file.Substring(shipped.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
        foreach (string file in Directory.GetFiles(shipped, "*.lpm"))
        {
            File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)), true);
        }
    }
}
