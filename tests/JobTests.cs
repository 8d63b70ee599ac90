/*
 * Each test drives the town that Town.Build makes through Engine.Frame, starting from an emptied
 * scene in Start. It then moves objects, sets fields or calls district methods directly, and runs
 * frames until the condition it asserts holds. The helpers below all act on the engine's static
 * scene and clock, so Engine.Clear has to come before Build. Until bounds each wait in game
 * seconds, so a behaviour that never happens ends as a failed assertion rather than an endless
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's scene and clock are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the town, through the example's town and the stand-in's frame loop.
/// </summary>
public class JobTests
{
	static WorldManager Start()
	{
		// Clearing first drops every object from the previous test, which FindGameObjectsWithTag
		// would otherwise still find.
		Engine.Clear();
		WorldManager world = Town.Build();
		// One frame runs every script's Start and a first Update, which the tests rely on before
		// looking at districts or buildings.
		Engine.Frame();
		return world;
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame();
	}

	// Runs frames until done holds or the game seconds run out, and tells whether it held.
	static bool Until(Func<bool> done, float seconds = 60)
	{
		// Each frame adds 0.02 game seconds, so the default limit of 60 seconds is about 3000
		// frames.
		float end = Time.time + seconds;
		while (!done() && Time.time < end)
			Engine.Frame();
		// Checking done once more reports a condition met on the last frame; if time ran out it is
		// false and the caller's Assert.True fails.
		return done();
	}

	// Stops the kaiju out of everyone's way, still in its district.
	static void Park(Kaiju kaiju)
	{
		// Disabling the script stops its Update, but the Rigidbody still moves it each frame,
		// hence the zeroed velocity.
		kaiju.enabled = false;
		kaiju.rigidbody.velocity = new Vector3();
		// x stays at 20, clear of the west border trigger at 42 to 48, and z 80 is well away from
		// the buildings at z 20 and -20.
		kaiju.transform.position = new Vector3(20, 0, 80);
	}

	// Takes people out of the east house, still hidden.
	static List<Person> TakeOut(WorldManager world, int count)
	{
		// Index 1 is the house, since Town lists each district's office first; these people are
		// inactive clones of the template.
		List<Person> occupants = world.districts[1].buildings[1].GetComponent<BuildingManager>().occupants;
		List<Person> taken = occupants.GetRange(0, count);
		occupants.RemoveRange(0, count);
		return taken;
	}

	// Brings people out into the kaiju's western sight box.
	static void Gather(Kaiju kaiju, List<Person> crowd)
	{
		for (int i = 0; i < crowd.Count; i++)
		{
			// The western sight box is centred 6 units west of the kaiju and spans 12 to 0 units
			// west of it, and z -8 to 8. At 8 units west the people lie inside it but stay clear
			// of the kaiju's own box, which is 4 wide.
			crowd[i].transform.position = kaiju.transform.position + new Vector3(-8, 0, 2 * i - 2);
			crowd[i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Sets every listed building's health to zero, then runs two frames so the scripts have run
	/// twice after the change.
	/// </summary>
	static void LeaveNoBuilding(WorldManager world)
	{
		foreach (GameObject building in world.activeBuildings)
			building.GetComponent<BuildingManager>().health = 0;
		Frames(2);
	}

	[Fact]
	public void StartGathersTheTownShowsTheDeathTollAndEscapeQuits()
	{
		WorldManager world = Start();
		Assert.Equal(4, world.activeBuildings.Count);
		Assert.Equal(2, world.districts.Count);

		world.totalDeaths = 7;
		// One frame lets the script rewrite the display text from the new total.
		Frames(1);
		Assert.Equal("Death Toll: 7", world.deathTollDisplay.text);

		// The key is held for Run's first frame only; Engine.Frame clears it at the end of that
		// frame.
		Engine.Press(KeyCode.Escape);
		Program.Run(world, 2);
		Assert.True(Engine.quit);
		// Run was given 2 seconds, so a clock still under 1 second shows that the quit, not the
		// limit, ended it.
		Assert.True(Time.time < 1);
	}

	[Fact]
	public void DistrictDangerScoreFollowsTheEventCalls()
	{
		District east = Start().districts[1];
		// The office holds 50 residents and the house 25, summed when the district starts.
		Assert.Equal(50 + 25, east.population);

		east.KaijuHere();
		east.KaijuPower();
		east.BuildingLost();
		east.PersonsDeath();
		east.NewResedent();
		Frames(2);
		// Danger parts add up to 355 after the calls, while population stays at 75: the death and
		// the new resident cancel.
		Assert.Equal(200 + 50 + 100 + 5, east.dangerScore);
		Assert.Equal(75, east.population);

		east.KaijuGone();
		east.ResedentLeft();
		east.BuildingLost();
		Frames(1);
		// The district's last building is gone, so another loss counts for nothing.
		east.BuildingLost();
		Frames(2);
		// Two buildings lost in total leave the district with none.
		Assert.Equal(0, east.buildingsInDistrict);
		Assert.Equal(50 + 200 + 5, east.dangerScore);
		Assert.Equal(74, east.population);
	}

	[Fact]
	public void DistrictWithNobodyLeftCountsNoDeath()
	{
		District east = Start().districts[1];
		east.population = 0;
		east.PersonsDeath();
		Frames(2);
		// The population does not go below zero, and the death adds nothing to the danger.
		Assert.Equal(0, east.population);
		Assert.Equal(0, east.dangerScore);
	}

	[Fact]
	public void BordersHandPeopleAndTheKaijuToTheDistrictTheyEnter()
	{
		WorldManager world = Start();
		Park(world.kaiju);
		District west = world.districts[0];
		District east = world.districts[1];
		west.KaijuPower();
		// Power in the west sends people out; the wait ends once the east has more than its own
		// 75.
		Assert.True(Until(() => east.population > 75));
		// Only active people whose parent is now the east district count as arrived.
		Person[] arrived = GameObject.FindGameObjectsWithTag("Person").Where(p => p.transform.parent == east.transform).Select(p => p.GetComponent<Person>()).ToArray();
		Assert.NotEmpty(arrived);
		Assert.Equal(75 + arrived.Length, east.population);
		Assert.All(arrived, p => Assert.Same(east, p.currentDistrict));
		// At most, because the west may have lost more people than those that have already reached
		// the east.
		Assert.True(west.population <= 75 - arrived.Length);

		Transform kaiju = world.kaiju.transform;
		// The kaiju's box spans 43 to 47 here, inside the west border trigger, which spans 42 to
		// 48.
		kaiju.position = new Vector3(45, 0, 0);
		Frames(2);
		Assert.False(west.kaijuInZone);
		// Now it spans 53 to 57: it has left the west trigger and lies inside the east one, which
		// spans 52 to 58.
		kaiju.position = new Vector3(55, 0, 0);
		Frames(2);
		Assert.True(east.kaijuInZone);
		Assert.Same(east.transform, kaiju.parent);
		// The sight boxes stay children of the kaiju when it is reparented to the east district.
		Assert.All(world.kaiju.sightBoxes, s => Assert.Same(kaiju, s.transform.parent));
	}

	[Fact]
	public void BuildingsTakeTheirSizeResidentsAndExits()
	{
		WorldManager world = Start();
		District west = world.districts[0];
		BuildingManager office = west.buildings[0].GetComponent<BuildingManager>();
		BuildingManager house = west.buildings[1].GetComponent<BuildingManager>();
		Assert.Equal(new Vector3(10, 20, 10), office.transform.localScale);
		Assert.Equal(new Vector3(10, 10, 10), house.transform.localScale);
		Assert.Equal(50, office.occupants.Count);
		Assert.Equal(25, house.occupants.Count);
		Assert.All(office.occupants, p => Assert.False(p.gameObject.activeSelf));
		Assert.All(office.occupants, p => Assert.Same(west.transform, p.transform.parent));
		Assert.Equal(2, office.exits.Count);
	}

	[Fact]
	public void KaijuHitDamagesTheBuildingReleasesPeopleAndRaisesTheDanger()
	{
		WorldManager world = Start();
		// At the start the kaiju's target is the west office.
		BuildingManager office = world.kaiju.target.GetComponent<BuildingManager>();
		District west = world.districts[0];
		Frames(2);
		Assert.Equal(200, west.dangerScore);

		Assert.True(Until(() => office.health < 2));
		Assert.Equal(1, office.health);
		Assert.Same(office.hitMaterial, office.renderer.material);
		Vector3 kaiju = world.kaiju.transform.position;
		Vector3 furthest = office.exits.Select(e => e.transform.position).OrderBy(e => Vector3.Distance(e, kaiju)).Last();
		GameObject[] released = GameObject.FindGameObjectsWithTag("Person");
		// A quarter of 50 by integer division is 12.
		Assert.Equal(50 / 4, released.Length);
		// Everyone released stands on the exit furthest from the kaiju.
		Assert.All(released, p => Assert.Equal(furthest, p.transform.position));
		// The building left behind is not sought again, though it is the nearest.
		Assert.All(released, p => Assert.Same(west.buildings[1], p.GetComponent<Person>().closestBuilding));
		Assert.Equal(50 - 50 / 4, office.occupants.Count);

		Frames(1);
		Assert.Equal(200 + 50, west.dangerScore);
		// hitTime is 0.5, so a one-second wait covers the return to the normal material.
		Assert.True(Until(() => office.renderer.material == office.normalMaterial, 1));
		Assert.True(Time.time >= office.hitTimer + office.hitTime);
	}

	[Fact]
	public void EvacuationSendsAQuarterOutEachIntervalTowardTheSafeDistrict()
	{
		WorldManager world = Start();
		Park(world.kaiju);
		District west = world.districts[0];
		BuildingManager office = west.buildings[0].GetComponent<BuildingManager>();
		BuildingManager house = west.buildings[1].GetComponent<BuildingManager>();
		// With fewer than four inside, a quarter is nobody.
		house.occupants.RemoveRange(3, 22);
		west.KaijuPower();

		Assert.True(Until(() => office.occupants.Count < 50));
		float first = Time.time;
		GameObject[] evacuees = GameObject.FindGameObjectsWithTag("Person");
		Assert.Equal(50 / 4, evacuees.Length);
		// Within 1 unit, because an evacuee may already have taken a step of 3.5 × 0.02 = 0.07.
		Assert.All(evacuees, p => Assert.True(office.exits.Min(e => Vector3.Distance(e.transform.position, p.transform.position)) < 1));
		Assert.All(evacuees, p => Assert.Same(world.districts[1], p.GetComponent<Person>().nextDistrict));
		Assert.All(evacuees, p => Assert.Equal(Person.PersonState.findingDistrict, p.GetComponent<Person>().personState));

		Assert.True(Until(() => office.occupants.Count < 50 - 50 / 4));
		// The second group leaves no sooner than timeBetweenEvacuations, which is 4 seconds, after
		// the first.
		Assert.True(Time.time - first >= office.timeBetweenEvacuations);
		// From the 38 left, 38 / 4 = 9 leave, leaving 29.
		Assert.Equal(38 - 38 / 4, office.occupants.Count);
		Assert.Equal(3, house.occupants.Count);
	}

	[Fact]
	public void EvacueesShelterInTheNearestBuildingOfTheSafeDistrict()
	{
		WorldManager world = Start();
		Park(world.kaiju);
		District east = world.districts[1];
		world.districts[0].KaijuPower();
		List<BuildingManager> shelters = east.buildings.Select(b => b.GetComponent<BuildingManager>()).ToList();
		List<Person> residents = shelters.SelectMany(b => b.occupants).ToList();
		// Finds the east building that holds someone who was not one of its own residents at the
		// start.
		Func<BuildingManager> taken = () => shelters.FirstOrDefault(b => b.occupants.Any(p => !residents.Contains(p)));

		Assert.True(Until(() => taken() != null));
		Person person = taken().occupants.First(p => !residents.Contains(p));
		Assert.False(person.gameObject.activeSelf);
		Assert.Same(east, person.currentDistrict);
		// The sheltered person keeps the position it entered from, so it can be compared with each
		// building.
		GameObject nearest = world.activeBuildings.OrderBy(b => Vector3.Distance(b.transform.position, person.transform.position)).First();
		Assert.Same(nearest, taken().gameObject);
	}

	[Fact]
	public void FallenBuildingKillsThoseInsideAndIsLostToItsDistrict()
	{
		WorldManager world = Start();
		District west = world.districts[0];
		GameObject office = world.kaiju.target;
		// With health 1, the next hit brings the office down.
		office.GetComponent<BuildingManager>().health = 1;

		Assert.True(Until(() => !office.activeSelf));
		Frames(1);
		Assert.DoesNotContain(office, world.activeBuildings);
		// 12 came out on the hit; the 38 still inside are the deaths.
		Assert.Equal(50 - 50 / 4, world.totalDeaths);
		Assert.Equal(50 - 50 / 4, west.PersonDeathModifier);
		Assert.Equal(75 - (50 - 50 / 4), west.population);
		Assert.Equal(1, west.buildingsInDistrict);
	}

	[Fact]
	public void KaijuBouncesOffItsTargetReturnsAndThenTakesTheFullestBuilding()
	{
		WorldManager world = Start();
		Kaiju kaiju = world.kaiju;
		GameObject office = kaiju.target;
		// Read before the occupants are cleared; the residents count stays 50.
		Assert.Equal(50, office.GetComponent<BuildingManager>().residents);
		// Nobody inside, so no crowd comes out to draw the kaiju away.
		office.GetComponent<BuildingManager>().occupants.Clear();
		float level = kaiju.transform.position.y;
		Func<float> gap = () => Vector3.Distance(kaiju.transform.position, office.transform.position);

		Assert.True(Until(() => kaiju.hasBounced));
		float contact = gap();
		Frames(5);
		// Moving away after contact shows the bounce.
		Assert.True(gap() > contact);
		Assert.True(Until(() => !kaiju.hasBounced));
		// The kaiju turns back only after bounceTime, 0.5 seconds, has passed since the bounce.
		Assert.True(Time.time > kaiju.bounceTimer + kaiju.bounceTime);
		float turned = gap();
		Frames(5);
		Assert.True(gap() < turned);

		// The east office has more residents than the nearer west house.
		Assert.True(Until(() => !office.activeSelf));
		Assert.Same(world.districts[1].buildings[0], kaiju.target);
		Assert.Equal(level, kaiju.transform.position.y);
	}

	[Fact]
	public void KaijuWithNoBuildingLeftIsFinishedUntilACrowdOfThreeWakesIt()
	{
		WorldManager world = Start();
		// Taken out before the buildings fall, so these three survive it.
		List<Person> crowd = TakeOut(world, 3);
		LeaveNoBuilding(world);
		Assert.Equal(Kaiju.KaijuState.finished, world.kaiju.kaijuState);

		Gather(world.kaiju, crowd);
		Frames(2);
		Assert.Equal(Kaiju.KaijuState.attackingCrowds, world.kaiju.kaijuState);
	}

	[Fact]
	public void KaijuChasesACrowdInSightAndTurnsBackWhenItIsGone()
	{
		WorldManager world = Start();
		Kaiju kaiju = world.kaiju;
		List<Person> crowd = TakeOut(world, 3);
		Gather(kaiju, crowd);
		Frames(3);
		// Index 1 is the box at offset -6, the western one, where Gather puts the crowd.
		KaijuSight sight = kaiju.sightBoxes[1];
		Assert.Equal(3, sight.personCount);
		Assert.Equal(Kaiju.KaijuState.attackingCrowds, kaiju.kaijuState);
		Assert.Contains(kaiju.target.GetComponent<Person>(), crowd);

		// One dies, two go inside: the sight box drops them.
		UnityEngine.Object.Destroy(crowd[0].gameObject);
		crowd[1].gameObject.SetActive(false);
		crowd[2].gameObject.SetActive(false);
		// Touch sends no OnTriggerExit for a destroyed or inactive object, yet the test expects
		// the count to reach zero.
		Frames(5);
		Assert.Equal(0, sight.personCount);
		Assert.Equal(Kaiju.KaijuState.attackingBuildings, kaiju.kaijuState);
		Assert.Equal("Building", kaiju.target.tag);
	}

	[Fact]
	public void PersonFleesTheKaijuUntilFarThenSeeksShelterAndDiesOnContact()
	{
		WorldManager world = Start();
		Park(world.kaiju);
		District east = world.districts[1];
		Transform kaiju = world.kaiju.transform;
		Person person = TakeOut(world, 1)[0];
		Func<float> gap = () => Vector3.Distance(kaiju.position, person.transform.position);
		// The kaiju is parked and disabled, so only the person moves.
		person.transform.position = kaiju.position + new Vector3(-10, 0, 0);
		person.gameObject.SetActive(true);

		Frames(2);
		Assert.Equal(Person.PersonState.avoidingKaiju, person.personState);
		Assert.True(Until(() => gap() > 20));
		Assert.Equal(Person.PersonState.avoidingKaiju, person.personState);
		Assert.True(Until(() => person.personState != Person.PersonState.avoidingKaiju));
		// The person stops fleeing only beyond 25 units from the kaiju.
		Assert.True(gap() > 25);
		Assert.Equal(Person.PersonState.findingBuilding, person.personState);

		// Placed on the kaiju, the two solid boxes overlap and each gets OnCollisionEnter on the
		// next frame.
		person.transform.position = kaiju.position;
		Frames(2);
		Assert.True(person == null);
		Assert.Equal(1, world.totalDeaths);
		// The death counts against the east, the district the person came from.
		Assert.Equal(75 - 1, east.population);
		Assert.Equal(1, east.PersonDeathModifier);
	}

	[Fact]
	public void PersonWithNoBuildingAndNoSafeDistrictPanics()
	{
		WorldManager world = Start();
		Person person = TakeOut(world, 1)[0];
		LeaveNoBuilding(world);
		person.transform.position = world.districts[1].transform.position;
		person.gameObject.SetActive(true);

		// 150 frames are 3 game seconds.
		Frames(150);
		Assert.Equal(Person.PersonState.panicking, person.personState);
		Vector3 moved = person.transform.position - world.districts[1].transform.position;
		// The person must have moved more than half a unit across the ground, in x and z, from the
		// district's centre.
		Assert.True(Math.Abs(moved.x) + Math.Abs(moved.z) > 0.5f);
	}
}
