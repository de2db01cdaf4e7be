// Stand-in for UnityEngine.Vector3Int (Unity engine): 3D integer vector, converts implicitly to Vector3.
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3Int
    {
        /// <summary>
        /// x, y and z are plain public fields in this stub, whereas Unity exposes them as
        /// properties.
        /// </summary>
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3(Vector3Int v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
        }
    }
}
