using UnityEngine;

public class Tower_DetectRadar:MonoBehaviour {
    public AITower ATower;

    public bool drawGizmos = false;

#if UNITY_EDITOR

    // only using for debugging!
    void OnDrawGizmos() {
        if( !drawGizmos ) return;

        Collider radarCollider = GetComponent<Collider>();
        if( radarCollider != null ) {
            if( radarCollider is SphereCollider ) {
                var sphere = radarCollider as SphereCollider;
                var radius = sphere.radius;
                var pos = transform.localToWorldMatrix.MultiplyPoint3x4(sphere.center);

                Gizmos.DrawWireSphere(pos, radius);
            }else if( radarCollider is BoxCollider ) {
                var box = radarCollider as BoxCollider;
                var matrix = transform.localToWorldMatrix * Matrix4x4.TRS(box.center - Vector3.up * 0.5f * box.size.y, Quaternion.identity, Vector3.one);

                Gizmos.matrix = matrix;
                Gizmos.DrawCube(Vector3.zero, box.size);
                Gizmos.matrix = Matrix4x4.identity;
            }
        }
    }
#endif

    protected bool isValidTarget(AIController aiCtl) {
        return aiCtl != null 
            && this != aiCtl
            && aiCtl.ControllPawn != null 
            && aiCtl.IsAlive 
            && !aiCtl.IsSameTeam(ATower);
    }

    void OnTriggerEnter(Collider collider) {
        var aiCtl = collider.GetComponent<AIController>();
        if( isValidTarget(aiCtl) ) {
            if( ATower.AllNoticeds.IndexOf(aiCtl) == -1 ) {
                ATower.AllNoticeds.Add(aiCtl);
            }
        }
    }

    void OnTriggerExit(Collider collider) {
        var aiCtl = collider.GetComponent<AIController>();
        if( aiCtl != null && ATower.AllNoticeds.IndexOf(aiCtl) != -1 ) {
            ATower.AllNoticeds.Remove(aiCtl);
        }
    }
}
