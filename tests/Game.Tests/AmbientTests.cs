/*
 * Drives a booted game through TestGame and checks the street traffic outside the café and the
 * building on the grow place. Walkers finds spawned movers by their clone name, and Follow steps
 * the game half a second at a time, asserting every sampled position against a street predicate
 * until the mover is destroyed. The traffic tests change spawn limits and intervals on the live
 * EnviromentMovingObjSystem right after boot, so what they see depends on those settings taking
 * effect for the next spawns.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	// Issue 5, ambient: passers-by and cars walk the street outside the café (EnviromentMovingObjSystem), the
	// building at the grow place grows with the player's level (EnviromentSystem).
	public class AmbientTests
	{
		private static EnviromentMovingObjController[] Walkers (string prefab)
		{
			// Instantiated copies carry the prefab name plus "(Clone)", so this matches only
			// spawned movers of that one prefab.
			return Object.FindObjectsOfType<EnviromentMovingObjController>().Where(m => m.name == prefab + "(Clone)").ToArray();
		}

		/// <summary>Follows a walker every half second until it is removed; it must stay on its street. Returns the last place seen.</summary>
		private static Vector3 Follow (Host.Game game, EnviromentMovingObjController walker, Func<Vector3, bool> onStreet)
		{
			Vector3 last = walker.transform.position;
			// The null check turns false once the walker is destroyed, through the engine's object
			// equality; i < 30 fails the test after 30 samples, 15 s of game time, if it never
			// goes.
			for (int i = 0; walker != null; i++) {
				last = walker.transform.position;
				Assert.True(onStreet(last) && i < 30, "off the street or never removed: " + last);
				TestGame.Play(game, "wait 0.5");
			}
			return last;
		}

		[Fact]
		public void PassersByAndCarsWalkTheStreetAndAreRemovedAtItsEnd ()
		{
			using (Host.Game game = TestGame.Boot()) {
				EnviromentMovingObjController person = Walkers("people").Single(), car = Walkers("car").Single();
				Vector3 carEnd = Follow(game, car, p => p.z == -10f && p.x >= -14f && p.x <= 14f);
				// The person's route is L-shaped: along z = -4 up to x = 6, then down x = 6 from z
				// = -4 toward z = -8.
				Vector3 personEnd = Follow(game, person, p => (p.z == -4f && p.x >= -10f && p.x <= 6f) || (p.x == 6f && p.z <= -4f && p.z >= -8f));
				// Checks that each mover was removed near the far end of its route, not part way:
				// the car beyond x = 10, the person below z = -6.
				Assert.True(carEnd.x > 10f && personEnd.z < -6f, "removed before the end: " + carEnd + " " + personEnd);
				Assert.Empty(Engine.Errors);
			}
		}

		[Fact]
		public void LevelUpGrowsTheBuilding ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				Transform place = Host.Game.FindActive("growPlace_0").transform;
				Assert.Equal(new[] { "house_small" }, place.Cast<Transform>().Select(t => t.name));
				// The test expects 300 experience and dismissing the level-up dialog to swap
				// house_small for house_big as the grow place's only child.
				GameController.GainExp(300);
				TestGame.Play(game, "wait 1", "tap LevelUpDialog/Ok");
				Assert.Equal(new[] { "house_big" }, place.Cast<Transform>().Select(t => t.name));
			}
		}

		[Fact]
		public void ANewPasserByComesOnlyWhenOneLeavesTheFullStreet ()
		{
			using (Host.Game game = TestGame.Boot()) {
				EnviromentMovingObjSystem traffic = Object.FindObjectOfType<EnviromentMovingObjSystem>();
				traffic.maxNumPeople = 1;
				// Equal minimum and maximum intervals make spawn attempts every 0.5 s, so only the
				// one-person limit can hold passers-by back.
				traffic.minGenInterval = traffic.maxGenInterval = 0.5f;
				var seen = new System.Collections.Generic.HashSet<EnviromentMovingObjController>();
				// 40 half-second steps cover 20 s; never more than one passer-by at a sample, yet
				// at least two distinct ones overall, means a new one came only after one left.
				for (int i = 0; i < 40; i++) {
					Assert.True(Walkers("people").Length <= 1);
					seen.UnionWith(Walkers("people"));
					TestGame.Play(game, "wait 0.5");
				}
				Assert.True(seen.Count >= 2, "passers-by in 20 s: " + seen.Count);
			}
		}

		[Fact]
		public void LockedStreetsAndCarsWaitForTheirLevel ()
		{
			using (Host.Game game = TestGame.BootPastTutorial()) {
				EnviromentMovingObjSystem traffic = Object.FindObjectOfType<EnviromentMovingObjSystem>();
				traffic.maxNumPeople = traffic.maxNumCars = 9;
				traffic.minGenInterval = traffic.maxGenInterval = 0.5f;
				// Raising unlockLv to 5 on the first path and the first car is expected to stop
				// new spawns for 3 s; the GainExp(300) below is expected to reach that level and
				// let both spawn again.
				traffic.peoplePaths[0].unlockLv = 5;
				traffic.carGenerator.car[0].GetComponent<EnviromentCarInfo>().unlockLv = 5;
				EnviromentMovingObjController[] before = Walkers("people").Concat(Walkers("car")).ToArray();
				TestGame.Play(game, "wait 3");
				Assert.Empty(Walkers("people").Concat(Walkers("car")).Except(before));
				GameController.GainExp(300);
				TestGame.Play(game, "wait 1");
				Assert.NotEmpty(Walkers("people").Except(before));
				Assert.NotEmpty(Walkers("car").Except(before));
			}
		}
	}
}
