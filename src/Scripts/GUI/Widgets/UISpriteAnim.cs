/*
 * Animates a sprite sheet on the sibling UIImage. Frame time accumulates until one period at fps
 * has passed, then the frame index advances and the image rect moves to that cell of a grid of
 * w-by-h cells.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Menus/Sprite Animation")]
public class UISpriteAnim : MonoBehaviour {
    
    public int w;
    public int h;
    public int columns;
    public int rows;
    public int sprites;
    public float fps;

    private UIImage image;
    private int id_image;
    private float adder;
	
	void Awake () {
        image = GetComponent<UIImage>();
        id_image = 0;
        adder = 0;
	}

    private void sprite()
    {
        Rect tex_loco = image.m_imageRect;
        tex_loco.x = w * (id_image % columns);
        // Rows are counted from the bottom of the texture, so frame 0 is the top-left cell. With 4
        // columns and 3 rows, frame 5 gives x = w and y = h·(2 - 1) = h.
        tex_loco.y = h * (rows - 1 - id_image / columns);
        image.m_imageRect = tex_loco;
        image.SetDirtyCoord(false);
    }
	
	// Update is called once per frame
	void Update () {

        if (!image)
            return;
        if (!image.Visible)
            return;

        if (fps == 0)
            return;

        if (columns < 1)
            return;
        if (rows < 1)
            return;

        if (sprites < 2)
            return;

        adder += UI.DeltaTime;

        // pour chaque image à afficher
        if (adder * fps >= Mathf.Sign(fps))
        {
            // One period is subtracted rather than resetting the total, so leftover time carries
            // into the next frame.
            adder = adder - 1 / fps;
            id_image = (id_image + 1) % sprites;
            sprite();
        }
	}
}
