/*
 * Copies the background's colour onto this sprite every frame, so the sprite follows the fades
 * between level colours.
 */
using UnityEngine;

public class LevelColoredObject : MonoBehaviour {

    private SpriteRenderer background;
    private SpriteRenderer spriteRenderer;
    
    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        background = GameManager.Background;
    }

    // Update is called once per frame
    void Update () {
        spriteRenderer.color = background.color;
    }
}
