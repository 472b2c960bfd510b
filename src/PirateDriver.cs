/*
 * Steers a pirate ship with a TargetJoint2D. It chases a random component of the player ship and
 * grabs a touching component with a RelativeJoint2D, then drags it toward an escape point far
 * above or below. Past a distance limit it destroys itself, together with the part it holds. The
 * noBlobConnect flag is shared with the blob cells: setting it marks a part as taken, and clearing
 * it makes the part attachable and grabbable again.
 */
using UnityEngine;

public class PirateDriver : MonoBehaviour {
    public TargetJoint2D driveJoint;
    public RelativeJoint2D grabJoint;
    public ShipComp targetComp;
    public Vector3 escapePosition;
    public float drivePower = 30;
    public ShipComp myShip;
    public void Start()
    {
        myShip = GetComponentInParent<ShipComp>();
        myShip.noBlobConnect = true;
        driveJoint = myShip.gameObject.AddComponent<TargetJoint2D>();
        driveJoint.frequency = 2;
        driveJoint.maxForce = drivePower;
        driveJoint.dampingRatio = 0.8f;
        driveJoint.anchor = transform.localPosition*2;
        // The escape x runs from -800 to 799, and the point is 500 units above or below the player
        // ship.
        escapePosition = new Vector3(Random.Range(-800, 800), 500*(Random.value<.5f ? 1 : -1), 0);
        
	    PickTarget();
    }

    public void PickTarget()
    {
        if (Ship.inst.shipComps.Count > 0)
        {
            // The integer Random.Range excludes its max, so every index can be picked; an empty
            // list leaves targetComp as it was.
            targetComp = Ship.inst.shipComps[Random.Range(0, Ship.inst.shipComps.Count)];
        }
    }

    public RelativeJoint2D CreateGrab()
    {
        // The joint is built disabled. Both callers then turn off autoConfigureOffset, connect the
        // body, enable the joint and lower breakForce to 300.
        grabJoint = myShip.gameObject.AddComponent<RelativeJoint2D>();
        grabJoint.linearOffset = transform.localPosition;
        grabJoint.maxForce = 100;
        grabJoint.maxTorque = 10;
        grabJoint.breakForce = 10000;
        grabJoint.enabled = false;
        grabJoint.enableCollision = true;
        return grabJoint;
    }

    void Update()
    {
        if(targetComp==null){
            PickTarget();
        }
        // This is set again every frame so no blob cell ever attaches the pirate itself.
        myShip.noBlobConnect = true;
        // There are three states. With no grab, it chases the target and keeps it grabbable. If
        // the target is lost or more than 10 units away, the joint is dropped. Otherwise it
        // carries the target toward the escape point.
        if (grabJoint == null && targetComp != null)
        {
            driveJoint.target = targetComp.transform.position;
            targetComp.noBlobConnect = false;
        }else if (targetComp == null || (targetComp.transform.position - transform.position).magnitude > 10)
        {
            Destroy(grabJoint);
        }
        else
        {
            driveJoint.target = Ship.inst.transform.position + escapePosition;
        }
        // Distance is measured from the parent's origin: a pirate holding a part leaves at 310,
        // and an empty one at 500.
        if ((myShip.transform.localPosition.magnitude > 310 && grabJoint!=null) || 
            (myShip.transform.localPosition.magnitude > 500))
        {
            if (grabJoint != null && targetComp!=null)
            {
                // The stolen part is destroyed along with the pirate.
                targetComp.DestroyQuietly();
            }
            myShip.DestroyQuietly();
        }

    }

    public void OnTriggerStay2D(Collider2D c)
    {
        ShipComp comp = c.gameObject.GetComponent<ShipComp>();
        // Only the chosen target is taken here, and only while it is still attachable; it is
        // detached from the player ship first.
        if (comp != null && comp==targetComp && !comp.noBlobConnect)
        {
            if (comp.ship)
            {
                comp.ship.RemoveComp(comp);
            }
            comp.noBlobConnect = true;

            if (grabJoint == null)
            {
                grabJoint = CreateGrab();
                grabJoint.autoConfigureOffset = false;
                grabJoint.connectedBody = comp.body;
                grabJoint.enabled = true;
                grabJoint.breakForce = 300;
            }
        }
    }
    
    public void OnTriggerEnter2D(Collider2D c)
    {
        ShipComp comp = c.gameObject.GetComponent<ShipComp>();
        // Any attachable component touched while empty-handed becomes the new target, replacing
        // the one picked earlier.
        if (comp != null && grabJoint == null && !comp.noBlobConnect)
        {
            targetComp = comp;
            if (comp.ship)
            {
                comp.ship.RemoveComp(comp);
            }
            grabJoint = CreateGrab();
            grabJoint.autoConfigureOffset = false;
            grabJoint.connectedBody = comp.body;
            grabJoint.enabled = true;
            grabJoint.breakForce = 300;
            comp.noBlobConnect = true;
        }
    }

    public void OnDestroy()
    {
        // Clearing the flag lets blob cells attach the former target again once the pirate is
        // gone.
        if (targetComp != null)
        {
            targetComp.noBlobConnect = false;
        }
    }
}
