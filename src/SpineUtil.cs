/*
 * Builds Spine skeleton animations from Resources at runtime. Static dictionaries cache the
 * generated assets, so each atlas and each skeleton and scale pair is built once per session.
 * CreateMonster derives a resource path from the id and takes the atlas and skeleton data from
 * these caches. It then replaces any SkeletonAnimation on the container's Anim child, or on the
 * container itself, with a new looping one in the given sorting layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpineUtil {		
	
	static Dictionary<string,AtlasAsset> atlasAssets = new Dictionary<string, AtlasAsset>();
	static Dictionary<string,SkeletonDataAsset> skeletonAssets = new Dictionary<string, SkeletonDataAsset>();
	public static SkeletonAnimation CreateMonster(string id,Transform container,float animScale,string sortingLayerName,int sortingOrder = 0){
		SkeletonAnimation sanim;
		string name = "i18n/zh/Anims/"+id+"/"+id ;
		
		AtlasAsset atlasAsset = createAtlasAsset(name );
		
		// Skeleton data is cached per scale, so one monster at two scales makes two entries that
		// share one atlas.
		SkeletonDataAsset skeletonDataAsset = createSkeletonDataAsset(name,atlasAsset,0.2f,animScale);
		
		Transform anim = container.Find ("Anim");
		GameObject animObj = null;
		if(anim){
			animObj = anim.gameObject;
		}else{
			animObj = container.gameObject;
		}
		SkeletonAnimation oldAnim = animObj.GetComponent<SkeletonAnimation>();
		// Unity defers Destroy to the end of the frame, so the old component still exists when the
		// new one is added.
		if(oldAnim){
			GameObject.Destroy(oldAnim);
		}
		sanim = animObj.AddComponent<SkeletonAnimation>();
		sanim.skeletonDataAsset = skeletonDataAsset;
		sanim.initialSkinName = "default";
		sanim.Reset ();
		sanim.loop = true;
		
		((animObj.renderer as MeshRenderer)).sortingLayerName = sortingLayerName;
		((animObj.renderer as MeshRenderer)).sortingOrder = sortingOrder;
		
		return sanim;
	}
	
	public static AtlasAsset createAtlasAsset(string name)
	{		
		if (atlasAssets.ContainsKey (name)) {
			return atlasAssets [name];
		}
		
		// The atlas file is loaded as name.atlas and the texture by the bare name, both from
		// Resources; they share one Sprites/Default material.
		AtlasAsset atlasAsset = ScriptableObject.CreateInstance<AtlasAsset> ();				
		atlasAsset.atlasFile = (TextAsset)Resources.Load (name+".atlas");
		Material[] materials = new Material[1];
		materials [0] = new Material (Shader.Find ("Sprites/Default"));
		Texture texture = Resources.Load<Texture> (name);
		materials [0].mainTexture = texture;				
		atlasAsset.materials = materials;
		
		atlasAssets.Add (name, atlasAsset);
		
		return atlasAsset;
	}
	
	public static SkeletonDataAsset createSkeletonDataAsset(string name,AtlasAsset atlasAsset,float defaultMix = 0.2f,float defaultScale = 1.0f)
	{
		// The key appends the scale's text to the name, so a scale of 0.5 gives the name followed
		// by "0.5".
		string key = name + defaultScale.ToString ();
		if (skeletonAssets.ContainsKey (key)) {
			return skeletonAssets [key];
		}
		SkeletonDataAsset skeletonAsset = SkeletonDataAsset.CreateInstance<SkeletonDataAsset> ();
		skeletonAsset.atlasAssets = new AtlasAsset[1];				
		skeletonAsset.atlasAssets [0] = atlasAsset;
		skeletonAsset.skeletonJSON = Resources.Load<TextAsset> (name);

		// Empty mix arrays leave defaultMix as the only crossfade time between animations.
		skeletonAsset.fromAnimation = new string[0];
		skeletonAsset.toAnimation = new string[0];
		skeletonAsset.duration = new float[0];
		skeletonAsset.defaultMix = defaultMix;
		skeletonAsset.scale = defaultScale;

		skeletonAsset.Reset ();
		// Builds the skeleton data right away, before the asset goes into the cache.
		skeletonAsset.GetSkeletonData (true);
		
		skeletonAssets.Add (key, skeletonAsset);
		return skeletonAsset;
	}
}
