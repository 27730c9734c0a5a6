/*
 * Tests for three UI and decal features: sub-mesh sprites in a UIToolkit, TexturePacker JSON
 * parsed into UIUVRect regions, and decals drawing into a RenderTexture, whose recorded draws the
 * test inspects. NewMaterial gives each test a fresh material whose shader has _MainTex and
 * _Color. Each test calls Engine.Reset first.
 */
using System.Linq;
using PeltaTec.Decal;
using PeltaTec.UIToolkit;
using UnityEngine;
using Xunit;

// Sub-mesh sprites, the face atlas's UV rectangles and decal drawing.
public class UIToolkitDecalTests
{
  /// <summary>
  /// When the texture is null, the material has no main texture set.
  /// </summary>
  static Material NewMaterial(Texture texture = null)
  {
    var material = new Material(Shader.Create("Test/Decal", "_MainTex", "_Color"));
    if (texture != null) material.mainTexture = texture;
    return material;
  }

  [Fact]
  public void SubMeshSpriteGetsItsOwnMaterialAndSubMesh()
  {
    Engine.Reset();
    // As a scene holds it: the component's material is set before it wakes.
    var go = new GameObject("UI");
    // The object starts inactive so the material is in place before the toolkit wakes, and
    // textureSize is then read from that material's 512 x 256 texture.
    go.SetActive(false);
    var ui = go.AddComponent<UIToolkit>();
    ui.material = NewMaterial(new Texture2D(512, 256));
    go.SetActive(true);
    Assert.Equal(new Vector2(512, 256), ui.textureSize);

    var first = UISubMeshSprite.create(ui, new Texture2D(64, 32), 10, 20, 1);
    var secondTexture = new Texture2D(16, 8);
    var second = UISubMeshSprite.create(ui, secondTexture, 0, 0, 0);
    Engine.Frame();

    var renderer = go.GetComponent<MeshRenderer>();
    Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
    // There are three materials: the toolkit's own plus one for each sub-mesh sprite, and each
    // material is matched by a sub-mesh.
    Assert.Equal(3, renderer.sharedMaterials.Length);
    Assert.Equal(renderer.sharedMaterials.Length, mesh.subMeshCount);
    int[] tris = mesh.GetTriangles(1);
    Assert.Equal(6, tris.Length);
    // Sprites have four vertices each, so dividing a vertex index by 4 gives the sprite index. Six
    // indices make the two triangles of the first sprite's quad.
    Assert.All(tris, t => Assert.Equal(first.index, t / 4));
    Assert.Equal(10f, tris.Min(t => mesh.vertices[t].x));
    // The x range runs from the position 10 to 10 + 64 = 74, the width of the sprite's texture.
    Assert.Equal(74f, tris.Max(t => mesh.vertices[t].x));
    Assert.Equal(new Vector2(64, 32), ui.getSubTextureSize(first));
    Assert.Equal(new Vector2(16, 8), ui.getSubTextureSize(second));

    // Dropping the first moves the second's material and sub-mesh from 2 to 1.
    first.destroy();
    Engine.Frame();
    Assert.Equal(2, renderer.sharedMaterials.Length);
    Assert.Same(secondTexture, renderer.sharedMaterials[1].mainTexture);
    Assert.Equal(2, mesh.subMeshCount);
    Assert.All(mesh.GetTriangles(1), t => Assert.Equal(second.index, t / 4));
    Assert.Equal(6, mesh.GetTriangles(1).Length);
    Assert.Equal(new Vector2(16, 8), ui.getSubTextureSize(second));
  }

  [Fact]
  public void TexturePackerFramesBecomeUVRects()
  {
    Engine.Reset();
    var json = new TextAsset(@"{ ""frames"": {
      ""f_e_00_anger_l.png"": { ""frame"": { ""x"": 0, ""y"": 0, ""w"": 64, ""h"": 32 }, ""rotated"": false },
      ""f_e_00_anger_r.png"": { ""frame"": { ""x"": 64, ""y"": 96, ""w"": 32, ""h"": 32 }, ""rotated"": false } },
      ""meta"": { ""size"": { ""w"": 256, ""h"": 128 } } }");
    // Left: x 0..64 and y 0..32 on 256 x 128 give u 0 and v = 1 - 32/128 = 0.75, with size 64/256
    // by 32/128 = 0.25 by 0.25. Right: y 96 + 32 = 128 gives v 0, and u = 64/256 = 0.25.
    var frames = UISpriteManager.texturesFromTexturePackerJSON(json, new Vector2(256, 128));

    Assert.Equal(2, frames.Count);
    UIUVRect left = frames["f_e_00_anger_l.png"].uvRect, right = frames["f_e_00_anger_r.png"].uvRect;
    // Top-left pixel origin becomes a lower-left UV origin.
    Assert.Equal(new Vector2(0f, 0.75f), left.lowerLeftUV);
    Assert.Equal(new Vector2(0.25f, 0.25f), left.uvDimensions);
    Assert.Equal(new Vector2(0.25f, 0f), right.lowerLeftUV);
    Assert.Equal(new Vector2(0.125f, 0.25f), right.uvDimensions);
    // The rectangle built from pixels equals the parsed one, so == compares values.
    Assert.True(left == new UIUVRect(0, 0, 64, 32, new Vector2(256, 128)));
    Assert.True(left != UIUVRect.zero && left != right);
  }

  [Fact]
  public void DecalsDrawIntoTheRenderTarget()
  {
    Engine.Reset();
    var rt = new RenderTexture(256, 256, 0, RenderTextureFormat.ARGB32);
    var texture = new Texture2D(64, 64);
    // A decal with a texture draws as a Blit of that texture, which is the second recorded draw.
    var skin = new DecalBlit { material = NewMaterial(texture) };
    var lr = new DecalLR { material = NewMaterial(), decalR = new DecalBlit { material = NewMaterial() } };
    lr.CloneMaterial();
    lr.SetTexture(texture);
    lr.SetColor(new Color(1f, 0.5f, 0.25f, 1f));
    var size = new Vector2(64, 64);
    // The left region is the left half of the 64 x 64 texture (offset 0,0 and scale 0.5,1), and
    // the right region is the right half (offset 0.5,0).
    lr.SetTextureOffsetScale(new UIUVRect(0, 0, 32, 64, size), new UIUVRect(32, 0, 32, 64, size));
    lr.SetTRS(new Vector2(0.25f, 0.1f), 30f, 2f);
    // This decal has no texture and records no draw, so the two quads both come from lr.
    var empty = new Decal { material = NewMaterial() };
    empty.SetTRS(Vector2.zero, 0f, 1f);

    // As RenderTex.Update draws.
    DecalBase.SetRenderTarget(rt);
    GL.Clear(false, true, Color.clear);
    skin.draw();
    lr.draw();
    empty.draw();

    Assert.Equal(new[] { "Clear", "Blit", "Quad", "Quad" }, rt.draws.Select(d => d.kind));
    Assert.Same(texture, rt.draws[1].source);
    Graphics.DrawCall l = rt.draws[2], r = rt.draws[3];
    Assert.Equal(new Vector2(0f, 0f), l.material.mainTextureOffset);
    Assert.Equal(new Vector2(0.5f, 1f), l.material.mainTextureScale);
    Assert.Equal(new Vector2(0.5f, 0f), r.material.mainTextureOffset);
    Assert.Equal(new Color(1f, 0.5f, 0.25f, 1f), r.material.color);
    Assert.Same(texture, r.material.mainTexture);
    // A 32 x 64 px region at scale 2 on a 256 target: half extents 0.125 by 0.25 before rotating.
    Vector3 lc = (l.vertices[0] + l.vertices[2]) * 0.5f, rc = (r.vertices[0] + r.vertices[2]) * 0.5f;
    // The two centres sit at the same height, at equal distances on either side of x = 0.5.
    Assert.Equal(new Vector3(0.75f, 0.6f, 0f), lc);
    Assert.Equal(new Vector3(0.25f, 0.6f, 0f), rc);
    Assert.Equal(new Vector2(0f, 0f), l.uv[0]);
    Assert.Equal(new Vector2(1f, 1f), l.uv[2]);
    // The right quad is the left one mirrored about x = 0.5 (its corners in mirrored order).
    for (int i = 0; i < 4; i++) {
      Assert.Equal(new Vector3(1f - l.vertices[3 - i].x, l.vertices[3 - i].y, 0f), r.vertices[i]);
    }
    // The edge from corner 0 to corner 1 is the full height: 64 px × 2 / 256 = 0.5. Rotating by 30
    // degrees keeps that length.
    Assert.Equal(0.25f * 2f, (l.vertices[1] - l.vertices[0]).magnitude, 4);
  }
}
