using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace PeltaTec.UIToolkit
{
  /// <summary>
  /// Keeps sprites as quads of one mesh: sprite i owns vertices and UVs 4i to 4i+3 and triangle
  /// indices 6i to 6i+5. A subclass that owns the mesh pushes the arrays to it with
  /// updateMeshProperties.
  /// </summary>
  public abstract class UISpriteManager : MonoBehaviour
  {
    /// <summary>
    /// The base material of the mesh; its main texture is textureSize big.
    /// </summary>
    public Material material;
    public Vector2 textureSize;

    protected Mesh _mesh;
    protected MeshRenderer _meshRenderer;

    /// <summary>
    /// A slot per sprite; null marks a free slot.
    /// </summary>
    protected UISprite[] _sprites = new UISprite[0];
    protected Vector3[] vertices = new Vector3[0];
    protected Vector2[] uvs = new Vector2[0];
    protected int[] triIndices = new int[0];

    /// <summary>
    /// Set when the slots grew, so the mesh needs new triangles as well as new vertices.
    /// </summary>
    protected bool vertCountChanged;

    /// <summary>
    /// Set when a sprite came or went; the mesh is updated once a frame while it is set.
    /// </summary>
    protected bool meshIsDirty;

    /// <summary>
    /// Reads a TexturePacker atlas in its JSON (hash) form, frames by name:
    /// { "frames": { "name.png": { "frame": { "x": 0, "y": 0, "w": 64, "h": 32 }, ... }, ... } }
    /// and gives each frame's UV rectangle in a texture of textureSize.
    /// </summary>
    public static Dictionary<string, UITextureInfo> texturesFromTexturePackerJSON(TextAsset asset, Vector2 textureSize)
    {
      var textures = new Dictionary<string, UITextureInfo>();
      JsonData frames = JsonMapper.ToObject(asset.text)["frames"];

      foreach (string name in frames.Keys) {
        JsonData frame = frames[name]["frame"];
        var info = new UITextureInfo();
        info.uvRect = new UIUVRect((int)frame["x"], (int)frame["y"], (int)frame["w"], (int)frame["h"], textureSize);
        textures.Add(name, info);
      }
      return textures;
    }

    /// <summary>
    /// Adds count free slots and returns the index of the first of them.
    /// </summary>
    protected virtual int expandMaxSpriteLimit(int count)
    {
      int first = _sprites.Length;
      int total = first + count;

      System.Array.Resize(ref _sprites, total);
      System.Array.Resize(ref vertices, total * 4);
      System.Array.Resize(ref uvs, total * 4);
      System.Array.Resize(ref triIndices, total * 6);

      for (int i = first; i < total; i++) {
        // Two clockwise triangles of the quad: top-left, top-right, bottom-left and top-right,
        // bottom-right, bottom-left.
        int v = i * 4;
        int t = i * 6;
        triIndices[t + 0] = v + 0;
        triIndices[t + 1] = v + 3;
        triIndices[t + 2] = v + 1;
        triIndices[t + 3] = v + 3;
        triIndices[t + 4] = v + 2;
        triIndices[t + 5] = v + 1;
      }

      vertCountChanged = true;
      meshIsDirty = true;
      return first;
    }

    /// <summary>
    /// Puts the sprite in the first free slot, growing the slots when none is free, and sets its
    /// index and manager.
    /// </summary>
    public void addSprite(UISprite sprite)
    {
      int index = System.Array.IndexOf(_sprites, null);
      if (index < 0) {
        index = expandMaxSpriteLimit(_sprites.Length > 0 ? _sprites.Length : 4);
      }

      _sprites[index] = sprite;
      sprite.index = index;
      sprite.manager = this as UIToolkit;
      writeSprite(sprite);
    }

    /// <summary>
    /// Frees the sprite's slot; its quad collapses to a point. The sprite keeps its index.
    /// </summary>
    public void removeSprite(UISprite sprite)
    {
      if (sprite.index < 0 || sprite.index >= _sprites.Length || _sprites[sprite.index] != sprite) {
        return;
      }

      _sprites[sprite.index] = null;
      for (int i = sprite.index * 4; i < sprite.index * 4 + 4; i++) {
        vertices[i] = Vector3.zero;
        uvs[i]      = Vector2.zero;
      }
      meshIsDirty = true;
    }

    /// <summary>
    /// The sprite's quad in pixels from the top-left corner, y growing downwards as negative y,
    /// at z = depth; its UVs from its UV frame.
    /// </summary>
    void writeSprite(UISprite sprite)
    {
      int v = sprite.index * 4;
      Rect f = sprite.frame;
      vertices[v + 0] = new Vector3(f.xMin, -f.yMin, sprite.depth);
      vertices[v + 1] = new Vector3(f.xMin, -f.yMax, sprite.depth);
      vertices[v + 2] = new Vector3(f.xMax, -f.yMax, sprite.depth);
      vertices[v + 3] = new Vector3(f.xMax, -f.yMin, sprite.depth);

      Vector2 lowerLeft = sprite.uvFrame.lowerLeftUV;
      Vector2 size      = sprite.uvFrame.uvDimensions;
      uvs[v + 0] = new Vector2(lowerLeft.x, lowerLeft.y + size.y);
      uvs[v + 1] = lowerLeft;
      uvs[v + 2] = new Vector2(lowerLeft.x + size.x, lowerLeft.y);
      uvs[v + 3] = lowerLeft + size;
      meshIsDirty = true;
    }

    /// <summary>
    /// Pushes the vertices and UVs to the mesh, and the triangles when the slots grew.
    /// </summary>
    protected void updateMeshProperties()
    {
      if (vertCountChanged) {
        _mesh.Clear();
      }
      _mesh.vertices  = vertices;
      _mesh.uv        = uvs;
      if (vertCountChanged) {
        vertCountChanged = false;
        _mesh.triangles = triIndices;
      }
      _mesh.RecalculateBounds();
    }
  }
}
