using UnityEngine;
using System.Collections.Generic;
using Xunit;

// The engine stand-in's scene and clock are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DistrictTests
{
	[Fact]
	public void DangerScoreFollowsTheEventCallsOnTheNextFrames()
	{
		Engine.Clear();
		GameObject districtObject = new GameObject("District");
		District district = districtObject.AddComponent<District>();
		district.buildings = new List<GameObject>();
		Engine.Frame();
		district.buildingsInDistrict = 1;
		district.population = 10;

		district.KaijuHere();
		district.KaijuPower();
		district.BuildingLost();
		district.PersonsDeath();
		district.NewResedent();
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(200 + 50 + 100 + 5, district.dangerScore);
		Assert.Equal(10, district.population);

		district.ResedentLeft();
		district.KaijuGone();
		district.BuildingLost();
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(50 + 100 + 5, district.dangerScore);
		Assert.Equal(9, district.population);
		Assert.Equal(0, district.buildingsInDistrict);
	}
}
