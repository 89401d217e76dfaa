/*
 * Tests the dynamic loader, which compiles C# source into a named assembly, finds a method on a
 * type and runs it through Execute. The Load helper removes the file named after the assembly from
 * the base directory after every call, and GUID-based names keep runs apart. The tests cover a
 * static and an instance method sharing one loaded assembly, compiler errors reported in the
 * exception text, warnings that do not block loading, and the statistics type returned when
 * LoadXMathFromDB is off.
 */
using System;
using System.IO;
using System.Reflection;
using BraveNor.Utilities;
using Xunit;

namespace DralaNo.Tests
{
    public class DynamicAssemblyLoaderTests
    {
        /// <summary>
        /// A static doubler and an accumulator starting at 10, so repeated calls reveal whether one
        /// instance is kept.
        /// </summary>
        private const string Code = @"namespace Calc {
    public static class Ops { public static int Twice(int x) { return x * 2; } }
    public class Acc { private int total = 10; public int Add(int x) { total += x; return total; } }
}";

        private static MethodInfo Load(DynamicAssemblyLoader loader, string name, string code, string cls, string fn, bool isStatic)
        {
            try
            {
                // Namespace, class and method are passed separately; System.dll is the only
                // reference, which is enough for this source.
                return loader.LoadAssemblyAndGetMethod(fn, name, code, "System.dll", "Calc", cls, fn, isStatic);
            }
            finally
            {
                // Runs even when compilation throws, so a failed test leaves no file behind;
                // File.Delete does not throw when the file is absent.
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
            }
        }

        [Fact]
        public void LoadAssemblyAndGetMethod_CompilesSourceAndExecuteCallsIt()
        {
            string name = "DynCalc" + Guid.NewGuid().ToString("N");
            var loader = new DynamicAssemblyLoader();
            MethodInfo twice = Load(loader, name, Code, "Ops", "Twice", true);
            Assert.True(loader.AssemblyLoaded);
            // 7 doubled gives 14.
            Assert.Equal(14, loader.Execute(twice, 7));

            // An instance method keeps its object between calls; the loaded assembly is reused
            // by name, so the changed code is not compiled.
            MethodInfo add = Load(loader, name, "this does not compile", "Acc", "Add", false);
            // The accumulator starts at 10: 10+3 gives 13, then 13+2 gives 15, proving that
            // Execute reuses one Acc object.
            Assert.Equal(13, loader.Execute(add, 3));
            Assert.Equal(15, loader.Execute(add, 2));
            // GetMethodInstance finds the method by name and must resolve to the same Acc type.
            Assert.Same(add.DeclaringType, loader.GetMethodInstance("Add").DeclaringType);
        }

        [Fact]
        public void LoadAssemblyAndGetMethod_ThrowsTheCompilerErrors()
        {
            string name = "DynBad" + Guid.NewGuid().ToString("N");
            var loader = new DynamicAssemblyLoader();
            // The undeclared y gives CS0103; the loader throws a plain Exception listing the
            // errors and leaves AssemblyLoaded false.
            var ex = Assert.Throws<Exception>(() => Load(loader, name, "namespace Calc { public class Bad { public int F() { return y; } } }", "Bad", "F", false));
            Assert.StartsWith("Compiler Errors :", ex.Message);
            Assert.Contains("CS0103", ex.Message);
            Assert.False(loader.AssemblyLoaded);
        }

        [Fact]
        public void LoadAssemblyAndGetMethod_CompilesSourceWithOnlyWarnings()
        {
            var loader = new DynamicAssemblyLoader();
            // The unused local produces only a warning, which must not count as a failure.
            MethodInfo f = Load(loader, "DynWarn" + Guid.NewGuid().ToString("N"),
                "namespace Calc { public static class Warn { public static int F() { int unused = 1; return 5; } } }", "Warn", "F", true);
            Assert.Equal(5, loader.Execute(f));
        }

        [Fact]
        public void LoadAssemblyAndGetMethod_GivesXMathStatisticWhenNotFromDB()
        {
            var loader = new DynamicAssemblyLoader();
            // LoadXMathFromDB is static and shared, so the finally block restores true for the
            // other tests.
            DynamicAssemblyLoader.LoadXMathFromDB = false;
            try
            {
                // With the flag off, the source arguments can be null and the method comes from
                // XMathStatistic.
                MethodInfo method = loader.LoadAssemblyAndGetMethod("GetResult", "unused", null, null, null, null, "GetResult", false);
                Assert.Equal(typeof(DralaNo.XMathStatistic), method.DeclaringType);
                Assert.Equal(11.0, loader.Execute(method, "10,12,3"));
                // MROUND takes its arguments as one text and returns text: 7 rounded to a multiple
                // of 2 gives "8".
                Assert.Equal("8", loader.Execute(loader.GetMethodInstance("MROUND"), "7,2"));
            }
            finally
            {
                DynamicAssemblyLoader.LoadXMathFromDB = true;
            }
        }
    }
}
