using UnityEngine;

namespace MapEditor
{
    /// <summary>
    /// The map-editing object of a scene: its children are the tiles, named by tile index, and
    /// sceneData gives the formation centres.
    /// </summary>
    public class MapGenerator : MonoBehaviour
    {
        public SceneData sceneData;
    }
}
