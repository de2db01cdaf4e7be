// Stand-in for UnityEngine.ResourceManagement.ResourceProviders.SceneInstance (Addressables): the scene a
// LoadSceneAsync handle gives.
namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal readonly string m_Name;

        internal SceneInstance(string name)
        {
            m_Name = name;
        }
    }
}
