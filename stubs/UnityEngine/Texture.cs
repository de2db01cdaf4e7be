// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat, RenderTexture, ImageConversion and Font (Unity engine):
// sizes and settings only; no pixels exist because nothing is rendered.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width, m_Height;
    }

    public class Texture2D : Texture
    {
        readonly bool m_MipChain;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_MipChain = mipChain;
        }

        public int mipmapCount
        {
            get { return m_MipChain ? (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(m_Width, m_Height)), 2)) + 1 : 1; }
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Only Unity's bounds check is kept. Nothing is copied from RenderTexture.active.
            if (destX + source.width > m_Width || destY + source.height > m_Height)
                Debug.LogError("Trying to read pixels out of bounds");
        }

        public void Apply()
        {
        }

        public byte[] EncodeToJPG()
        {
            Debug.LogWarning("Texture2D.EncodeToJPG: no renderer here, so there is no image to encode");
            return new byte[0];
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            Debug.LogWarning("ImageConversion.LoadImage: images are not decoded here");
            // Unity decodes PNG or JPG data and resizes tex to fit it. Here tex is left as it was.
            return false;
        }
    }

    // fontSize from the asset.
    public class Font : Object
    {
        public int fontSize;
    }
}
