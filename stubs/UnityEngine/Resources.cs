// Stand-in for UnityEngine.Resources (Unity engine): loads the asset files under Application.dataPath/Resources
// (forms in AssetFiles.cs).
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return AssetFiles.Load(AssetFiles.ResourcesRoot, path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)AssetFiles.Load(AssetFiles.ResourcesRoot, path, typeof(T));
        }

        public static Object[] LoadAll(string path)
        {
            return AssetFiles.KeysIn(AssetFiles.ResourcesRoot, path).Select(Load).Where(a => a != null).ToArray();
        }

        // The next Load reads the file again; the object itself stays usable for whoever still holds it.
        public static void UnloadAsset(Object assetToUnload)
        {
            AssetFiles.Forget(assetToUnload);
        }

        public static void UnloadUnusedAssets()
        {
            AssetFiles.ForgetAll();
        }
    }
}
