/*
 * While the left button is held, sweeps this object's CircleCollider2D toward the cursor and moves
 * the object named "dot2d" to the first non-ignored hit, logging the hit count and normal.
 */
using UnityEngine;

public class ColliderCastTest : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Cursor is taken into local space here and back into world space when cast is called.
        Vector2 localPoint = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        if (Input.GetMouseButton(0))
        {
            CircleCollider2D coll = GetComponent<CircleCollider2D>();
            RaycastHit2D hit = cast(coll, transform.TransformPoint(localPoint), new string[0]);
            if (hit.transform != null)
            {
                Vector2 collOffset = transform.TransformVector(coll.offset);
                GameObject.Find("dot2d").transform.position = hit.centroid + collOffset;
                Debug.Log(hit.normal);
            }
        }
    }

    private RaycastHit2D cast(CircleCollider2D coll, Vector2 worldPoint, string[] ignoreTags)
    {
        Vector2 offset = coll.transform.TransformPoint(coll.offset);
        // At most 20 hits are collected; any extra ones are dropped.
        RaycastHit2D[] results = new RaycastHit2D[20];
        Vector2 diff = worldPoint - offset;
        // The distance equals the gap to the cursor so the sweep stops there; true skips colliders
        // on the same Rigidbody2D.
        int num = coll.Cast(diff, results, diff.magnitude, true);
        Debug.Log(num);
        for (int i = 0; i < num; ++i)
        {
            if (!UniversalFunc.isExist(results[i].transform.tag, ignoreTags))
            {
                return results[i];
            }
        }
        // An empty hit has a null transform, which the caller checks.
        return new RaycastHit2D();
    }
}
