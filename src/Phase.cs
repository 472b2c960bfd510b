/*
 * A game phase that can spawn a wave of pirates when triggered and then blocks jumping until they
 * are gone. Trigger scales the wave with the total worth of the ship's components and places each
 * pirate on one of four edges, occasionally making one tougher. AllowJump looks for remaining
 * PirateDriver children, and GetIntro supplies the phase text.
 */
using UnityEngine;
using System.Linq;

public class Phase : MonoBehaviour {

    public GameObject piratePrefab;
    public bool isPirates = true;
    public int pirateAmount = 2;
    public bool fromTheLeft = false;
    public bool fromTheRight = false;
    public bool fromTheTop = false;
    public bool fromTheBottom = false;
    
    [TextArea(10, 60)]
    public string introText;
    
    public void Prepare()
    {
    }

    public void Trigger()
    {
        if (isPirates)
        {
            int totalWorth = Ship.inst.shipComps.Sum(x => x.worth);
            // totalWorth / 5 is integer division, so FloorToInt adds nothing, and the exclusive
            // max means the random part is 1 to pirateAmount - 1. For example, worth 23 with
            // pirateAmount 3 gives 4 plus 1 or 2.
            pirateAmount = Mathf.FloorToInt(totalWorth / 5) + Random.Range(1, pirateAmount);
            // The first two jumps ignore the scaled count and use fixed waves of 1 and 2.
            if (Ship.inst.numberJumps == 0) pirateAmount = 1;
            if (Ship.inst.numberJumps == 1) pirateAmount = 2;

            for (int i = 0; i < pirateAmount; i++)
            {
                ShipComp comp = Instantiate(piratePrefab).GetComponent<ShipComp>();
                comp.transform.parent = this.transform;


                //random drive power
                comp.GetComponentInChildren<PirateDriver>().drivePower = (Random.Range(20f, 50f) + Random.Range(20f, 50f) + Random.Range(20f, 50f)) / 3f;
                
                // One draw decides both toughness and spawn side, so a tougher pirate (rand above
                // 0.9) always enters from the right edge.
                float rand = Random.value;

                //enemy with more hp
                if (rand > 0.9f && pirateAmount > 3)
                {
                    comp.maxDamage *= 3;
                    comp.GetComponentInChildren<SpriteRenderer>().color = new Color32(255,170,130,255);
                }

                //spawn from specific side
                if (rand < 0.25f)
                {
                    comp.transform.localPosition = new Vector3(Random.Range(-250, 250), -140, 0);
                }else if (rand < 0.5f)
                {
                    comp.transform.localPosition = new Vector3(Random.Range(-250, 250), 140, 0);
                }
                else if (rand < 0.75f)
                {
                    comp.transform.localPosition = new Vector3(-350, Random.Range(-140, 140), 0);
                }
                else
                {
                    comp.transform.localPosition = new Vector3(350, Random.Range(-140, 140), 0);
                }
            }
        }
    }

    public bool AllowJump()
    {
        // Pirates are found as children, so the jump opens only once every spawned pirate object
        // is destroyed.
        return !isPirates || GetComponentsInChildren<PirateDriver>().Count() == 0;
    }


    public string GetIntro()
    {
        return introText;
    }

    void Update()
    {
    
    }
}
