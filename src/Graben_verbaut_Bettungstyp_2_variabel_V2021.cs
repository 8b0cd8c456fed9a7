namespace Subassembly
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    ///  Subassembly. Do not deriving this class.
    /// </summary>
    internal class Graben_verbaut_Bettungstyp_2_variabel_V2021 
    {
        /// <summary>
        /// _subassemblyProxy.
        /// </summary>
        private static object _subassemblyProxy;

        /// <summary>
        /// MehthodInfo of the Draw.
        /// </summary>
        private static MethodInfo _DrawMethod;

        /// <summary>
        /// MehthodInfo of the GetLogicalNames.
        /// </summary>
        private static MethodInfo _GetLogicalNamesMethod;

        /// <summary>
        /// MehthodInfo of the GetInputParameters.
        /// </summary>
        private static MethodInfo _GetInputParametersMethod;

        /// <summary>
        /// MehthodInfo of the GetOutputParameters.
        /// </summary>
        private static MethodInfo _GetOutputParametersMethod;

        /// <summary>
        /// Initializes static members of the <see cref="Graben_verbaut_Bettungstyp_2_variabel_V2021"/> class.
        /// </summary>
        static Graben_verbaut_Bettungstyp_2_variabel_V2021()
        {
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;      
            string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The library sits beside this assembly, while the template is looked up beside the
            // host executable, so the two folders can differ.
            string outputDLLFile = Path.Combine(assemblyDirectory, "538191dcdd604431b49d58bd42b3bbc1_Proxy.dll");
            string hostDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            string templateFile = Path.Combine(hostDirectory, "ProxyDllTemplate.tpl");
            bool needCompile = false;
            // A missing helper library always forces a build, even without a template; ReadAllText
            // then throws, which escapes the static constructor as a TypeInitializationException.
            if (!File.Exists(outputDLLFile))
            {
                needCompile = true;
            }
            else if(File.Exists(templateFile))
            {
                DateTime writeTimeDll = File.GetLastWriteTime(outputDLLFile);
                DateTime writeTimeTemplate = File.GetLastWriteTime(templateFile);
                // Rebuild only when the template was written after the library; equal timestamps
                // keep the existing library.
                if (writeTimeDll < writeTimeTemplate)
                    needCompile = true;
            }
            // When the helper library exists but no template is found, the existing library is
            // loaded as it is.
            
            if(needCompile)
            {
                string templateCodes = File.ReadAllText(templateFile);
                // The placeholders must match the template text exactly; any that don't match stay
                // in the source and usually break the compile.
                string proxyCode = templateCodes.Replace("%SubassemblyClassName_Proxy%", "Graben_verbaut_Bettungstyp_2_variabel_V2021");
                proxyCode = proxyCode.Replace("%XamlFileName_Proxy%", "538191dcdd604431b49d58bd42b3bbc1");
                proxyCode = proxyCode.Replace("%Version_Proxy%", "13.2.1758.0");
                string[] assembliesReferenced = { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
                // The old library is deleted before compiling, so a failed compile leaves no
                // library behind and the next load attempt rebuilds from the template.
                if(File.Exists(outputDLLFile))
                    File.Delete(outputDLLFile);
                CompileCodes(proxyCode, assembliesReferenced, outputDLLFile);
            }
           
            InitializeMethods(outputDLLFile);
        }

        /// <summary>
        /// Initializes Mehthods.
        /// </summary>
        /// <param name="dllFile">dll file path</param>
        private static void InitializeMethods(string dllFile)
        {
            try
            {
                // LoadFrom locks the file for the life of the process, so a later rebuild in the
                // same process cannot overwrite it.
                Assembly assem = Assembly.LoadFrom(dllFile);
                // The throwOnError flag makes a missing type land in the catch before any
                // member is set.
                Type type = assem.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Graben_verbaut_Bettungstyp_2_variabel_V2021", true);
                _DrawMethod = type.GetMethod("Draw");
                _GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = type.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
                // Each method is found only by name, so an overloaded name in the helper throws
                // AmbiguousMatchException and a missing one yields null.
                _subassemblyProxy = Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Failed to load the helper library " + dllFile, e);
            }
        }

        /// <summary>
        /// Compiles codes.
        /// </summary>
        /// <param name="sourceCodes">the source codes.</param>
        /// <param name="assembliesReferenced">the assemblies referenced in string array.</param>
        /// <param name="outputDLLPath">the output dll path.</param>
        private static void CompileCodes(
            string sourceCodes,
            string[] assembliesReferenced,
            string outputDLLPath)
        {
            // The third argument asks for debug information to be included in the library.
            var cp = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
            cp.GenerateExecutable = false;
            using (Microsoft.CSharp.CSharpCodeProvider cs = new Microsoft.CSharp.CSharpCodeProvider())
            {
                System.CodeDom.Compiler.CompilerResults cr = cs.CompileAssemblyFromSource(cp, sourceCodes);
                if (cr.Errors.HasErrors)
                {
                    // Compiler messages are appended to help diagnose a bad template.
                    throw new ApplicationException("Failed to compile assembly from source!" + Environment.NewLine + string.Join(Environment.NewLine, System.Linq.Enumerable.Cast<object>(cr.Errors)));
                }
            }
        }

        /// <summary>
        ///  Gets geometry points and codes for drawing subassembly. This method is generated by Autodesk.SubassemblyComposer.exe.. Do not modify it.
        /// </summary>
        public void Draw()
        {
            // The helper's Draw takes no arguments; Invoke wraps any exception it throws in
            // TargetInvocationException.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        /// <summary>
        ///  Gets logical names of point or link collections. This method is generated by Autodesk.SubassemblyComposer.exe.. Do not modify it.
        /// </summary>
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        /// <summary>
        ///  Gets output parameters of the subassembly. This method is generated by Autodesk.SubassemblyComposer.exe.. Do not modify it.
        /// </summary>
        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        /// <summary>
        ///  Gets input parameters of the subassembly. This method is generated by Autodesk.SubassemblyComposer.exe.. Do not modify it.
        /// </summary>
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}
