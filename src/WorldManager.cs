/*
 * Holds the shared lists of live buildings and districts that the kaiju, buildings and people
 * search, and shows the running death toll. Both lists are filled by tag in Start. Destroyed
 * buildings leave activeBuildings through RemoveBuilding, and Escape quits the application.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldManager : MonoBehaviour 
{
	public Kaiju kaiju;
	public List<GameObject> activeBuildings;
	public List<District> districts = new List<District>();
	internal int totalDeaths;
	public GUIText deathTollDisplay;
		
	//putting all buildings into a list
	void Start () 
	{
		GameObject[] building = GameObject.FindGameObjectsWithTag ("Building"); 

		foreach (GameObject b in building) 
		{			
			activeBuildings.Add (b);
		}

		totalDeaths = 0;


		GameObject[] districtGameobjects = GameObject.FindGameObjectsWithTag("District");
		foreach(GameObject district in districtGameobjects){
			districts.Add(district.GetComponent<District>());
		}
	}

	void Update(){
		deathTollDisplay.text = "Death Toll: " + totalDeaths.ToString();

		if(Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
	}

	//removes any gameobjects taged as a building from the list
	internal void RemoveBuilding(GameObject building)
	{
		activeBuildings.Remove (building);
	}	
}
