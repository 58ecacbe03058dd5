/*
 * Builds four on-screen arrow buttons and turns touches on them into a horizontal and vertical
 * input pair. InstantiateTouchControls creates the planes under one parent and has to run before
 * the other methods, which index TouchButton. UpdateActiveness shows them only on the race screen,
 * and UpdateTouchControls places them near the lower corners. GetHVBasedOnTouch tests both touch
 * positions against the same rectangles.
 */
using UnityEngine;

public class TouchControl : MonoBehaviour
{
    /// <summary>
    /// The members double as indices into TouchButton, and Count is its length.
    /// </summary>
    public enum Part
    {
        ArrowUp,
        ArrowDown,
        ArrowLeft,
        ArrowRight,
        Count
    }
    public class TouchButtonClass
    {
        public Transform bTransform;
        public Part bPart;
        public Vector2 bPosition;
    }

    public static TouchButtonClass[] TouchButton = new TouchButtonClass[(int)Part.Count];

    public static Transform tTransform;
    public static bool tEnabled = false;
    /// <summary>
    /// Holds the previous activeness and is passed by reference to Helpers.LastNotEqualCurrent;
    /// SetActive runs only when that call returns true.
    /// </summary>
    public static bool tLastEnabled = false;

    /// <summary>
    /// Button width as a fraction of the screen; heights are this times Main.ResolutionAspect.
    /// </summary>
    public static float bSize = 0.1375f;

    public static void InstantiateTouchControls()
    {
        tTransform = new GameObject("TouchControls").transform;
        for(int p = 0; p < (int)Part.Count; p++)
        {
            Transform ptransform = InterfaceHelpers.InstantiateInterfacePlane("TouchControls_" + p).transform;
            Material pmat = ptransform.renderer.material;
            pmat.shader = Main.InterfaceTextureShader;
            TouchButtonClass tButton = new TouchButtonClass();
            tButton.bTransform = ptransform;
            tButton.bPart = (Part)p;
            pmat.color = new Color(1,1,1,0.5f);
            ptransform.parent = tTransform;
            TouchButton[p] = tButton;
        }
        TouchButton[(int)Part.ArrowDown].bTransform.renderer.material.mainTexture =
            Resources.Load("Textures/ArrowButtonDown") as Texture2D;
        TouchButton[(int)Part.ArrowUp].bTransform.renderer.material.mainTexture =
            Resources.Load("Textures/ArrowButtonUp") as Texture2D;
        TouchButton[(int)Part.ArrowRight].bTransform.renderer.material.mainTexture =
            Resources.Load("Textures/ArrowButtonRight") as Texture2D;
        TouchButton[(int)Part.ArrowLeft].bTransform.renderer.material.mainTexture =
            Resources.Load("Textures/ArrowButtonLeft") as Texture2D;
        // Shown only once UpdateActiveness finds a race, as tLastEnabled records.
        tTransform.gameObject.SetActive(tLastEnabled);
        Main.TouchControlInstantiated = true;
    }

    public static void UpdateActiveness()
    {
        tEnabled = (Main.CurrentScreen == Main.MenuScreens.Race);
        if(Helpers.LastNotEqualCurrent<bool>(ref tLastEnabled, tEnabled))
        {
            tTransform.gameObject.SetActive(tEnabled);
        }
    }
    
    public static void UpdateTouchControlsInterfacePlane(Part p)
    {
        InterfaceHelpers.UpdateInterfacePlane(TouchButton[(int)p].bTransform,
                TouchButton[(int)p].bPosition,
                new Vector2(bSize, bSize * Main.ResolutionAspect),
                25f);
    }

    public static void UpdateTouchControls()
    {
        if(tEnabled)
        {
            // Down sits near the corner at (0, 0) with Up stacked one button plus the offset above
            // it, and Right sits near (1, 0) with Left one step to its left. With offset 0.02 and
            // aspect 1: Down (0.08875, 0.08875), Up (0.08875, 0.24625), Right (0.91125, 0.08875),
            // Left (0.75375, 0.08875).
            TouchButton[(int)Part.ArrowDown].bPosition =
                new Vector2(bSize * 0.5f + Main.InterfaceOffset,
                            (bSize * 0.5f + Main.InterfaceOffset) * Main.ResolutionAspect);
            TouchButton[(int)Part.ArrowUp].bPosition =
                TouchButton[(int)Part.ArrowDown].bPosition + 
                new Vector2(0f, (bSize + Main.InterfaceOffset) * Main.ResolutionAspect);
            TouchButton[(int)Part.ArrowRight].bPosition =
                new Vector2(1f - (bSize * 0.5f) - Main.InterfaceOffset,
                        (bSize * 0.5f + Main.InterfaceOffset) * Main.ResolutionAspect);
            TouchButton[(int)Part.ArrowLeft].bPosition =
                TouchButton[(int)Part.ArrowRight].bPosition -
                new Vector2(bSize+Main.InterfaceOffset, 0f);
            for(int c = 0; c < (int)Part.Count; c++)
            {
                UpdateTouchControlsInterfacePlane((Part)c);
            }
        }
    }

    public static bool IsPointInButton(Vector2 p, int ButtonNumber)
    {
        // Hit areas use the same size as the drawn planes.
        Vector2 BSize = new Vector2(bSize, bSize * Main.ResolutionAspect);
        Vector2 BPos = TouchButton[ButtonNumber].bPosition;
        return Main.IsPointInButtonDimensions(p, BSize, BPos);
    }
    /// <summary>
    /// The first touch sets the main axis, checked in the order Up, Down, Left, Right, and the
    /// second touch can only add the other axis. For example, first on Up and second on Left gives
    /// (-1, 1); a second touch on Down while the first is on Up is ignored. With no first touch on
    /// a button, the result is (0, 0).
    /// </summary>
    public static Vector2 GetHVBasedOnTouch(bool discrete = false)
    {
        int h = 0;
        int v = 0;
        bool[] tButtonHVInput = new bool[(int)Part.Count];
        bool[] tButtonTouch2 = new bool[(int)Part.Count];
        for(int p = 0; p < (int)Part.Count; p++)
        {
            tButtonHVInput[p] = IsPointInButton(Main.TouchPosition, p);
            tButtonTouch2[p] = IsPointInButton(Main.Touch2Position, p);
        }
        
        if(tButtonHVInput[(int)Part.ArrowUp])
        {
            v = 1;
            if(tButtonTouch2[(int)Part.ArrowLeft])
            {
                h = -1;
            }
            else if(tButtonTouch2[(int)Part.ArrowRight])
            {
                h = 1;
            }
        }
        else if(tButtonHVInput[(int)Part.ArrowDown])
        {
            v = -1;
            if(tButtonTouch2[(int)Part.ArrowLeft])
            {
                h = -1;
            }
            else if(tButtonTouch2[(int)Part.ArrowRight])
            {
                h = 1;
            }
        }
        else if(tButtonHVInput[(int)Part.ArrowLeft])
        {
            h = -1;
            if(tButtonTouch2[(int)Part.ArrowUp])
            {
                v = 1;
            }
            else if(tButtonTouch2[(int)Part.ArrowDown])
            {
                v = -1;
            }
        }
        else if(tButtonHVInput[(int)Part.ArrowRight])
        {
            h = 1;
            if(tButtonTouch2[(int)Part.ArrowUp])
            {
                v = 1;
            }
            else if(tButtonTouch2[(int)Part.ArrowDown])
            {
                v = -1;
            }
        }
        return new Vector2(h, v);
    }
}
