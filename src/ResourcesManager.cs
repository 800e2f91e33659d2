/*
 * Loads text, textures, sprites and sounds, and keeps named results in an in-memory cache. Each
 * loader first looks the file up in the file list of ResmgrNative.Instance.verLocal for the remote
 * group and reads its bytes asynchronously; otherwise it falls back to Unity's Resources folder
 * and calls back at once. Batch loading queues ResourceDesc entries with batchLoadAdd.
 * batchLoadStart then starts every load, caches each result under its cacheName, and fires the
 * completion callback once no names are left. Other code reads the results back with
 * loadFromCache.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.Networking;
using System.Text;

public class ResourcesManager
{
	/// <summary>
	/// Chooses which loader a batch entry goes through.
	/// </summary>
	public enum ResourceType{
		Text,//str
		Texture2D,
		Sprite,
		Sound
	}
	/// <summary>
	/// Describes one batch entry; batchLoadAdd always passes skinPack as empty.
	/// </summary>
	public class ResourceDesc{
		public string cacheName;
		public ResourceType type;
		public string localDir;
		public string remoteDir;
		public string skinPack;
		public string name;
		public string extType;

		public ResourceDesc(string cacheName,ResourceType type,string localDir,
		                    string remoteDir,string skinPack,string name,string extType){
			this.cacheName = cacheName;
			this.type = type;
			this.localDir = localDir;
			this.remoteDir = remoteDir;
			this.skinPack = skinPack;
			this.name = name;
			this.extType = extType;
		}
	}
    private static ResourcesManager _instance;
    /// <summary>
    /// Keyed by cache name; the values are strings, textures, sprites or audio clips, depending on
    /// what was stored.
    /// </summary>
    private Dictionary<string, object> cache = new Dictionary<string, object>();

    public static ResourcesManager Instance
    {
        get
        {
            // The single instance is created on first access.
            if (_instance == null)
            {
                _instance = new ResourcesManager();
            }
            return _instance;
        }
    }
    /// <summary>从本地读取资源
    /// 不做缓存机制处理
    /// </summary>
    /// <returns>The text from resources.</returns>
    /// <param name="localDir">Local dir.</param>
    /// <param name="name">Name.</param>
    /// <param name="onLoaded">On loaded.</param>
    public void LoadTextFromResource(string localDir,
                                      string remoteDir,
                                       string name,
                                       System.Action<string> onLoaded,
                                       string extType = ".xml")
    {
        if (ResmgrNative.Instance.verLocal != null && ResmgrNative.Instance.verLocal.groups.ContainsKey(remoteDir))
        {
            var files = ResmgrNative.Instance.verLocal.groups[remoteDir].listfiles;
            // Remote files are keyed by name plus extension, while the Resources fallback uses the
            // path without an extension, as Resources.Load expects.
            if (files.ContainsKey(name + extType))
            {
                var info = files[name + extType];
                info.BeginLoadBytes((byte[] content, string fn) =>
                {
                    // Downloaded bytes are decoded as UTF-8.
                    var str = Encoding.UTF8.GetString(content);
                    onLoaded(str);
                }
                );
                return;
            }
        }
        Debug.Log("loading text from resources.");
        TextAsset textAsset = Resources.Load<TextAsset>(localDir + "/"+ name);
        // The fallback is synchronous, so onLoaded runs before this method returns.
        onLoaded(textAsset.text);
    }
    public void LoadTextureFromResource(string localDir,
        string remoteDir, 
        string name,
         System.Action<Texture2D> onLoaded, string extType = ".png")
    {
        string skinPack = string.Empty;
        if (ResmgrNative.Instance.verLocal!=null && ResmgrNative.Instance.verLocal.groups.ContainsKey(remoteDir))
        {
            string finded = string.Empty;
            var files = ResmgrNative.Instance.verLocal.groups[remoteDir].listfiles;
            // Lookups in the remote list use lower-cased keys; skinPack is empty here, so only the
            // plain name plus extension is tried.
            if (skinPack!= string.Empty && files.ContainsKey((skinPack+"/"+name).ToLower()))
            {
                finded = skinPack + "/" + name + extType;
            }else if (files.ContainsKey((name + extType).ToLower()))
            { 
                finded = name + extType;
            }
            finded = finded.ToLower();
            if (finded != string.Empty)
            {
                var info = files[finded];
                info.BeginLoadBytes((byte[] content, string fn) =>
                {
					// A 2x2 placeholder is created; LoadImage replaces its size and contents with
					// the decoded image data.
					var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			        texture.LoadImage(content);

                    onLoaded(texture);
                }
                );
                return;
            }
        }
        Debug.Log("[ResourcesManager]loading texture from resources:" + localDir + "/" + name);
        // Resources.Load returns null when nothing is found, and that null is passed on to the
        // callback.
        onLoaded(Resources.Load<Texture2D>(localDir + "/" + name));
    }
    /// <summary>
    /// 从本地读取资源
    /// 不做缓存机制处理
    /// </summary>
    /// <returns>The sprite from resources.</returns>
    /// <param name="localDir">Local dir.</param>
    /// <param name="name">Name.</param>
    /// <param name="onLoaded">On loaded.</param>
    public void LoadSpriteFromResource(string localDir,
        string remoteDir, 
        string name,
         System.Action<Sprite> onLoaded, string extType = ".png")
    {
        LoadTextureFromResource(localDir,remoteDir,name, ((texture) => {

            // A missing texture yields a null sprite instead of an exception.
            if (texture == null)
            {
                Debug.Log("[ResourcesManager]" + localDir + name + " not found..");
                onLoaded(null);
                return;
            }
            // The sprite covers the whole texture, with its pivot at the center.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            onLoaded(sprite);
        }),extType);

    }
    /// <summary>
    /// 从内存缓存获取资源数据
    /// </summary>
    /// <returns>The from cache.</returns>
    /// <param name="key">Key.</param>
    public object loadFromCache(string key){
    	// Returns null for unknown keys, so callers must handle a missing entry.
    	if (cache.ContainsKey(key)) {
			return cache[key];
		}
		return null;
    }
    /// <summary>
    /// Adds or overwrites, so caching the same key twice keeps the latest object.
    /// </summary>
    public void cacheObject(string key,object obj){
    	if (!cache.ContainsKey (key)) {
			cache.Add (key, obj);
		}else{
			cache[key] = obj;
		}
    }
	/// <summary>
	/// 批量加载初始化
	/// </summary>
	private List<ResourceDesc> batchItems;
	/// <summary>
	/// 批量加载结束回调方法
	/// </summary>
	System.Action batchLoaded;
	public void batchLoadAdd(string cacheName,ResourceType type,string localDir,string remoteDir,string name,
	                         string extType){
		// The queue is created on the first add, and entries stay in it until their load finishes.
		if (batchItems == null) {
			batchItems = new List<ResourceDesc>();
		}
		batchItems.Add (new ResourceDesc (cacheName, type, localDir, remoteDir, string.Empty, name, extType));
	}
	public bool hasBatchItems(){
		return batchItems.Count > 0;
	}
	/// <summary>
	/// Cache names still waiting to finish; the batch completes when this list becomes empty.
	/// </summary>
	private List<string> batchNames;
	/// <summary>
	/// Guards against starting a second batch while one is running.
	/// </summary>
	private bool isBatchLoading = false;
	/// <summary>
	/// 资源批量加载启动方法
	/// </summary>
	public void batchLoadStart(System.Action batchLoaded){
		if (isBatchLoading) {
			Debug.LogError("[ResoucesManager]batch is running...");
			return;
		}
		//如果队列中没有资源
		if (batchItems.Count == 0) {
			batchLoaded();
			return;
		}
		if (batchNames == null) {
			batchNames = new List<string>();
		}else{
			batchNames.Clear();
		}
		isBatchLoading = true;


		this.batchLoaded = batchLoaded;
		
		// Every name is recorded before any load starts, because some loads (the Resources
		// fallback and sounds) call back synchronously. Without this, batchNames could empty after
		// the first load and end the batch too soon.
		foreach (ResourceDesc desc in batchItems) {
			batchNames.Add(desc.cacheName);
		}
		// Iterates backwards because synchronous callbacks remove the current entry from
		// batchItems during the loop; removing the entry at index i leaves the lower indices
		// untouched.
		for (int i=batchItems.Count - 1;i >= 0;i--) {
			ResourceDesc item = batchItems[i];
			
			switch (item.type) {
			case ResourceType.Text:
				LoadTextFromResource(item.localDir,item.remoteDir,item.name,(content)=>{
						cacheObject(item.cacheName,content);
						batchItemLoaded(item);
					},item.extType);
				break;
			case ResourceType.Texture2D:
				LoadTextureFromResource(item.localDir,item.remoteDir,item.name,(texture)=>{
						cacheObject(item.cacheName,texture);
						batchItemLoaded(item);
					},item.extType);
				break;
			case ResourceType.Sprite:
				LoadSpriteFromResource(item.localDir,item.remoteDir,item.name,(sprite)=>{
						cacheObject(item.cacheName,sprite);
						batchItemLoaded(item);
					},item.extType);
				break;
			case ResourceType.Sound:
				// Sounds load straight from Resources without the remote lookup and complete at
				// once.
				cacheObject(item.cacheName,Resources.Load<AudioClip>(item.localDir + "/" + item.name));
				batchItemLoaded(item);
				break;
			}
		}
    }
    /// <summary>
    /// Batches the item loaded.
    /// </summary>
    /// <param name="item">Item.</param>
    private void batchItemLoaded(ResourceDesc item){
		// Removes one occurrence of the name and the entry; when no names remain, the loading flag
		// is cleared and the stored completion callback runs.
		batchNames.Remove (item.cacheName);
		batchItems.Remove (item);
		if (batchNames.Count == 0) {
			Debug.Log("[ResoucesManager]Batch Loaded.");
			isBatchLoading = false;
			batchLoaded();
		}
	}
}
