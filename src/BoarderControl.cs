/*
 * Counts people and the kaiju in and out of a district as they pass through this border trigger.
 * An object already parented to the district is treated as leaving. Any other object not named
 * SightZone is entering, so it is counted there and reparented to the district.
 */
using UnityEngine;

public class BoarderControl : MonoBehaviour {

	public GameObject district;

	private void OnTriggerEnter(Collider collided){
		
		if(collided.gameObject.tag.Equals("Person") || collided.gameObject.tag.Equals("Kaiju"))
		{
			if(collided.gameObject.transform.parent.Equals(district.transform))
			{
				if(collided.gameObject.tag.Equals("Person")){
					district.GetComponent<District>().population -= 1;
				}
				else if(collided.gameObject.tag.Equals("Kaiju")){
					district.GetComponent<District>().KaijuGone();
				}
			}
			else if(!collided.gameObject.name.Equals("SightZone"))
			{
				if(collided.gameObject.tag.Equals("Person")){
					district.GetComponent<District>().population += 1;
					collided.gameObject.GetComponent<Person>().currentDistrict = district.GetComponent<District>();
				}
				else if(collided.gameObject.tag.Equals("Kaiju")){
					district.GetComponent<District>().KaijuHere();
				}
				collided.gameObject.transform.parent = district.transform;
			}
		}
	}
}
