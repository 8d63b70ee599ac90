/*
 * Runs one building: it sizes itself by type, spawns hidden person objects, lets them out through
 * its child exits, and switches itself off when health reaches zero. When its district's danger
 * reaches the threshold and a safer district exists, it evacuates a batch at a time. A kaiju hit
 * releases a batch at the exit furthest from the kaiju. A destroyed building leaves the world
 * manager's active list, so no one chooses it again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingManager : MonoBehaviour {

	public enum buildingTypes 
	{
		twoStoryOffice,
		house
	}

	public buildingTypes building;
	private int storys;
	public Vector3 scale;
	public int health;
	public Material normalMaterial;
	public Material hitMaterial;
	public float hitTime;
	internal float hitTimer;
	internal bool hit;
	public GameObject destroyedBuilding;
	public float maxTimeForRubbleToPersist;
	internal float timeForRubbleToPersist;

	internal int residents;
	public List<Person> occupants;
	public GameObject personTemplate;
	internal GameObject tempPerson;
	public float timeBetweenEvacuations;
	internal float timeBetweenEvacuationsTimer;
	internal District parentDistrict;
	public int dangerThreshold;
	internal GameObject worldManager;


	internal List<GameObject> exits = new List<GameObject>();

	private float xValue = 10;
	private float yValue = 10;
	private float zValue = 10;
	// Use this for initialization
	void Start () {
		// Height scales with storeys: an office gets 2, so yValue becomes 20 and the scale is (10,
		// 20, 10), while a house keeps 10.
		switch(building)
		{
			case buildingTypes.twoStoryOffice:
				storys = 2;
				yValue *= storys;
				break;
			case buildingTypes.house:
				storys = 1;
				yValue *= storys;
				break;
			
		}

		parentDistrict = transform.root.GetComponent<District>();
		
		scale = new Vector3(xValue, yValue, zValue);
		
		transform.localScale = scale;

		worldManager = GameObject.FindGameObjectWithTag ("WorldManager");
		
		// Twenty-five residents per storey gives 50 for an office and 25 for a house; each is
		// spawned inactive under the district and appears only when evacuated or released.
		residents = 25 * storys;
		
		occupants = new List<Person> ();
		
		for (int i = 0; i < residents; i++) {
			
			tempPerson = (GameObject) Instantiate(personTemplate);
			occupants.Add (tempPerson.GetComponent<Person>());
			occupants[occupants.Count - 1].gameObject.SetActive(false);
			occupants[occupants.Count - 1].transform.parent = parentDistrict.transform;
		}

		// Only direct children named "Exit" become exits, and both exit pickers choose from this
		// list.
		foreach(Transform child in transform){
			if (child.name.Equals("Exit"))
				exits.Add(child.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time > hitTime + hitTimer && hit)
			renderer.material = normalMaterial;

		// Evacuation needs at least one district below this building's threshold; if every
		// district is as dangerous, people stay inside.
		if (parentDistrict.dangerScore >= dangerThreshold) {
			bool Evacuate = false;
			foreach(District d in worldManager.GetComponent<WorldManager>().districts){
				if (d.dangerScore < dangerThreshold){
					Evacuate = true;
				}
			}

			// Limits evacuations to one batch per timeBetweenEvacuations seconds.
			if (Evacuate && Time.time >= timeBetweenEvacuations + timeBetweenEvacuationsTimer){
				timeBetweenEvacuationsTimer = Time.time;
				EvacuatePeople();
			}
				
		}
			
		residents = occupants.Count;
		CheckHealth ();
	}
	
	void OnCollisionEnter (Collision collision){
		if (collision.collider.tag.Equals ("Kaiju")) {
			hit = true;
			hitTimer = Time.time;
			health--; //reduce the health of the building by 1
			renderer.material = hitMaterial;
			parentDistrict.KaijuPower();
			// The kaiju model itself or, for a hit from another collider, its parent object is the
			// point the released people exit away from.
			if(collision.collider.name.Equals("KaijuModel"))
				ReleasePeople(collision.collider.gameObject);
			else
				ReleasePeople(collision.collider.transform.parent.gameObject);
		}
	}
	
	internal void EvacuatePeople(){
		// The batch size is fixed before the loop while occupants shrinks, so with 50 occupants,
		// 12 are sent out and 38 stay.
		int numberOfPeopleToEvacuate = residents/4;
		for (int i = 0; i < numberOfPeopleToEvacuate; i++) {
			int random = Random.Range(0, occupants.Count);
			GameObject exit = FindRandomExit();
			occupants[random].gameObject.transform.position = exit.transform.position;
			occupants[random].gameObject.SetActive(true);
			
			occupants[random].GetANewDistrict();
			occupants[random].personState = Person.PersonState.findingDistrict;
			occupants.RemoveAt(random);
		}
	}
	
	internal void ReleasePeople(GameObject kaiju){
		int numberOfPeopleToEvacuate = residents/4;
		for (int i = 0; i < numberOfPeopleToEvacuate; i++) {
			int random = Random.Range(0, occupants.Count);
			GameObject exit = FindExitFurthestFromKaiju (kaiju);
			occupants[random].gameObject.transform.position = exit.transform.position;
			occupants[random].gameObject.SetActive(true);
			
			occupants[random].GetANewBuilding(this.gameObject);
			occupants.RemoveAt(random);
		}
	}
	
	internal void AcceptMe(Person person){
		occupants.Add (person);
		person.gameObject.SetActive (false);
	}
	
	internal void CheckHealth(){
		if (health <= 0) {

			worldManager.GetComponent<WorldManager>().RemoveBuilding(this.gameObject);
			// Everyone still inside counts as dead, both in the global toll and in the district's
			// population and death modifier.
			worldManager.GetComponent<WorldManager>().totalDeaths += residents;
			transform.parent.gameObject.GetComponent<District>().BuildingLost();
			foreach(Person occupant in occupants){
				transform.parent.gameObject.GetComponent<District>().population -= 1;
				transform.parent.gameObject.GetComponent<District>().PersonDeathModifier ++;
				Destroy (occupant.gameObject);
			}
			gameObject.SetActive(false);
		}
	}
	
	internal GameObject FindExitFurthestFromKaiju(GameObject kaiju){
		GameObject leastThreatening = exits[0];
		foreach (GameObject exit in exits) {
			if(Vector3.Distance (kaiju.transform.position, exit.transform.position) > Vector3.Distance (kaiju.transform.position, leastThreatening.transform.position))
				leastThreatening = exit;
		}
		
		return leastThreatening;
	}
	
	internal GameObject FindRandomExit(){
		int random = Random.Range(0, exits.Count);
		return exits [random];
	}
}
