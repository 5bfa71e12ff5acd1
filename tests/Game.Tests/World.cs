using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

// One test at a time: parts of the game run on the wall clock (GTimer, UILoad), so tests that share the
// machine's time would step their frames at uneven paces.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs a test body in a load context of its own, so the game's and the engine's statics
    /// (singletons, event tables, timers) start fresh for every test, as on a new start of the game.
    /// The body must be a lambda that captures nothing; it gets the persistent folder to play on.
    /// </summary>
    public static class World
    {
        public static string NewFolder() => Directory.CreateTempSubdirectory("inn-").FullName;

        public static void Run(Action<string> body)
        {
            string persistent = NewFolder();
            try { Run(body, persistent); }
            finally { Directory.Delete(persistent, true); }
        }

        public static void Run(Action<string> body, string persistent)
        {
            var context = new TestContext();
            try
            {
                Assembly copy = context.LoadFromAssemblyPath(typeof(World).Assembly.Location);
                MethodBase method = copy.ManifestModule.ResolveMethod(body.Method.MetadataToken);
                object target = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType, true);
                try { method.Invoke(target, new object[] { persistent }); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            finally { context.Unload(); }
        }

        /// <summary>Loads the game, the stand-ins, the host and this assembly anew; the test framework is shared.</summary>
        class TestContext : AssemblyLoadContext
        {
            public TestContext() : base(true) { }

            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name.StartsWith("xunit") || name.Name.StartsWith("Microsoft.") || name.Name.StartsWith("System."))
                    return null;
                string file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(file) ? LoadFromAssemblyPath(file) : null;
            }
        }
    }
}
