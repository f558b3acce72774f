/*
 * Collects explosion requests and spawns them in batches from one coroutine started in Start. The
 * coroutine waits until a position is queued, spawns an explosion at every queued position and
 * clears the queue. It then pauses WaitTime seconds, so requests arriving in that pause form the
 * next batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionManager : MonoSingleton<ExplosionManager>
{
    [SerializeField]
    protected int MaxExplods = 5;
    [SerializeField]
    protected bool MergeIt = true;
    [SerializeField]
    protected float WaitTime = 0.15f;
    [SerializeField]
    protected float MaxConstraintRadius = 1f;
    protected List<Vector3> allExplodePos = new List<Vector3>();
    public GameObject ImpactExplosive = null;
    public int MaxExplosions = 0;
    public int MaxMergedExplosions = 0;
    public void Start()
    {
        StartCoroutine(doDelayExplode());
    }

    public void AddExplode(Vector3 pos)
    {
        if (null == allExplodePos)
        {
            allExplodePos = new List<Vector3>();
        }
        // Counts every request, merged or not, until the next batch resets it.
        MaxExplosions += 1;
        if(MergeIt)
        {
            int len = allExplodePos.Count;
            for(int i=0; i < len; ++i)
            {
                var elemPos = allExplodePos[i];
                // Compares the squared 2D distance with MaxConstraintRadius itself; with the
                // default 1, an offset of (0.8, 0.5) gives 0.89 and merges into the queued one, so
                // nothing is added.
                if(Vector3Extensions.SizeSquared2D(elemPos - pos) <= MaxConstraintRadius)
                {
                    return;
                }
            }
        }
        allExplodePos.Add(pos);
    }

    protected void constraintExplods()
    {

    }

    protected void applyExplosion()
    {
        foreach (var elemPos in allExplodePos)
        {
            var explodeObj = FactoryProjectiles.Instance.CreateExplosion(ImpactExplosive, elemPos, Quaternion.identity);
            if (null != explodeObj)
                explodeObj.SetActive(true);
        }
        MaxMergedExplosions = Mathf.Max(MaxMergedExplosions, allExplodePos.Count);
        allExplodePos.Clear();
        MaxExplosions = 0;
    }

    protected IEnumerator doDelayExplode()
    {
        while (true)
        {
            yield return new WaitUntil(()=>{ return allExplodePos.Count > 0; });
            applyExplosion();
            yield return new WaitForSeconds(WaitTime);
        }
    }
}
