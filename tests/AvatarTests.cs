/*
 * Drives the avatar through its public calls, stepping frames with Engine.Frame, then reads back
 * materials and the draw calls recorded on the face and body render textures. The constructor
 * resets the engine, registers the avatar assets and adds the main camera that the shadow and
 * label tests move. Dressed spawns an avatar and steps a frame so the body loads. It then
 * optionally deserializes a dress and steps again. Json and Plain turn LitJson text into the
 * dictionaries and lists that deserialize takes. Dump prints such a tree or a serialized Hashtable
 * with sorted keys, so two trees compare as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// Avatar with AvatarLoad, RenderTex_face/_body, Shadow and AvatarName, each through Avatar as the game
// calls it with frames running; then the rules they rest on: ParseName, Preload's form, the atlas frame keys.
public class AvatarTests
{
  /// <summary>
  /// A full dress in saved form: hair, a head with nose, brow, eye and mouth, a body colour, three
  /// wear layers per category and an accessory. Each trs is [[x, y], rotation, scale]. The first
  /// "sh" name is empty, so level 0 has no sh layer.
  /// </summary>
  const string Dress = @"{""hair"":{""name"":""h2"",""rgb"":[255,0,51]},
    ""head"":{""name"":""d2"",""nose"":{""name"":""n1""},
      ""brow"":{""name"":""w1"",""rgb"":[0,0,255],""trs"":[[0.3,0.05],10,1.2]},
      ""eye"":{""name"":""e1"",""rgb"":[255,255,255],""trs"":[[0.25,-0.1],0,1.4],""shadow"":{""rgba"":[0,0,0,102]}},
      ""mouth"":{""name"":""m1"",""trs"":[[0,-0.3],0,1.5],""lip"":{""rgba"":[255,0,0,255]}}},
    ""body"":{""name"":""b1"",""rgb"":[255,204,153]},
    ""wear"":{""tp"":[""t1"",""t2"",""t3""],""sh"":["""",""s1"",""s2""]},
    ""accessory"":{""acgl"":""g1""}}";
  /// <summary>
  /// The loader config expected for Dress: hair's name alone first, then category|name pairs, with
  /// the names of a layered category joined by commas. The empty first sh layer shows as the
  /// leading comma in ",s1,s2".
  /// </summary>
  const string DressConfig = "h2|head|d2|nose|n1|body|b1|brow|w1|eye|e1|mouth|m1|tp|t1,t2,t3|sh|,s1,s2|acgl|g1";

  /// <summary>
  /// Placed at (0, 1.2, -3) by the constructor; the shadow and label tests turn and move it and
  /// read the results.
  /// </summary>
  readonly Camera camera;

  public AvatarTests()
  {
    // Reset comes first, then asset registration, so the spawns in every test load from freshly
    // registered assets.
    Engine.Reset();
    AvatarAssets.Register();
    GameObject go = new GameObject("Main Camera");
    // Unity finds the main camera by the "MainCamera" tag.
    go.tag = "MainCamera";
    go.transform.position = new Vector3(0f, 1.2f, -3f);
    camera = go.AddComponent<Camera>();
  }

  /// <summary>
  /// Spawned avatars are not loaded before the first frame, and a deserialized dress is applied
  /// only at the following frame. Two frames are therefore needed before isLoaded is asserted. With
  /// json null the loader config stays empty, as PreloadForm checks.
  /// </summary>
  static Avatar Dressed(string json = Dress)
  {
    Avatar a = Avatar.Spawn("m01", Vector3.zero, Quaternion.identity);
    Engine.Frame();
    if (json != null) a.deserialize(Json(json));
    Engine.Frame();
    Assert.True(a.isLoaded);
    return a;
  }

  /// <summary>
  /// The cast holds only for text whose top level is a JSON object; other text makes it throw.
  /// </summary>
  static Dictionary<string, object> Json(string text) { return (Dictionary<string, object>)Plain(JsonMapper.ToObject(text)); }
  /// <summary>
  /// Objects become Dictionary&lt;string, object&gt; and arrays become List&lt;object&gt;. Numbers
  /// keep the type LitJson gave them, so 255 stays an int and 0.05 stays a double. A value that is
  /// none of these is read as a bool.
  /// </summary>
  static object Plain(JsonData j)
  {
    if (j == null) return null;
    if (j.IsObject) return j.Keys.ToDictionary(k => k, k => Plain(j[k]));
    if (j.IsArray) return Enumerable.Range(0, j.Count).Select(i => Plain(j[i])).ToList();
    if (j.IsString) return (string)j;
    if (j.IsInt) return (int)j;
    if (j.IsDouble) return (double)j;
    return j.IsLong ? (object)(long)j : (bool)j;
  }
  /// <summary>
  /// Keys are ordered ordinally, so Hashtable order never affects the result. Values print with the
  /// invariant culture, so 0.05 never becomes "0,05". An empty string prints as nothing, which is
  /// how "[,s1,s2]" arises. The keys must be strings, or Cast throws.
  /// </summary>
  static string Dump(object o)
  {
    IDictionary d = o as IDictionary;
    if (d != null) return "{" + string.Join(",", d.Keys.Cast<string>().OrderBy(k => k, StringComparer.Ordinal).Select(k => k + ":" + Dump(d[k]))) + "}";
    if (o is IEnumerable && !(o is string)) return "[" + string.Join(",", ((IEnumerable)o).Cast<object>().Select(Dump)) + "]";
    return Convert.ToString(o, CultureInfo.InvariantCulture);
  }

  /// <summary>
  /// Unity names a material instanced from a renderer "&lt;name&gt; (Instance)". Single throws
  /// unless exactly one material of the first SkinnedMeshRenderer matches.
  /// </summary>
  static Material Slot(Avatar a, string slot) { return a.GetComponentInChildren<SkinnedMeshRenderer>().materials.Single(m => m.name == slot + " (Instance)"); }
  /// <summary>
  /// The tests read two kinds of call: "Blit" for whole-texture copies and "Quad" for face decals.
  /// </summary>
  static List<Graphics.DrawCall> Draws(RenderTexture rt, string kind) { return rt.draws.Where(d => d.kind == kind).ToList(); }
  /// <summary>
  /// Source texture names of the body buffer's blits, in draw order.
  /// </summary>
  static string[] Blits(Avatar a) { return Draws(a.bodyRender.frameBuffer, "Blit").Select(d => d.source.name).ToArray(); }
  /// <summary>The lower-left UV of atlas cell i (64 px cells of a 256 px texture, row by row from the top).</summary>
  static Vector2 Cell(int i) { return new Vector2(i % 4 * 0.25f, 0.75f - i / 4 * 0.25f); }
  /// <summary>
  /// Vertices 0 and 2 are opposite corners of the quad; FaceDecalsExpressionsAndBlink also takes
  /// its diagonal.
  /// </summary>
  static Vector2 Center(Graphics.DrawCall q) { return (q.vertices[0] + q.vertices[2]) * 0.5f; }
  /// <summary>
  /// The offset of a slot shows which atlas cell a decal material currently shows.
  /// </summary>
  static Vector2 Offset(Graphics.DrawCall q, string slot = "_MainTex") { return q.material.GetTextureOffset(slot); }

  [Fact]
  public void SpawnByCharacterAndFromAPrefab()
  {
    Avatar a = Avatar.Spawn("m01", new Vector3(1f, 0f, 2f), Quaternion.identity);
    Assert.False(a.isLoaded);                                   // the body comes with the first frame
    Engine.Frame();
    Assert.True(a.isLoaded);
    Assert.Equal("m01", a.GetCharacter());
    // The spawn position is checked on the Root bone deep in the body hierarchy.
    Assert.Equal(new Vector3(1f, 0f, 2f), a.transform.Find("body/bone_top/Y_move/heel_height/Root").position);
    Assert.Equal("m01_head", a.faceRender.skin.material.mainTexture.name);   // the body's own face and skin
    Assert.Equal("m01_body", a.bodyRender.skin.material.mainTexture.name);
    // The face and body skins are drawn into these render textures, and the head and body
    // materials display them.
    Assert.Same(a.faceRender.frameBuffer, Slot(a, "head").mainTexture);
    Assert.Same(a.bodyRender.frameBuffer, Slot(a, "body").mainTexture);

    Avatar b = Avatar.Spawn(AvatarAssets.Prefab("f01"), Vector3.zero, Quaternion.identity);
    Engine.Frame();
    Assert.True(b.isLoaded);
    Assert.Equal("f01", b.GetCharacter());
    Assert.Equal("f01_body", b.bodyRender.skin.material.mainTexture.name);
    Assert.False(Avatar.Spawn("x99", Vector3.zero, Quaternion.identity).isLoaded);

    RenderTexture face = b.faceRender.frameBuffer, body = b.bodyRender.frameBuffer;
    UnityEngine.Object.Destroy(b.gameObject);
    Engine.Frame();
    // Unity's == on destroyed objects reports null even though the local references still point at
    // them.
    Assert.True(face == null && body == null);                  // released with the avatar
  }

  [Fact]
  public void SerializeAndDeserializeRoundTrip()
  {
    Avatar a = Dressed();
    Assert.Equal(DressConfig, a.GetComponent<AvatarLoad>().config);
    // Nested parts come back as Hashtables, with the JSON arrays as lists, which Dump prints like
    // the input.
    Hashtable saved = a.serialize();
    Assert.Equal("m01", saved["character"]);
    Assert.Equal("{name:h2,rgb:[255,0,51]}", Dump(saved["hair"]));
    Assert.Equal("{name:b1,rgb:[255,204,153]}", Dump(saved["body"]));
    Assert.Equal("{brow:{name:w1,rgb:[0,0,255],trs:[[0.3,0.05],10,1.2]},eye:{name:e1,rgb:[255,255,255],shadow:{rgba:[0,0,0,102]},trs:[[0.25,-0.1],0,1.4]},"
        + "mouth:{lip:{rgba:[255,0,0,255]},name:m1,trs:[[0,-0.3],0,1.5]},name:d2,nose:{name:n1}}", Dump(saved["head"]));
    Assert.Equal("{sh:[,s1,s2],tp:[t1,t2,t3]}", Dump(saved["wear"]));
    Assert.Equal("{acgl:g1}", Dump(saved["accessory"]));

    // ToJson of the Hashtable and Json back gives the same round trip a save and reload would.
    Avatar b = Dressed(JsonMapper.ToJson(saved));               // as the game saves it and loads it back
    Assert.Equal(DressConfig, b.GetComponent<AvatarLoad>().config);
    // Comparing dumps rather than Hashtables makes key order irrelevant.
    Assert.Equal(Dump(saved), Dump(b.serialize()));
    // Texture names follow "part-l<level>-element", with level 0 for unlayered parts.
    Assert.Equal("hair-l0-h2", Slot(b, "hair").mainTexture.name);
    Assert.Equal("head-l0-d2", b.faceRender.skin.material.mainTexture.name);
    Assert.Equal("acgl-l0-g1", Slot(b, "acgl").mainTexture.name);

    // Empty names remove brow and eye, so only the single mouth quad is left of the five drawn
    // before.
    b.deserialize(Json(@"{""head"":{""brow"":{""name"":""""},""eye"":{""name"":""""}}}"));   // a face without brow and eye
    Engine.Frame();
    // -1 is the layer argument used for parts outside the layered wear categories.
    Assert.Equal("", b.GetComponent<AvatarLoad>().GetElementName("brow", -1));
    Assert.Equal(new[] { "mouth-l0-m1" }, Draws(b.faceRender.frameBuffer, "Quad").Select(d => d.material.mainTexture.name));

    // This avatar gets no dress through deserialize. Setting config directly and stepping a frame
    // dresses it, and serialize then reports the names the loader applied.
    Avatar c = Dressed(null);
    c.GetComponent<AvatarLoad>().config = DressConfig;          // dressed by the loader alone
    Engine.Frame();
    Hashtable head = (Hashtable)c.serialize()["head"];
    Assert.Equal(new[] { "w1", "e1" }, new[] { ((Hashtable)head["brow"])["name"], ((Hashtable)head["eye"])["name"] });
  }

  [Fact]
  public void FaceDecalsExpressionsAndBlink()
  {
    Avatar a = Dressed();
    Func<List<Graphics.DrawCall>> quads = () => Draws(a.faceRender.frameBuffer, "Quad");   // eye L, R, brow L, R, mouth
    // The face buffer gets exactly one blit, the face skin, before the decal quads.
    Assert.Equal("skin_face(Clone)", Draws(a.faceRender.frameBuffer, "Blit").Single().material.name);
    Assert.Equal(5, quads().Count);
    // Cell(0) is (0, 0.75) and Cell(1) is (0.25, 0.75), the first two cells of the top row.
    Assert.Equal(Cell(0), Offset(quads()[0]));       // neutral "0_l", "0_r"
    Assert.Equal(Cell(1), Offset(quads()[1]));

    a.SetExpression(Avatar.Expression.Anger);                   // anger is frame 2: cells 4, 5 of a pair
    Engine.Frame();
    List<Graphics.DrawCall> q = quads();
    foreach (string slot in new[] { "_MainTex", "_SubTex", "_SubTex2" })   // eye, pupil and shadow follow
    {
      // A paired decal shows frame n in cells 2n and 2n+1. Anger, frame 2, is therefore Cell(4) =
      // (0, 0.5) and Cell(5) = (0.25, 0.5), on every texture slot of the eye.
      Assert.Equal(Cell(4), Offset(q[0], slot));
      Assert.Equal(Cell(5), Offset(q[1], slot));
    }
    Assert.Equal(Cell(4), Offset(q[2]));
    Assert.Equal(Cell(5), Offset(q[3]));
    // The mouth is a single decal, so frame 2 is cell 2 itself, (0.5, 0.75), for both the mouth
    // and its lip.
    Assert.Equal(Cell(2), Offset(q[4]));          // mouth and lip
    Assert.Equal(Cell(2), Offset(q[4], "_SubTex"));

    // TRS and colours: brow at +-0.3 from the centre, 64 px frames x 1.2 on the 256 px target.
    Assert.Equal(new Vector2(0.8f, 0.55f), Center(q[2]));
    // The brow's trs offset is (0.3, 0.05) from the centre (0.5, 0.5), giving 0.8 and 0.2 in x and
    // 0.55 in y. Index 2 is the side placed at +0.3.
    Assert.Equal(new Vector2(0.2f, 0.55f), Center(q[3]));
    // 64 px x 1.2 = 76.8 px, which is 0.3 of the 256 px target. The diagonal divided by √2 gives
    // that side, whatever the 10 degree rotation.
    Assert.Equal(0.3f, Vector3.Distance(q[2].vertices[0], q[2].vertices[2]) / Mathf.Sqrt(2f), 4);
    // rgb [0,0,255] becomes (0, 0, 1), each channel divided by 255.
    Assert.Equal(new Color(0, 0, 1), q[3].material.GetColor("_Color"));
    a.deserialize(Json(@"{""head"":{""mouth"":{""trs"":[[0.1,-0.2],0,1],""lip"":{""rgba"":[0,255,0,255]}}}}"));
    Engine.Frame();
    // The new mouth trs moves its centre to (0.5 + 0.1, 0.5 - 0.2) = (0.6, 0.3).
    Assert.Equal(new Vector2(0.6f, 0.3f), Center(quads()[4]));
    Assert.Equal(new Color(0, 1, 0, 1), quads()[4].material.GetColor("_Color"));

    // The blink: within 5 s the eyes close ("seel", cell 2) for a moment and open again.
    bool closed = false;
    // Each Engine.Frame advances Time.time. The loop records whether the closed cell ever showed,
    // and the next assertion requires the eye open again at the end.
    while (Time.time < 5.5f) { Engine.Frame(); closed |= Offset(quads()[0]) == Cell(2); }
    Assert.True(closed);
    Assert.Equal(Cell(0), Offset(quads()[0]));

    a.SetExpression(Avatar.Expression.Surprise);
    // Surprise is set just before, yet the eye must stay in Cell(0) from here, so StandBlink also
    // resets the expression.
    a.StandBlink(10f);                                          // neutral at once, no blink for 10 s
    float end = Time.time + 9f;
    closed = false;
    while (Time.time < end) { Engine.Frame(); closed |= Offset(quads()[0]) != Cell(0); }
    // The second call restarts the hold. The eyes must stay neutral for 9 + 9.9 = 18.9 s in all,
    // longer than a single 10 s hold.
    a.StandBlink(10f);                                          // again: 10 s from now
    end = Time.time + 9.9f;
    while (Time.time < end) { Engine.Frame(); closed |= Offset(quads()[0]) != Cell(0); }
    Assert.False(closed);
    end = Time.time + 5.6f;
    // Once the hold has run out, a blink is required again within the next 5.6 s.
    while (Time.time < end) { Engine.Frame(); closed |= Offset(quads()[0]) == Cell(2); }
    Assert.True(closed);
  }

  [Fact]
  public void BodySkinWearLayersAndColours()
  {
    Avatar a = Dressed();
    // Layer 0 (tp), then levels 1 and 2 by priority (sh before tp), then the shadows.
    Assert.Equal(new[] { "body-l0-b1", "tp-l0-t1", "sh-l1-s1", "tp-l1-t2", "sh-l2-s2", "tp-l2-t3", "shadow_l", "shadow_r" }, Blits(a));
    // Gloves are handed straight to the level-0 wear; the blit order changes at the next frame.
    a.wear.SetLayer0(Resources.Load<Texture2D>("m01/gv-l0-g1"));
    Engine.Frame();
    Assert.Equal("gv-l0-g1", Blits(a)[2]);                      // gloves (3) over tops (2) in level 0
    // The layered wear materials all display the body buffer, which the layers are blitted into.
    foreach (string slot in new[] { "tp-l1", "tp-l2", "sh-l1", "sh-l2" }) Assert.Same(a.bodyRender.frameBuffer, Slot(a, slot).mainTexture);
    // Expected queues: level-1 sh at 2100, level-2 sh at 2000 and the body above both at 2200.
    Assert.Equal(2100, Slot(a, "sh-l1").renderQueue);
    Assert.Equal(2000, Slot(a, "sh-l2").renderQueue);
    Assert.Equal(2200, Slot(a, "body").renderQueue);

    Color skin = new Color(0.8f, 0.6f, 0.4f);
    a.body.SetColor(skin);
    Engine.Frame();
    // The skin colour tints the first blit of both buffers, that is the face skin and the body
    // skin.
    Assert.Equal(skin, Draws(a.faceRender.frameBuffer, "Blit")[0].material.color);
    Assert.Equal(skin, Draws(a.bodyRender.frameBuffer, "Blit")[0].material.color);
    Assert.Equal(skin, a.body.GetColor());

    a.hair.SetColor(Color.black);
    a.head.nose.SetColor(skin);
    // Hair and nose colours reach their materials without a frame.
    Assert.Equal(Color.black, Slot(a, "hair").color);
    Assert.Equal(skin, Slot(a, "nose").color);
    Assert.Equal(skin, a.head.nose.GetColor());

    Avatar b = Avatar.Spawn("f01", Vector3.zero, Quaternion.identity);
    b.hair.SetColor(skin);                                      // before the body is there: kept by Hair
    Engine.Frame();
    Assert.Equal(skin, Slot(b, "hair").color);
  }

  [Fact]
  public void ShadowTurnsWithTheBodyAndFadesWithTheCamera()
  {
    Avatar a = Dressed();
    Shadow shadow = a.GetComponentInChildren<Shadow>();
    a.transform.Find("body/bone_top/Y_move/heel_height/Root").localRotation = Quaternion.Euler(0f, 90f, 0f);
    Engine.Frame();
    // The shadow follows the Root bone's turn about y, not the avatar's transform.
    Assert.Equal(90f, shadow.transform.eulerAngles.y, 3);
    List<Graphics.DrawCall> blits = Draws(a.bodyRender.frameBuffer, "Blit");
    Assert.Equal("body-l0-b1", blits[0].source.name);           // drawn after the body and its wear
    Assert.Equal(new[] { "shadow_l", "shadow_r" }, blits.Skip(blits.Count - 2).Select(d => d.source.name));
    // Shadow alphas depend on the camera: 1 on the left, 0 on the right while the camera looks
    // straight along z.
    Assert.Equal(1f, blits[blits.Count - 2].material.color.a, 4);   // the left side's normal now looks along the view
    Assert.Equal(0f, blits[blits.Count - 1].material.color.a, 4);

    camera.transform.rotation = Quaternion.Euler(0f, 45f, 0f);  // 45 deg off: ((45-180)/180)^2 - 0.3, x 1.5
    Engine.Frame();
    blits = Draws(a.bodyRender.frameBuffer, "Blit");
    // ((45 - 180) / 180)^2 = 0.5625, less 0.3 gives 0.2625, and x 1.5 gives 0.39375.
    Assert.Equal(0.39375f, blits[blits.Count - 2].material.color.a, 3);
    Assert.Equal(0f, blits[blits.Count - 1].material.color.a, 4);
  }

  [Fact]
  public void NameLabel()
  {
    Avatar a = Dressed(null);
    AvatarName label = a.GetComponentInChildren<AvatarName>();
    a.SetName("Noah");
    label.SetColor(Color.black);
    camera.transform.rotation = Quaternion.Euler(10f, 20f, 0f);
    Engine.Frame();
    Assert.Equal("Noah", label.GetComponent<TextMesh>().text);
    Assert.Equal(Color.black, label.GetComponent<MeshRenderer>().material.color);
    Assert.Equal(Vector3.one, label.transform.localScale);      // 3.1 away: beyond length 2
    // The label copies the camera's rotation, so it faces the view.
    Assert.Equal(new Vector3(10f, 20f, 0f), label.transform.eulerAngles);

    camera.transform.position = new Vector3(0f, 2f, -1f);      // 1 away: half size
    Engine.Frame();
    Assert.Equal(Vector3.one * 0.5f, label.transform.localScale);
    a.SetName(false);
    // SetName with a bool shows or hides the label's renderer at once, without a frame.
    Assert.False(label.GetComponent<MeshRenderer>().enabled);
    a.SetName(true);
    Assert.True(label.GetComponent<MeshRenderer>().enabled);
  }

  [Fact]
  public void EnableLightAndShadow()
  {
    Avatar a = Dressed();
    a.SetEnable(false);
    Assert.False(a.GetEnable());
    // Disabling hides the avatar by scaling its transform to zero; enabling restores scale one.
    Assert.Equal(Vector3.zero, a.transform.localScale);
    a.SetEnable(true);
    Assert.True(a.GetEnable() && a.transform.localScale == Vector3.one);

    a.SetLightIntensity(0.5f);
    // The light intensity becomes the rgb of _LightColor on every registered slot, with alpha kept
    // at 1.
    foreach (string slot in AvatarAssets.Slots) Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), Slot(a, slot).GetColor("_LightColor"));

    a.SetShadow(false);
    Engine.Frame();
    Assert.DoesNotContain("shadow_l", Blits(a));
    // With the shadow off, the body skin is still the first blit.
    Assert.Equal("body-l0-b1", Blits(a)[0]);
    a.SetShadow(true);
    Engine.Frame();
    Assert.Contains("shadow_l", Blits(a));
  }

  [Fact]
  public void ParseName()
  {
    // ParseName returns part, level and element as an object array. The level is an int, so a
    // level of 0 also compares equal to a boxed 0.
    Action<string, string, int, string> check = (name, part, level, element) =>
      Assert.Equal(new object[] { part, level, element }, AvatarLoad.ParseName(name));
    check("tp-l1-t1 (Instance)", "tp", 1, "t1");
    check("sh-l2 (Instance)", "sh", 2, "");
    check("body (Instance)", "body", 0, "");                    // no level: 0, always an int
    // A "(Clone)" suffix with no space before it is also removed from the part name.
    check("skin_face(Clone)", "skin_face", 0, "");
    // With only one hyphen, the second field is the element and the level is 0.
    check("hair-h1", "hair", 0, "h1");
    check("brow-l0-w1", "brow", 0, "w1");
    Dressed(null);
    Assert.Equal(new object[] { "tp", 1, "t1" }, Avatar.ParseName("tp-l1-t1 (Instance)"));   // Avatar's, by reflection
  }

  [Fact]
  public void PreloadForm()
  {
    Avatar a = Dressed(null);
    AvatarLoad loader = a.GetComponent<AvatarLoad>();
    Func<string, int, string> n = loader.GetElementName;
    // With no dress deserialized, the config is empty.
    Assert.Equal("", loader.config);
    a.deserialize(Json(@"{""hair"":{""name"":""h1""},""head"":{""name"":""d2""},""wear"":{""tp"":[""t1"","""",""t3""]}}"));
    Assert.Equal("h1|head|d2|tp|t1,,t3", loader.config);          // hair's name, then pairs
    Assert.False(a.isLoaded);                                   // applied at the next frame
    Engine.Frame();
    Assert.True(a.isLoaded);
    // Wear names are read by layer index 0, 1 and 2; hair and head use -1.
    Assert.Equal(new[] { "h1", "d2", "t1", "", "t3" },
        new[] { n("hair", -1), n("head", -1), n("tp", 0), n("tp", 1), n("tp", 2) });

    a.deserialize(Json(@"{""hair"":{""name"":""""},""wear"":{""tp"":["""",""t2"",""""]}}"));
    // A trailing empty layer is dropped, but a leading one keeps its comma so t2 stays at layer 1.
    Assert.Equal("head|d2|tp|,t2", loader.config);              // no hair: no leading "|"; a layer keeps its place
    Engine.Frame();
    Assert.Equal(new[] { "", "", "t2" }, new[] { n("hair", -1), n("tp", 0), n("tp", 1) });
    // Blit 0 is the body skin, so blit 1 is the first wear layer drawn, here tp at level 1.
    Assert.Equal("tp-l1-t2", Draws(a.bodyRender.frameBuffer, "Blit")[1].source.name);

    loader.config = "hair|h1|head|d2|tp|t1,,t3";                // hair with its category reads the same
    Engine.Frame();
    Assert.Equal(new[] { "h1", "t1", "", "t3" }, new[] { n("hair", -1), n("tp", 0), n("tp", 1), n("tp", 2) });
  }

  [Fact]
  public void FrameKeys()
  {
    Avatar a = Dressed(null);
    // Frame i sits at x = i % 4 * 64 and y = i / 4 * 64, measured from the top. This matches Cell:
    // the fifth frame, i = 4, lies at (0, 64) and is Cell(4) = (0, 0.5) in UV.
    Func<string, TextAsset> atlas = frames => new TextAsset("{\"frames\":{" + string.Join(",", frames.Split(' ').Select((f, i) =>
      string.Format("\"{0}\":{{\"frame\":{{\"x\":{1},\"y\":{2},\"w\":64,\"h\":64}}}}", f, i % 4 * 64, i / 4 * 64))) + "}}");
    // Three fields before the expression; none gives "0"; a side alone gives "0_l", "0_r".
    a.head.SetDecal(new Texture2D(256, 256) { name = "brow-l0-w9" }, atlas(
        "brow-l0-w9_l.png brow-l0-w9_r.png brow-l0-w9_anger_l.png brow-l0-w9_anger_r.png brow-l0-w9_happiness大_l.png brow-l0-w9_happiness大_r.png brow-l0-w9_seel_l.png"));
    // The mouth has a neutral frame at index 0 and surprise at index 1, with no side fields.
    a.head.SetDecal(new Texture2D(256, 256) { name = "mouth-l0-m9" }, atlas("mouth-l0-m9.png mouth-l0-m9_surprise.png"));
    PeltaTec.Decal.DecalLR brow = a.faceRender.brow;
    Func<PeltaTec.Decal.DecalBase, Vector2> at = d => d.material.GetTextureOffset("_MainTex");
    Assert.Equal(Cell(0), at(brow));
    Assert.Equal(Cell(1), at(brow.decalR));
    a.SetExpression(Avatar.Expression.HappinessA);              // "happiness大"
    Assert.Equal(Cell(4), at(brow));
    Assert.Equal(Cell(5), at(brow.decalR));
    a.SetExpression(Avatar.Expression.Seel);                    // only "seel_l": both sides must exist, so no change
    Assert.Equal(Cell(4), at(brow));
    a.SetExpression(Avatar.Expression.Surprise);
    // The mouth's surprise frame is atlas index 1, so Cell(1).
    Assert.Equal(Cell(1), at(a.faceRender.mouth));
    a.SetExpression(0);                                         // the neutral frame, "0"
    Assert.Equal(Cell(0), at(a.faceRender.mouth));
    Assert.Equal(Cell(0), at(brow));
  }
}
