/*
 * Builds the demo scene as a scene file would: a Canvas holding the line drawer with its hidden
 * UILine template, obstacles, the car (a hunter character with its engine), a goal, a spike, the
 * level controller, the drive buttons, the sweep probe (inactive until switched on) and "dot2d";
 * beside it the AdManager. Screen points are world points.
 */
using System.Linq;
using GlobalFunction;
using UnityEngine;

public class DemoScene
{
	public LinePhysics2D drawer;
	public UILine template;
	public HunterController hunter;
	public CarEngine car;
	public Animator goal;
	public GameStateController level;
	public ButtonDriveController drive;
	public AdManager ads;
	public GameObject probe, dot;
	public string outcome = "";
	public IntEvent paid = new IntEvent();

	public DemoScene()
	{
		EngineLoop.reset();
		GameObject canvas = make("Canvas", null, 0, 0);
		canvas.AddComponent<Canvas>();

		drawer = make("Drawer", canvas, 0, 0).AddComponent<LinePhysics2D>();
		drawer.avoidStartTags = new[] { "NoDraw" };
		drawer.ignoreTags = new[] { "Ghost" };
		GameObject line = make("Line", drawer.gameObject, 0, 0);
		line.AddComponent<Rigidbody2D>();
		template = line.AddComponent<UILine>();
		template.widthMultiplier = 10;
		template.numPositions = 2;
		template.SetPosition(1, new Vector2(100, 0));

		box("Wall", "Untagged", canvas, 300, 0, 20, 200);
		box("NoDraw", "NoDraw", canvas, -300, 200, 100, 100);
		box("Ghost", "Ghost", canvas, 0, 300, 100, 100);
		box("Spike", "Spike", canvas, -300, -200, 20, 40);

		GameObject carObject = box("Car", "Hunter", canvas, 0, -200, 40, 20);
		carObject.AddComponent<Rigidbody2D>();
		car = carObject.AddComponent<CarEngine>();
		hunter = carObject.AddComponent<HunterController>();
		hunter.goalTags = new[] { "Goal" };
		hunter.breakTags = new[] { "Spike" };

		GameObject goalObject = box("Goal", "Goal", canvas, 300, -200, 20, 40);
		goal = goalObject.AddComponent<Animator>();
		GoalController goalController = goalObject.AddComponent<GoalController>();
		goalController.animCondition = "goaled";
		goalController.hunterTags = new[] { "Hunter" };

		level = make("Level", canvas, 0, 0).AddComponent<GameStateController>();
		level.onWin.AddListener(() => outcome = "won");
		level.onLose.AddListener(() => outcome = "lost");

		drive = make("Drive", canvas, 0, 0).AddComponent<ButtonDriveController>();
		drive.force = 1000;
		make("Right", drive.gameObject, 0, 0).SetActive(false);
		make("Left", drive.gameObject, 0, 0).SetActive(false);

		probe = make("Probe", canvas, -200, -100);
		probe.AddComponent<CircleCollider2D>().radius = 5;
		probe.AddComponent<ColliderCastTest>();
		probe.SetActive(false);
		dot = make("dot2d", canvas, -200, -100);

		ads = make("AdManager", null, 0, 0).AddComponent<AdManager>();
		EngineLoop.step();
	}

	public static GameObject make(string name, GameObject parent, float x, float y)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent?.transform);
		g.transform.localPosition = new Vector2(x, y);
		return g;
	}

	public static GameObject box(string name, string tag, GameObject parent, float x, float y, float width, float height)
	{
		GameObject g = make(name, parent, x, y);
		g.tag = tag;
		g.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		return g;
	}

	/// <summary>One frame with the mouse at a screen point, held or not.</summary>
	public void mouse(bool held, float x, float y)
	{
		Input.mousePosition = new Vector2(x, y);
		Input.mouseHeld = held;
		EngineLoop.step();
	}

	/// <summary>The kept lines, that is every child of the drawer but the template.</summary>
	public UILine[] lines()
	{
		return Enumerable.Range(1, drawer.transform.childCount - 1).Select(i => drawer.transform.GetChild(i).GetComponent<UILine>()).ToArray();
	}
}
