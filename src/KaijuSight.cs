/*
 * Counts and lists the people inside this trigger so the kaiju can pick crowds to chase.
 */
using UnityEngine;
using System.Collections.Generic;

public class KaijuSight : MonoBehaviour {

	public int personCount;
	internal List<Person> people;

	// Use this for initialization
	void Start () 
	{
		personCount = 0;
		people = new List<Person>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		foreach(Person p in people)
		{
			if(p == null || !p.gameObject.activeSelf)
			{
				personCount --;
				people.Remove(p);
				// Removing from the list ends the foreach, because carrying on would fail on a
				// changed list, so at most one stale entry is dropped per frame.
				break;
			}
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if(collider.tag.Equals("Person"))
		{
			personCount ++;
			people.Add(collider.gameObject.GetComponent<Person>());
		}
	}

	void OnTriggerExit(Collider collider)
	{
		if(collider.tag.Equals("Person"))
		{
			personCount --;
			people.Remove(collider.gameObject.GetComponent<Person>());
		}
	}
}
