/*
 * A CharacterInterface with an added coinTags field; its Start and collision handlers just forward
 * to the base versions.
 */
using UnityEngine;

public class HunterController : CharacterInterface
{

    public string[] coinTags;

    void Start()
    {
        base.Start();
    }

    void Update()
    {
            
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        base.OnCollisionEnter2D(collision);
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        base.OnCollisionExit2D(collision);
    }
}
