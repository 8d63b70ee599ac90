using UnityEngine;

/// <summary>
/// Drives the kaiju between smashing the most populated building and chasing crowds seen by its
/// sight boxes.
/// </summary>
public class Kaiju : MonoBehaviour 
{
	public float speed;
	public float bounceTime;
	internal float bounceTimer;
	public bool hasBounced;
	public GameObject target;
	internal Quaternion rotationToTarget;
	internal bool justDestroyedBuilding;
	internal float destroyedBuildingTime;
	internal float destroyedBuildingTimer;
	public WorldManager worldManager;
	public KaijuSight[] sightBoxes;
	internal KaijuSight mostPeople;

	public enum KaijuState{
		attackingBuildings,
		attackingCrowds,
		finished
	}
	public KaijuState kaijuState;


	
	//setting the default for hasBounced - indicates weather it has hit something moving towards another target
	void Start () 
	{
		hasBounced = false;
		justDestroyedBuilding = false;
		destroyedBuildingTime = 4f;
		kaijuState = KaijuState.attackingBuildings;
	}
	
	void Update () 
	{
		switch(kaijuState)
		{
		case KaijuState.attackingBuildings:

			// More than two people in any sight box switches to chasing crowds.
			foreach(KaijuSight sight in sightBoxes)
			{
				if(sight.personCount > 2)
				{
					kaijuState = KaijuState.attackingCrowds;
					break;
				}
			}

			if(target != null && target.tag.Equals("Building"))
			{
				// A destroyed target is replaced by the building with the most residents.
				if(target.GetComponent<BuildingManager>().health <= 0)
				{
					ChooseBuildingTarget();
				}
			}
			else
			{
				ChooseBuildingTarget();
			}

			// After bounceTime seconds the kaiju may steer again; until then MoveTowardTarget
			// leaves its velocity alone.
			if(Time.time > bounceTime + bounceTimer && hasBounced) //if kaiju can room after was last bounced then it sets hasBounced back to false to stop it from running away until it bounced oniece more
			{
				hasBounced = false;
			}
		
			MoveTowardTarget();
			break;

		case KaijuState.attackingCrowds:
			// Stays on crowds while any box sees more than two people; the break keeps a later box
			// from switching back to buildings.
			foreach(KaijuSight sight in sightBoxes)
			{
				if(sight.personCount > 2)
				{
					kaijuState = KaijuState.attackingCrowds;
					break;
				}
				else 
				{
					kaijuState = KaijuState.attackingBuildings;
				}
			}

			// Ties keep the earliest box in the array.
			mostPeople = sightBoxes[0];
			
			foreach(KaijuSight sight in sightBoxes) 
			{
				if(sight.personCount > mostPeople.personCount)
				{
					mostPeople = sight;
				}
			}
			
			if(mostPeople.people.Count > 0)
			{
				foreach(Person p in mostPeople.people)
				{
					// Entries can be destroyed or deactivated people who went inside, so only an
					// active one becomes the target.
					if(p != null)
					{
						if(p.gameObject.activeSelf)
						{
							target = p.gameObject;
							break;
						}
					}
				}
			}
			
			if(Time.time > bounceTime + bounceTimer && hasBounced) //if kaiju can room after was last bounced then it sets hasBounced back to false to stop it from running away until it bounced oniece more
			{
				hasBounced = false;
			}
			
			MoveTowardTarget();



			break;

		// With no buildings left, only a crowd can wake the kaiju again.
		case KaijuState.finished:
			foreach(KaijuSight sight in sightBoxes)
			{
				if(sight.personCount > 2)
				{
					kaijuState = KaijuState.attackingCrowds;
					break;
				}
				else
				{
					kaijuState = KaijuState.finished;
				}
			}
			break;
		}
	}

	
	void OnCollisionEnter (Collision collision)
	{
		// While already bouncing, further building contacts are ignored so the knockback is not
		// restarted.
		if(collision.collider.tag.Equals("Building") && !hasBounced) //if kaiju collides with a building and it is not already running away - then you bounce back
		{
			BounceBack();
		}
	}

	//function to have Kaiju bounce back away from its target
	internal void BounceBack()
	{
		if(target != null)
		{
			bounceTimer = Time.time;  //sets the time where game was last bounced
			// Knockback runs straight away from the target on the horizontal plane at full speed.
			rigidbody.velocity = (new Vector3(target.transform.position.x, transform.position.y , target.transform.position.z) - transform.position).normalized * -speed;

			hasBounced = true; //since kaiju has just bounced back it makes the varible bounced to true
		}
		else
		{
			// Without a target the current velocity is reversed and multiplied by speed.
			rigidbody.velocity = rigidbody.velocity *-1 * speed;
		}

	}
	

	internal void ChooseBuildingTarget()
	{
		if(worldManager.activeBuildings.Count > 0) 
		{
			GameObject buildingTemp = worldManager.activeBuildings[0];
			foreach(GameObject building in worldManager.activeBuildings)
			{
				// Ties keep the earlier building in activeBuildings.
				if(building.GetComponent<BuildingManager>().residents > buildingTemp.GetComponent<BuildingManager>().residents)
				{
					buildingTemp = building;
				}
			}
			if(buildingTemp != null)
			{
				target = buildingTemp;
			}
		}
		else
		{
			kaijuState = KaijuState.finished;
		}
	}

	//function to move Kaiju
	internal void MoveTowardTarget()
	{
		if(!hasBounced && target != null) //if the kaiju hasnt just bounced then it turns and moves foward
		{
			rotationToTarget = Quaternion.LookRotation(new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z) - transform.position); //adjusts the direction kaiju is facing to target the building

			transform.rotation = rotationToTarget; //sets Kaijus rotation from current to target

			// Target height is replaced with the kaiju's own, so it never steers up or down.
			rigidbody.velocity = (new Vector3(target.transform.position.x, transform.position.y , target.transform.position.z) - transform.position).normalized * speed; //sets Kaijus velocity
		}
	}
}
