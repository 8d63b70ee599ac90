/*
 * Tracks a district's population, building count and danger score, which buildings and people
 * compare with their own thresholds to decide when to flee and where to go. Other scripts raise
 * one-shot flags or bump modifiers through the public methods, and the flags are applied once per
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class District : MonoBehaviour {
	
	public const int kaijuTerrorScore = 200;
	public const int kaijuHitScore = 50;
	public const int BuildingDestrictionScore = 100;
	public const int PersonDeathScore = 5;

	public int population;
	public int buildingsInDistrict;
	public List<GameObject> buildings;

	public int dangerScore;
	public bool kaijuInZone;
	public bool deathOfAPerson;
	public bool lossOfABuilding;
	public bool kaijusFist;
	public int kaijuPresenseModifier;
	public int kaijuHitModifier;
	public int BuildingDestrictionModifier;
	public int PersonDeathModifier;

	public bool newResedent;
	public bool resedentLeft;

	// Use this for initialization
	void Start () {
		buildingsInDistrict = buildings.Count;
		for (int i = 0; i < buildingsInDistrict; i++) {
			population += buildings[i].GetComponent<BuildingManager>().residents;
		}
	}
	
	// Update is called once per frame
	void Update () {

		// The score is a weighted sum of the modifiers: with the kaiju present, 2 hits, 1 building
		// lost and 10 deaths it is 200 + 100 + 100 + 50 = 450.
		dangerScore = (kaijuTerrorScore * kaijuPresenseModifier) + (kaijuHitScore * kaijuHitModifier) 
						+ (BuildingDestrictionScore * BuildingDestrictionModifier) + (PersonDeathScore * PersonDeathModifier);

		// The flags are applied after the score is computed, so their effect shows in the next
		// frame's score.
		ManulTogles ();
	}

	void ManulTogles(){

		if (kaijuInZone) {
			kaijuPresenseModifier = 1;
		} else {
			kaijuPresenseModifier = 0;
		}

		if (deathOfAPerson) {
			PersonDeathModifier ++;
			population --;
			deathOfAPerson = false;
		}

		// The building count is not decremented below zero.
		if (lossOfABuilding && buildingsInDistrict > 0) {
			BuildingDestrictionModifier ++;
			buildingsInDistrict --;
			lossOfABuilding = false;
		}

		if (kaijusFist) {
			kaijusFist = false;
		}

		if(newResedent){
			population++;
			newResedent = false;
		}
		
		if(resedentLeft){
			population--;
			resedentLeft = false;
		}
	}

	public void BuildingLost(){
		if(buildingsInDistrict > 0)
			lossOfABuilding = true;
	}

	public void PersonsDeath(){
		if(population > 0)
			deathOfAPerson = true;
	}

	public void NewResedent(){
		newResedent = true;
	}
	
	public void ResedentLeft(){
		resedentLeft = true;
	}

	public void KaijuHere(){
		kaijuInZone = true;
	}

	public void KaijuGone(){
		kaijuInZone = false;
	}

	public void KaijuPower(){
		kaijuHitModifier ++;
		kaijusFist = true;
	}
}
