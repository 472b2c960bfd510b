/*
 * A panel showing the stats of one component, reached through static inst. SetComp hides the whole
 * panel when given null, and Update rewrites every text each frame. Each stat row is hidden while
 * its value is not positive, and the panel height follows the number of visible rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class InfoWindow : MonoBehaviour {
    public static InfoWindow inst;
    public ShipComp comp;
    public Text titleText;
    public Text gasText;
    public Text worthText;
    public Text threatText;
    public Text massText;
    public Text thrustText;
    public GameObject statBlock;

    public void Awake()
    {
        inst = this;
        // The panel starts hidden; because the object is deactivated, Update stops until SetComp
        // receives a component.
        SetComp(null);
    }
    
    public void SetComp(ShipComp c)
    {
        gameObject.SetActive(c != null);
        comp = c;
	}

    void Update()
    {
        if (comp != null)
        {
            titleText.text = comp.textName;
            gasText.text = "+" + comp.gas.ToString();
            worthText.text = "$ " + comp.worth.ToString();
            threatText.text = comp.threat.ToString();
            massText.text = comp.body.mass.ToString();
            thrustText.text = comp.thrust.ToString();
            gasText.transform.parent.gameObject.SetActive(comp.gas>0);
            threatText.transform.parent.gameObject.SetActive(comp.threat > 0);
            worthText.transform.parent.gameObject.SetActive(comp.worth > 0);
            massText.transform.parent.gameObject.SetActive(comp.body.mass > 0);
            thrustText.transform.parent.gameObject.SetActive(comp.thrust > 0);
            // GetComponentsInChildren skips inactive rows, and dividing by two treats each row as
            // two texts. Height is therefore 20 per visible row plus 35, so three visible rows
            // give 95.
            GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (statBlock.GetComponentsInChildren<Text>().Count()/2)*20 + 35);
        }
    }

}
