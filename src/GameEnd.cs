/*
 * Scores the finished game once, at start. It adds credits to the worth of the ship's non-cargo
 * components, displays the sum, and maps the total to one of five text and star tiers.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class GameEnd : MonoBehaviour {
    public Text creditsText;
    public Text finishText;
    public Text starsText;
	void Start () {
        // Only non-cargo entries of shipComps count as scrap value; any cargo in the list adds
        // nothing to the score.
        int scrapWorth = Ship.inst.shipComps.Where(x => !x.isCargo).Sum(x => x.worth);

        int endScore = Ship.inst.credits + scrapWorth;
        creditsText.text = "$ " + Ship.inst.credits + " + $ " + scrapWorth + " = $ " + endScore;

        // The thresholds are strict: a score of exactly 50 falls into the four-star tier, and 10
        // or less earns one star.
        if (endScore > 50)
        {
            finishText.text = "He bought new shiney maneuvering thrusters for the entire family. They were much impressed. His father smiled knowingly. -- Awesome! --";
            starsText.text = "Success: ★★★★★";
        }
        else if (endScore > 30)
        {
            finishText.text = "His mother was super happy! His father bought him ice-comets as a reward.\nOnly big bro Boid did better. -- Yay! --";
            starsText.text = "Success: ★★★★☆";
        }
        else if (endScore > 20)
        {
            finishText.text = "His mother was happy, and told all her friends! Father nodded a lot. Lots of free nebulon-cake! -- Nom! --";
            starsText.text = "Success: ★★★☆☆";    
        }
        else if (endScore > 10)
        {
            finishText.text = "His mother was all smiles, his father patted him on the nodule. But his brother Bradlow reminded him he got more. -- Pah! -- ";
            starsText.text = "Success: ★★☆☆☆";    
        }
        else
        {
            finishText.text = "His mother was proud, his father gruffy, and his brothers and sisters ridiculed him! -- Meh. --";
            starsText.text = "Success: ★☆☆☆☆";    
        }
	}
}
