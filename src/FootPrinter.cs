/*
 * Exposes the last instance to awake through Instance; MakeFootprintTexture replaces
 * footprintTexture with a new 1024 by 1024 render texture that has no depth buffer.
 */
using UnityEngine;

public class FootPrinter : MonoBehaviour
{
    // Singleton
    public static FootPrinter Instance;

    // Footprints are drawn into this
    public RenderTexture footprintTexture;

    private void Awake()
    {
        Instance = this;
    }

    public void MakeFootprintTexture()
    {
        footprintTexture = new RenderTexture(1024, 1024, 0);
    }
}
