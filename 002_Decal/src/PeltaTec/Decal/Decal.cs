/*
 * Draws a material's main texture as one textured quad with immediate GL calls into whatever
 * render target is current. The nested Sprite holds the quad's placement: translate, rotate and
 * scale, measured from the target's centre. The _draw override hands Sprite the target size that
 * DecalBase keeps, and GetTRS and SetTRS read and write those three values.
 */
using UnityEngine;

namespace PeltaTec.Decal
{
  [System.Serializable]
  public class Decal : DecalBase
  {
    [System.Serializable]
    public class Sprite
    {
      public Vector2  translate;
      public float    rotate;
      public float    scale;

      Vector2 GetTextureSize(Material material, string propertyName = "_MainTex")
      {
        Texture texture = material.GetTexture(propertyName);
        if (texture == null)
        {
          // With no texture the size is zero, so the quad collapses to a point and nothing shows.
          return Vector2.zero;
        }
        return new Vector2(texture.width, texture.height);
      }

      /// <summary>
      /// テクスチャを指定座標へ描画(GL描画)
      /// <para>現在のレンダリングターゲットの「中心」から見た相対座標にて指定する</para>
      /// </summary>
      /// <param name="material">マテリアル</param>
      /// <param name="renderSize">レンダリングターゲットの大きさ</param>
      public void draw(Material material, Vector2 renderSize)
      {
        if (material == null) return;

        Vector2 textureSize = GetTextureSize(material, "_MainTex");
        // Multiplying by the texture scale makes a sub-rectangle of the texture keep its own pixel
        // size on the target.
        textureSize = Vector2.Scale(textureSize, material.mainTextureScale);

        // 変換用のMatrix
        Matrix4x4 localToScreenMatrix 
          = Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0f) + (Vector3)translate,
              Quaternion.Euler(0, 0, rotate),
              /*scale*/ new Vector3(scale, scale, 1));

        // 各量の定義
        float halfToX = textureSize.x / renderSize.x * 0.5f;
        // These are half extents in the 0..1 ortho space; a 128-pixel-wide texture on a 512 target
        // gives halfToX 0.125, so before scaling the quad covers a quarter of the width.
        float halfToY = textureSize.y / renderSize.y * 0.5f;

        // シェーダのPass数ループ(通常は1回)
        for (int i = 0; i < material.passCount; i++)
        {
          // シェーダに設定するプロパティをセットアップ
          material.SetPass(i);

          // LoadOrtho maps the target to 0..1 on both axes, which is why the matrix adds 0.5 so
          // that a translate of (0,0) centres the quad.
          GL.LoadOrtho();
          GL.MultMatrix(localToScreenMatrix);

          GL.Begin(GL.QUADS); // 矩形描画開始
          GL.TexCoord2(0.0f, 0.0f);
          GL.Vertex3(-halfToX, -halfToY, 0f);

          GL.TexCoord2(0.0f, 1.0f);
          GL.Vertex3(-halfToX, +halfToY, 0f);

          GL.TexCoord2(1.0f, 1.0f);
          GL.Vertex3(+halfToX, +halfToY, 0f);

          GL.TexCoord2(1.0f, 0.0f);
          GL.Vertex3(+halfToX, -halfToY, 0f);
          GL.End();   // 矩形描画終了
        }
      }
    }

    public Sprite sprite = new Sprite();

    public override void _draw()
    {
      sprite.draw(material, GetRenderTargetSize());
    }

    public object[] GetTRS()
    {
      // Returned in the order translate, rotate, scale, and the caller has to cast each element
      // back to Vector2, float and float.
      return new object[] { sprite.translate, sprite.rotate, sprite.scale };
    }

    public void SetTRS(Vector2 t, float r, float s)
    {
      sprite.translate  = t;
      sprite.rotate     = r;
      sprite.scale      = s;
    }
  }
}
