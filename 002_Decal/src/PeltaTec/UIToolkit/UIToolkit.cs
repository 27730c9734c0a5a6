using UnityEngine;

namespace PeltaTec.UIToolkit
{
  /// <summary>
  /// The sprite manager behaviour: it draws its sprites as one mesh of its GameObject, with the
  /// base material and the sub-mesh materials of UISpriteManager2.
  /// </summary>
  public class UIToolkit : UISpriteManager2
  {
    protected virtual void Awake()
    {
      MeshFilter meshFilter = GetComponent<MeshFilter>();
      if (meshFilter == null) {
        meshFilter = gameObject.AddComponent<MeshFilter>();
      }
      _mesh = meshFilter.mesh;

      _meshRenderer = GetComponent<MeshRenderer>();
      if (_meshRenderer == null) {
        _meshRenderer = gameObject.AddComponent<MeshRenderer>();
      }

      // The material set on the component wins; otherwise the one already on the renderer is used.
      if (material != null) {
        _meshRenderer.sharedMaterial = material;
      } else {
        material = _meshRenderer.sharedMaterial;
      }

      if (material != null && material.mainTexture != null) {
        textureSize = new Vector2(material.mainTexture.width, material.mainTexture.height);
      }
    }

    /// <summary>
    /// Once a frame, after the sprites have changed in Update, the changes reach the mesh.
    /// </summary>
    protected virtual void LateUpdate()
    {
      if (meshIsDirty) {
        meshIsDirty = false;
        updateMeshProperties();
      }
    }
  }
}
