/*
 * Keeps a fixed number of prefab instances parented under this object, with a parallel inUse array
 * marking which slots are handed out. Awake sizes the arrays from size and Start instantiates the
 * objects. GetFreeObject hands out the lowest free slot, and the release methods deactivate and
 * reparent instances. allActiveObjects mirrors the handed-out set for counting and listing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPoolScript : MonoBehaviour
{
    public GameObject objectPrefab;
    public int size;

    GameObject[] pool;
    bool[] inUse;
    /// <summary>
    /// Lets ReleaseAllObjects do nothing before the instances exist.
    /// </summary>
    bool hasCreatedPool = false;

    List<GameObject> allActiveObjects;

    void Awake()
    {
        allActiveObjects = new List<GameObject>(size);

        pool = new GameObject[size];
        inUse = new bool[size];
    }

	// Use this for initialization
	void Start ()
    {
        CreatePool();
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void CreatePool ()
    {
        for (int i = 0; i < size; ++i)
        {
            // Each call fills every slot with a new instance.
            pool[i] = Instantiate(objectPrefab);
            pool[i].transform.parent = transform;
            pool[i].SetActive(false);
        }

        hasCreatedPool = true;
    }

    public void DestroyPool ()
    {
        // Releasing first empties allActiveObjects before the instances are destroyed.
        ReleaseAllObjects();

        for (int i = 0; i < size; ++i)
        {
            Destroy(pool[i]);
        }

        hasCreatedPool = false;
    }
    
    public GameObject GetFreeObject (bool force = false)
    {
        for (int i = 0; i < size; ++i)
        {
            // When every slot is busy and force is set, the last slot is handed out again while
            // still in use. The Contains check keeps it listed only once. Without force a full
            // pool returns null.
            if (!inUse[i] || (force && i == (size-1)))
            {
                inUse[i] = true;
                pool[i].SetActive(true);
                if (!allActiveObjects.Contains(pool[i])) allActiveObjects.Add(pool[i]);
                return pool[i];
            }
        }
       
        return null;
    }

    public void ReleaseObject (GameObject myObject)
    {
        for (int i = 0; i < size; ++i)
        {
            // Objects not from this pool, or already free, are ignored, so a double release does
            // nothing.
            if (pool[i] == myObject && inUse[i])
            {
                inUse[i] = false;
                pool[i].SetActive(false);
                // Takes the object back under the pool if a user reparented it.
                pool[i].transform.parent = transform;
                allActiveObjects.Remove(pool[i]);
                return;
            }
        }
    }

    public void ReleaseAllObjects ()
    {
        if (!hasCreatedPool)
            return;

        for (int i = 0; i < size; ++i)
        {
            inUse[i] = false;

            // Skips slots whose instance has already been destroyed.
            if (pool[i] != null)
            {
                pool[i].SetActive(false);
                pool[i].transform.parent = transform;
                allActiveObjects.Remove(pool[i]);
            }
        }
    }

    public int NumberInUse ()
    {
        return allActiveObjects.Count;
    }

    public GameObject[] GetAllActiveObjects ()
    {
        return GetAllActiveObjectsList().ToArray();
    }

    public List<GameObject> GetAllActiveObjectsList ()
    {
        // Returns the live list, so callers see later changes; GetAllActiveObjects returns a
        // copied array.
        return allActiveObjects;
    }

    public GameObject[] GetAllObjects ()
    {
        // Returns the internal array, including free slots.
        return pool;
    }
}
