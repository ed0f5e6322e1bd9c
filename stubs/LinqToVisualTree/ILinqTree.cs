// Stand-in for the LinqToVisualTree library's ILinqTree<T> interface (not served on NuGet), used
// by RegistryFixerUI VisualTreeAdapter. Only the members the adapter implements.
using System.Collections.Generic;

namespace LinqToVisualTree
{
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();
        T Parent { get; }
    }
}
