/*
 * Drives one civilian's movement through a NavMeshAgent as a state machine. Each frame it first
 * applies death, then lets the kaiju's distance override the state, then runs the current state.
 * The states are fleeing the kaiju, heading to the nearest unvisited active building until it
 * takes the person in, heading to the nearest district under its danger threshold, or wandering at
 * random. Failing to find a building drops the person to district search, and failing that to
 * panicking. Buildings and border triggers feed back through AcceptMe, GetANewBuilding and
 * currentDistrict.
 */
using UnityEngine;
using System.Collections.Generic;

public class Person : MonoBehaviour {

	public enum PersonState 
	{
		findingBuilding,
		findingDistrict,
		avoidingKaiju,
		panicking
	}

	public GameObject closestBuilding;
	public WorldManager worldManager;
	internal List<GameObject> potentialBuildings;
	
	public float changeDirectionTime;
	public float changeDirectionTimer;
	internal float randomXDirection;
	internal float randomZDirection;

	public int maxHealth;
	internal int currentHealth;

	internal GameObject kaiju;

	internal List<GameObject> visitedBuildings;

	public int dangerThreshold;

	public District currentDistrict;
	public District nextDistrict;

	public PersonState personState;

	/// <summary>
	/// These form a band: the person flees inside 15 units and resumes its errands only beyond 25,
	/// so between the two the state is kept.
	/// </summary>
	public float whenToStartRunningFromKaiju = 15;
	public float whenToStopRunningFromKaiju = 25;

	void Awake(){
		GameObject wm = GameObject.FindGameObjectWithTag ("WorldManager");
		
		worldManager = wm.GetComponent<WorldManager> ();
		
		potentialBuildings = new List<GameObject> ();

		kaiju = GameObject.FindGameObjectWithTag ("Kaiju");

		personState = PersonState.avoidingKaiju;

		visitedBuildings = new List<GameObject> ();
	}
	// Use this for initialization
	void Start () {
		currentHealth = maxHealth;
		
		changeDirectionTimer = Time.time;
		// currentDistrict starts as the District on the root object and is updated by border
		// triggers as the person crosses them.
		currentDistrict = transform.root.GetComponent<District>();
	}
	
	// Update is called once per frame
	void Update () {

		CheckHealth ();
		CheckKaiju ();

		switch(personState){


			case PersonState.avoidingKaiju:
				// The kaiju's height is replaced with the person's own so the flee direction is
				// horizontal, and the destination is 15 units straight away from the kaiju.
				Vector3 away = transform.position - new Vector3(kaiju.transform.position.x, transform.position.y, kaiju.transform.position.z);
				Move (transform.position + away.normalized * 15);
				break;

			case PersonState.findingBuilding:
				// The nearest building is re-chosen every frame, so the destination follows
				// buildings leaving the active list.
				GetANewBuilding();
				if (closestBuilding != null) {
					if (closestBuilding.activeSelf) {
				
						DistanceToBuildingCheck ();
					} else {
				
						GetANewBuilding ();
					}
				}
				else if(gameObject != null){
					personState = PersonState.findingDistrict;
					goto case PersonState.findingDistrict;
				}
				break;

			case PersonState.findingDistrict:

				GetANewDistrict();
				if(nextDistrict != null){
					MadeItToDistrictCheck();
				}
				else if(gameObject != null){
					personState = PersonState.panicking;
					goto case PersonState.panicking;
				}

				break;

			case PersonState.panicking:
				// A new random direction is picked every changeDirectionTime seconds, and in
				// between the person keeps stepping up to 3 units along x and z in that direction.
				if(Time.time >= changeDirectionTimer + changeDirectionTime){
					changeDirectionTimer = Time.time; // this is actual the real time to change direction rather than the timer - to get a real time u have to subtract the two, ie | Time.time - changeDirectionTimer |
					randomXDirection = Random.Range (-1f,1f);
					randomZDirection = Random.Range (-1f,1f);
				}
				Move(new Vector3(transform.position.x + (randomXDirection * 3), 1.5f, transform.position.z + (randomZDirection * 3)));
				break;
		}
	}

	internal void Move(Vector3 destination) {
		// Destinations are ignored while the agent is disabled.
		if(gameObject.GetComponent<NavMeshAgent>().enabled) {
			gameObject.GetComponent<NavMeshAgent>().SetDestination (destination);
		}

	}
	
	internal void DistanceToBuildingCheck(){
		// Distance is measured to the building's base at height 1, and within 10 units the
		// building takes the person in and deactivates it.
		if(Vector3.Distance (transform.position, new Vector3(closestBuilding.transform.position.x, 1, closestBuilding.transform.position.z)) < 10 ){
			closestBuilding.GetComponent<BuildingManager>().AcceptMe(gameObject.GetComponent<Person>());
		}
	}

	internal void MadeItToDistrictCheck(){
		// Arrival needs both a border trigger to have set currentDistrict to the target and the
		// person to be within 30 units of its centre.
		if(currentDistrict != null && nextDistrict != null && currentDistrict == nextDistrict && Vector3.Distance(transform.position, nextDistrict.transform.position) < 30){
			personState = PersonState.findingBuilding;
			nextDistrict = null;
		}
	}

	internal void GetANewBuilding() {
		potentialBuildings.Clear ();
		foreach(GameObject building in worldManager.activeBuildings){
			potentialBuildings.Add(building);
		}
		
		foreach (GameObject oldBuilding in visitedBuildings) {
			potentialBuildings.Remove(oldBuilding);
		}

		if (potentialBuildings.Count > 0){
			closestBuilding = potentialBuildings[0];
			foreach (GameObject building in potentialBuildings) {
				if (Vector3.Distance(transform.position, building.transform.position) < Vector3.Distance(transform.position, closestBuilding.transform.position)) {
					closestBuilding = building;
				}
			}
			
			Move(new Vector3(closestBuilding.transform.position.x, 1.5f, closestBuilding.transform.position.z));
		}
		else{
			closestBuilding = null;
			personState = PersonState.panicking;
		}
	}
	
	internal void GetANewBuilding(GameObject oldBuilding) {
		// Remembering the building just left keeps it out of every later choice of building for
		// this person.
		visitedBuildings.Add (oldBuilding);
		
		potentialBuildings.Clear ();
		foreach(GameObject building in worldManager.activeBuildings){
			potentialBuildings.Add(building);
		}
		
		foreach (GameObject building in visitedBuildings) {
			potentialBuildings.Remove(building);
		}
		
		if (potentialBuildings.Count > 0){
			closestBuilding = potentialBuildings[0];
			foreach (GameObject building in potentialBuildings) {
				if (Vector3.Distance(transform.position, building.transform.position) < Vector3.Distance(transform.position, closestBuilding.transform.position)) {
					closestBuilding = building;
				}
			}
			
			Move(new Vector3(closestBuilding.transform.position.x, 1.5f, closestBuilding.transform.position.z));
		}
		else{
			closestBuilding = null;
			personState = PersonState.panicking;
		}
	}

	internal void GetANewDistrict(){
		if(worldManager.districts.Count > 0){

			List<District> safeDistricts = new List<District>();

			foreach(District d in worldManager.districts){
				// Only districts below this person's own threshold count as safe, and the nearest
				// of them is chosen; with no districts at all, nextDistrict keeps its old value.
				if(d.dangerScore < dangerThreshold){
					safeDistricts.Add(d);
				}
			}

			if(safeDistricts.Count > 0){
				nextDistrict = safeDistricts[0];
				foreach(District d in safeDistricts){
					if(Vector3.Distance(transform.position, d.transform.position) < Vector3.Distance(transform.position, nextDistrict.transform.position) && nextDistrict.dangerScore < dangerThreshold){
						nextDistrict = d;
					}
				}
				Move(new Vector3(nextDistrict.transform.position.x, 1.5f, nextDistrict.transform.position.z));
			}
			else{
				nextDistrict = null;
			}
		}
	}
	
	void OnCollisionEnter (Collision collision){
		// if touched by a Kaiju - loose health
		if(collision.collider.tag.Equals("Kaiju")){
			// One kaiju hit removes the full maxHealth, which brings a person at full health to
			// zero, so the next CheckHealth kills them.
			currentHealth -= maxHealth;
		}
		if(collision.collider.tag.Equals("Rubble")){
		}
	}
	
	
	internal void CheckHealth(){
		if(currentHealth <= 0){
			Die();
		}
	}
	
	internal void Die(){
		worldManager.GetComponent<WorldManager>().totalDeaths++;
		// The death is charged to the District on the direct parent, which border triggers keep up
		// to date.
		transform.parent.gameObject.GetComponent<District>().population -= 1;
		transform.parent.gameObject.GetComponent<District>().PersonDeathModifier ++;
		Destroy (this.gameObject);
	}

	internal void CheckKaiju(){
		if (Vector3.Distance (transform.position, new Vector3 (kaiju.transform.position.x, transform.position.y, kaiju.transform.position.z)) < whenToStartRunningFromKaiju){
			personState = PersonState.avoidingKaiju;
		}
		else if(Vector3.Distance (transform.position, new Vector3(kaiju.transform.position.x, transform.position.y, kaiju.transform.position.z)) > whenToStopRunningFromKaiju){
			if(nextDistrict == null)
				personState = PersonState.findingBuilding;
			else
				personState = PersonState.findingDistrict;
		}
	}
}
