// Stand-in for the object-pooling plug-in: SpawnPool, which hands out instances of prefabs under its own
// transform and takes them back, reusing a despawned instance of the same prefab before making a new one;
// and Instantiator, which makes a stage's prefab instance when a stage loads and removes it when it unloads.
// Spawned objects get OnSpawned and despawned ones OnDespawned, broadcast to their whole tree.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpawnPool : MonoBehaviour, IEnumerable<Transform>
{
    readonly List<Transform> spawned = new List<Transform>();
    readonly List<KeyValuePair<Transform, Transform>> despawned = new List<KeyValuePair<Transform, Transform>>();
    readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

    /// <summary>Number of instances spawned and not yet despawned.</summary>
    public int Count { get { return spawned.Count; } }

    /// <summary>The spawned instance at that index, in spawn order.</summary>
    public Transform this[int index] { get { return spawned[index]; } }

    /// <summary>An active instance of prefab under this pool: a despawned one of the same prefab, or a new copy.</summary>
    public Transform Spawn(Transform prefab)
    {
        if (prefab == null) return null;
        despawned.RemoveAll(p => p.Value == null);
        Transform instance = null;
        int index = despawned.FindIndex(p => p.Key == prefab);
        if (index >= 0)
        {
            instance = despawned[index].Value;
            despawned.RemoveAt(index);
            // A reused instance starts where a new copy would: at the prefab's local position and rotation.
            instance.localPosition = prefab.localPosition;
            instance.localRotation = prefab.localRotation;
        }
        else
        {
            instance = (Transform)Instantiate(prefab);
            instance.name = prefab.name;
            instance.SetParent(transform, false);
            prefabOf[instance] = prefab;
        }
        spawned.Add(instance);
        instance.gameObject.SetActive(true);
        instance.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
        return instance;
    }

    /// <summary>Deactivates a spawned instance and keeps it for the next Spawn of its prefab.</summary>
    public void Despawn(Transform instance)
    {
        if (instance == null || !spawned.Remove(instance))
        {
            Debug.LogWarning("SpawnPool " + name + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool");
            return;
        }
        instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
        instance.gameObject.SetActive(false);
        Transform prefab;
        prefabOf.TryGetValue(instance, out prefab);
        despawned.Add(new KeyValuePair<Transform, Transform>(prefab, instance));
    }

    /// <summary>The spawned instances (a copy, so despawning while iterating is safe).</summary>
    public IEnumerator<Transform> GetEnumerator()
    {
        return spawned.Where(t => t != null).ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

public class Instantiator : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    GameObject instance;

    /// <summary>Makes a fresh instance of the prefab under this object (removing the previous one).</summary>
    public void ProcessInstantiation()
    {
        ProcessDeInstantiation();
        if (prefab == null) return;
        instance = (GameObject)Instantiate(prefab);
        instance.name = prefab.name;
        instance.transform.SetParent(transform, false);
    }

    /// <summary>Removes the instance at once, so a following search no longer finds its objects.</summary>
    public void ProcessDeInstantiation()
    {
        if (instance != null) DestroyImmediate(instance);
        instance = null;
    }
}
