// The assets that Unity would load from the project's Resources folders, built from the real classes with blank
// placeholder art (textures of a size, materials on named shaders, a small TexturePacker atlas per decal part):
// the Avatar prefab and the bodies and part textures of two characters, under the paths that AvatarLoad reads.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using PeltaTec.Decal;

public static class AvatarAssets
{
  public static readonly string[] Characters = { "m01", "f01" };
  /// <summary>
  /// The body's material slots: the skin ("body"), the face ("head"), parts drawn with their own
  /// texture, and the wear layers 1 and 2 (layer 0 is drawn into the body target).
  /// </summary>
  public static readonly string[] Slots = { "body", "head", "nose", "hair", "tp-l1", "tp-l2", "bm-l1", "sh-l1", "sh-l2", "acgl" };
  /// <summary>
  /// Each character's elements: part-lN-element and its texture size.
  /// </summary>
  public static readonly Dictionary<string, int> Textures = new Dictionary<string, int> {
    { "hair-l0-h1", 128 }, { "hair-l0-h2", 128 }, { "head-l0-d1", 256 }, { "head-l0-d2", 256 },
    { "nose-l0-n1", 64 }, { "body-l0-b1", 512 }, { "acgl-l0-g1", 64 },
    { "tp-l0-t1", 512 }, { "tp-l1-t2", 512 }, { "tp-l2-t3", 512 }, { "bm-l0-p1", 512 }, { "bm-l1-p2", 512 },
    { "sh-l1-s1", 512 }, { "sh-l2-s2", 512 }, { "gv-l0-g1", 512 },
  };
  /// <summary>
  /// Decal parts (256 px, a 4 x 4 grid of 64 px frames) and whether they come in left/right pairs.
  /// </summary>
  public static readonly Dictionary<string, bool> Decals = new Dictionary<string, bool> {
    { "brow-l0-w1", true }, { "eye-l0-e1", true }, { "pupil-l0-e1", true }, { "shadow-l0-e1", true },
    { "eyes-l0-s1", false }, { "mouth-l0-m1", false }, { "lip-l0-m1", false },
  };
  /// <summary>
  /// The frames of each atlas, in order ("" is the neutral face); frame i lies at cell i of the grid,
  /// a pair's left frame before its right.
  /// </summary>
  public static readonly string[] Expressions = { "", "seel", "anger", "surprise", "happiness大" };

  public static void Register()
  {
    Shader.Create("Avatar/Skin", "_MainTex", "_Color", "_LightColor");
    Shader.Create("Avatar/Decal", "_MainTex", "_SubTex", "_SubTex2", "_Color", "_Color2");
    Shader.Create("Avatar/Blit", "_MainTex", "_Color");
    Shader.Create("Avatar/GUI/Text Shader", "_MainTex", "_Color");
    Shader.Create("Avatar/Font", "_MainTex");
    Resources.Register("Avatar", Prefab(""));
    foreach (string character in Characters)
    {
      RegisterCharacter(character);
    }
  }

  /// <summary>
  /// The Avatar prefab: the root with Avatar and AvatarLoad (its character set when given), a child
  /// with RenderTex_body and Shadow, one with RenderTex_face, and the name label.
  /// </summary>
  public static GameObject Prefab(string character)
  {
    GameObject root = GameObject.CreateAsset("Avatar");
    GameObject bodyTarget = Child(root, "body_render");
    GameObject faceTarget = Child(root, "face_render");
    GameObject label = Child(root, "name");
    label.transform.localPosition = new Vector3(0f, 2f, 0f);

    root.AddComponent<Avatar>();
    root.AddComponent<AvatarLoad>().character = character;

    RenderTex_body body = bodyTarget.AddComponent<RenderTex_body>();
    body.renderTextureSize = RenderTex.rtSize.Size512;
    body.materialName = "body";
    body.skin = new DecalBlit() { material = Mat("Avatar/Blit", "skin_body") };
    body.layerMaterial = Mat("Avatar/Blit", "layer");
    Shadow shadow = bodyTarget.AddComponent<Shadow>();
    shadow.shadowDecalL = Shade("shadow_l", Vector3.left);
    shadow.shadowDecalR = Shade("shadow_r", Vector3.right);

    RenderTex_face face = faceTarget.AddComponent<RenderTex_face>();
    face.renderTextureSize = RenderTex.rtSize.Size256;
    face.materialName = "head";
    face.skin = new DecalBlit() { material = Mat("Avatar/Blit", "skin_face") };
    face.brow.material = Mat("Avatar/Decal", "brow_l");
    face.brow.decalR.material = Mat("Avatar/Decal", "brow_r");
    face.eye.material = Mat("Avatar/Decal", "eye_l");
    face.eye.decalR.material = Mat("Avatar/Decal", "eye_r");
    face.mouth.material = Mat("Avatar/Decal", "mouth");

    TextMesh text = label.AddComponent<TextMesh>();
    Material fontMaterial = Mat("Avatar/Font", "font");
    fontMaterial.mainTexture = Tex("font", 256);
    text.font = new Font() { name = "font", material = fontMaterial };
    label.AddComponent<AvatarName>();
    return root;
  }

  static void RegisterCharacter(string character)
  {
    GameObject body = GameObject.CreateAsset("body");
    GameObject mesh = Child(body, "mesh");
    GameObject bone = body;
    foreach (string node in "bone_top/Y_move/heel_height/Root".Split('/'))
    {
      bone = Child(bone, node);
    }
    SkinnedMeshRenderer renderer = mesh.AddComponent<SkinnedMeshRenderer>();
    renderer.sharedMaterials = Slots.Select(slot => Mat("Avatar/Skin", slot)).ToArray();
    // The skin and the face have textures of their own, used while config names none.
    renderer.sharedMaterials[0].mainTexture = Tex(character + "_body", 512);
    renderer.sharedMaterials[1].mainTexture = Tex(character + "_head", 256);
    Resources.Register(character + "/body", body);

    foreach (KeyValuePair<string, int> t in Textures)
    {
      Resources.Register(character + "/" + t.Key, Tex(t.Key, t.Value));
    }
    foreach (KeyValuePair<string, bool> d in Decals)
    {
      Resources.Register(character + "/" + d.Key, Tex(d.Key, 256));
      Resources.Register(character + "/" + d.Key + "_atlas", new TextAsset(Atlas(d.Key, d.Value)) { name = d.Key + "_atlas" });
    }
  }

  /// <summary>
  /// TexturePacker's JSON (hash) form: frames "name[_expression][_l|_r].png" in 64 px cells of 256.
  /// </summary>
  static string Atlas(string name, bool pair)
  {
    StringBuilder json = new StringBuilder("{\"frames\":{");
    int i = 0;
    foreach (string expression in Expressions)
    {
      foreach (string side in pair ? new string[] { "_l", "_r" } : new string[] { "" })
      {
        string frame = name + (expression == "" ? "" : "_" + expression) + side + ".png";
        json.AppendFormat("{0}\"{1}\":{{\"frame\":{{\"x\":{2},\"y\":{3},\"w\":64,\"h\":64}},\"rotated\":false,\"trimmed\":false," +
            "\"spriteSourceSize\":{{\"x\":0,\"y\":0,\"w\":64,\"h\":64}},\"sourceSize\":{{\"w\":64,\"h\":64}}}}",
            i == 0 ? "" : ",", frame, i % 4 * 64, i / 4 * 64);
        i++;
      }
    }
    json.Append("},\"meta\":{\"image\":\"" + name + ".png\",\"size\":{\"w\":256,\"h\":256},\"scale\":\"1\"}}");
    return json.ToString();
  }

  static GameObject Child(GameObject parent, string name)
  {
    GameObject child = GameObject.CreateAsset(name);
    child.transform.parent = parent.transform;
    return child;
  }

  static Material Mat(string shader, string name)
  {
    return new Material(Shader.Find(shader)) { name = name };
  }

  static Texture2D Tex(string name, int size)
  {
    return new Texture2D(size, size) { name = name };
  }

  static Shadow.DecalShadow Shade(string name, Vector3 normal)
  {
    Shadow.DecalShadow decal = new Shadow.DecalShadow() { normal = normal, material = Mat("Avatar/Blit", name) };
    decal.material.mainTexture = Tex(name, 512);
    return decal;
  }
}
