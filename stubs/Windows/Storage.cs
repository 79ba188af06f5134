// Stand-in for the Windows Runtime's Windows.Storage: the app's LocalSettings, kept in memory for
// the run.
using System.Collections.Generic;
using Windows.Foundation.Collections;

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        private ApplicationData()
        {
        }

        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();
    }

    public sealed class ApplicationDataContainer
    {
        internal ApplicationDataContainer()
        {
        }

        public IPropertySet Values { get; } = new PropertySet();
    }

    internal sealed class PropertySet : Dictionary<string, object>, IPropertySet
    {
    }
}
