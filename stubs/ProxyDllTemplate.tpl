// Stand-in for the host's proxy template. The host's runtime that draws the geometry is not
// rebuilt: each method only reports that the call reached the helper built from this template.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        private static void Report(string method)
        {
            System.Console.WriteLine(method + ": %SubassemblyClassName_Proxy% %XamlFileName_Proxy%.xaml %Version_Proxy%");
        }

        public void Draw() { Report("Draw"); }

        public void GetLogicalNames() { Report("GetLogicalNames"); }

        public void GetInputParameters() { Report("GetInputParameters"); }

        public void GetOutputParameters() { Report("GetOutputParameters"); }
    }
}
