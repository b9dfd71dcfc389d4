/*
 * One test a job through the demo scene as the example joins it, then the rules the jobs rest on.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LineTests
{
	DemoScene scene = new DemoScene();

	/// <summary>
	/// Presses the mouse at each x,y pair in turn and then releases it at the last pair. For
	/// example, drag(0, 0, 20, 0, 40, 0) presses at (0,0), (20,0) and (40,0) and releases at
	/// (40,0), so the list needs an even length of at least two.
	/// </summary>
	void drag(params float[] xy)
	{
		for (int i = 0; i < xy.Length; i += 2)
			scene.mouse(true, xy[i], xy[i + 1]);
		scene.mouse(false, xy[xy.Length - 2], xy[xy.Length - 1]);
	}

	[Fact]
	public void keptLineIsFrozenWhileDrawnThenWeighedAndCounted()
	{
		int created = 0;
		scene.drawer.onNewLineCreated.AddListener(() => created++);
		scene.mouse(true, 0, 0);
		scene.mouse(true, 30, 0);
		// The press at 32 is only 2 units past the kept point at 30, and the points asserted after
		// release show it is not kept.
		scene.mouse(true, 32, 0);
		scene.mouse(true, 60, 0);
		UILine line = scene.lines().Single();
		// While the press is held, time must stand at 0 and the new line's body must be fully
		// frozen; both are expected to return to normal only after release.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(RigidbodyConstraints2D.FreezeAll, line.GetComponent<Rigidbody2D>().constraints);
		scene.mouse(false, 60, 0);
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(30, 0), new Vector2(60, 0) }, line.points);
		// After release, the 60-unit line is expected to weigh 0.6, to be unfrozen and to have a
		// polygon collider.
		Assert.Equal(0.6f, line.GetComponent<Rigidbody2D>().mass, 3);
		Assert.Equal(RigidbodyConstraints2D.None, line.GetComponent<Rigidbody2D>().constraints);
		Assert.NotNull(line.GetComponent<PolygonCollider2D>());
		// Three points make two segments, so 8 vertices means four for each segment.
		Assert.Equal(8, line.mesh.currentVertCount);
		Assert.Equal(2, scene.template.numPositions);
		// Each drawn line is counted once, fires exactly one creation event and restores the time
		// scale to 1.
		Assert.Equal((1, 1, 1f), (scene.drawer.lineCount, created, Time.timeScale));
	}

	[Fact]
	public void shortLineIsDestroyedAndAvoidedStartDrawsNothing()
	{
		// A 40-unit drag is expected to be destroyed as too short, and a drag that starts at
		// (-300,200) is expected to draw nothing at all.
		drag(0, 0, 20, 0, 40, 0);
		drag(-300, 200, -200, 200, -100, 200);
		Assert.Empty(scene.lines());
		Assert.Equal(0, scene.drawer.lineCount);
	}

	[Fact]
	public void lineStopsShortOfSurfaceAndSlidesAlongIt()
	{
		// The drag runs right into an obstacle and then climbs past it. From the third point on,
		// every point must keep x at 284.8, short of the surface, while y still rises to at least
		// 10.
		drag(200, 0, 400, 0, 400, 20, 400, 40);
		UILine line = scene.lines().Single();
		Assert.Equal(284.8f, line.points[2].x, 2);
		Assert.All(line.points.Skip(2), p => Assert.Equal(284.8f, p.x, 2));
		Assert.True(line.points.Last().y >= 10);
	}

	[Fact]
	public void dragFromInsideObstacleStartsBesideItAndIgnoredTagsNeverBlock()
	{
		// This press starts at (300,50), inside an obstacle, and the first point is expected
		// beside it at x 287.5.
		drag(300, 50, 250, 50, 200, 50);
		Assert.Equal(287.5f, scene.lines()[0].points[0].x, 1);
		// This line passes through an object whose tag is ignored, so its last point must be the
		// release point exactly.
		drag(-100, 300, -50, 300, 100, 300);
		Assert.Equal(new Vector2(100, 300), scene.lines()[1].points.Last());
	}
}

public class CharacterTests
{
	DemoScene scene = new DemoScene();

	void frames(int n)
	{
		for (int i = 0; i < n; i++)
			EngineLoop.step();
	}

	[Fact]
	public void hunterReachingGoalIsSatisfiedAnimatesGoalAndWins()
	{
		// Holding the right button for 40 frames drives the hunter into the goal. The hunter is
		// then expected to be satisfied, the goal animator flag set and the game won; 20 frames
		// later both are expected to be cleared again.
		scene.drive.OnRightDown(new BaseEventData());
		frames(40);
		Assert.Equal(CharacterInterface.CharacterStatus.Satisfy, scene.hunter.collisionStatus);
		Assert.True(scene.goal.GetBool("goaled"));
		Assert.Equal("won", scene.outcome);
		frames(20);
		Assert.Equal(CharacterInterface.CharacterStatus.Normal, scene.hunter.collisionStatus);
		Assert.False(scene.goal.GetBool("goaled"));
	}

	[Fact]
	public void brokenHunterStaysFailedAndLoses()
	{
		// A second Goal-tagged box is placed on the left. Even after the hunter passes it (x below
		// -380), the status is expected to stay Failed and the outcome to be lost.
		DemoScene.box("Goal2", "Goal", scene.level.transform.parent.gameObject, -360, -200, 20, 40);
		scene.drive.OnLeftDown(new BaseEventData());
		frames(60);
		Assert.True(scene.hunter.transform.position.x < -380);
		Assert.Equal(CharacterInterface.CharacterStatus.Failed, scene.hunter.collisionStatus);
		Assert.Equal("lost", scene.outcome);
	}

	[Fact]
	public void triggerContainmentCountsBroaden()
	{
		// The hunter is expected to count as inside this trigger zone only after broaden is raised
		// to 1, so the status changes from Normal to Satisfy one frame later.
		GameObject zone = DemoScene.box("Zone", "Goal", scene.level.transform.parent.gameObject, 0, -200, 40, 20);
		zone.GetComponent<BoxCollider2D>().isTrigger = true;
		frames(2);
		Assert.Equal(CharacterInterface.CharacterStatus.Normal, scene.hunter.collisionStatus);
		scene.hunter.broaden = 1;
		frames(1);
		Assert.Equal(CharacterInterface.CharacterStatus.Satisfy, scene.hunter.collisionStatus);
	}

	[Fact]
	public void goalClearsWhenSatisfiedHunterLeavesItsTrigger()
	{
		GameObject canvas = scene.level.transform.parent.gameObject;
		GameObject gate = DemoScene.box("Gate", "Goal", canvas, 100, 0, 20, 40);
		gate.GetComponent<BoxCollider2D>().isTrigger = true;
		Animator gateAnim = gate.AddComponent<Animator>();
		GoalController gateGoal = gate.AddComponent<GoalController>();
		(gateGoal.animCondition, gateGoal.hunterTags) = ("goaled", new[] { "Hunter" });
		GameObject runnerObject = DemoScene.box("Runner", "Hunter", canvas, 60, 0, 20, 20);
		runnerObject.AddComponent<Rigidbody2D>().velocity = new Vector2(500, 0);
		HunterController runner = runnerObject.AddComponent<HunterController>();
		(runner.triggerInside, runner.goalTags) = (false, new[] { "Goal" });
		frames(4);
		Assert.True(gateAnim.GetBool("goaled"));
		frames(8);
		Assert.Equal(CharacterInterface.CharacterStatus.Normal, runner.collisionStatus);
		Assert.False(gateAnim.GetBool("goaled"));
	}

	[Fact]
	public void idleHasHysteresisAndHoldsWinBack()
	{
		Rigidbody2D body = scene.hunter.GetComponent<Rigidbody2D>();
		// The speeds 1, 5, 1 and 0.2 must give idle results of true, false, false, true. A speed
		// of 1 counts as idle before the hunter has moved fast but not after; only 0.2 brings it
		// back to idle.
		bool[] idle = new[] { 1f, 5f, 1f, 0.2f }.Select(v => { body.velocity = new Vector2(v, 0); return scene.hunter.isIdle(); }).ToArray();
		Assert.Equal(new[] { true, false, false, true }, idle);
		// With idleCondition set, the hunter is satisfied while still moving at 800, but the win
		// is expected to wait until one frame after it stops.
		scene.hunter.idleCondition = true;
		body.velocity = new Vector2(800, 0);
		frames(20);
		Assert.Equal(CharacterInterface.CharacterStatus.Satisfy, scene.hunter.collisionStatus);
		Assert.Equal("", scene.outcome);
		body.velocity = new Vector2();
		frames(1);
		Assert.Equal("won", scene.outcome);
	}
}

public class DriveTests
{
	DemoScene scene = new DemoScene();
	BaseEventData data = new BaseEventData();

	[Fact]
	public void buttonsDriveCarRightThenLeft()
	{
		scene.drive.OnRightDown(data);
		for (int i = 0; i < 5; i++)
			EngineLoop.step();
		float x = scene.car.transform.position.x;
		Assert.True(x > 0);
		scene.drive.OnRightUp(data);
		scene.drive.OnLeftDown(data);
		for (int i = 0; i < 20; i++)
			EngineLoop.step();
		// While the left button is held, force must be -1000 and the car must move back left of x.
		// After release, a single step is expected to zero the force.
		Assert.Equal(-1000, scene.car.force);
		Assert.True(scene.car.transform.position.x < x);
		scene.drive.OnLeftUp(data);
		EngineLoop.step();
		Assert.Equal(0, scene.car.force);
	}

	[Fact]
	public void sidePressedLastWinsWhileBothHeld()
	{
		// With both buttons held, the side pressed last sets the force; pressing right again flips
		// it from -1000 to 1000.
		scene.drive.OnRightDown(data);
		scene.drive.OnLeftDown(data);
		EngineLoop.step();
		Assert.Equal(-1000, scene.car.force);
		scene.drive.OnRightDown(data);
		EngineLoop.step();
		Assert.Equal(1000, scene.car.force);
	}

	[Fact]
	public void engineShowsButtonsWhenItStarts()
	{
		// Both button children are expected to be active as soon as the scene is built.
		Assert.True(scene.drive.transform.GetChild(0).gameObject.activeSelf);
		Assert.True(scene.drive.transform.GetChild(1).gameObject.activeSelf);
	}
}

public class AdTests
{
	/// <summary>
	/// Matches the day part of the stored "day:count" value.
	/// </summary>
	static string today = DateTime.Now.ToString("yyyyMMdd");
	DemoScene scene;
	int paid = -1;

	DemoScene start(string stored)
	{
		// Points the prefs at a temp file and deletes it, so each test begins with an empty store.
		// Any stored value is written before the scene is built.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "adtests-prefs.txt");
		File.Delete(PlayerPrefs.path);
		if (stored != null)
			PlayerPrefs.SetString("adsunity", stored);
		scene = new DemoScene();
		// paid records the last reward, and -1 means none was paid.
		scene.paid.AddListener(p => paid = p);
		return scene;
	}

	void show(ShowResult result)
	{
		paid = -1;
		// A scale of 0.5 shows that showing an ad pauses time to 0 and that finishing it restores
		// this exact value, not 1.
		Time.timeScale = 0.5f;
		scene.ads.ShowAd(scene.paid);
		Assert.True(Advertisement.isShowing);
		EngineLoop.step();
		Assert.Equal(0, Time.timeScale);
		Advertisement.finish(result);
		EngineLoop.step();
		Assert.Equal(0.5f, Time.timeScale);
	}

	[Fact]
	public void finishedViewPaysAndPausesTime()
	{
		start(null);
		// An empty store is expected to be initialised to today's date with a count of 0, and a
		// finished view to pay 100 and raise the count to 1.
		Assert.Equal(today + ":0", PlayerPrefs.GetString("adsunity", ""));
		show(ShowResult.Finished);
		Assert.Equal(100, paid);
		Assert.Equal(today + ":1", PlayerPrefs.GetString("adsunity", ""));
	}

	[Fact]
	public void counterOfAnotherDayStartsAgain()
	{
		// A count from another day is expected to be reset to today with a count of 0 before any
		// view.
		start("19991231:7");
		Assert.Equal(today + ":0", PlayerPrefs.GetString("adsunity", ""));
		show(ShowResult.Skipped);
		Assert.Equal(50, paid);
	}

	[Fact]
	public void fifthViewOfTheDayPaysLess()
	{
		// With 4 views already counted, a finished view is expected to pay 50 and a skipped one
		// 10, leaving the count at 6.
		start(today + ":4");
		show(ShowResult.Finished);
		Assert.Equal(50, paid);
		show(ShowResult.Skipped);
		Assert.Equal(10, paid);
		Assert.Equal(today + ":6", PlayerPrefs.GetString("adsunity", ""));
	}

	[Fact]
	public void failedViewPaysAndCountsNothing()
	{
		// A failed view is expected to leave paid at -1 and the count unchanged at 2.
		start(today + ":2");
		show(ShowResult.Failed);
		Assert.Equal(-1, paid);
		Assert.Equal(today + ":2", PlayerPrefs.GetString("adsunity", ""));
	}

	[Fact]
	public void managerReadBeforeItsAwakeStaysAndASecondDestroysItself()
	{
		start(null);
		EngineLoop.reset();
		scene.ads = DemoScene.make("AdManager", null, 0, 0).AddComponent<AdManager>();
		// Reading Instance before any step has run is expected to return this component. A second
		// manager added later is expected to destroy itself within one step.
		Assert.Same(scene.ads, AdManager.Instance);
		EngineLoop.step();
		Assert.True(scene.ads != null);
		AdManager second = DemoScene.make("Second", null, 0, 0).AddComponent<AdManager>();
		EngineLoop.step();
		Assert.True(second == null);
		Assert.Same(scene.ads, AdManager.Instance);
	}
}

public class ProbeTests
{
	[Fact]
	public void heldMouseMovesDotToObstacleSurface()
	{
		DemoScene scene = new DemoScene();
		// The probe is enabled and the drawer disabled, so mouse presses move only the dot. At
		// (400,-100) the dot is expected to stop at the obstacle surface, x 285.
		scene.probe.SetActive(true);
		scene.drawer.gameObject.SetActive(false);
		scene.mouse(true, 100, -100);
		Assert.Equal(new Vector2(-200, -100), (Vector2)scene.dot.transform.position);
		scene.mouse(true, 400, -100);
		Assert.Equal(285, scene.dot.transform.position.x, 2);
	}
}
