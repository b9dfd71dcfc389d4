/*
 * The example start: does the host's part. Builds the demo scene, reads one command a line from
 * standard input, runs frames through the engine stand-in and prints what the scene reports.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;

public static class Program
{
	const string usage = "commands: down|drag|up X Y, right|left down|up, frames N, ad, finished|skipped|failed, probe on|off";

	static DemoScene scene;
	static string status, goaled, outcome, dot;

	public static void Main()
	{
		scene = new DemoScene();
		scene.paid.AddListener(points => Console.WriteLine($"paid {points}, adsunity {PlayerPrefs.GetString("adsunity", "")}"));
		report();
		Console.WriteLine(usage);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				run(w);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine(usage);
			}
		}
	}

	static void run(string[] w)
	{
		BaseEventData data = new BaseEventData();
		ButtonDriveController drive = scene.drive;
		switch (w.Length > 1 && !float.TryParse(w[1], out _) ? w[0] + " " + w[1] : w.FirstOrDefault())
		{
			case "down": case "drag": case "up":
				scene.mouse(w[0] != "up", float.Parse(w[1]), float.Parse(w[2]));
				report();
				if (w[0] == "up")
					printLines();
				return;
			case "right down": drive.OnRightDown(data); break;
			case "right up": drive.OnRightUp(data); break;
			case "left down": drive.OnLeftDown(data); break;
			case "left up": drive.OnLeftUp(data); break;
			case "frames":
				for (int i = int.Parse(w[1]); i > 1; i--)
				{
					EngineLoop.step();
					report();
				}
				break;
			case "ad":
				scene.ads.ShowAd(scene.paid);
				Console.WriteLine($"ad showing {Advertisement.isShowing}, timeScale {Time.timeScale}");
				return;
			case "finished": case "skipped": case "failed":
				Advertisement.finish(Enum.Parse<ShowResult>(w[0], true));
				EngineLoop.step();
				Console.WriteLine($"adsunity {PlayerPrefs.GetString("adsunity", "")}, timeScale {Time.timeScale}");
				return;
			case "probe on": case "probe off":
				scene.probe.SetActive(w[1] == "on");
				return;
			default:
				Console.WriteLine(usage);
				return;
		}
		EngineLoop.step();
		report();
		Console.WriteLine($"force {scene.car.force}, car at {scene.car.transform.position}");
	}

	/// <summary>Prints what changed: the hunter's status, the goal's bool, the outcome, dot2d.</summary>
	static void report()
	{
		change(ref status, scene.hunter.collisionStatus.ToString(), "hunter");
		change(ref goaled, scene.goal.GetBool("goaled").ToString(), "goal animation");
		change(ref outcome, scene.outcome, "level");
		change(ref dot, scene.dot.transform.position.ToString(), "dot2d at");
	}

	static void change(ref string last, string now, string what)
	{
		if (last != now && now != "")
			Console.WriteLine($"{what} {now}");
		last = now;
	}

	static void printLines()
	{
		UILine[] lines = scene.lines();
		Console.WriteLine($"lines {scene.drawer.lineCount}");
		foreach (UILine l in lines)
		{
			Rigidbody2D body = l.GetComponent<Rigidbody2D>();
			Console.WriteLine($"line {string.Join(" ", l.points)} mass {body.mass:0.##} frozen {body.constraints != RigidbodyConstraints2D.None}");
		}
	}
}
