/*
 * Builds a customizable character avatar and exposes its parts as an object tree: hair, head (with
 * brow, eye, pupil, eye shadow, eyes, nose, mouth, lip), body, four wear slots and eight accessory
 * slots. Each part reads and writes its colour and placement on materials or face and body decals,
 * and reports its current element name by reflecting into a sibling "AvatarLoad" component.
 * serialize walks the tree into nested Hashtables. deserialize reads nested dictionaries back,
 * then writes a pipe-joined preload string into the loader's config field. A coroutine blinks the
 * face on a random timer, and expression names select texture atlas regions on the face decals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using PeltaTec.Decal;
using PeltaTec.UIToolkit;

/// <summary>
/// Awake must run before any part is used. It fills the render references, part tree and the static
/// ParseName handle that every later call depends on.
/// </summary>
public class Avatar : MonoBehaviour {

    /// <summary>
    /// Part roots are built in Awake, replacing whatever the inspector serialized into these
    /// fields.
    /// </summary>
    public Hair hair;
    public Head head;
    public Body body;
    public Wear wear;
    public Accessory acce;
    /// <summary>
    /// Value 0 is not a member and stands for the neutral face. Casts like (Expression)0 turn it
    /// into the string "0", which matches the neutral atlas keys built in StemDecal.SetDecal.
    /// </summary>
    public enum Expression : byte { Seel = 1, HappinessA = 2, HappinessB = 3, SadnessA = 4, SadnessB = 5, Anger = 6, Surprise = 7 }
    [HideInInspector]
    public RenderTex_face faceRender;
    [HideInInspector]
    public RenderTex_body bodyRender;

    // private
    AvatarName name;
    /// <summary>
    /// Maps each expression to the key that Avatar.SetExpression passes to the face decals. A
    /// missing or empty entry falls back to "0", the neutral key.
    /// </summary>
    Hashtable expressionHash = new Hashtable() {
        { 0,"" },{ Expression.Seel, "seel" },
        { Expression.HappinessA, "happiness大" },{ Expression.HappinessB, "happiness小" },
        { Expression.SadnessA, "sadness大" },{ Expression.SadnessB, "sadness小" },
        { Expression.Anger, "anger" },{ Expression.Surprise, "surprise" }};
    /// <summary>
    /// Static, so it is shared by every Avatar and reassigned by each one's Awake. ParseName fails
    /// if no Avatar has woken yet.
    /// </summary>
    static MethodInfo MethodParseName;

    //---
    void Awake(){
        if(Debug.isDebugBuild){
            Debug.Log("LibPeltaTec Build ver 2016/0107");
        }
        // The render components must be found before the parts are built, because the decal part
        // constructors read faceRender.brow, .eye and .mouth.
        faceRender = GetComponentInChildren<RenderTex_face>();
        bodyRender = GetComponentInChildren<RenderTex_body>();
        hair = new Hair(this);
        head = new Head(this);
        body = new Body(this);
        wear = new Wear(this);
        acce = new Accessory(this);
        name =  GetComponentInChildren<AvatarName>();
        Component loader = GetComponent("AvatarLoad");
        // Resolved by reflection, so this class needs no compile-time reference to the loader
        // type. It throws here if no "AvatarLoad" component is attached.
        MethodParseName = loader.GetType().GetMethod("ParseName",BindingFlags.Public|BindingFlags.Static);
    }
    /// <summary>
    /// Started by name so that StandBlink can stop it with StopCoroutine("blink"); Unity only stops
    /// string-started coroutines that way.
    /// </summary>
    void Start(){
        StartCoroutine("blink");
    }

    /// <summary>
    /// Looked up on every access, not cached.
    /// </summary>
    public Animation animation{ get{ return GetComponentInChildren<Animation>(); } }

    #region property (interface for other components)

    /// <summary>
    /// Writes to the AvatarName child component found in Awake, not to Object.name.
    /// </summary>
    public void SetName(string name){
        this.name.Set(name);
    }
    /// <summary>
    /// Shows or hides the name label by toggling its MeshRenderer only.
    /// </summary>
    public void SetName(bool flag){
        this.name.GetComponent<MeshRenderer>().enabled = flag;
    }

    /// <summary>
    /// Visibility is encoded in the scale: an x scale of exactly 0 reads as disabled and anything
    /// else as enabled, matching SetEnable.
    /// </summary>
    public bool GetEnable(){
        return transform.localScale.x==0 ? false:true;
    }
    /// <summary>
    /// Hides the avatar by scaling to zero, so the GameObject stays active and its coroutines keep
    /// running.
    /// </summary>
    public void SetEnable(bool flag){
        transform.localScale = flag ? Vector3.one : Vector3.zero;
    }
    /// <summary>
    /// The body render is told it changed so the shadow toggle takes effect.
    /// </summary>
    public void SetShadow(bool flag){
        GetComponentInChildren<Shadow>().enabled = flag ;
        bodyRender.changed();
    }

    /// <summary>
    /// Reads the public "character" field of the loader through reflection. The cast fails if that
    /// field is not a string.
    /// </summary>
    public string GetCharacter(){
        Component loader = GetComponent("AvatarLoad");
        FieldInfo field = loader.GetType().GetField("character");
        return (string)field.GetValue(loader);
    }
    /// <summary>
    /// Reflects into the loader's public isLoaded property on every read.
    /// </summary>
    public bool isLoaded {
        get{
            Component loader = GetComponent("AvatarLoad");
            PropertyInfo property = loader.GetType().GetProperty("isLoaded");
            return (bool)property.GetValue(loader,null);
        }
    }

    /// <summary>
    /// Only the first SkinnedMeshRenderer found is touched, and only materials that expose
    /// _LightColor. The intensity becomes an opaque grey, e.g. 0.5 gives (0.5, 0.5, 0.5, 1).
    /// </summary>
    public void SetLightIntensity(float intensity=1.0f){
        SkinnedMeshRenderer mesh = GetComponentInChildren<SkinnedMeshRenderer>();
        if(mesh!=null){
            foreach(Material material in mesh.materials){
                if(material.HasProperty("_LightColor")){
                    material.SetColor("_LightColor",new Color(intensity,intensity,intensity,1));
                }
            }
        }
    }

    /// <summary>
    /// Sends one expression key to brow, eye, eyes and mouth. Eye and Mouth forward it on to pupil,
    /// shadow and lip.
    /// </summary>
    public void SetExpression(Expression num=0){
        // A key with no atlas region is ignored by each decal, so an unknown expression leaves
        // that part unchanged.
        String exp = (String)expressionHash[num];
        if(String.IsNullOrEmpty(exp)){
            exp = "0";
        }
        head.brow.SetExpression(exp);
        head.eye.SetExpression(exp);
        head.eyes.SetExpression(exp);
        head.mouth.SetExpression(exp);
    }

    public void StandBlink(float time){
        // A hold still running is replaced, so the new one lasts its full time and one blink resumes.
        StopCoroutine("_StandBlink");
        StartCoroutine("_StandBlink",time);
    }

    #endregion

    #region internal functions

    /// <summary>
    /// Loops until stopped: waits 3.2 to 5 seconds, shows the "seel" key for 0.05 seconds, then
    /// returns to neutral.
    /// </summary>
    IEnumerator blink(){
        while(true){
            float time = UnityEngine.Random.Range(3.2f,5f);
            yield return new WaitForSeconds(time);
            SetExpression( Expression.Seel );
            yield return new WaitForSeconds(0.05f);
            SetExpression( (Expression)0);
        }
    }
    /// <summary>
    /// Stops the blink loop and holds the neutral face for the given seconds before restarting it.
    /// If it is stopped early, blink is not restarted here.
    /// </summary>
    IEnumerator _StandBlink(float time){
        StopCoroutine("blink");
        SetExpression( (Expression)0);
        yield return new WaitForSeconds(time);
        StartCoroutine("blink");
    }

    #endregion

    #region serialize & deserialize

    /// <summary>
    /// Produces a nested Hashtable: "character" plus one entry per part root. Wear and accessory
    /// entries are left out when all their slots are empty.
    /// </summary>
    public Hashtable serialize(){
        string charaName = GetCharacter();
        // An empty character name is stored as "undefined".
        if(charaName==""){
            charaName="undefined";
        }
        Hashtable param = new Hashtable();
        param.Add("character",charaName);
        hair.serialize(param);
        head.serialize(param);
        body.serialize(param);
        wear.serialize(param);
        acce.serialize(param);
        return param;
    }
    /// <summary>
    /// Each root is given only its own sub-dictionary. A key that is present but holds a
    /// non-dictionary value arrives as null.
    /// </summary>
    public void deserialize(Dictionary<string,object> dict=null){
        if(dict!=null){
            if(dict.ContainsKey(hair.category)) hair.deserialize(dict[hair.category] as Dictionary<string,object>);
            if(dict.ContainsKey(head.category)) head.deserialize(dict[head.category] as Dictionary<string,object>);
            if(dict.ContainsKey(body.category)) body.deserialize(dict[body.category] as Dictionary<string,object>);
            if(dict.ContainsKey(wear.category)) wear.deserialize(dict[wear.category] as Dictionary<string,object>);
            if(dict.ContainsKey(acce.category)) acce.deserialize(dict[acce.category] as Dictionary<string,object>);
        }
        // Runs even when dict is null, so the loader's config is always refreshed from the names
        // the parts currently hold.
        Component loader = GetComponent("AvatarLoad");
        FieldInfo field = loader.GetType().GetField("config");
        field.SetValue(loader,Preload());
    }
    /// <summary>
    /// Builds a flat string of alternating category and name tokens separated by '|'. With hair
    /// "h1", head "hd" and all else empty, the result is "h1|head|hd". If hair is empty, the
    /// leading '|' is trimmed, giving "head|hd".
    /// </summary>
    string Preload(){
        // カテゴリーをパース
        var StemParse = new Func<Avatar.Stem,string>((Avatar.Stem part)=>{
            // An empty name contributes nothing, so unset parts leave no empty token.
            string str = part.name;
            if(str!=""){
                str = "|"+ part.category + "|" + str;
            }
            return str;
        });
        // The wear name array has three layers. With "t0","","t2" the joined string is "t0,,t2",
        // which stays untouched by the trim.
        var StemWearParse = new Func<Avatar.StemWear,string>((Avatar.StemWear part)=>{
            string str = part.name[0] + "," + part.name[1] + "," + part.name[2];
            // Only trailing commas are trimmed, so each name keeps its layer's place (",t2" is layer 1
            // alone). Inner empty layers keep their commas, and all three empty gives "", so the part
            // is skipped.
            str = str.TrimEnd(new char[]{','});
            if(str!=""){
                str = "|"+ part.category + "|" + str;
            }
            return str;
        });
        var StemAcceParse = new Func<Avatar.StemAcce,string>((Avatar.StemAcce part)=>{
            // Same rule as StemParse. Accessories are a separate Func only because they are a
            // separate type.
            string str = part.name;
            if(str!=""){
                str = "|"+ part.category + "|" + str;
            }
            return str;
        });

        // プリロードを作る
        string preload = "";
        // The hair entry carries no category: its name alone.
        preload += hair.name;
        // Order matters to whoever parses the config. Head comes before nose, then body, then the
        // face decals.
        preload += StemParse(head);
        preload += StemParse(head.nose);
        preload += StemParse(body);
        preload += StemParse(head.brow);
        preload += StemParse(head.eye);
        preload += StemParse(head.eyes);
        preload += StemParse(head.mouth);

        // Wear goes in the order tops, bottoms, gloves, shoes, which differs from the order used
        // by Wear.serialize.
        preload += StemWearParse(wear.tops);
        preload += StemWearParse(wear.bottoms);
        preload += StemWearParse(wear.gloves);
        preload += StemWearParse(wear.shoes);

        preload += StemAcceParse(acce.hairAcce);
        preload += StemAcceParse(acce.glasses);
        preload += StemAcceParse(acce.earring);
        preload += StemAcceParse(acce.necklace);
        preload += StemAcceParse(acce.bracelet);
        preload += StemAcceParse(acce.ring);
        preload += StemAcceParse(acce.waistlet);
        preload += StemAcceParse(acce.anklet);

        // Only the leading separator is removed. A trailing one cannot occur, because every token
        // ends with a name.
        preload = preload.TrimStart(new char[]{'|'});
        return preload;
    }
    #endregion

    #region ____ static ____

    /// <summary>
    /// Returns null if the prefab has no Avatar component.
    /// </summary>
    public static Avatar Spawn(GameObject prefab, Vector3 position, Quaternion rotation){
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        return go.GetComponent<Avatar>();
    }

    /// <summary>
    /// Awake runs inside Instantiate, before the character field is set below. The field is still
    /// set before Start and the loader's own later frames.
    /// </summary>
    public static Avatar Spawn(string character, Vector3 position, Quaternion rotation, string path="Avatar"){
        GameObject res = Resources.Load(path) as GameObject;
        GameObject go = (GameObject)Instantiate(res, position, rotation);
        // The loader is found by type name, so the prefab at path must carry a component named
        // "AvatarLoad".
        Component loader = go.GetComponent("AvatarLoad");
        FieldInfo field = loader.GetType().GetField("character");
        field.SetValue(loader,character);
        return go.GetComponent<Avatar>();
    }
    /// <summary>
    /// Forwards to the loader type's static ParseName, resolved in Awake. The result is an object
    /// array whose first element callers treat as the category string.
    /// </summary>
    public static object[] ParseName(string name){
        return (object[])MethodParseName.Invoke(MethodParseName,new object[]{name});
    }

    #endregion

    #region Stem class
    /// <summary>
    /// Shared by leaf parts (Stem) and the grouping containers Wear and Accessory, which have a
    /// category but no colour or name.
    /// </summary>
    public interface IStem{
        Avatar avatar{ get;set; }
        string category{ get;set; }
    }

    /// <summary>
    /// Base for leaf parts. It holds the owning avatar, a fixed category key and the last known
    /// element name, which starts as "".
    /// </summary>
    public abstract class Stem : IStem {
        public Stem(Avatar avatar,string category){
            this.avatar = avatar;
            this.category = category;
            name = "";
        }
        public Avatar avatar{ get;set; }
        public string category{ get;set; }
        public string name{ get;set; }
        /// <summary>
        /// Asks the loader for the current element in this category. The -1 argument is the layer
        /// value this overload always passes, where StemWear passes 0 to 2.
        /// </summary>
        public string GetElementName(string category){
            Component loader = avatar.GetComponent("AvatarLoad");
            MethodInfo method = loader.GetType().GetMethod("GetElementName");
            string name = (string)method.Invoke(loader,new object[]{category,-1});
            return name;
        }
        /// <summary>
        /// Finds a material by parsing its name and comparing the first token to this part's
        /// category. The first match wins, and null means no such material.
        /// </summary>
        Material GetMaterial(){
            SkinnedMeshRenderer mesh = avatar.GetComponentInChildren<SkinnedMeshRenderer>();
            if(mesh!=null){
                foreach(Material material in mesh.materials){
                    object[] names = ParseName(material.name);
                    if((string)names[0]==category){
                        return material;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Color.clear (all zeros) is returned when no material matches, so a missing part
        /// serializes as rgb 0,0,0.
        /// </summary>
        public virtual Color GetColor(){
            Material material = GetMaterial();
            return (material!=null) ? material.GetColor("_Color") : Color.clear;
        }
        public virtual void SetColor(Color color){
            Material material = GetMaterial();
            if(material!=null){
                material.SetColor("_Color",color);
            }
        }
        public abstract void serialize(Hashtable list);
        public abstract void deserialize(Dictionary<string,object> dict);

        /// <summary>
        /// Refreshes the name from the loader before writing it, so the serialized name and the
        /// later Preload string reflect the loaded element.
        /// </summary>
        protected void serializeName(Hashtable list){
            name = GetElementName(category);
            list.Add("name",name);
        }
        protected void serializeColor(Hashtable list){
            Color color = GetColor();
            // Channels are truncated, not rounded, to 0 to 255. A channel of 0.5 becomes 127,
            // which reads back as 127/255, about 0.498.
            list.Add("rgb", new int[] {(int)(color.r*255),(int)(color.g*255),(int)(color.b*255)});
        }
        protected void serializeColor4(Hashtable list){
            Color color = GetColor();
            list.Add("rgba",new int[]{(int)(color.r*255),(int)(color.g*255),(int)(color.b*255),(int)(color.a*255) });
        }
        protected void deserializeName(Dictionary<string,object> dict){
            if(dict.ContainsKey("name")) name = Convert.ToString( dict["name"] );
        }
        /// <summary>
        /// Expects a list of at least three numbers. Missing "rgb" leaves the colour unchanged, and
        /// the alpha stays at Color's default of 1.
        /// </summary>
        protected void deserializeColor(Dictionary<string,object> dict){
            if (dict.ContainsKey("rgb")){
                var clist = dict["rgb"] as List<object>;
                SetColor( new Color( Convert.ToInt32(clist[0])/255.0f,Convert.ToInt32(clist[1])/255.0f,Convert.ToInt32(clist[2])/255.0f));
            }
        }
        protected void deserializeColor4(Dictionary<string,object> dict){
            if (dict.ContainsKey("rgba")){
                var clist = dict["rgba"] as List<object>;
                SetColor( new Color( Convert.ToInt32(clist[0])/255.0f,Convert.ToInt32(clist[1])/255.0f,Convert.ToInt32(clist[2])/255.0f,Convert.ToInt32(clist[3])/255.0f));
            }
        }
    }
    /// <summary>
    /// Keeps a copy of the last colour set, besides writing it to the hair material.
    /// </summary>
    public class Hair : Stem {
        public Color color;
        public Hair(Avatar avatar):base(avatar,"hair"){
            color = Color.clear;
        }

        /* override functions */
        override public void SetColor(Color color){
            base.SetColor(color);
            this.color = color;
        }

        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            Hashtable param = new Hashtable();
            serializeName(param);
            serializeColor(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string,object> dict){
            deserializeName(dict);
            deserializeColor(dict);
        }
    }
    /// <summary>
    /// Serializes its sub-parts inside its own table. Pupil, lip and eye shadow are reached through
    /// Eye and Mouth, not directly.
    /// </summary>
    public class Head : Stem {
        public Brow brow;
        public Eye eye;
        public Eyes eyes;
        public Nose nose;
        public Mouth mouth;
        public Head(Avatar avatar):base(avatar,"head"){
            brow = new Brow(avatar);
            eye = new Eye(avatar);
            eyes = new Eyes(avatar);
            nose = new Nose(avatar);
            mouth = new Mouth(avatar);
        }

        /* public */
        // seet textureName and textAsset
        public void SetDecal(Texture2D texture, TextAsset text){
            // Routes an atlas texture to the decal part whose category matches the texture's
            // parsed name.
            Hashtable textureNameMap = new Hashtable() {
                { brow.category, brow },{ eye.category,eye },{ eye.pupil.category, eye.pupil },{ eye.shadow.category, eye.shadow },
                { eyes.category,eyes },{ mouth.category,mouth },{ mouth.lip.category,mouth.lip }
            };
            // The first parsed token selects the part. A category not in the map yields null, and
            // the cast then throws.
            object[] names = ParseName(texture.name);
            string category = (string)names[0];
            ((StemDecal)textureNameMap[category]).SetDecal(texture,text);
        }

        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            Hashtable param = new Hashtable();
            serializeName(param);
            brow.serialize(param);
            eye.serialize(param);
            eyes.serialize(param);
            nose.serialize(param);
            mouth.serialize(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string,object> dict){
            deserializeName(dict);
            if(dict.ContainsKey(brow.category)) brow.deserialize(dict[brow.category] as Dictionary<String,object>);
            if(dict.ContainsKey(eye.category)) eye.deserialize(dict[eye.category] as Dictionary<String,object>);
            if(dict.ContainsKey(eyes.category)) eyes.deserialize(dict[eyes.category] as Dictionary<String,object>);
            if(dict.ContainsKey(nose.category)) nose.deserialize(dict[nose.category] as Dictionary<String,object>);
            if(dict.ContainsKey(mouth.category)) mouth.deserialize(dict[mouth.category] as Dictionary<String,object>);
        }
    }
    /// <summary>
    /// Stores only a name, which Preload emits under the "nose" category.
    /// </summary>
    public class Nose : Stem {
        public Nose(Avatar avatar):base(avatar,"nose"){
        }
        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            Hashtable param = new Hashtable();
            serializeName(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string,object> dict){
            deserializeName(dict);
        }
    }
    /// <summary>
    /// Skin colour lives on both the face and body renders, so getting reads the face and setting
    /// writes both and marks both changed.
    /// </summary>
    public class Body : Stem {
        public Body(Avatar avatar):base(avatar,"body"){
        }
        override public Color GetColor(){
            return avatar.faceRender.skin.GetColor("_Color");
        }
        override public void SetColor(Color color){
            avatar.faceRender.skin.SetColor(color,"_Color");
            avatar.faceRender.changed();
            avatar.bodyRender.skin.SetColor(color,"_Color");
            avatar.bodyRender.changed();
        }
        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            Hashtable param = new Hashtable();
            serializeName(param);
            serializeColor(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string,object> dict){
            deserializeName(dict);
            deserializeColor(dict);
        }
    }

    #region decal
    /// <summary>
    /// A face part drawn by a decal on the face render. An atlas region chosen by expression key
    /// sets the texture offset and scale on propertyName, which is _MainTex unless a subclass
    /// changes it.
    /// </summary>
    public class StemDecal : Stem {
        public StemDecal(Avatar avatar,string category):base(avatar,category){
            propertyName = "_MainTex";
        }
        /// <summary>
        /// Null until SetDecal runs, so SetExpression does nothing before that.
        /// </summary>
        protected Dictionary<string,UITextureInfo> textureDetails;
        protected string propertyName;
        protected PeltaTec.Decal.Decal decal;

        /* public */
        public void SetDecal(Texture texture, TextAsset text){
            // Assigns the atlas texture, then parses the atlas description sized to that texture
            // into named regions.
            decal.SetTexture(texture,propertyName);
            Vector2 texSize = new Vector2(texture.width,texture.height);
            textureDetails = UISpriteManager.texturesFromTexturePackerJSON(text,texSize);
            // ファイル名を分割して key:value Dictionaryの生成
            Dictionary<string,UITextureInfo> dict = new Dictionary<string,UITextureInfo>();
            foreach(KeyValuePair<string,UITextureInfo> item in textureDetails){
                List<string> record = new List<string>();
                // Keys are renamed by dropping the extension and the first three '_' or '-'
                // tokens. For example "a_b_c_anger_l.png" becomes "anger_l", and "a_b_c.png"
                // becomes "0".
                string[] splitText = Path.ChangeExtension(item.Key,null).Split(new Char []{'_','-'});
                for(int i=3; i<splitText.Length; i++){
                    record.Add(splitText[i]);
                }
                // Names with no expression token, or starting directly with the side, get "0" so
                // they serve as the neutral key. "a_b_c_l" becomes "0_l".
                if(record.Count==0 || record[0]=="l" || record[0]=="r"){
                    record.Insert(0,"0");
                }
                dict.Add(String.Join("_", record.ToArray()),item.Value);
            }
            // Two regions that reduce to the same key make Dictionary.Add throw inside the loop
            // above.
            textureDetails.Clear();
            textureDetails = dict;
            SetExpression((Avatar.Expression)0);
        }

        /// <summary>
        /// Uses the lower-cased enum name as key, e.g. Expression.Anger gives "anger" and
        /// HappinessA gives "happinessa". Value 0 gives "0", the neutral region.
        /// </summary>
        virtual public void SetExpression(Avatar.Expression exp=0){
            if(textureDetails!=null){
                // A key with no region leaves the current offset in place and skips the refresh.
                string key = exp.ToString().ToLower();
                if(textureDetails.ContainsKey(key)){
                    UIUVRect rect = textureDetails[key].uvRect;
                    decal.SetTextureOffsetScale(rect,propertyName);
                    changed();
                }
            }
        }
        /// <summary>
        /// The string form is what Avatar.SetExpression uses, with the keys from expressionHash.
        /// </summary>
        virtual public void SetExpression(string name){
            if(textureDetails!=null){
                if(textureDetails.ContainsKey(name)){
                    UIUVRect rect = textureDetails[name].uvRect;
                    decal.SetTextureOffsetScale(rect,propertyName);
                    changed();
                }
            }
        }
        /// <summary>
        /// Every decal change is followed by this so the face render refreshes.
        /// </summary>
        public void changed(){
            avatar.faceRender.changed();
        }
        public override Color GetColor(){
            return decal.GetColor("_Color") ;
        }
        public override void SetColor(Color col){
            decal.SetColor(col,"_Color");
            changed();
        }
        object[] GetTRS(){
            return decal.GetTRS();
        }
        void SetTRS(Vector2 t,float r,float s){
            decal.SetTRS(t,r,s);
            changed();
        }

        /* serialize & deserialize functions */
        protected void serializeTRS(Hashtable list){
            // Rounds to p decimal places. With p = 2, 1.23456 becomes 123.456, then 123, then
            // 1.23.
            var trim = new Func<float,float,float>((float f,float p)=>{
                float pow = Mathf.Pow(10,p);
                f*=pow;
                f = Mathf.Round(f);
                f/=pow;
                return f;
            });
            object[] TRS = GetTRS();
            Vector2 t = (Vector2)TRS[0];
            float r = (float)TRS[1];
            float s = (float)TRS[2];
            // Written as [[x, y], r, s], the shape deserializeTRS reads back.
            list.Add("trs", new object[]{new float[] { trim(t[0],2), trim(t[1],2) }, trim(r,2), trim(s,2) } );
        }
        /// <summary>
        /// Expects "trs" as a list whose first item is a two-number list, then rotation and scale.
        /// Numbers are converted through double, so integers are accepted.
        /// </summary>
        protected void deserializeTRS(Dictionary<string,object> dict){
            if (dict.ContainsKey("trs")) {
                var trs = dict["trs"] as List<object>;
                var t = ((List<object>)trs[0]).ToArray();
                var xy = new Vector2((float)Convert.ToDouble(t[0]),(float)Convert.ToDouble(t[1]));
                var r = (float)Convert.ToDouble(trs[1]);
                var s = (float)Convert.ToDouble(trs[2]);
                SetTRS(xy,r,s);
            }
        }
        // override
        public override void serialize(Hashtable list){
            // Nothing is written when the part has no element. Subclasses that wrap this in their
            // own table then add an empty table.
            name = GetElementName(category);
            if(name!=""){
                serializeName(list);
                serializeColor(list);
                serializeTRS(list);
            }
        }
        /// <summary>
        /// Each field is applied only when its key is present, so a partial dictionary changes only
        /// those properties.
        /// </summary>
        public override void deserialize(Dictionary<string,object> dict){
            deserializeName(dict);
            deserializeColor(dict);
            deserializeTRS(dict);
        }
    }
    /// <summary>
    /// A face part with separate left and right regions, looked up as key + "_l" and key + "_r".
    /// </summary>
    public class StemDecalLR : StemDecal{
        public StemDecalLR(Avatar avatar,string category):base(avatar,category){
        }
        override public void SetExpression(Avatar.Expression exp=0){
            UIUVRect[] rect = GetTextureUVLR(textureDetails,exp);
            // UIUVRect.zero marks a missing side, so the decal is updated only when both sides
            // exist.
            if(rect[0] != UIUVRect.zero && rect[1] != UIUVRect.zero){
                ((DecalLR)decal).SetTextureOffsetScale(rect[0],rect[1],propertyName);
                changed();
            }
        }
        override public void SetExpression(string name){
            UIUVRect[] rect = GetTextureUVLR(textureDetails,name);
            if(rect[0] != UIUVRect.zero && rect[1] != UIUVRect.zero){
                ((DecalLR)decal).SetTextureOffsetScale(rect[0],rect[1],propertyName);
                changed();
            }
        }
        /// <summary>
        /// Returns {left, right}, either of which stays zero when its key is absent or the atlas is
        /// unset.
        /// </summary>
        protected UIUVRect[] GetTextureUVLR(Dictionary<string,UITextureInfo> textureDetails,Avatar.Expression exp=0){
            UIUVRect rectL=UIUVRect.zero,rectR=UIUVRect.zero;
            if(textureDetails!=null){
                string key = exp.ToString().ToLower();
                if(textureDetails.ContainsKey(key+"_l")){
                    rectL = textureDetails[key+"_l"].uvRect;
                }
                if(textureDetails.ContainsKey(key+"_r")){
                    rectR = textureDetails[key+"_r"].uvRect;
                }
            }
            return new UIUVRect[]{ rectL, rectR };
        }
        protected UIUVRect[] GetTextureUVLR(Dictionary<string,UITextureInfo> textureDetails,string name){
            UIUVRect rectL=UIUVRect.zero,rectR=UIUVRect.zero;
            if(textureDetails!=null){
                if(textureDetails.ContainsKey(name+"_l")){
                    rectL = textureDetails[name+"_l"].uvRect;
                }
                if(textureDetails.ContainsKey(name+"_r")){
                    rectR = textureDetails[name+"_r"].uvRect;
                }
            }
            return new UIUVRect[]{ rectL, rectR };
        }
    }

    #endregion

    /// <summary>
    /// Brow's table is added to its parent even when empty, unlike Eyes.
    /// </summary>
    public class Brow : StemDecalLR{
        public Brow(Avatar avatar):base(avatar,"brow"){
            decal = avatar.faceRender.brow;
        }

        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            // The base writes the name, colour and TRS straight into this part's own table.
            Hashtable param = new Hashtable();
            base.serialize(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string, object> dict){
            base.deserialize(dict);
        }
    }
    /// <summary>
    /// One eye decal carries three textures. Main, pupil (_SubTex) and shadow (_SubTex2) all follow
    /// the same expression key.
    /// </summary>
    public class Eye : StemDecalLR {
        public EyePupil pupil;
        public EyeShadow shadow;
        public Eye(Avatar avatar):base(avatar,"eye"){
            pupil = new EyePupil(avatar);
            shadow = new EyeShadow(avatar);
            decal = avatar.faceRender.eye;
        }
        /// <summary>
        /// The pupil and shadow keep their own atlases, so each needs its own SetDecal and has its
        /// own left/right regions.
        /// </summary>
        override public void SetExpression(Avatar.Expression exp=0){
            base.SetExpression(exp);
            pupil.SetExpression(exp);
            shadow.SetExpression(exp);
        }
        override public void SetExpression(string name){
            base.SetExpression(name);
            pupil.SetExpression(name);
            shadow.SetExpression(name);
        }
        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            // The pupil is not serialized. The shadow is nested under the eye table by its
            // category.
            Hashtable param = new Hashtable();
            base.serialize(param);
            shadow.serialize(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string, object> dict){
            base.deserialize(dict);
            if(dict.ContainsKey(shadow.category)) shadow.deserialize(dict[shadow.category] as Dictionary<String,object>);
        }
    }
    /// <summary>
    /// Shares the eye decal but writes its regions to _SubTex.
    /// </summary>
    public class EyePupil : StemDecalLR{
        public EyePupil(Avatar avatar):base(avatar,"pupil"){
            propertyName = "_SubTex";
            decal = avatar.faceRender.eye;
        }
    }
    /// <summary>
    /// Shares the eye decal. Both its texture slot and its colour property (_Color2) are separate
    /// from the main eye.
    /// </summary>
    public class EyeShadow : StemDecalLR {
        public EyeShadow(Avatar avatar):base(avatar,"shadow"){
            propertyName = "_SubTex2";
            decal = avatar.faceRender.eye;
        }
        /// <summary>
        /// Uses _Color2 so the eye shadow colour does not overwrite the eye's main _Color.
        /// </summary>
        override public Color GetColor(){
            return decal.GetColor("_Color2") ;
        }
        override public void SetColor(Color col){
            decal.SetColor(col,"_Color2");
            changed();
        }
        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            Hashtable param = new Hashtable();
            serializeColor4(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string, object> dict){
            deserializeColor4(dict);
        }
    }
    /// <summary>
    /// Drawn with the eye decal on _MainTex, like Eye, but with a single region and no left/right
    /// split.
    /// </summary>
    public class Eyes : StemDecal{
        public Eyes(Avatar avatar):base(avatar,"eyes"){
            decal = avatar.faceRender.eye;
        }

        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            Hashtable param = new Hashtable();
            base.serialize(param);
            // Left out entirely when the base wrote nothing because no element is loaded.
            if(param.Count>0) list.Add(category,param);
        }
        public override void deserialize(Dictionary<string, object> dict){
            base.deserialize(dict);
        }
    }
    /// <summary>
    /// Serializes name, TRS and lip, but not colour. A colour in the input is still applied by the
    /// base deserialize.
    /// </summary>
    public class Mouth : StemDecal {
        public MouthLip lip;
        public Mouth(Avatar avatar):base(avatar,"mouth"){
            lip = new MouthLip(avatar);
            decal = avatar.faceRender.mouth;
        }
        override public void SetExpression(Avatar.Expression exp=0){
            base.SetExpression(exp);
            lip.SetExpression(exp);
        }
        override public void SetExpression(string name){
            base.SetExpression(name);
            lip.SetExpression(name);
        }

        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            // Written even when no mouth element is loaded, unlike the base serialize.
            Hashtable param = new Hashtable();
            serializeName(param);
            serializeTRS(param);
            lip.serialize(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string, object> dict){
            // Reads this part's name, colour and TRS, then hands the nested "lip" table to the
            // lip.
            base.deserialize(dict);
            if(dict.ContainsKey(lip.category)) lip.deserialize(dict[lip.category] as Dictionary<String,object>);
        }
    }
    /// <summary>
    /// Shares the mouth decal on _SubTex. Only its RGBA colour is saved.
    /// </summary>
    public class MouthLip : StemDecal{
        public MouthLip(Avatar avatar):base(avatar,"lip"){
            propertyName = "_SubTex";
            decal = avatar.faceRender.mouth;
        }
        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            Hashtable param = new Hashtable();
            serializeColor4(param);
            list.Add(category,param);
        }
        public override void deserialize(Dictionary<string, object> dict){
            deserializeColor4(dict);
        }
    }
    /// <summary>
    /// A clothing slot with three layers, each named separately by the loader.
    /// </summary>
    public class StemWear : Stem {
        public StemWear(Avatar avatar,string category):base(avatar,category){
            name = new string[]{"","",""};
        }
        /// <summary>
        /// Hides Stem.name with a three-element array. Code holding this as a Stem sees the base
        /// name, which stays "".
        /// </summary>
        new public string[] name{ get;set; }
        public string GetElementName(string category,int layer){
            Component loader = avatar.GetComponent("AvatarLoad");
            MethodInfo method = loader.GetType().GetMethod("GetElementName");
            string name = (string)method.Invoke(loader,new object[]{category,layer});
            return name;
        }

        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            // Asks the loader for layers 0, 1 and 2 in turn, replacing the stored names.
            name = new string[]{ GetElementName(category,0),GetElementName(category,1),GetElementName(category,2) };
            // Stored as a bare array under the slot category only when at least one layer is
            // named.
            if(name[0]!="" || name[1]!="" || name[2]!=""){
                list.Add(category,name);
            }
        }
        public override void deserialize(Dictionary<string, object> dict){
            if(dict.ContainsKey(category)){
                // Expects at least three entries. A value that is not a list arrives as null and
                // indexing it then throws.
                var list = dict[category] as List<object>;
                name = new string[] { Convert.ToString(list[0]),Convert.ToString(list[1]),Convert.ToString(list[2]) };
            }
        }
    }
    /// <summary>
    /// Groups the four wear slots under "wear". It has no material or name of its own.
    /// </summary>
    public class Wear : IStem {
        public Wear(Avatar avatar){
            this.avatar = avatar;
            category = "wear";
            tops = new StemWear(avatar,"tp");
            bottoms = new StemWear(avatar,"bm");
            shoes = new StemWear(avatar,"sh");
            gloves = new StemWear(avatar,"gv");
        }
        public Avatar avatar{ get;set; }
        public string category{ get;set; }
        /* parts */
        public StemWear tops;
        public StemWear bottoms;
        public StemWear shoes;
        public StemWear gloves;

        /* public */
        public void SetLayer0(Texture texture){
            // The texture's parsed category picks the body render layer that receives it.
            object[] names = ParseName(texture.name);
            string category = (string)names[0];
            avatar.bodyRender.SetLayer0(category,texture);
        }
        /// <summary>
        /// Order here is tops, bottoms, shoes, gloves. The whole "wear" table is dropped when no
        /// slot is named.
        /// </summary>
        public void serialize(Hashtable list){
            Hashtable param = new Hashtable();
            tops.serialize(param);
            bottoms.serialize(param);
            shoes.serialize(param);
            gloves.serialize(param);
            if(param.Count>0) list.Add(category,param);
        }
        /// <summary>
        /// Every slot receives the same wear dictionary and reads only its own category key from
        /// it.
        /// </summary>
        public void deserialize(Dictionary<string,object> dict){
            tops.deserialize(dict);
            bottoms.deserialize(dict);
            shoes.deserialize(dict);
            gloves.deserialize(dict);
        }
    }
    /// <summary>
    /// An accessory slot holding a single name, stored as a bare string under its category.
    /// </summary>
    public class StemAcce : Stem {
        public StemAcce(Avatar avatar,string category):base(avatar,category){
        }
        /* serialize & deserialize functions */
        public override void serialize(Hashtable list){
            // The name is refreshed from the loader, and an empty result is not written.
            name = GetElementName(category);
            if(name!=""){
                list.Add(category,name);
            }
        }
        public override void deserialize(Dictionary<string,object> dict){
            if(dict.ContainsKey(category)){
                name = Convert.ToString( dict[category] );
            }
        }
    }
    /// <summary>
    /// Groups the eight accessory slots under "accessory", with no material of its own.
    /// </summary>
    public class Accessory : IStem {
        public Accessory(Avatar avatar){
            this.avatar = avatar;
            category = "accessory";
            hairAcce = new StemAcce(avatar,"achr");
            glasses = new StemAcce(avatar,"acgl");
            earring = new StemAcce(avatar,"acer");
            necklace = new StemAcce(avatar,"acnl");
            bracelet = new StemAcce(avatar,"acbl");
            ring = new StemAcce(avatar,"acrg");
            waistlet = new StemAcce(avatar,"acwl");
            anklet = new StemAcce(avatar,"acal");
        }
        public Avatar avatar{ get;set; }
        public string category{ get;set; }
        /* parts */
        public StemAcce hairAcce;
        public StemAcce glasses;
        public StemAcce earring;
        public StemAcce necklace;
        public StemAcce bracelet;
        public StemAcce ring;
        public StemAcce waistlet;
        public StemAcce anklet;
        /* serialize & deserialize functions */
        public void serialize(Hashtable list){
            // Slots are written into one flat table keyed by category, the same table deserialize
            // hands to each slot.
            Hashtable param = new Hashtable();
            hairAcce.serialize(param);
            glasses.serialize(param);
            earring.serialize(param);
            necklace.serialize(param);
            bracelet.serialize(param);
            ring.serialize(param);
            waistlet.serialize(param);
            anklet.serialize(param);
            // An avatar with no accessories writes no "accessory" key at all.
            if(param.Count>0) list.Add(category,param);
        }
        /// <summary>
        /// A missing slot key leaves that slot's previous name in place.
        /// </summary>
        public void deserialize(Dictionary<string,object> dict){
            hairAcce.deserialize(dict);
            glasses.deserialize(dict);
            earring.deserialize(dict);
            necklace.deserialize(dict);
            bracelet.deserialize(dict);
            ring.deserialize(dict);
            waistlet.deserialize(dict);
            anklet.deserialize(dict);
        }
    }
    #endregion

}
