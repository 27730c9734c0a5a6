/*
 * Builds a name label from a TextMesh. Awake gives it a new material made from a shader found by
 * name, using the font's own texture. Each LateUpdate turns the label to match the camera's
 * rotation and shrinks it when the camera comes nearer than length. Set and SetColor use the
 * TextMesh and material that Awake stores, so Awake has to run first.
 */
using UnityEngine;

public class AvatarName : MonoBehaviour
{
  public Shader nameShader;

  TextMesh textMesh;
  Material fontMat;

  // 表示する距離
  public float length = 2f;
  /// <summary>
  /// Shared by every label; the first Start that finds it null fills it from Camera.main, and
  /// LateUpdate does nothing while it stays null.
  /// </summary>
  public static Camera camera = null;

  void Awake()
  {
    string shaderName = "Avatar/GUI/Text Shader";
    nameShader = Shader.Find(shaderName);

    if (nameShader == null)
    {
      Debug.LogError("Shader not found:" + shaderName);
    }

    this.textMesh = gameObject.GetComponent<TextMesh>();
    this.fontMat = new Material(nameShader);

    fontMat.mainTexture = textMesh.font.material.mainTexture;

    MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
    if (meshRenderer == null)
      meshRenderer = gameObject.AddComponent<MeshRenderer>();
    meshRenderer.material = fontMat;
    meshRenderer.castShadows = false;
    meshRenderer.receiveShadows = false;
  }

  void Start()
  {
    if (AvatarName.camera == null)
      AvatarName.camera = Camera.main.GetComponent<Camera>();
  }

  void Update()
  {
  }

  void LateUpdate()
  {
    if (AvatarName.camera == null)
      return;

    float sdist = Vector3.Distance(AvatarName.camera.transform.position, transform.position);
    if (sdist < length)
    {
      // Scale grows linearly with distance up to full size; with length 2 and the camera 1 unit
      // away, the label is drawn at half size.
      transform.localScale = Vector3.one * (sdist / length);
    }
    else
    {
      transform.localScale = Vector3.one;
    }

    transform.rotation = AvatarName.camera.transform.rotation;
  }

  public void Set(string name)
  {
    textMesh.text = name;
  }

  public void SetColor(Color col)
  {
    fontMat.color = col;
  }
}
