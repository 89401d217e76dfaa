/*
 * Compiles C# source at runtime with CodeDom, or reuses an already loaded assembly of the same
 * name, then finds a method by namespace, class and function name. The object the method runs on
 * is kept in the instance field. LoadAssemblyAndGetMethod must run before Execute or
 * GetMethodInstance, because both read that field. The static LoadXMathFromDB switch picks between
 * compiled source and the built-in statistics type for every loader at once.
 */
using Microsoft.CSharp;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace BraveNor.Utilities
{
    /// <summary>
    /// Gets a statistics method either by compiling source code at runtime or from the built-in
    /// DralaNo.XMathStatistic, and invokes it on the object kept from loading.
    /// </summary>
    public class DynamicAssemblyLoader
    {
        /// <summary>
        /// Stays null when a static method is loaded; Invoke ignores the target for static methods.
        /// </summary>
        private object instance;

        public bool AssemblyLoaded { get; set; } = false;

        /// <summary>
        /// Static, so changing it affects every loader in the process.
        /// </summary>
        public static bool LoadXMathFromDB { get; set; } = true;

        public object Execute(MethodInfo method, params object[] args)
        {
            return method.Invoke(instance, args);
        }

        public MethodInfo LoadAssemblyAndGetMethod(string FunctionNames, string AssemblyName, string code, string exReferences, string namespacename, string classname, string functionname, bool isstatic)
        {

            if (LoadXMathFromDB)
            {
                Assembly asm = BuildAssembly(AssemblyName, code, exReferences);
                MethodInfo r = null;
                if (asm != null)
                {
                    r = GetMethod(asm, code, namespacename, classname, functionname, isstatic, out instance);
                    AssemblyLoaded = true;
                }
                return r;
            }
            else
            {
                instance = new DralaNo.XMathStatistic();
                AssemblyLoaded = true;
                return typeof(DralaNo.XMathStatistic).GetMethod(functionname);
            }


        }


        #region Private Methods
        private CodeDomProvider CreateCompiler()
        {
            return new Microsoft.CSharp.CSharpCodeProvider();
        }

        private Assembly BuildAssembly(string AssemblyName, string code, string exReferences)
        {

            // Matches the assembly's simple name without regard to letter case. A later call with
            // the same name reuses the loaded assembly and never compiles the new code it is
            // given.
            Assembly compiledAssembly = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name.ToUpperInvariant().Trim() == AssemblyName.ToUpper().Trim()).FirstOrDefault();
            if (compiledAssembly != null)
            {
                return compiledAssembly;
            }

            CodeDomProvider compiler = CreateCompiler();
            CompilerParameters cp = new CompilerParameters();
            cp.GenerateExecutable = false;
            cp.GenerateInMemory = true;
            cp.TreatWarningsAsErrors = false;
            cp.OutputAssembly = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AssemblyName);
            // References arrive as one comma-separated string with empty entries dropped. For
            // example, "System.dll,,System.Data.dll" gives two references.
            var ExtraReferences = exReferences.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (ExtraReferences.Count() > 0)
            {
                for (int i = 0; i < ExtraReferences.Count(); i++)
                {
                    cp.ReferencedAssemblies.Add(ExtraReferences[i]);
                }
            }
            CompilerResults cr = compiler.CompileAssemblyFromSource(cp, code);

            // Errors also holds warnings; only real errors make this throw.
            if (cr.Errors.HasErrors)
            {
                // Display compilation errors.
                StringBuilder sb = new StringBuilder("Compiler Errors :\r\n");
                foreach (CompilerError ce in cr.Errors)
                {
                    sb.AppendFormat("Line {0},{1}\t: {2}\n", ce.Line, ce.Column, ce.ToString());
                }

                throw new Exception(sb.ToString());
            }
            else
            {
                return cr.CompiledAssembly;
            }
        }

        private MethodInfo GetMethod(Assembly asm, string code, string namespacename, string classname, string functionname, bool isstatic, out object instance)
        {
            instance = null;

            Type t = null;
            if (isstatic)
            {
                t = asm.GetType(namespacename + "." + classname);
            }
            else
            {
                // Needs a public parameterless constructor. If the type is not found,
                // CreateInstance returns null and the GetType call that follows throws.
                instance = asm.CreateInstance(namespacename + "." + classname);
                t = instance.GetType();

            }

            // Returns null when no public method has this name, and throws AmbiguousMatchException
            // when several overloads share it.
            return t.GetMethod(functionname);

        }

        public MethodInfo GetMethodInstance(string functionname)
        {
            // Reads the kept instance, so it throws when nothing has been loaded or when the
            // loaded method was static.
            return instance.GetType().GetMethod(functionname);
        }

        #endregion

    }



}
