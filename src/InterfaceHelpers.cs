using UnityEngine;

/// <summary>
/// Makes and places the interface: each button, text and touch arrow is a plane in the
/// Interface layer, set in front of Main.InterfaceCamera at a place and size given in fractions
/// of the screen (x of its width, y of its height).
/// </summary>
public class InterfaceHelpers : MonoBehaviour
{
    public static GameObject InstantiateInterfacePlane(string name)
    {
        GameObject plane = new GameObject(name);
        plane.layer = LayerMask.NameToLayer("Interface");
        plane.AddComponent<MeshFilter>().sharedMesh = Main.InterfacePlaneMesh;
        plane.AddComponent<MeshRenderer>().material = new Material(Main.InterfaceTextureShadowedShader);
        return plane;
    }

    /// <summary>
    /// depth is the distance ahead of the camera; the touch arrows pass 25, so they stand behind
    /// the other planes.
    /// </summary>
    public static void UpdateInterfacePlane(Transform t, Vector2 position, Vector2 size, float depth = 10f)
    {
        Transform c = Main.InterfaceCamera.transform;
        // The orthographic view is orthographicSize * 2 high and ResolutionAspect times that wide.
        float h = Main.InterfaceCamera.orthographicSize * 2f;
        float w = h * Main.ResolutionAspect;
        t.position = c.position + c.rotation * new Vector3((position.x - 0.5f) * w, (position.y - 0.5f) * h, depth);
        t.rotation = c.rotation;
        Vector3 s = new Vector3(size.x * w, size.y * h, 1f);
        if(t.parent != null)
        {
            // A plane parented to another keeps the screen size asked.
            Vector3 ps = t.parent.lossyScale;
            s = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
        }
        t.localScale = s;
    }

    public static Transform InstantiateInterfaceText(string name, string text, Main.TextPlane tp, Color c)
    {
        Transform t = InstantiateInterfacePlane(name).transform;
        t.renderer.material.shader = Main.InterfaceTextShader;
        SetTextTexture(t.renderer.material, tp, text, c);
        return t;
    }

    public static void UpdateInterfaceTextTexture(Main.TextPlane tp, string text, Color c)
    {
        SetTextTexture(tp.tPlane.renderer.material, tp, text, c);
    }

    static void SetTextTexture(Material m, Main.TextPlane tp, string text, Color c)
    {
        m.mainTexture = TextToTexture.InstantiateTextTexture(text, tp.tResolution, tp.textAnchor);
        m.color = c;
    }

    public static void UpdateInterfaceTextPlane(Main.TextPlane tp, Vector2 position, Vector2 size)
    {
        UpdateInterfacePlane(tp.tPlane, position, size);
    }
}
