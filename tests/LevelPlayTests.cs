// Level play as play/ builds it: obstacles tapped on the grid, workers sent from the Van along paths
// around blocked and water fields, costs paid and refunded, plants, pumps, piers and power-up stands,
// all by typed commands.
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Drives level play through typed commands and reads back what the game's objects report: resource
/// stocks, chained and sent flags, goal texts, sprites and paths. Each test opens a level with
/// Playing, taps or hovers named objects, lets time pass with "wait" (seconds) or "frames", and
/// then looks up components by object name through Get. Some loops step one frame at a time so a
/// rule can be checked while work is still going on, such as a worker never standing on a blocking
/// field. The pinch test changes Screen.dpi and restores it in finally, rerunning the mobile check
/// so later tests see the original screen.
/// </summary>
public class LevelPlayTests
{
	/// <summary>
	/// Get looks only among active objects; if the name matches none, GetComponent is called on
	/// null and throws.
	/// </summary>
	static T Get<T>(string name) where T : Component { return Player.FindActive(name).GetComponent<T>(); }
	static int Stock(ResourceType type) { return ResourceManager.Instance.GetResource(type); }

	[Fact]
	public void TappedObstacleIsChainedReachedAroundTheFirstPaidWorkedAndCleared()
	{
		using (TestGame game = Playing("a01"))
		{
			game.Do("hover wood2");
			Assert.Equal("Log pile", Text("costTooltip(Clone)/title"));
			game.Do("hover", "click wood2", "frames 1");
			// The tap pays at once: a01 starts with two tools, so one is left.
			Assert.Equal(1, Stock(ResourceType.Tool));
			Assert.True(Get<Obstacle>("wood2").Chained);
			Worker worker = Get<Worker>("worker1");
			Field target = Get<Obstacle>("wood2").ParentField;
			// Steps frame by frame, up to 300 frames, while wood2 is still chained, checking that
			// the worker never stands on a blocking field other than its target.
			for (int i = 0; i < 300 && Get<Obstacle>("wood2").Chained; i++)
			{
				game.Do("frames 1");
				Assert.False(worker.ParentField != target && worker.ParentField.isBlocking());
			}
			Assert.Equal(target, worker.ParentField);
			Assert.NotNull(Object.FindObjectOfType<ProgressBar>());
			// After 2.1 seconds the work has paid out: the wood stock reads 4, the score reads 100
			// and the first goal's count is 1.
			game.Do("wait 2.1");
			Assert.False(Get<Obstacle>("wood2").isDead());
			Assert.Equal(4, Stock(ResourceType.Wood));
			Assert.Equal("100", Text("score(Clone)/scoreText"));
			Assert.Equal("Clear 1 of 3 log piles", Text("goalMenu(Clone)/goal(Clone)/goalText"));
		}
	}

	[Fact]
	public void UnaffordableTapIsRefusedRightClickRefundsTheLastChainedAndTheVanBringsMore()
	{
		using (TestGame game = Playing("a01"))
		{
			// The two tools pay for wood2 and wood3. The tap on wood1 finds none, so it is refused
			// and the subtitle shows the missing cost of 1.
			game.Do("click wood2", "click wood3", "click wood1");
			Assert.Equal("Not enough resources", Text("ingameSubtitles(Clone)/ingameSubtitlesText"));
			Assert.Equal("1", Text("ingameSubtitles(Clone)/resource(Clone)[3]/amount"));
			Assert.False(Get<Obstacle>("wood1").Chained);
			Assert.Equal(0, Stock(ResourceType.Tool));

			// The right-click undoes only the last chained obstacle, wood3, and returns its tool.
			// wood2 keeps its chain or its sent worker.
			game.Do("rightclick");
			Assert.False(Get<Obstacle>("wood3").Chained);
			Assert.True(Get<Obstacle>("wood2").Chained || Get<Obstacle>("wood2").areAnyCreaturesSent());
			Assert.Equal(1, Stock(ResourceType.Tool));

			// Within 15 seconds the Van's supplies raise the tool stock from 1 to 2.
			game.Do("wait 15");
			Assert.Equal(2, Stock(ResourceType.Tool));
		}
	}

	[Fact]
	public void PlantOffersItsLevelsAndGrowsTheOneChosen()
	{
		using (TestGame game = Playing("a05"))
		{
			// The choice buttons are labelled by plant level: choice2 reads "2" and grows the
			// roseplant2 type.
			game.Do("click roseplant1");
			Assert.Equal("2", Text("choiceMenu(Clone)/choice2/label"));
			game.Do("click choice2", "wait 12");
			Plant rose = Get<Plant>("roseplant1");
			Assert.Equal("roseplant2", rose.PlantType);
			Assert.Equal("Grow 1 of 2 roses", Text("goalMenu(Clone)/goal(Clone)/goalText"));
		}
	}

	[Fact]
	public void ObjectAcrossTheWaterBlinksItsPathRedUntilTheBuiltPierLetsWorkersCrossAndSpawnsItsBoat()
	{
		using (TestGame game = Playing("b02"))
		{
			// wood3 lies across the water, so the tap is refused and at least one path dot turns
			// red.
			game.Do("click wood3");
			Assert.Equal("Workers cannot reach this", Text("ingameSubtitles(Clone)/ingameSubtitlesText"));
			Assert.Contains(Object.FindObjectsOfType<PathDot>(), d => d.renderer.material.color == Color.red);
			Assert.False(Get<Boat>("boat1").isSpawned());

			// Building pier1 spawns boat1 and completes the second goal, at index 1, after which
			// wood3 can be worked.
			game.Do("click pier1", "wait 10");
			Assert.True(Get<Boat>("boat1").isSpawned());
			Assert.True(IngameMenu.Instance.Goals[1].Completed);
			game.Do("click wood3", "wait 10");
			Assert.False(Get<Obstacle>("wood3").isDead());
		}
	}

	[Fact]
	public void BuiltPumpSendsItsWaterGuyWhoBringsWaterHome()
	{
		using (TestGame game = Playing("b08"))
		{
			int water = ResourceManager.Instance.GetSpecialResource(SpecialResourceType.Water);
			// Once built, the pump is reserved by its water guy, and within 15 more seconds the
			// water stock rises above its starting value.
			game.Do("click pump1", "wait 10");
			Assert.False(Get<Pump>("pump1").isDead());
			Assert.True(Get<Pump>("pump1").Reserved);
			game.Do("wait 15");
			Assert.True(ResourceManager.Instance.GetSpecialResource(SpecialResourceType.Water) > water);
		}
	}

	[Fact]
	public void PowerUpStandBoostsItsBuiltStandAndLetsTheWorkerGoWhenTurnedOff()
	{
		using (TestGame game = Playing("a06"))
		{
			// The first tap on powerup1 is refused. It boosts only after woodstand1 is built to
			// level 1, and the next tap turns it off, raising the leader count from 1 to 2.
			game.Do("click powerup1");
			Assert.Equal("The stand is still working", Text("ingameSubtitles(Clone)/ingameSubtitlesText"));
			game.Do("click woodstand1", "wait 15");
			Assert.Equal(1, Get<Stand>("woodstand1").GetLevel());
			game.Do("click powerup1", "wait 15");
			Assert.False(Get<Worker>("worker1").IsVisible && Get<Worker>("worker2").IsVisible);
			Assert.Single(ResourceManager.Instance.GetWorkers(HumanResourceType.YndikatLeader));
			Assert.Equal(1, Get<FrameAssist>("powerup1").Frame);
			game.Do("click powerup1");
			Assert.Equal(2, ResourceManager.Instance.GetWorkers(HumanResourceType.YndikatLeader).Count);
			Assert.Equal("Boost a stand with its power-up stand", Text("goalMenu(Clone)/goal(Clone)[4]/goalText"));
		}
	}

	[Fact]
	public void ChainSendsFreeWorkersInTapOrderAndTheNextWaitsForOne()
	{
		using (TestGame game = Playing("a03"))
		{
			// Two free workers go to bush1 and bush2; bush3 stays chained with no worker until one
			// is free.
			game.Do("click bush1", "click bush2", "click bush3");
			Assert.True(Get<Obstacle>("bush1").areAnyCreaturesSent() && Get<Obstacle>("bush2").areAnyCreaturesSent());
			Assert.True(Get<Obstacle>("bush3").Chained);
			Assert.False(Get<Obstacle>("bush3").areAnyCreaturesSent());
			for (int i = 0; i < 900 && Get<Obstacle>("bush1").isDead(); i++) game.Do("frames 1");
			game.Do("frames 2");
			Assert.True(Get<Obstacle>("bush3").areAnyCreaturesSent());
		}
	}

	/// <summary>Spreading two fingers zooms in about the point between them, also on a second pinch
	/// once the view is zoomed and panned (on a phone: tablets do not pinch).</summary>
	[Fact]
	public void PinchKeepsThePointBetweenTheFingersUnderThem()
	{
		float dpi = Screen.dpi;
		try
		{
			using (TestGame game = Playing("a03"))
			{
				// A dpi of 440 makes the mobile check treat the screen as a phone, so pinch input
				// applies.
				Screen.dpi = 440;
				MobileUtils.CheckMobileDevice();
				Camera cam = Camera.main;
				foreach (Vector2 at in new[] { new Vector2(740, 400), new Vector2(540, 450) })
				{
					Vector2 anchor = cam.ScreenToWorldPoint(at);
					float size = cam.orthographicSize;
					// half takes the values 50, 55 and 60, so the two fingers begin 100 px apart
					// (Began) and spread to 110 and then 120 px apart (Moved).
					for (int half = 50; half <= 60; half += 5)
					{
						TouchPhase phase = half == 50 ? TouchPhase.Began : TouchPhase.Moved;
						Input.QueueTouches(new Touch { position = at - new Vector2(half, 0), phase = phase }, new Touch { fingerId = 1, position = at + new Vector2(half, 0), phase = phase });
					}
					game.Do("frames 4");
					// Zooming in must shrink the orthographic size by more than 10, and the world
					// point under the midpoint must move less than 0.5 units.
					Assert.True(cam.orthographicSize < size - 10);
					Assert.True(((Vector2)cam.ScreenToWorldPoint(at) - anchor).magnitude < 0.5f);
				}
			}
		}
		finally { Screen.dpi = dpi; MobileUtils.CheckMobileDevice(); }
	}

	/// <summary>A frame set after a missing one gives the collider that frame's points.</summary>
	[Fact]
	public void FrameAfterAMissingOneSetsItsColliderPoints()
	{
		using (new TestGame())
		{
			GameObject go = new GameObject("pile");
			go.AddComponent<SpriteRenderer>();
			PolygonCollider2D polygon = go.AddComponent<PolygonCollider2D>();
			FrameAssist frames = go.AddComponent<FrameAssist>();
			// Frame 0 has no sprite and an empty polygon, so setting frame 1 is the only way the
			// three vertices can reach the collider.
			frames.Frames = new[] { null, Sprite.Create(null, new Rect(0, 0, 4, 4), Vector2.zero) };
			Vector2[] verts = { Vector2.zero, Vector2.right, Vector2.up };
			frames.Points = new[] { new FrameAssist.ColliderPolygons(new Vector2[0]), new FrameAssist.ColliderPolygons(verts) };
			frames.Frame = 1;
			Assert.Equal(verts, polygon.points);
		}
	}

	[Fact]
	public void PathsGoAroundBlockedFieldsAndOverWaterOnlyByABuiltPier()
	{
		using (TestGame game = Playing("b02"))
		{
			Worker worker = Get<Worker>("worker1");
			Field home = Field.FindHome(), across = Get<Obstacle>("wood3").ParentField, pier = Get<Pier>("pier1").ParentField;
			// Before the pier is built, no path leads across the water and the field reports
			// itself unreachable.
			Assert.Null(PathfindingManager.Instance.FindPath(home, across, worker));
			Assert.False(across.IsReachable);

			game.Do("click pier1", "wait 10");
			PathfindingManager.Path path = PathfindingManager.Instance.FindPath(home, across, worker);
			Assert.Contains(pier, path);
			Assert.DoesNotContain(Get<Obstacle>("wood1").ParentField, path);
			// Skip(1) leaves out the start field; every later field must be neither blocking nor
			// water, except the pier itself.
			Assert.All(path.Skip(1), f => Assert.False(f.isBlocking() || (f.IsWater && f != pier)));
			Assert.True(across.IsReachable);
		}
	}
}
