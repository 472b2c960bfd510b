/*
 * One blob cell of a ship. It holds a single attached component near its grid spot and lets go of
 * it when it drifts too far. It also picks up loose owned components that touch it, and a
 * right-drag removes cells. All attaching and removing goes through ship.AddComp, ship.RemoveComp
 * and ship.RemoveBlock. The cell sits at blockPos times 10 in the ship's local space.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BlobBlock : MonoBehaviour
  , IBeginDragHandler, IDragHandler, IEndDragHandler
 {
    public Ship ship;
    public Vector2 blockPos;
    public ShipComp connectedShipComp;
    public Vector2 shipCompOffset;
    public List<BlobBlock> addedBlocks = new List<BlobBlock>();
    public Rigidbody2D body;
    
    public void Awake(){
       body = GetComponent<Rigidbody2D>();
    }
	public void Update () {
        if (connectedShipComp!=null)
        {
            // Only distances are compared, not directions. For example, blockPos (1,1) gives an
            // ideal radius of about 14.1, so a component 30 units from the ship's origin is off by
            // about 15.9 and is removed.
            float distToIdeal = Mathf.Abs((connectedShipComp.transform.position - ship.transform.position).magnitude - blockPos.magnitude*10);
            if (distToIdeal > 15)
            {
                ship.RemoveComp(connectedShipComp);
            }
        }
    }

    public void OnTriggerStay2D(Collider2D other)
    {
        ShipComp shipComp = other.GetComponentInParent<ShipComp>();
        if (shipComp!=null && !shipComp.noBlobConnect && connectedShipComp==null 
            && shipComp.dragFrom!=this && shipComp.ship==null)
        {
            // Touching is not enough: the component must be within 5 units and must be bought or
            // cargo, so unowned shop items are skipped.
            if ((shipComp.transform.position - transform.position).magnitude < 5)
            {
                if (!shipComp.isBought && !shipComp.isCargo)
                    return;
                ship.AddComp(blockPos, shipComp);
            }
        }
    }

    public void SetShake(float strength)
    {
        Vector2 shake = new Vector2(Random.Range(-strength, strength), Random.Range(-strength, strength));
        // The shaken position is the grid spot plus a random offset of up to strength on each
        // axis, with z set to 2.
        transform.localPosition = (Vector3)(blockPos *10 + shake) + Vector3.forward * 2;
    }

    public void OnDrag(PointerEventData eventData)
    {
        
        if(eventData.button==PointerEventData.InputButton.Right){
            // The cell is removed once with a zero vector, then again for each hovered cell,
            // passing that cell's blockPos.
            ship.RemoveBlock(this, Vector2.zero);
            foreach(GameObject o in eventData.hovered){
                BlobBlock b = (o==null?null:o.GetComponentInParent<BlobBlock>());
                if(b!=null)
                    ship.RemoveBlock(this, b.blockPos);

            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // addedBlocks is emptied at both the start and the end of every drag.
        addedBlocks.Clear();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        addedBlocks.Clear();
    }
}
