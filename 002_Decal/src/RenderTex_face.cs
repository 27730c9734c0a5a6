/*
 * Paints the face: mirrored eye and brow pairs and a single mouth are drawn over the skin texture,
 * each with a default placement. clone gives each decal its own copy of its material during the
 * base Awake. Setup also points any material whose part is "nose" at the same frame buffer.
 */
using UnityEngine;
using PeltaTec.Decal;

public class RenderTex_face : RenderTex
{
  /// <summary>
  /// A translate of 0.29 places the left brow 0.29 of the target width from the centre, and its
  /// mirrored right half sits at -0.29.
  /// </summary>
  public DecalLR brow = new DecalLR() {
            material = null,
            sprite = new Decal.Sprite() {
              translate = new Vector2(0.29f, 0.02f),
              rotate = 0.0f,
              scale = 1.1f,
            },
            decalR = new DecalBlit() {
              material = null,
            }
          };
  public DecalLR eye = new DecalLR() {
            material = null,
            sprite = new Decal.Sprite() {
              translate = new Vector2(0.26f, -0.1f),
              rotate = 0.0f,
              scale = 1.4f,
            },
            decalR = new DecalBlit() {
              material = null,
            }
          };
  public Decal mouth = new Decal() {
            material = null,
            sprite = new Decal.Sprite() {
              translate = new Vector2(0.00f, -0.34f),
              rotate = 0.0f,
              scale = 1.4f,
            }
          };

  string[] layerNames = new string[] { "nose" };

  protected override void clone()
  {
    brow.CloneMaterial();
    eye.CloneMaterial();
    mouth.CloneMaterial();
  }

  protected override void draw()
  {
    // Eye, brow, mouth: each later decal paints over the ones before it.
    eye.draw();
    brow.draw();
    mouth.draw();
  }

  public override void Setup(Material[] materials)
  {
    base.Setup(materials);

    foreach (Material mat in materials)
    {
      object[] names = Avatar.ParseName(mat.name);
      string part = (string)names[0];

      foreach (string layer in layerNames)
      {
        if (part != layer) continue;
        mat.mainTexture = frameBuffer;
      }
    }
  }
}
