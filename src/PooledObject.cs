/*
 * Empty hooks that the pool calls once when a copy is instantiated and each time it is reused.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour
{
    public virtual void OnCreate()
    {
        
    }

    public virtual void OnReUse()
    {
        
    }
}
