/*
 * Base for decals that paint into one render target shared by every decal. SetRenderTarget must be
 * called before any draw, because GetRenderTargetSize and the blit subclasses read the static
 * field it sets. draw() returns early when there is no material or main texture, and otherwise
 * calls the subclass's _draw. The accessors go straight to the material.
 */
using UnityEngine;

namespace PeltaTec.Decal
{
  [System.Serializable]
  public abstract class DecalBase
  {
    public Material material;

    /// <summary>
    /// Static, so every decal instance draws into whichever texture SetRenderTarget set last.
    /// </summary>
    protected static RenderTexture renderTarget;
    /// <summary>
    /// The 1x1 transparent texture that SetTexture puts in place of null; made once.
    /// </summary>
    static Texture2D clearTexture;

    public static void SetRenderTarget(RenderTexture target)
    {
      Graphics.SetRenderTarget(target);
      renderTarget = target;
    }

    protected Vector2 GetRenderTargetSize()
    {
      return new Vector2(DecalBase.renderTarget.width,
          DecalBase.renderTarget.height);
    }

    public virtual Color GetColor(string propertyName="_Color")
    {
      return material.GetColor(propertyName);
    }

    public virtual void SetColor(Color c, string propertyName="_Color")
    {
      material.SetColor(propertyName, c);
    }

    public virtual Texture GetTexture(string propertyName="_MainTex")
    {
      return material.GetTexture(propertyName);
    }

    public virtual void SetTexture(Texture t, string propertyName="_MainTex")
    {
      if (material != null) {
        // A null texture becomes a 1x1 transparent texture, so draw() no longer skips the decal
        // but renders nothing visible. All calls share one.
        if (t == null) t = clearTexture;
        if (t == null) {
          // A single Alpha8 pixel set to clear; it is stored once in clearTexture and then reused.
          t             = new Texture2D(1, 1, TextureFormat.Alpha8, false);
          for (int y = 0; y < t.height; ++y) {
            for (int x = 0; x < t.width; ++x) {
              ((Texture2D)t).SetPixel(x, y, Color.clear);
            }
          }
          ((Texture2D)t).Apply();
          clearTexture = (Texture2D)t;
        }
        material.SetTexture(propertyName, t);
      }
    }

    public virtual void SetTextureOffsetScale(UIToolkit.UIUVRect uv, string propertyName="_MainTex")
    {
      if (material != null) {
        // The UV rectangle's lower-left corner becomes the texture offset and its dimensions
        // become the scale, so only that region of the texture is sampled.
        material.SetTextureOffset(propertyName, uv.lowerLeftUV);
        material.SetTextureScale(propertyName, uv.uvDimensions);
      }
    }

    public virtual void CloneMaterial()
    {
      if (material!=null) {
        // After the copy, later SetColor and SetTexture calls change only this decal's own
        // material; the name gains a "(Clone)" suffix.
        material = new Material(material);
        material.name = material.name + "(Clone)";
      }
    }

    public abstract void _draw();


    public void draw()
    {
      if (material == null || material.mainTexture == null) {
        return;
      }
      _draw();
    }
  }
}
