using System;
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
		Engine.Clear();
		WorldManager world = Town.Build();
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
		float end = Time.time + seconds;
		while (!done() && Time.time < end)
			Engine.Frame();
		return done();
	}

	[Fact]
	public void StartGathersTheTownShowsTheDeathTollAndEscapeQuits()
	{
		WorldManager world = Start();
		Assert.Equal(4, world.activeBuildings.Count);
		Assert.Equal(2, world.districts.Count);

		world.totalDeaths = 7;
		Frames(1);
		Assert.Equal("Death Toll: 7", world.deathTollDisplay.text);

		Engine.Press(KeyCode.Escape);
		Program.Run(world, 2);
		Assert.True(Engine.quit);
		Assert.True(Time.time < 1);
	}

	[Fact]
	public void DistrictDangerScoreFollowsTheEventCalls()
	{
		District east = Start().districts[1];
		Assert.Equal(50 + 25, east.population);

		east.KaijuHere();
		east.KaijuPower();
		east.BuildingLost();
		east.PersonsDeath();
		east.NewResedent();
		Frames(2);
		Assert.Equal(200 + 50 + 100 + 5, east.dangerScore);
		Assert.Equal(75, east.population);

		east.KaijuGone();
		east.ResedentLeft();
		east.BuildingLost();
		Frames(1);
		// The district's last building is gone, so another loss counts for nothing.
		east.BuildingLost();
		Frames(2);
		Assert.Equal(0, east.buildingsInDistrict);
		Assert.Equal(50 + 200 + 5, east.dangerScore);
		Assert.Equal(74, east.population);
	}

	[Fact]
	public void KaijuHitDamagesTheBuildingReleasesPeopleAndRaisesTheDanger()
	{
		WorldManager world = Start();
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
		Assert.Equal(50 / 4, released.Length);
		Assert.All(released, p => Assert.Equal(furthest, p.transform.position));
		Assert.Equal(50 - 50 / 4, office.occupants.Count);

		Frames(1);
		Assert.Equal(200 + 50, west.dangerScore);
		Assert.True(Until(() => office.renderer.material == office.normalMaterial, 1));
		Assert.True(Time.time >= office.hitTimer + office.hitTime);
	}
}
