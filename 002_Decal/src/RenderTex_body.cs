/*
 * Builds the body texture from layered blit decals drawn in priority order over the skin.
 * layer0Decals holds one decal per part from the first priority table; their textures are cleared
 * on Setup and refilled by SetLayer0. layer12Decals is rebuilt on every Setup from materials whose
 * level is 1 or higher. changed() merges both sets into layers sorted by priority, and draw()
 * follows that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PeltaTec.Decal;

public class RenderTex_body : RenderTex
{
  public Material layerMaterial;

  string[] layerNames = new string[] { "tp", "bm", "sh", "gv" };

  class DecalLayer : DecalBlit
  {
    public int priority;
  };
  Dictionary<string, DecalLayer> layer0Decals = new Dictionary<string, DecalLayer>();
  Dictionary<string, DecalLayer> layer12Decals = new Dictionary<string, DecalLayer>();
  List<DecalLayer> layers = new List<DecalLayer>();
  [SerializeField] Material[] layers0 = null;
  [SerializeField] Material[] layers12 = null;

  /// <summary>
  /// Indexed as priority[level][part]: level 0 uses 0–3, level 1 uses 10–13 and level 2 uses 20–23,
  /// so a whole level is drawn before the next one.
  /// </summary>
  Hashtable[] priority = new Hashtable[]{
      new Hashtable(){
        {"tp", 2},
        {"bm", 0},
        {"sh", 1},
        {"gv", 3},
      },
      new Hashtable(){
        {"tp", 12},
        {"bm", 11},
        {"sh", 10},
        {"gv", 13},
      },
      new Hashtable(){
        {"tp", 22},
        {"bm", 20},
        {"sh", 21},
        {"gv", 23},
      },
    };

  Hashtable renderQueues = new Hashtable() {
      {"sh-l2", 2000},
      {"sh-l1", 2100},
      {"body", 2200},
    };

  /// <summary>
  /// Copies the decals' materials into a serialized array. It takes ref because it assigns a new
  /// array, and it is only called in debug builds.
  /// </summary>
  void set_materials(ref Material[] l, Dictionary<string, DecalLayer>.ValueCollection dec)
  {
    l = new Material[dec.Count];
    int i = 0;
    foreach (var v in dec)
      l[i++] = v.material;
  }

  protected override void Awake()
  {
    base.Awake();
    foreach (string part in priority[0].Keys)
    {
      DecalLayer layer = new DecalLayer();
      layer.material = new Material(layerMaterial);
      layer.material.mainTexture = null;
      layer.priority = (int)priority[0][part];
      layer0Decals.Add(part, layer);
    }
    if (Debug.isDebugBuild) set_materials(ref layers0, layer0Decals.Values);
  }

  protected override void clone()
  {
  }

  protected override void draw()
  {
    foreach (DecalLayer layer in layers)
    {
      layer.draw();
    }
  }

  public override void Setup(Material[] materials)
  {
    base.Setup(materials);

    foreach (var pair in layer0Decals)
    {
      var decals = pair.Value;
      // A decal without a texture is skipped by DecalBase.draw until SetLayer0 gives it one again.
      decals.material.mainTexture = null;
    }
    foreach (var pair in layer12Decals)
    {
      // The materials made by the previous Setup are destroyed before the dictionary is emptied
      // and refilled.
      Destroy(pair.Value.material);
    }
    layer12Decals.Clear();

    foreach (Material mat in materials)
    {
      // Looks up the shader again by its own name and assigns it when found; when it is not found,
      // the existing shader stays.
      Shader replacementShader = Shader.Find(mat.shader.name);
      if (replacementShader == null)
      {
        Debug.LogError("Shader not found:" + mat.shader.name);
      }
      else
      {
        mat.shader = replacementShader;
      }
      if (!mat.HasProperty("_MainTex")) continue;

      object[] names = Avatar.ParseName(mat.name);
      string part = (string)names[0];
      // The level is used as an index into priority, which has three tables, so after the check
      // below it has to be 1 or 2.
      int level = (int)names[1];

      foreach (string layer in layerNames)
      {
        if (part != layer) continue;
        if (level < 1) continue;

        Texture texture = mat.mainTexture;

        DecalLayer decals = new DecalLayer();
        decals.material = new Material(layerMaterial);
        decals.material.mainTexture = texture;
        decals.priority = (int)priority[level][layer];
        // A key such as "sh-l2"; Dictionary.Add throws if two materials in one Setup give the same
        // key.
        string key = part + "-l" + level;
        layer12Decals.Add(key, decals);
        mat.mainTexture = frameBuffer;
      }

      // レンダーキュー調整
      foreach (string key in renderQueues.Keys)
      {
        // Matching is by substring of the material name; when several keys match, the last one in
        // enumeration order sets the queue.
        if (mat.name.Contains(key))
        {
          mat.renderQueue = (int)renderQueues[key];
        }
      }
    }
    changed();
    if (Debug.isDebugBuild) set_materials(ref layers12, layer12Decals.Values);
  }

  public override void changed(int count = 1)
  {
    layers.Clear();
    foreach (var pair in layer0Decals)
    {
      layers.Add(pair.Value);
    }
    foreach (var pair in layer12Decals)
    {
      layers.Add(pair.Value);
    }
    // Sorts by priority in ascending order, so level 0 draws bm(0), sh(1), tp(2), gv(3), and level
    // 1 then follows with sh(10) and on upward, each layer painting over the ones before.
    layers.Sort((DecalLayer d0, DecalLayer d1) => { return d0.priority - d1.priority; });

    base.changed(count);
    if (Debug.isDebugBuild)
    {
      set_materials(ref layers0, layer0Decals.Values);
      set_materials(ref layers12, layer12Decals.Values);
    }
  }

  public void SetLayer0(string part, Texture texture)
  {
    // The indexer throws for any part other than tp, bm, sh or gv.
    layer0Decals[part].material.mainTexture = texture;
    changed();
  }
}
