using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of floating texts. CallBackScript.Tween shows one and hides it again, which returns it to
/// the pool.
/// </summary>
public class MessagePool : MonoBehaviour
{
    public static MessagePool Instance;

    [SerializeField]
    private CallBackScript prefab;

    private List<CallBackScript> pooledObjects = new List<CallBackScript>();

    private void Awake()
    {
        Instance = this;
    }

    public CallBackScript GetPooledObject()
    {
        foreach (CallBackScript item in pooledObjects)
        {
            if (!item.gameObject.activeSelf)
            {
                return item;
            }
        }
        CallBackScript pooled = Instantiate(prefab, transform);
        pooledObjects.Add(pooled);
        return pooled;
    }
}
