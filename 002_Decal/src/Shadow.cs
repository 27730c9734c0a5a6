/*
 * Adds two shadow decals on top of the body texture, their strength set by the view angle. Update
 * finds a pivot bone by reflection and turns this object to the bone's yaw. Each LateUpdate sets
 * the alpha of both decals from their normals, forces RenderTex_body to redraw at once, blits the
 * shadows into the frame buffer that redraw left bound, and then resets the render target to null.
 */
using UnityEngine;
using System.Reflection;

using PeltaTec.Decal;

public class Shadow : MonoBehaviour
{
  [System.Serializable]
  public class DecalShadow : DecalBlit
  {
    public Vector3 normal;

    public void SetTexture(Texture texture)
    {
      material.mainTexture = texture;
    }

    public void SetAlpha(float a)
    {
      material.color = new Color(1.0f, 1.0f, 1.0f, a);
    }
  };

  public DecalShadow shadowDecalL;
  public DecalShadow shadowDecalR;

  RenderTex_body renderBody;

  Transform pivot;
  public string nodeName = "bone_top/Y_move/heel_height/Root";

  void Awake()
  {
    shadowDecalL.material = new Material(shadowDecalL.material);
    shadowDecalR.material = new Material(shadowDecalR.material);

    renderBody = GetComponent<RenderTex_body>();
  }

  void Update()
  {
    if (pivot == null) {
      // Reads the non-public field "go" from the parent's "AvatarLoad" component; pivot stays
      // null, and this lookup repeats, until that object exists.
      var loader = transform.parent.GetComponent("AvatarLoad");
      BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
      var field = loader.GetType().GetField("go", flags);
      GameObject body = (GameObject)field.GetValue(loader);
      if (body != null) pivot = body.transform.Find(nodeName);
    }
    else
    {
      transform.eulerAngles = new Vector3(0.0f, pivot.eulerAngles.y, 0.0f);
    }
  }

  void LateUpdate()
  {
    shadowDecalL.SetAlpha(calcIntensity(shadowDecalL.normal));
    shadowDecalR.SetAlpha(calcIntensity(shadowDecalR.normal));

    // Calling changed() and then Update() redraws the body now and leaves its frame buffer as the
    // current target for the shadow blits that follow.
    renderBody.changed();
    renderBody.Update();

    shadowDecalL.draw();
    shadowDecalR.draw();

    DecalBase.SetRenderTarget(null);
  }

  float calcIntensity(Vector3 normal)
  {
    if (Camera.main == null) return 0.0f;
    Vector3 cameraAngle = Camera.main.transform.forward;
    cameraAngle.Normalize();
    // Turning the normal into a Vector4 gives w zero, so the matrix rotates and scales it but does
    // not move it.
    Vector4 a = transform.localToWorldMatrix * (Vector4)(normal);
    float angle = Vector3.Angle(a, cameraAngle);
    // Maps the angle to a strength: 0° gives (−1)² − 0.3 = 0.7, times 1.5 = 1.05, clamped to 1;
    // 90° gives 0.25 − 0.3, clamped to 0. The strength is zero above about 81° and full below
    // about 3°.
    angle -= 180.0f;
    angle *= Mathf.Deg2Rad;
    angle /= Mathf.PI;
    angle *= angle;
    angle -= 0.3f;
    angle *= 1.5f;
    angle = Mathf.Clamp01(angle);
    return angle;
  }
}
