/*
 * Base component that composites decals into its own square RenderTexture. Awake creates that
 * texture at the chosen size, clones the skin material and calls the subclass's clone. Update
 * redraws only while the dirty counter is above zero, lowering it by one each frame: it clears the
 * texture, blits the skin, then calls the subclass's draw. Setup moves the original texture of
 * each matching material into the skin and points the material at the frame buffer.
 */
using UnityEngine;

using PeltaTec.Decal;

public abstract class RenderTex : MonoBehaviour
{
  public enum rtSize
  {
    Size16 = 16,
    Size32 = 32,
    Size64 = 64,
    Size128 = 128,
    Size256 = 256,
    Size512 = 512,
    Size1024 = 1024
  }

  public RenderTex.rtSize renderTextureSize;
  public string materialName;
  public DecalBlit skin;

  [HideInInspector]
  public RenderTexture frameBuffer;

  int dirty = 0;

  virtual protected void Awake()
  {
    RenderTexture rt = new RenderTexture((int)this.renderTextureSize, (int)this.renderTextureSize, 0, RenderTextureFormat.Default);
    rt.name = materialName + "(Clone)";
    frameBuffer = rt;

    skin.CloneMaterial();
    clone();
  }

  void Start()
  {
    // Forces one redraw on the first Update after Start.
    dirty = 1;
  }

  void OnDestroy()
  {
    Destroy(frameBuffer);
  }

  public void Update()
  {
    if (dirty == 0) return;
    dirty--;

    DecalBase.SetRenderTarget(frameBuffer);
    GL.Clear(false, true, Color.clear);

    skin.draw();
    draw();
  }

  void OnApplicationPause(bool pauseStatus)
  {
    if (pauseStatus) return;
    // After the app resumes, the texture is redrawn on two frames.
    changed(2);
  }

  public virtual void changed(int count = 1)
  {
    dirty = count;
  }

  public virtual void Setup(Material[] materials)
  {
    foreach (Material mat in materials)
    {
      object[] names = Avatar.ParseName(mat.name);
      string part = (string)names[0];
      // The first element that Avatar.ParseName returns is the part name, and it must equal
      // materialName.
      if (part != materialName) continue;

      Texture texture = mat.mainTexture;
      skin.material.mainTexture = texture;
      mat.mainTexture = frameBuffer;
    }
    changed(1);
  }

  protected abstract void clone();
  protected abstract void draw();
}
