using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace sollatix.cslib.Tests
{
    /// <summary>
    /// Does the Windows host's part: src names its types "..., Windows, ContentType=WindowsRuntime",
    /// which .NET will not load by itself, so the simple name Windows is answered with the stand-in.
    /// </summary>
    internal static class WindowsResolver
    {
        [ModuleInitializer]
        internal static void Register()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                return new AssemblyName(args.Name).Name == "Windows" ? typeof(Windows.Foundation.Point).Assembly : null;
            };
        }
    }
}
