/*
 * Spawns a pooled effect at this node: Play takes a free object from effectPool, parents it here
 * at zero local offset and rotation, and, if it carries OneShotEffectScript, hands it the pool and
 * plays it; with no pool or no free object nothing happens.
 */
using UnityEngine;

public class EffectNodeScript : MonoBehaviour
{
    public ObjectPoolScript effectPool;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Play()
    {
        if (effectPool == null)
        {
            return;
        }

        GameObject pooledObj = effectPool.GetFreeObject(false);

        if (pooledObj == null)
        {
            return;
        }

        pooledObj.transform.SetParent(transform);
        pooledObj.transform.localPosition = Vector3.zero;
        pooledObj.transform.localRotation = Quaternion.identity;

        OneShotEffectScript oneShotEffect = pooledObj.GetComponent<OneShotEffectScript>();

        if (oneShotEffect)
        {
            oneShotEffect.fromPool = effectPool;
            oneShotEffect.Play();
        }
    }
}
