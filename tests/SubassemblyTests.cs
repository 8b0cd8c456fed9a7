/*
 * Checks how the subassembly library builds a proxy from a template and routes its calls through
 * it. Each case puts the host executable and the template in one fresh temporary directory and the
 * library in another. It then runs the host under mono with method names as arguments. The cases
 * assert on the exit code, the combined output streams and whether the proxy file exists. Dispose
 * deletes both directories after every case.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each case runs the stand-in host as its own process, since the subassembly's static
// constructor runs once a process and looks the template up beside the process's executable.
public class SubassemblyTests : IDisposable
{
    const string Library = "538191dcdd604431b49d58bd42b3bbc1.dll";
    /// <summary>
    /// Separate directories let a case tell whether the proxy is written beside the library or
    /// beside the executable.
    /// </summary>
    readonly string hostDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    readonly string libraryDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    string Template => Path.Combine(hostDir, "ProxyDllTemplate.tpl");

    string Proxy => Path.Combine(libraryDir, "538191dcdd604431b49d58bd42b3bbc1_Proxy.dll");

    public SubassemblyTests()
    {
        string built = AppDomain.CurrentDomain.BaseDirectory;
        File.Copy(Path.Combine(built, "Host.exe"), Path.Combine(hostDir, "Host.exe"));
        File.Copy(Path.Combine(built, "ProxyDllTemplate.tpl"), Template);
        File.Copy(Path.Combine(built, Library), Path.Combine(libraryDir, Library));
    }

    public void Dispose()
    {
        Directory.Delete(hostDir, true);
        Directory.Delete(libraryDir, true);
    }

    (int exitCode, string output) Run(params string[] methods)
    {
        // Method names are joined unquoted, so each must be one token; the host invokes them in
        // the order given.
        var info = new ProcessStartInfo("mono", $"\"{Path.Combine(hostDir, "Host.exe")}\" \"{Path.Combine(libraryDir, Library)}\" {string.Join(" ", methods)}")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using (Process host = Process.Start(info))
        {
            // Standard output is read to its end before standard error, and the asserts search the
            // joined text.
            string output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
            host.WaitForExit();
            return (host.ExitCode, output);
        }
    }

    [Fact]
    public void EachCallGoesThroughTheHelperBuiltBesideTheLibrary()
    {
        string[] methods = { "Draw", "GetLogicalNames", "GetInputParameters", "GetOutputParameters" };
        var (exitCode, output) = Run(methods);
        Assert.Equal(0, exitCode);
        // Each called method must print the subassembly name, its xaml file and version, which
        // shows the call passed through the proxy.
        foreach (string method in methods)
            Assert.Contains(method + ": Graben_verbaut_Bettungstyp_2_variabel_V2021 538191dcdd604431b49d58bd42b3bbc1.xaml 13.2.1758.0", output);
        Assert.True(File.Exists(Proxy));
        Assert.False(File.Exists(Path.Combine(hostDir, Path.GetFileName(Proxy))));
    }

    [Fact]
    public void HelperIsRebuiltOnlyWhenTheTemplateIsNewer()
    {
        Run("Draw");
        File.WriteAllText(Template, File.ReadAllText(Template).Replace("Report(\"Draw\")", "Report(\"Rebuilt\")"));
        // With equal write times the old proxy is kept and still prints Draw; only a template one
        // minute newer makes it rebuild and print Rebuilt.
        var built = new DateTime(2026, 1, 1);
        File.SetLastWriteTime(Proxy, built);
        File.SetLastWriteTime(Template, built);
        Assert.Contains("Draw: ", Run("Draw").output);
        File.SetLastWriteTime(Template, built.AddMinutes(1));
        Assert.Contains("Rebuilt: ", Run("Draw").output);
    }

    [Fact]
    public void ExistingHelperIsLoadedWhenNoTemplateIsFound()
    {
        // This first run builds the proxy, so the second run can still load it after the template
        // is deleted.
        Run("Draw");
        File.Delete(Template);
        var (exitCode, output) = Run("Draw");
        Assert.Equal(0, exitCode);
        Assert.Contains("Draw: ", output);
    }

    [Fact]
    public void TemplateThatDoesNotCompileFailsWithTheCompilerMessageAndLeavesNoHelper()
    {
        // The stray text after the template's code makes compilation fail.
        File.AppendAllText(Template, "stray");
        var (exitCode, output) = Run("Draw");
        Assert.NotEqual(0, exitCode);
        Assert.Matches(@"Failed to compile assembly from source!\s+\S+ : error CS\d+", output);
        Assert.False(File.Exists(Proxy));
    }
}
