using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads a character's body under the avatar and dresses it in the element names of config.
/// <para>Assets, by Resources path:</para>
/// <para>"&lt;character&gt;/body": the body prefab; its first SkinnedMeshRenderer carries one material a
/// part, named "part" or "part-lN" (e.g. "head", "hair", "body", "tp-l1"), and its bones hold
/// "bone_top/Y_move/heel_height/Root".</para>
/// <para>"&lt;character&gt;/part-lN-element": a Texture2D named so, N being 0 for parts without layers
/// (e.g. "hair-l0-h1", "tp-l2-t3").</para>
/// <para>"&lt;character&gt;/part-lN-element_atlas": the TexturePacker JSON of a decal part's texture; its
/// frames are named "part-lN-element[_expression][_l|_r].png".</para>
/// <para>config is Avatar.Preload's form: "|"-joined category|element pairs after the hair element
/// ("h1|head|d2|tp|t1,,t3"), parts without an element left out; a wear element is up to three
/// comma-separated layer names, an empty one keeping its place (",t2" is layer 1 alone). Hair with
/// its category ("hair|h1|head|d2|...") reads the same.</para>
/// </summary>
public class AvatarLoad : MonoBehaviour
{
  public string character = "";
  public string config = "";

  /// <summary>
  /// The loaded body, a child of this object.
  /// </summary>
  GameObject go;
  string loadedCharacter = null;
  string appliedConfig = null;
  Dictionary<string, string[]> elements = new Dictionary<string, string[]>();
  /// <summary>
  /// The body materials' own textures, for parts that config leaves out.
  /// </summary>
  Texture[] defaultTextures = new Texture[0];

  static readonly string[] wearCategories = new string[] { "tp", "bm", "sh", "gv" };
  /// <summary>
  /// Decal parts in the order they are applied, each with the parts that take its element too:
  /// the eye's element names its pupil and shadow, the mouth's its lip.
  /// </summary>
  static readonly string[][] decalCategories = new string[][] {
      new string[] { "brow" },
      new string[] { "eye", "pupil", "shadow" },
      new string[] { "eyes" },
      new string[] { "mouth", "lip" },
    };

  /// <summary>
  /// True once the body is loaded and the current config is applied; false again while a new
  /// config waits for the next frame.
  /// </summary>
  public bool isLoaded
  {
    get { return go != null && appliedConfig == config; }
  }

  void Update()
  {
    if (character != loadedCharacter)
    {
      Load();
    }
    if (go != null && appliedConfig != config)
    {
      Apply();
    }
  }

  /// <summary>
  /// The element applied for a category; layer is -1 for parts without layers, 0 to 2 for wear.
  /// "" when none.
  /// </summary>
  public string GetElementName(string category, int layer)
  {
    string[] names;
    if (!elements.TryGetValue(category, out names)) return "";
    int index = layer < 0 ? 0 : layer;
    return index < names.Length ? names[index] : "";
  }

  /// <summary>
  /// Splits an asset name "part-lN-element" into { part, level, element }, Unity's " (Instance)"
  /// and "(Clone)" suffixes aside. The level is always an int: 0 when the name has none, e.g.
  /// "body (Instance)" gives { "body", 0, "" } and "tp-l1-t1 (Instance)" { "tp", 1, "t1" }.
  /// </summary>
  public static object[] ParseName(string name)
  {
    string s = name == null ? "" : name.Trim();
    bool trimmed = true;
    while (trimmed)
    {
      trimmed = false;
      foreach (string suffix in new string[] { "(Instance)", "(Clone)" })
      {
        if (s.EndsWith(suffix))
        {
          s = s.Substring(0, s.Length - suffix.Length).TrimEnd();
          trimmed = true;
        }
      }
    }

    string[] fields = s.Split('-');
    int level = 0;
    int next = 1;
    if (fields.Length > 1 && IsLevel(fields[1]))
    {
      level = int.Parse(fields[1].Substring(1));
      next = 2;
    }
    string element = next < fields.Length ? string.Join("-", fields, next, fields.Length - next) : "";
    return new object[] { fields[0], level, element };
  }

  static bool IsLevel(string field)
  {
    if (field.Length < 2 || field[0] != 'l') return false;
    for (int i = 1; i < field.Length; i++)
    {
      if (field[i] < '0' || field[i] > '9') return false;
    }
    return true;
  }

  /// <summary>
  /// Reads config into category → element names (one name, or three layers for wear). Tokens odd
  /// in number start with a hair element that has no category.
  /// </summary>
  static Dictionary<string, string[]> ParseConfig(string config)
  {
    Dictionary<string, string[]> result = new Dictionary<string, string[]>();
    if (string.IsNullOrEmpty(config)) return result;

    string[] tokens = config.Split('|');
    int i = 0;
    if (tokens.Length % 2 == 1)
    {
      if (tokens[0] != "") result["hair"] = new string[] { tokens[0] };
      i = 1;
    }
    for (; i + 1 < tokens.Length; i += 2)
    {
      string category = tokens[i];
      if (System.Array.IndexOf(wearCategories, category) >= 0)
      {
        string[] layers = new string[] { "", "", "" };
        string[] given = tokens[i + 1].Split(',');
        for (int l = 0; l < given.Length && l < layers.Length; l++)
        {
          layers[l] = given[l];
        }
        result[category] = layers;
      }
      else
      {
        result[category] = new string[] { tokens[i + 1] };
      }
    }
    return result;
  }

  static string AssetName(string part, int level, string element)
  {
    return part + "-l" + level + "-" + element;
  }

  T LoadAsset<T>(string name) where T : Object
  {
    return Resources.Load(character + "/" + name) as T;
  }

  Texture LoadTexture(string name)
  {
    Texture texture = LoadAsset<Texture>(name);
    if (texture == null) Debug.LogWarning("AvatarLoad: no texture " + character + "/" + name);
    return texture;
  }

  /// <summary>
  /// Replaces the body with the character's, as a child at this object's origin.
  /// </summary>
  void Load()
  {
    loadedCharacter = character;
    if (go != null)
    {
      // Detached at once, so that the avatar's searches find only the new body this frame.
      go.transform.parent = null;
      Destroy(go);
      go = null;
    }
    appliedConfig = null;
    if (string.IsNullOrEmpty(character)) return;

    GameObject res = LoadAsset<GameObject>("body");
    if (res == null)
    {
      Debug.LogError("AvatarLoad: no body for character " + character);
      return;
    }
    go = (GameObject)Instantiate(res);
    go.name = res.name;
    go.transform.parent = transform;
    go.transform.localPosition = Vector3.zero;
    go.transform.localRotation = Quaternion.identity;
    go.transform.localScale = Vector3.one;

    SkinnedMeshRenderer mesh = go.GetComponentInChildren<SkinnedMeshRenderer>();
    Material[] materials = mesh != null ? mesh.materials : new Material[0];
    defaultTextures = new Texture[materials.Length];
    for (int i = 0; i < materials.Length; i++)
    {
      defaultTextures[i] = materials[i].mainTexture;
    }
  }

  /// <summary>
  /// Puts config's elements on the body: material textures, then the render targets' Setup, the
  /// face decals and the wear layers 0.
  /// </summary>
  void Apply()
  {
    string applying = config;
    elements = ParseConfig(applying);
    Avatar avatar = GetComponent<Avatar>();

    // Each body material takes its part's element texture, or its own when config has none.
    SkinnedMeshRenderer mesh = go.GetComponentInChildren<SkinnedMeshRenderer>();
    Material[] materials = mesh != null ? mesh.materials : new Material[0];
    for (int i = 0; i < materials.Length; i++)
    {
      object[] names = ParseName(materials[i].name);
      string part = (string)names[0];
      int level = (int)names[1];
      string element = GetElementName(part, level);
      Texture texture = element != "" ? LoadTexture(AssetName(part, level, element)) : null;
      materials[i].mainTexture = texture != null ? texture : defaultTextures[i];
    }
    avatar.faceRender.Setup(materials);
    avatar.bodyRender.Setup(materials);

    // A face decal that config names no element for is not drawn, as on a new avatar.
    foreach (PeltaTec.Decal.Decal decal in new PeltaTec.Decal.Decal[] { avatar.faceRender.brow, avatar.faceRender.eye, avatar.faceRender.mouth })
    {
      decal.material.mainTexture = null;
    }
    foreach (string[] parts in decalCategories)
    {
      string element = GetElementName(parts[0], -1);
      if (element == "") continue;
      foreach (string part in parts)
      {
        string name = AssetName(part, 0, element);
        Texture2D texture = LoadAsset<Texture2D>(name);
        TextAsset atlas = LoadAsset<TextAsset>(name + "_atlas");
        if (texture != null && atlas != null)
        {
          avatar.head.SetDecal(texture, atlas);
        }
        else if (part == parts[0])
        {
          Debug.LogWarning("AvatarLoad: no decal " + character + "/" + name);
        }
      }
    }

    foreach (string part in wearCategories)
    {
      string element = GetElementName(part, 0);
      if (element == "") continue;
      Texture texture = LoadTexture(AssetName(part, 0, element));
      if (texture != null)
      {
        avatar.wear.SetLayer0(texture);
      }
    }

    // A hair colour set before the body was there is kept by Hair; it reaches the material now.
    if (avatar.hair.color != Color.clear)
    {
      avatar.hair.SetColor(avatar.hair.color);
    }
    appliedConfig = applying;
  }
}
