/*
 * Draws by blitting its material's main texture through the material onto the shared render
 * target, then sets that texture back.
 */
using UnityEngine;

namespace PeltaTec.Decal
{
  [System.Serializable]
  public class DecalBlit : DecalBase
  {
    public override void _draw()
    {
      Texture texture = GetTexture("_MainTex");
      Graphics.Blit(texture, DecalBase.renderTarget, this.material);
      SetTexture(texture, "_MainTex");
    }
  }
}
