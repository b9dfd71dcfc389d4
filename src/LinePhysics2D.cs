/*
 * Lets the player draw lines with the mouse that turn into physics bodies. A press records a start
 * point unless it lands on an avoidStartTags collider. Dragging clones the hidden first-child
 * UILine once the cursor is clear of colliders, then extends it point by point by sweeping an
 * end-cap circle toward the cursor, so the line stops at surfaces and slides along them. On
 * release, a line no longer than minimumLineLength is destroyed. A longer one is unfrozen, given
 * mass in proportion to its length, given a polygon collider and counted.
 */
using UnityEngine;
using UnityEngine.Events;

public class LinePhysics2D : MonoBehaviour
{
    /// <summary>
    /// Presses on colliders with these tags start no line.
    /// </summary>
    public string[] avoidStartTags;
    /// <summary>
    /// Colliders with these tags never block starting or extending a line.
    /// </summary>
    public string[] ignoreTags;

    /// <summary>
    /// When set, timeScale is 0 while drawing and the polygon collider is only built on release.
    /// </summary>
    public bool stopTime = true;
    /// <summary>
    /// Compared with the summed segment lengths in this object's local units.
    /// </summary>
    public float minimumLineLength = 50;

    public UnityEvent onLineInit = new UnityEvent();
    public UnityEvent onLineFinish = new UnityEvent();
    public UnityEvent onNewLineCreated = new UnityEvent();

    [System.NonSerialized]
    public int lineCount = 0;

    private UILine linePrefab;

    private Vector2 startPosition;
    private UILine drawingLine;
    /// <summary>
    /// NaN makes the first held frame count as movement, since no comparison with NaN is equal.
    /// </summary>
    private Vector2 lastPosition = new Vector2(float.NaN, float.NaN);

    // End Cap
    private CircleCollider2D endCap;
    /// <summary>
    /// Set when extending stalls; drawLine does nothing until the cursor moves again.
    /// </summary>
    private bool lineSleep;

    private bool initableLine = true;

    /// <summary>
    /// Gap kept from surfaces when clamping, and the largest random inset of collider thickness.
    /// </summary>
    private float distanceBySurface = 0.2f;

    void Awake()
    {
        // The template must be the first child; it stays inactive and is cloned for each line.
        linePrefab = transform.GetChild(0).GetComponent<UILine>();
        linePrefab.gameObject.SetActive(false);
    }

    void Start()
    {

    }

    void Update()
    {
        Vector2 localPoint = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));

        if (Input.GetMouseButtonDown(0))
        {
            touchStart(localPoint);
        }

        if (Input.GetMouseButton(0))
        {
            // A still cursor keeps a stalled line asleep instead of sweeping again every frame.
            if (lastPosition != localPoint)
            {
                lineAwake();
            }
            touchDrag(localPoint);
            lastPosition = localPoint;
        }

        if (Input.GetMouseButtonUp(0))
        {
            touchEnd(localPoint);
        }
    }

    void touchStart(Vector2 mouseLocalPosition)
    {
        Vector2 mouseWorldPosition = transform.TransformPoint(mouseLocalPosition);
        // A blocked press sets initableLine false, which stops the whole drag from starting a
        // line.
        if (isColliderOverlapPoint(mouseWorldPosition, avoidStartTags))
        {
            initableLine = false;
        }
        else
        {
            initableLine = true;
            startPosition = mouseLocalPosition;
        }
    }

    void touchDrag(Vector2 mouseLocalPosition)
    {
        Vector2 mouseWorldPosition = transform.TransformPoint(mouseLocalPosition);

        if (drawingLine == null)
        {
            if (initableLine)
            {
                // A quarter of the line width is the test radius. While the cursor overlaps
                // something, the start point follows the cursor.
                if (!isOverlapCollider(mouseWorldPosition, linePrefab.widthMultiplier / 4, ignoreTags))
                {
                    // If the start is blocked but the cursor is free, a circle cast back toward
                    // the start finds the first free spot beside the obstacle.
                    if (isOverlapCollider(transform.TransformPoint(startPosition), linePrefab.widthMultiplier / 4, ignoreTags))
                    {
                        RaycastHit2D hit = circleCast(mouseWorldPosition, linePrefab.widthMultiplier / 4, transform.TransformPoint(startPosition), ignoreTags);
                        startLine(new Vector2[] { transform.InverseTransformPoint(hit.centroid), mouseLocalPosition });
                    }
                    else
                    {
                        startLine(new Vector2[] { mouseLocalPosition });
                    }
                }
                else
                {
                    startPosition = mouseLocalPosition;
                }
            }
        }
        else
        {
            drawLine(mouseLocalPosition);
        }
    }

    void touchEnd(Vector2 mouseLocalPosition)
    {
        finishLine();
    }

    // Draw Line

    void startLine(Vector2[] positions)
    {
        if (drawingLine != null)
            return;

        drawingLine = Instantiate(linePrefab.transform, transform).GetComponent<UILine>();

        // Both caps have half the width as their radius; only the end cap moves afterwards.
        CircleCollider2D startCap = drawingLine.gameObject.AddComponent<CircleCollider2D>();
        endCap = drawingLine.gameObject.AddComponent<CircleCollider2D>();

        startCap.radius = drawingLine.widthMultiplier / 2;
        startCap.offset = positions[0];
        endCap.radius = drawingLine.widthMultiplier / 2;
        endCap.offset = positions[positions.Length - 1];

        // FreezeAll holds the line in place while drawing; finishLine releases it.
        drawingLine.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        drawingLine.gameObject.SetActive(true);

        drawingLine.numPositions = positions.Length;
        for (int i = 0; i < positions.Length; i++)
            drawingLine.SetPosition(i, positions[i]);

        onLineInit.Invoke();

        // finishLine later sets timeScale to 1, not to its earlier value.
        if (stopTime)
            Time.timeScale = 0;
    }

    void lineAwake()
    {
        lineSleep = false;
    }

    /// <summary>
    /// Adds at most one point per call. Cursor-driven calls need a step of 5 and may slide, while
    /// the inner slide call needs only 0.1. The result tells whether a point was added.
    /// </summary>
    bool drawLine(Vector2 position, bool boVien = true)
    {
        if (drawingLine == null || lineSleep)
            return false;

        Vector2 worldPoint = transform.TransformPoint(position);

        RaycastHit2D hit = cast(endCap, worldPoint, ignoreTags);
        bool result = false;
        if (hit.transform == null)
        {
            // Example: end (0,0) and cursor (3,0) gives 3 < 5, so no point is added and the line
            // sleeps.
            if ((position - endCap.offset).magnitude >= (boVien ? 5 : 0.1f))
            {
                drawingLine.numPositions += 1;
                drawingLine.SetPosition(drawingLine.numPositions - 1, position);

                // With time running, the collider is rebuilt on each new point so the growing line
                // already collides.
                if (!stopTime)
                    addPolygonCollider(drawingLine.transform);

                endCap.offset = position;
                result = true;
            }
            else if (boVien)
            {
                lineSleep = true;
            }
        }
        else
        {
            Vector2 vecSurface = transform.TransformVector(endCap.offset);
            Vector2 surfaceEdge = hit.centroid + vecSurface;

            Vector2 beginDraw = transform.TransformPoint(endCap.offset);
            // clampBySurface stops short of the contact by distanceBySurface along the normal.
            Vector2 clampedPosition = transform.InverseTransformPoint(clampBySurface(beginDraw, surfaceEdge, hit.normal, distanceBySurface));
            
            if ((clampedPosition - endCap.offset).magnitude > 0.1f)
            {
                drawingLine.numPositions += 1;
                drawingLine.SetPosition(drawingLine.numPositions - 1, clampedPosition);
                endCap.offset = clampedPosition;

                if (!stopTime)
                    addPolygonCollider(drawingLine.transform);

                result = true;
            }
            else if (boVien)
            {
                // Slide: turn the hit normal 90 degrees clockwise into a tangent and step along it
                // by the cursor motion times the cosine, at most 5; if that adds nothing, the line
                // sleeps.
                Vector2 lineVec = worldPoint - beginDraw;
                float crushAngle = UniversalFunc.vector2ToAngle(lineVec);
                float surfaceAngle = UniversalFunc.vector2ToAngle(-hit.normal);
                float roundLineAngle = normalizedAngle(90 - (crushAngle - surfaceAngle));
                if (Mathf.Abs(roundLineAngle) <= 180)
                {
                    float d = lineVec.magnitude * Mathf.Cos(roundLineAngle * Mathf.Deg2Rad);
                    d = UniversalFunc.laydau(d) * Mathf.Min(5, Mathf.Abs(d));
                    Vector2 dVec = Quaternion.Euler(0, 0, -90) * hit.normal;
                    Vector2 p = beginDraw + dVec.normalized * d;
                    bool result2 = drawLine(transform.InverseTransformPoint(p), false);

                    if (!result2)
                    {
                        lineSleep = true;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Maps into [0,360): -30 gives 330 and 450 gives 90.
    /// </summary>
    float normalizedAngle(float angle)
    {
        float s = angle % 360f;
        if (s < 0)
            s += 360;
        return s;
    }

    void finishLine()
    {
        if (drawingLine == null)
            return;

        // Example with minimumLineLength 50: segments of 30 and 25 total 55, so the line is kept.
        float lineLength = getLineLegth(drawingLine.transform);
        if (lineLength <= minimumLineLength)
        {
            Destroy(drawingLine.gameObject);
        }
        else
        {
            Rigidbody2D rigidBody = drawingLine.GetComponent<Rigidbody2D>();
            rigidBody.constraints = RigidbodyConstraints2D.None;
            float defautlLength = getLineLegth(linePrefab.transform);
            // Mass scales with length: a template of length 100 with mass 1 gives a line of 250 a
            // mass of 2.5.
            rigidBody.mass = linePrefab.GetComponent<Rigidbody2D>().mass * (lineLength / defautlLength);

            if (stopTime)
                addPolygonCollider(drawingLine.transform);

            onNewLineCreated.Invoke();

            lineCount++;
        }

        // Cleared whether the line was kept or destroyed, so the next drag starts a new one.
        drawingLine = null;

        onLineFinish.Invoke();
        if (stopTime)
            Time.timeScale = 1;
    }

    /// <summary>
    /// Returns the first returned hit whose tag is not ignored, or an empty hit with a null
    /// transform.
    /// </summary>
    RaycastHit2D cast(CircleCollider2D coll, Vector2 worldPoint, string[] ignoreTags)
    {
        Vector2 offset = coll.transform.TransformPoint(coll.offset);
        RaycastHit2D[] results = new RaycastHit2D[20];

        Vector2 diff = worldPoint - offset;
        int num = coll.Cast(diff, results, diff.magnitude, true);

        for (int i = 0; i < num; i++)
        {
            if (!UniversalFunc.isExist(results[i].collider.transform.tag, ignoreTags))
            {
                return results[i];
            }
        }

        return new RaycastHit2D();
    }

    RaycastHit2D circleCast(Vector2 worldPos, float radius, Vector2 dest, string[] ignoreTags)
    {
        Vector2 diff = dest - worldPos;
        foreach (RaycastHit2D hit in Physics2D.CircleCastAll(worldPos, radius, diff, diff.magnitude))
        {
            if (!UniversalFunc.isExist(hit.collider.transform.tag, ignoreTags))
            {
                return hit;
            }
        }
        return new RaycastHit2D();
    }

    /// <summary>
    /// Example: start (0,0), end (0,-1), normal (0,1), distance 0.2 gives a=1, so the result is
    /// (0,-0.8); if a is 0.2 or less, start is returned unchanged.
    /// </summary>
    Vector2 clampBySurface(Vector2 start, Vector2 end, Vector2 normal, float distance)
    {
        Vector2 lineVector = end - start;
        float crushAngle = Vector2.Angle(lineVector, normal);
        float a = Mathf.Abs(lineVector.magnitude * Mathf.Cos(crushAngle * Mathf.Deg2Rad));
        if (a <= distance)
        {
            return start;
        }
        float scale = Mathf.Min(1, distance / a);
        return Vector2.Lerp(start, end, 1 - scale);
    }

    // Core
    bool isOverlapCollider(Vector2 worldPosition, float radius, string[] ignoreTags)
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(worldPosition, radius);
        foreach (Collider2D col in colliders)
        {
            if (!UniversalFunc.isExist(col.transform.tag, ignoreTags))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The opposite sense: true only if a collider at the point carries one of the tags.
    /// </summary>
    bool isColliderOverlapPoint(Vector2 worldPosition, string[] tags)
    {
        Collider2D[] colliders = Physics2D.OverlapPointAll(worldPosition);
        foreach (Collider2D col in colliders)
        {
            if (UniversalFunc.isExist(col.transform.tag, tags))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps one PolygonCollider2D per line and rewrites its path 0; lines with fewer than two
    /// points are skipped.
    /// </summary>
    void addPolygonCollider(Transform transform)
    {
        UILine line = transform.GetComponent<UILine>();
        if (line == null || line.numPositions <= 1)
        {
            return;
        }

        PolygonCollider2D collider = transform.gameObject.GetComponent<PolygonCollider2D>();
        if (collider == null)
        {
            collider = transform.gameObject.AddComponent<PolygonCollider2D>();
        }

        Vector2[] points = widenPoints(line, line.widthMultiplier / 2);
        collider.SetPath(0, points);
    }

    /// <summary>
    /// Offsets each segment sideways by the thickness minus a random 0..distanceBySurface. One side
    /// fills the array from the front and the other from the back, so the path walks out one side
    /// and returns along the other. Example: 3 points fill 8 slots, indices 0-3 forward and 7-4
    /// backward.
    /// </summary>
    Vector2[] widenPoints(UILine line, float collThickness)
    {
        int n = line.numPositions * 2 - 2;
        Vector2[] points = new Vector2[n * 2];

        int q = 0;
        int down = points.Length - 1;

        for (int i = 1; i < line.numPositions; i++)
        {
            Vector2 startPoint = line.GetPosition(i - 1);
            Vector2 endPoint = line.GetPosition(i);

            Vector2 vecSurf = new Vector2(startPoint.y - endPoint.y, endPoint.x - startPoint.x).normalized * (collThickness - Random.Range(0f, distanceBySurface));

            Vector2 a = startPoint + vecSurf;
            Vector2 b = endPoint + vecSurf;
            Vector2 c = startPoint - vecSurf;
            Vector2 d = endPoint - vecSurf;

            points[q] = a;
            points[q + 1] = b;
            points[down - q] = c;
            points[down - (q + 1)] = d;
            q += 2;
        }

        return points;
    }

    /// <summary>
    /// Sum of segment lengths; 0 when the transform has no UILine.
    /// </summary>
    float getLineLegth(Transform transform)
    {
        UILine line = transform.GetComponent<UILine>();
        if (line == null)
            return 0;
        float result = 0;
        for (int i = 0; i < line.numPositions - 1; i++)
        {
            result += Vector2.Distance(line.GetPosition(i), line.GetPosition(i + 1));
        }
        return result;
    }
}
