/*
 * Draws a mirrored pair. The inherited sprite is drawn with this decal's material, and a second
 * sprite is drawn with decalR's material. The texture, UV, colour and clone calls are forwarded to
 * both halves so that they stay matched.
 */
using UnityEngine;

namespace PeltaTec.Decal
{
  [System.Serializable]
  public class DecalLR : Decal
  {
    public DecalBlit  decalR;
    Sprite      spriteR = new Sprite();

    public override void _draw()
    {
      base._draw();
      // The copy is mirrored about the target's vertical centre line: translate (0.29, 0.02) with
      // rotate 10 becomes (-0.29, 0.02) with rotate -10, and the scale stays the same.
      spriteR.translate = new Vector2(-sprite.translate.x, sprite.translate.y);
      spriteR.rotate    = -sprite.rotate;
      spriteR.scale     = sprite.scale;
      spriteR.draw(decalR.material, GetRenderTargetSize());
    }

    public override void SetTexture(Texture t, string propertyName="_MainTex")
    {
      base.SetTexture(t, propertyName);
      decalR.SetTexture(t, propertyName);
    }

    public void SetTextureOffsetScale(UIToolkit.UIUVRect uvL, UIToolkit.UIUVRect uvR, string propertyName="_MainTex")
    {
      base.SetTextureOffsetScale(uvL, propertyName);
      decalR.SetTextureOffsetScale(uvR, propertyName);
    }

    public override void SetColor(Color c, string propertyName="_Color")
    {
      base.SetColor(c, propertyName);
      decalR.SetColor(c, propertyName);
    }

    public override void CloneMaterial()
    {
      base.CloneMaterial();
      decalR.CloneMaterial();
    }
  }
}
