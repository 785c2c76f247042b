/*
 * Caches assets by name so that each is loaded from the bundle manager once. Meshes, textures and
 * audio clips are loaded on their first request, and their loader ids are kept in parallel maps.
 * Shaders are looked up by name, and materials are only read from their map. Clear releases every
 * stored loader id and empties all maps, so the next request for any asset loads it again.
 */
using System.Collections.Generic;
using Nova;
using UnityEngine;

public class ResourceLoadManager : Singleton<ResourceLoadManager>
{
    /// <summary>
    /// Loader ids per mesh name; Clear hands each one back to the bundle manager.
    /// </summary>
    public Map<string, int> MeshLoaderIdCacheMap = new Map<string, int>();
    public Map<string, GameObject> MeshCacheMap = new Map<string, GameObject>();
    /// <summary>
    /// The bool is returned as-is by GetMaterial; a fallback material comes paired with false.
    /// </summary>
    public Map<string, KeyValuePair<Material,bool>> MaterialCacheMap = new Map<string, KeyValuePair<Material, bool>>();
    public Map<string, int> TextureLoaderIdCacheMap = new Map<string, int>();
    public Map<string, Texture> TextureCacheMap = new Map<string, Texture>();
    public Map<string, Shader> ShaderCacheMap = new Map<string, Shader>();
    public Map<string, AudioClip> AudioCacheMap = new Map<string, AudioClip>();
    public Map<string, int> AudioLoaderIdCacheMap = new Map<string, int>();

    public GameObject GetMesh(string meshName)
    {
        if (!MeshCacheMap.ContainsKey(meshName))
        {
            // Meshes load from the "Obj/" folder, so "Rock" is requested as "Obj/Rock".
            LoadData loadData = Singleton<BundleLoadManager>.Get().Load("Obj/" + meshName, true);
            GameObject go = (GameObject)loadData.assets;
            // The loaded object is parked inactive under the pool's resource parent, so the cached
            // copy stays out of view.
            Nova.Util.SetParent(go.transform, Singleton<Nova.Manager.LoaderPoolManager>.Get().GetPoolTypeParent(EntityType.Resource).transform);
            go.SetActive(false);
            MeshCacheMap.Add(meshName, go);
            // Keeping the loader id lets Clear release the bundle later.
            this.MeshLoaderIdCacheMap.Add(meshName, loadData.loaderId);
            return go;
        }

        return MeshCacheMap[meshName];
    }

    public KeyValuePair<Material, bool> GetMaterial(string materialName)
    {
        if (!MaterialCacheMap.ContainsKey(materialName))
        {
            // A name not in the map gets a new Mobile/Diffuse material with false on each call; it
            // is not cached, so repeated misses create separate materials.
            return new KeyValuePair<Material, bool>(new Material(Shader.Find("Mobile/Diffuse")), false);
        }
        
        return MaterialCacheMap[materialName];
    }

    public Texture GetTexture(string textureName)
    {
        if (!TextureCacheMap.ContainsKey(textureName))
        {
            LoadData loadData = Singleton<BundleLoadManager>.Get().Load("Obj/" + textureName, true);
            Texture texture = (Texture)loadData.assets;
            TextureCacheMap.Add(textureName, texture);
            this.TextureLoaderIdCacheMap.Add(textureName, loadData.loaderId);
            return texture;
        }

        return TextureCacheMap[textureName];
    }
    
    public Shader GetShader(string shaderName)
    {
        if (!ShaderCacheMap.ContainsKey(shaderName))
        {
            // Shader.Find returns null for an unknown name; that null is cached too, so later
            // calls for the same name skip the search.
            Shader shader = Shader.Find(shaderName);
            ShaderCacheMap.Add(shaderName, shader);
        }

        return ShaderCacheMap[shaderName];
    }
    
    public AudioClip GetAudioClip(string audioName)
    {
        if (!AudioCacheMap.ContainsKey(audioName))
        {
            // Unlike meshes and textures, the audio name goes to the loader without the "Obj/"
            // prefix.
            LoadData loadData = Singleton<BundleLoadManager>.Get().Load(audioName, true);
            AudioClip clip = (AudioClip)loadData.assets;
            AudioCacheMap.Add(audioName, clip);
            this.AudioLoaderIdCacheMap.Add(audioName, loadData.loaderId);
            return clip;
        }

        return AudioCacheMap[audioName];
    }

    /// <summary>
    /// Material entries are dropped without any release, since no loader id is kept for them.
    /// </summary>
    public void Clear()
    {
        foreach (KeyValuePair<string, int> kv in MeshLoaderIdCacheMap)
        {
            Singleton<BundleLoadManager>.Get().ReleaseLoader(kv.Value);
        }
        MeshLoaderIdCacheMap.Clear();
        MeshCacheMap.Clear();
        MaterialCacheMap.Clear();
        foreach (KeyValuePair<string, int> kv in TextureLoaderIdCacheMap)
        {
            Singleton<BundleLoadManager>.Get().ReleaseLoader(kv.Value);
        }
        TextureLoaderIdCacheMap.Clear();
        TextureCacheMap.Clear();
        foreach (KeyValuePair<string, int> kv in AudioLoaderIdCacheMap)
        {
            Singleton<BundleLoadManager>.Get().ReleaseLoader(kv.Value);
        }
        AudioCacheMap.Clear();
        AudioLoaderIdCacheMap.Clear();
    }
}
