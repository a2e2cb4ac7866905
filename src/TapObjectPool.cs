using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of short tap effects (the molotov's splash). A handed-out object goes back to the pool,
/// inactive, one second later.
/// </summary>
public class TapObjectPool : MonoBehaviour
{
    public static TapObjectPool Instance;

    [SerializeField]
    private GameObject prefab;

    private const float LifeTime = 1f;

    private List<GameObject> pooledObjects = new List<GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    public GameObject GetPooledObject()
    {
        GameObject pooled = null;
        foreach (GameObject item in pooledObjects)
        {
            if (!item.activeSelf)
            {
                pooled = item;
                break;
            }
        }
        if (pooled == null)
        {
            pooled = Instantiate(prefab, transform);
            pooledObjects.Add(pooled);
        }
        StartCoroutine(ReturnToPool(pooled));
        return pooled;
    }

    private IEnumerator ReturnToPool(GameObject pooled)
    {
        yield return new WaitForSeconds(LifeTime);
        pooled.SetActive(false);
    }
}
