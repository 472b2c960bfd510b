/*
 * Drives an eyelid on a component. While the part is unbought, the lid always shows. Once bought,
 * the lid turns away from the mouse and is switched on by a mouse-button press and off by a
 * release. While it shows, it jitters the attached blob cell by up to 0.4 units each frame.
 */
using UnityEngine;

public class EyeBallLid : MonoBehaviour {
	
	void Update () {
        ShipComp sc = GetComponentInParent<ShipComp>();
        if (!sc.isBought)
        {
            GetComponent<SpriteRenderer>().enabled = true;
            return;
        }
        Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mouseWorldPosition.z = transform.position.z;

        transform.right = transform.position - mouseWorldPosition;

        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            GetComponent<SpriteRenderer>().enabled = true;
        }
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }

        if (GetComponent<SpriteRenderer>().enabled && GetComponentInParent<ShipComp>().blobBlock!=null)
        {
            GetComponentInParent<ShipComp>().blobBlock.transform.position += (Vector3)(Random.insideUnitCircle * .4f);
        }
	}
}
