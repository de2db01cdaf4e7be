// Stand-in for UnityEngine.AddressableAssets.ResourceLocators.IResourceLocator (Addressables): a catalog of keys, as
// UpdateCatalogs gives them (none here: there is no remote catalog).
using System.Collections.Generic;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        IEnumerable<object> Keys { get; }
    }
}
