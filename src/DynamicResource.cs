using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A reference to an asset under Resources by its path, loaded only when first used.
/// </summary>
[Serializable]
public class DynamicResource<T> where T : Object
{
    public string ResourcePath;
    T asset;

    /// <summary>
    /// The asset's name, known without loading it (the last part of the path).
    /// </summary>
    public string name
    {
        get
        {
            return ResourcePath.Substring(ResourcePath.LastIndexOf('/') + 1);
        }
    }

    public T Load()
    {
        if (asset == null)
        {
            asset = Resources.Load<T>(ResourcePath);
        }
        return asset;
    }

    /// <summary>
    /// Hands the asset to done once it is loaded.
    /// </summary>
    public void LoadAsync(Action<T> done)
    {
        done(Load());
    }

    public static implicit operator T(DynamicResource<T> resource)
    {
        return resource == null ? null : resource.Load();
    }

    public static void UnloadUnusedAssets()
    {
        Resources.UnloadUnusedAssets();
    }
}

[Serializable]
public class DynamicGameObject : DynamicResource<GameObject>
{
}

[Serializable]
public class DynamicResourceTexture : DynamicResource<Texture2D>
{
}
