/*
 * Runs a timed life for a debris object, shrinking its first child, or a child lent in by
 * SetChild, toward fadeOutScale in the last part of that life and then handing the object back to
 * its pool. Reset starts a new life and returns any borrowed child to its old parent. Update
 * advances and ends the life, using the eased fraction from GetFadeOutT for the shrink.
 */
using UnityEngine;

public class DebrisScript : MonoBehaviour
{
    public float lifeTime = 1.5f;
    public float lifeTimeVariance = 0.15f;
    public float fadeAfterPercent = 0.5f;
    public float easeOut = 4.0f;
    public Vector3 fadeOutScale = Vector3.zero;

    public bool resetScaleOnReset = false;

    public bool zeroVelocityOnReset = true;

    ObjectPoolScript fromPool;
    float life;
    Vector3 initialScale;
    /// <summary>
    /// Set only by Reset, as lifeTime plus a random offset from RandomExt.Range over plus or minus
    /// lifeTimeVariance; until Reset runs it stays 0, so Update ends the life on its first frame.
    /// </summary>
    float myLifeTime;
    Rigidbody rigidBody;

    /// <summary>
    /// True when the object already had a child at Awake; such a child is kept when the life ends,
    /// while a child given by SetChild is returned.
    /// </summary>
    bool startedWithChild;

    GameObject returnChildTo;
    Vector3 returnChildLocalPosition;
    Quaternion returnChildLocalRotation;
    Vector3 returnChildLocalScale;

    public delegate void DebrisFinishedCallback();
    DebrisFinishedCallback finishCallback;

    public GameObject child { get; private set; }

    void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();

        if (transform.childCount > 0)
        {
            child = transform.GetChild(0).gameObject;
        }
        else
        {
            child = null;
        }

        if (child != null)
        {
            startedWithChild = true;
            initialScale = child.transform.localScale;
        }
    }

    void Start()
    {
    }

    public void Reset()
    {
        ReturnChild();

        life = 0.0f;

        myLifeTime = lifeTime + RandomExt.Range(-lifeTimeVariance, lifeTimeVariance);

        if (rigidBody && zeroVelocityOnReset)
        {
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;
        }

        if (resetScaleOnReset && child != null)
        {
            child.transform.localScale = initialScale;
        }
    }

    public void Release()
    {
        // Reset returns a borrowed child and restarts the life before the object goes back to the
        // pool.
        Reset();

        if (fromPool != null)
        {
            fromPool.ReleaseObject(gameObject);
        }
    }

    void Update()
    {
        life += Time.deltaTime;
        // Clamping stops life from passing myLifeTime, so the fade fraction from GetFadeOutT stays
        // at or below 1.
        life = Mathf.Clamp(life, 0, myLifeTime);

        if (child != null)
        {
            if (life > myLifeTime * fadeAfterPercent)
            {
                child.transform.localScale = Vector3.Lerp(initialScale, fadeOutScale, GetFadeOutT());
            }
            else
            {
                // Until the fade starts, the scale is put back to initialScale every frame.
                child.transform.localScale = initialScale;
            }
        }

        if (life >= myLifeTime)
        {
            if (fromPool != null)
            {
                fromPool.ReleaseObject(gameObject);
            }

            if (!startedWithChild)
            {
                ReturnChild();
            }

            life = 0.0f;
        }
    }

    public float GetFadeOutT()
    {
        if (life > myLifeTime * fadeAfterPercent)
        {
           // Example: myLifeTime 1.5 and fadeAfterPercent 0.5 start the fade at 0.75; at life
           // 1.125 the base is 0.375 / 0.75 = 0.5, and easeOut 4 gives 0.0625, so the shrink
           // starts slowly and speeds up near the end.
           return Mathf.Pow(((life - myLifeTime * fadeAfterPercent) / (myLifeTime * (1.0f - fadeAfterPercent))), easeOut);
        }
        else
        {
           return 0.0f;
        }
    }

    public void SetPool(ObjectPoolScript pool)
    {
        fromPool = pool;
    }

    public void SetChild(GameObject newChild, GameObject previousParent, DebrisFinishedCallback finishedCallbackIn)
    {
        finishCallback = finishedCallbackIn;

        returnChildTo = previousParent;

        returnChildLocalPosition = newChild.transform.localPosition;
        returnChildLocalRotation = newChild.transform.localRotation;
        returnChildLocalScale = newChild.transform.localScale;

        // Parenting with worldPositionStays false keeps the child's local scale, which becomes
        // initialScale, while the saved local values let ReturnChild put it back as it was.
        newChild.transform.SetParent(transform, false);

        newChild.transform.localPosition = Vector3.zero;
        newChild.transform.localRotation = Quaternion.identity;

        child = newChild;
        initialScale = child.transform.localScale;
    }

    void ReturnChild()
    {
        if (child != null && returnChildTo != null)
        {
            // The local position, rotation and scale are overwritten right after, so the child
            // lands back where SetChild found it; child and returnChildTo are cleared before the
            // callback, so a second call does nothing.
            child.transform.SetParent(returnChildTo.transform, true);

            child.transform.localPosition = returnChildLocalPosition;
            child.transform.localRotation = returnChildLocalRotation;
            child.transform.localScale = returnChildLocalScale;

            child = null;
            returnChildTo = null;

            finishCallback();

            finishCallback = null;
        }
    }
}
