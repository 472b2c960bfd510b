/*
 * A UI cursor circle that follows the mouse and decides which component InfoWindow shows. It takes
 * the focus colour while something is hovered or the left button is held. A focused component
 * keeps the window until focus is cleared; hover takes over only when it is non-null or nothing is
 * focused. Start registers the static inst and clears focus.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectCircle : MonoBehaviour {
    public static SelectCircle inst;
    public Color focusColor;
    public Color normalColor;
    public TargetJoint2D dragJoint;
    public ShipComp hover;
    public ShipComp focus;
    public bool pressingFocus =false;
	// Use this for initialization
	void Start () {
        inst = this;
        SetFocus(null);
	}
    public void SetHover(ShipComp c)
    {
        hover = c;
        RenderHover();

        // Clearing hover while a component is focused leaves the window on the focused part.
        if (c != null || focus==null)
        if (InfoWindow.inst != null)
        {
            InfoWindow.inst.SetComp(c);
        }
    }
	
    public void SetFocus(ShipComp c)
    {
        focus = c;
        if (InfoWindow.inst != null)
        {
            // Clearing focus falls back to whatever is currently hovered, which may be null and
            // hide the window.
            InfoWindow.inst.SetComp(c==null ? hover : c);
        }
    }

    public void RenderHover()
    {
        if(!pressingFocus && hover == null)
        {
            GetComponent<Image>().color = normalColor;
        }else{
            GetComponent<Image>().color = focusColor;
        }
    }

	// Update is called once per frame
	void Update () {
        transform.position = Input.mousePosition;
        if(Input.GetMouseButtonDown(0)){
            pressingFocus = true;
            RenderHover();
        }
        if(Input.GetMouseButtonUp(0)){
            pressingFocus = false;
            RenderHover();
        }

	}
}
