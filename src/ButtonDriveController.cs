/*
 * Turns two held on-screen buttons into a force that is re-sent to a ControllableEngine every
 * frame: +force for right, -force for left, 0 when neither is held. When both are held, the side
 * pressed most recently wins. The engine is first looked up in the scene and can be replaced with
 * setEngine, which also enables the child objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonDriveController : DriveController
{

    public float force;

    private ControllableEngine engine;

    bool isRight = false;
    bool isLeft = false;

    /// <summary>
    /// Last side pressed; it decides the direction while both buttons are held.
    /// </summary>
    bool RightPrefer = true;

    void Start()
    {
        engine = FindObjectOfType<ControllableEngine>();
    }

    void Update()
    {
        // With no engine, no force is sent at all.
        if (engine == null)
        {
            return;
        }
        else if (isRight && isLeft)
        {
            if (RightPrefer)
                engine.setForce(force);
            else
                engine.setForce(-force);
        }
        else if (isRight)
            engine.setForce(force);
        else if (isLeft)
            engine.setForce(-force);
        else
            engine.setForce(0);
    }

    public void OnRightDown(BaseEventData eventData)
    {
        RightPrefer = true;
        isRight = true;
    }

    public void OnRightUp(BaseEventData eventData)
    {
        isRight = false;
    }

    public void OnLeftDown(BaseEventData eventData)
    {
        RightPrefer = false;
        isLeft = true;
    }

    public void OnLeftUp(BaseEventData eventData)
    {
        isLeft = false;
    }

    public override void setEngine(ControllableEngine engine)
    {
        this.engine = engine;
        activeContent();
    }

    /// <summary>
    /// Enables every direct child of this object.
    /// </summary>
    private void activeContent()
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
