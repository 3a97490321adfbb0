/*
 * Pooled road piece whose hooks do nothing, so reuse only repositions and activates it.
 */
using UnityEngine;

public class Road : PooledObject
{
    public override void OnCreate()
    {

    }

    public override void OnReUse()
    {

    }
}
