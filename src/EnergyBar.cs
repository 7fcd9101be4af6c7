using UnityEngine;
using UnityEngine.UI;

public class EnergyBar : MonoBehaviour {

	// The power left in seconds; a power pickup sets it to 10.
	public static float minEnergy;
	public Image energyBar;

	// Update is called once per frame
	void Update () {
		if(minEnergy > 0){
			minEnergy -= Time.deltaTime;
			if(minEnergy < 0){
				minEnergy = 0;
			}
		}
		energyBar.fillAmount = minEnergy / 10f;
	}
}
