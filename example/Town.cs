using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Does the scene's part: builds in code the town the scripts expect, two districts side by side
/// with two buildings each, the people's template and the kaiju.
/// </summary>
public static class Town
{
	public static WorldManager Build()
	{
		GameObject world = new GameObject("WorldManager");
		world.tag = "WorldManager";
		WorldManager worldManager = world.AddComponent<WorldManager>();
		worldManager.deathTollDisplay = world.AddComponent<GUIText>();
		worldManager.activeBuildings = new List<GameObject>();

		// Inactive, as a prefab is: it neither updates nor is found by tag.
		GameObject personTemplate = new GameObject("Person");
		personTemplate.SetActive(false);
		personTemplate.tag = "Person";
		Person person = personTemplate.AddComponent<Person>();
		person.maxHealth = 1;
		person.dangerThreshold = 200;
		person.changeDirectionTime = 2;
		personTemplate.AddComponent<NavMeshAgent>().speed = 3.5f;
		personTemplate.AddComponent<Collider>();

		// Each district's border trigger lies inside it along the shared side, so whatever crosses
		// leaves one trigger before it meets the other.
		GameObject[] districts = new GameObject[2];
		List<GameObject>[] buildings = new List<GameObject>[2];
		for (int i = 0; i < 2; i++)
		{
			float side = i == 0 ? 1 : -1;
			districts[i] = new GameObject(i == 0 ? "West" : "East");
			districts[i].tag = "District";
			districts[i].transform.position = new Vector3(100 * i, 0, 0);
			GameObject border = Child("Border", districts[i], new Vector3(45 * side, 0, 0));
			Collider trigger = border.AddComponent<Collider>();
			trigger.isTrigger = true;
			trigger.size = new Vector3(6, 20, 100);
			border.AddComponent<BoarderControl>().district = districts[i];
			buildings[i] = new List<GameObject>
			{
				Building(BuildingManager.buildingTypes.twoStoryOffice, districts[i], new Vector3(-20 * side, 0, 20), personTemplate),
				Building(BuildingManager.buildingTypes.house, districts[i], new Vector3(-20 * side, 0, -20), personTemplate)
			};
		}
		// Added after the buildings' managers, so that District.Start sums the spawned residents.
		for (int i = 0; i < 2; i++)
			districts[i].AddComponent<District>().buildings = buildings[i];

		GameObject kaijuModel = Child("KaijuModel", districts[0], new Vector3(20, 0, 0));
		kaijuModel.tag = "Kaiju";
		kaijuModel.transform.localScale = new Vector3(4, 4, 4);
		kaijuModel.AddComponent<Rigidbody>();
		kaijuModel.AddComponent<Collider>();
		Kaiju kaiju = kaijuModel.AddComponent<Kaiju>();
		kaiju.speed = 7;
		kaiju.bounceTime = 0.5f;
		kaiju.worldManager = worldManager;
		kaiju.sightBoxes = new KaijuSight[] { Sight(kaijuModel, 6), Sight(kaijuModel, -6) };
		worldManager.kaiju = kaiju;
		districts[0].GetComponent<District>().kaijuInZone = true;
		return worldManager;
	}

	static GameObject Child(string name, GameObject parent, Vector3 offset)
	{
		GameObject child = new GameObject(name);
		child.transform.position = parent.transform.position + offset;
		child.transform.parent = parent.transform;
		return child;
	}

	static GameObject Building(BuildingManager.buildingTypes type, GameObject district, Vector3 offset, GameObject personTemplate)
	{
		GameObject building = Child(type.ToString(), district, offset);
		building.tag = "Building";
		BuildingManager manager = building.AddComponent<BuildingManager>();
		manager.building = type;
		manager.health = 2;
		manager.normalMaterial = new Material();
		manager.hitMaterial = new Material();
		manager.hitTime = 0.5f;
		manager.personTemplate = personTemplate;
		manager.timeBetweenEvacuations = 4;
		manager.dangerThreshold = 250;
		building.AddComponent<Renderer>().material = manager.normalMaterial;
		building.AddComponent<Collider>();
		Child("Exit", building, new Vector3(8, 0, 0));
		Child("Exit", building, new Vector3(-8, 0, 0));
		return building;
	}

	static KaijuSight Sight(GameObject kaijuModel, float offset)
	{
		GameObject zone = Child("SightZone", kaijuModel, new Vector3(offset, 0, 0));
		zone.tag = "Kaiju";
		Collider box = zone.AddComponent<Collider>();
		box.isTrigger = true;
		box.size = new Vector3(12, 10, 16);
		return zone.AddComponent<KaijuSight>();
	}
}
