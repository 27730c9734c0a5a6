using UnityEngine;

namespace PeltaTec.UIToolkit
{
  /// <summary>
  /// A pixel rectangle of a texture as UVs: its lower-left corner and its size, both in 0..1.
  /// </summary>
  public struct UIUVRect
  {
    public Vector2 lowerLeftUV;
    public Vector2 uvDimensions;

    /// <summary>
    /// No rectangle at all; a frame that was not found.
    /// </summary>
    public static readonly UIUVRect zero = new UIUVRect();

    /// <summary>
    /// The rectangle is given by its top-left corner, y growing downwards, as TexturePacker and
    /// image editors give it, while UVs grow upwards. For example, (0, 0, 64, 32) of a 256 x 128
    /// texture has its lower-left UV at (0, 0.75) and its size (0.25, 0.25).
    /// </summary>
    public UIUVRect(int x, int y, int width, int height, Vector2 textureSize)
    {
      lowerLeftUV  = new Vector2(x / textureSize.x, 1f - (y + height) / textureSize.y);
      uvDimensions = new Vector2(width / textureSize.x, height / textureSize.y);
    }

    public static bool operator ==(UIUVRect a, UIUVRect b)
    {
      return a.lowerLeftUV.x == b.lowerLeftUV.x && a.lowerLeftUV.y == b.lowerLeftUV.y
        && a.uvDimensions.x == b.uvDimensions.x && a.uvDimensions.y == b.uvDimensions.y;
    }

    public static bool operator !=(UIUVRect a, UIUVRect b)
    {
      return !(a == b);
    }

    public override bool Equals(object obj)
    {
      return obj is UIUVRect && this == (UIUVRect)obj;
    }

    public override int GetHashCode()
    {
      return System.HashCode.Combine(lowerLeftUV.x, lowerLeftUV.y, uvDimensions.x, uvDimensions.y);
    }
  }
}
