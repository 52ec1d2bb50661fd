/*
 * Serializable records that tie Unity components (mesh filters, mesh colliders, skinned mesh
 * renderers, audio sources, renderers, terrains) to the asset names and asset objects they use. A
 * GameObjectAssetReference groups the mesh, skinned mesh, audio, collider and material records for
 * one GameObject. Most records keep three things side by side: the component, a string asset name,
 * and the loaded asset. Their Clear methods drop the loaded asset and detach it from the component
 * while keeping the name. TerrainDetails copies DetailPrototype settings into a serializable form
 * and builds a DetailPrototype back from them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups the asset records for one GameObject; mesh_ref and shinnedMesh_ref hold one record each,
/// while audio, collider and material records are lists.
/// </summary>
[System.Serializable]
public class GameObjectAssetReference
{

    public bool	is_loaded;
    public Rect	rect;
    public GameObject gameObject;

    public bool is_static;

    public MeshReference mesh_ref;

    public SkinnedMeshReference shinnedMesh_ref;

    public List<AudioReference> audio_refs;

    public List<MeshColliderReference> meshCollider_refs;

    public List<MaterialReference> sharedMaterial_refs;


}

[System.Serializable]
public class MeshReference 
{
    public MeshFilter filter;
    public string asset_name;
    public Mesh mesh;

    /// <summary>
    /// Drops the mesh from both this record and the filter's sharedMesh; asset_name is kept, so the
    /// record still names the asset after clearing.
    /// </summary>
    public void Clear()
    {
        mesh = null;       
        // UnityEngine.Object converts to false both when null and when the component has been
        // destroyed, so a destroyed filter is skipped rather than written to.
        if (filter)
        {
            filter.sharedMesh = null;
        }
    }

}

[System.Serializable]
public class MeshColliderReference
{
    public MeshCollider collider;
    public string asset_name;
    public Mesh mesh;

    /// <summary>
    /// Same pattern as MeshReference.Clear, but the mesh is detached from the collider's
    /// sharedMesh.
    /// </summary>
    public void Clear()
    {
        mesh = null;        
        if (collider)
        {
            collider.sharedMesh = null;
        }
    }

}

[System.Serializable]
public class SkinnedMeshReference
{
    public SkinnedMeshRenderer renderer;
    public string asset_name;
    public Mesh mesh;

    /// <summary>
    /// Same pattern as MeshReference.Clear for a skinned renderer; the asset name stays in place.
    /// </summary>
    public void Clear()
    {
        mesh = null;       
        if (renderer)
        {
            renderer.sharedMesh = null;
        }
    }

}

[System.Serializable]
public class MaterialReference
{
    public Renderer renderer;
    public string asset_name;
    public Material material;
    public List<Texture> textures;
    public List<string> textures_asset;
    public List<string>	textures_propertie;
    public string shader;


    /// <summary>
    /// Appends one entry to each of three parallel lists, creating any list that is null, so index
    /// i in textures_propertie, textures and textures_asset describes the same texture slot; for
    /// example a second call fills index 1 in all three.
    /// </summary>
    public void AddTexture(string propertie, Texture texture, string asset)
    {
        if (textures_propertie == null)
        {
            textures_propertie = new List<string>();
        }
        if (textures == null)
        {
            textures = new List<Texture>();
        }
        if (textures_asset == null)
        {
            textures_asset = new List<string>();
        }
        textures_propertie.Add(propertie);
        textures.Add(texture);
        textures_asset.Add(asset);
    }

    /// <summary>
    /// Empties only the loaded textures and the material reference; textures_asset and
    /// textures_propertie keep their entries, so after this the name lists can be longer than
    /// textures.
    /// </summary>
    public void ClearAssetReference()
    {		   
        if (textures != null)
        {
            textures.Clear();		
        }
        material = null;	
    }

}

[System.Serializable]
public class TerrainReference
{
    public Terrain terrain;
    public Texture2D alpha_map;
    /// <summary>
    /// Both lists start empty rather than null, so callers can add to a new TerrainReference
    /// directly.
    /// </summary>
    public List<TerrainTexture> textures = new List<TerrainTexture>();
    public List<TerrainDetails> details = new List<TerrainDetails>();
}

[System.Serializable]
public class TerrainTexture
{
    public Texture normalMap;
    public string normalMap_asset;
    public Texture texture;
    public string texture_asset;
    public Vector2 tileOffset;
    public Vector2 tileSize;
}

[System.Serializable]
public class TerrainDetails
{
    public float bendFactor;
    public Color dryColor;
    public Color healthyColor;
    public float maxHeight;   // Max height of the detail mesh
    public float maxWidth;    // Max width of the detailmesh
    public float minHeight;   // Min height of the detail mesh
    public float minWidth;    // Min width of the detail mesh
    public float noiseSpread; // Fade in the distance
    public GameObject prototype; // Game object to place.
    public string prototype_asset;
    public Texture2D prototypeTexture; // 2D Texture representing sprite to place.
    public string prototypeTexture_asset;
    public DetailRenderMode renderMode;// How detail is rendered. 
    public bool usePrototypeMesh;   // Enable game object instance

    /// <summary>
    /// Copies every DetailPrototype setting it mirrors; prototype_asset and prototypeTexture_asset
    /// are not set here and stay null until assigned separately.
    /// </summary>
    public TerrainDetails(DetailPrototype source)
    {
        this.bendFactor = source.bendFactor;
        this.dryColor = source.dryColor;
        this.healthyColor = source.healthyColor;
        this.maxHeight = source.maxHeight;
        this.maxWidth = source.maxWidth;
        this.minHeight = source.minHeight;
        this.minWidth = source.minWidth;
        this.noiseSpread = source.noiseSpread;
        this.prototype = source.prototype;
        this.prototypeTexture = source.prototypeTexture;
        this.renderMode = source.renderMode;
        this.usePrototypeMesh = source.usePrototypeMesh;
    }

    /// <summary>
    /// Reverses the constructor field by field into a new DetailPrototype; the two asset name
    /// strings have no counterpart and are not carried over.
    /// </summary>
    public static DetailPrototype ToDetailPrototype(TerrainDetails source)
    {
        DetailPrototype details = new DetailPrototype();

        details.bendFactor = source.bendFactor;
        details.dryColor = source.dryColor;
        details.healthyColor = source.healthyColor;
        details.maxHeight = source.maxHeight;
        details.maxWidth = source.maxWidth;
        details.minHeight = source.minHeight;
        details.minWidth = source.minWidth;
        details.noiseSpread = source.noiseSpread;
        details.prototype = source.prototype;
        details.prototypeTexture = source.prototypeTexture;
        details.renderMode = source.renderMode;
        details.usePrototypeMesh = source.usePrototypeMesh;

        return details;
    }
}

[System.Serializable]
public class AudioReference
{
    public AudioSource source;
    public string asset_name;
    public AudioClip clip;

    /// <summary>
    /// Clears the stored clip and, if the source is still alive, its clip.
    /// </summary>
    public void Clear()
    {
        clip = null;        
        if (source)
        {
            source.clip = null;
        }
    }

}
