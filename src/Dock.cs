/*
 * A trading dock. Trigger spawns a row of eight random cargo pieces, and Prepare quietly destroys
 * any cargo still parented to it. Anything entering its trigger is sold into Ship.inst.credits if
 * it qualifies: cargo sells for full worth, but only at a dock other than the one it came from.
 * Bought non-cargo parts sell for half their worth, rounded up, and everything else plays the
 * refusal sound.
 */
using UnityEngine;

public class Dock : MonoBehaviour {
    
    public GameObject normalCargoPrefab;
    public GameObject scrapCargoPrefab;
    public GameObject preciousCargoPrefab;
    
	public void Start () {
	    
	}
    public void Prepare()
    {
        var comps = GetComponentsInChildren<ShipComp>();
        foreach (ShipComp c in comps)
        {
            if(c.isCargo)
                c.DestroyQuietly();
        }
    }

    public void Trigger()
    {
        FillDocks();
    }

    public bool AllowJump()
    {
        return true;
    }

    void FillDocks()
    {
        for (int i = 0; i < 8; i++)
        {
            // rand runs from 1 to 20: 20 gives precious cargo (5%), 1 to 6 give scrap (30%), and
            // the rest give normal cargo.
            int rand = Random.Range(1, 21);
            GameObject cargoPrefab = normalCargoPrefab;
            if (rand>19)
                cargoPrefab = preciousCargoPrefab;
            if(rand<7)
                cargoPrefab = scrapCargoPrefab;
            ShipComp comp = Instantiate(cargoPrefab).GetComponent<ShipComp>();
            comp.transform.parent = transform;
            // Pieces sit 10 units apart, from x = -150 to -80, and 50 units below the dock.
            comp.transform.localPosition = new Vector3(-150 + i * 10, -50, 0);
            // Each integer draw is -2 to 1, so the tilt sums to between -6 and 3 degrees and
            // clusters near the middle.
            comp.transform.Rotate(0, 0, Random.Range(-2, 2) + Random.Range(-2, 2) + Random.Range(-2, 2));
            comp.originDock = this;
        }
    }

    public void OnTriggerEnter2D(Collider2D c)
    {
        ShipComp comp = c.gameObject.GetComponent<ShipComp>();
        if (comp==null)
        {
            return;
        }
        if(comp.isCargo && comp.originDock!=this)
        {
            // Blob connection, the drag joint and worth are all cleared before the piece is
            // destroyed.
            comp.noBlobConnect = true;
            comp.dragJoint.enabled = false;
            Ship.inst.credits += comp.worth;
            comp.worth = 0;
            CameraControls.inst.soundEffects.PlayOneShot(Ship.inst.sellSound);
            comp.DestroyQuietly();
        }else if(!comp.isCargo && comp.isBought)
        {
            comp.noBlobConnect = true;
            comp.dragJoint.enabled = false;
            // For example, worth 5 sells for 3, and worth 4 sells for 2.
            Ship.inst.credits += Mathf.CeilToInt(comp.worth/2f);
            comp.worth = 0;
            CameraControls.inst.soundEffects.PlayOneShot(Ship.inst.sellSound);
            comp.DestroyQuietly();
        }
        else
        {
            CameraControls.inst.soundEffects.PlayOneShot(Ship.inst.noSound);
        }

    }
}
