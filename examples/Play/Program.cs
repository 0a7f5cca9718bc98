using System;
using System.Linq;
using MTD;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host: what Unity's player does for MainScene. Reads one command a line on standard input:
//   tap <object> <method> [args]   calls the handler on the named active object's script
//   click <object>                 a finger on the map where the named active object is
//   wait <seconds>                 runs frames for that much game time
//   show                           prints the active panels and their texts
//   quit
// An object is named as GameObject.Find takes it, or name#n for the n-th active one of that name.
const float FrameLength = 1f / 30f;
SceneManager.Register("MainScene", () => SceneContent.Create<ProjectRoot>("ProjectRoot"));
SceneManager.LoadScene("MainScene");
PlayerLoop.RunFrame(FrameLength);
Console.WriteLine("MainScene loaded; data folder " + Application.persistentDataPath);

string line;
while ((line = Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0)
	{
		continue;
	}
	if (words[0] == "quit")
	{
		break;
	}
	else if (words[0] == "wait" && words.Length == 2)
	{
		PlayerLoop.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), FrameLength);
	}
	else if (words[0] == "click" && words.Length == 2)
	{
		// A finger on the map where the named object is, e.g. an enemy to cast the selected skill at.
		GameObject target = SceneContent.Find(words[1]);
		Console.WriteLine(target == null ? "No active object " + words[1] : "Clicked " + words[1]);
		if (target != null)
		{
			Input.Click(target.transform.position);
			PlayerLoop.RunFrame(FrameLength);
		}
	}
	else if (words[0] == "show")
	{
		Show();
	}
	else if (words[0] == "tap" && words.Length >= 3)
	{
		Console.WriteLine(SceneContent.Tap(words[1], words[2], words.Skip(3).ToArray<object>()) ?? "Tapped " + words[1] + "." + words[2]);
		PlayerLoop.RunFrame(FrameLength);
	}
	else
	{
		Console.WriteLine("Commands: tap <object> <method> [args], click <object>, wait <seconds>, show, quit");
	}
}
Application.Quit();

static void Show()
{
	foreach (GameObject g in SceneContent.Objects.Where(g => g.activeInHierarchy))
	{
		MonoBehaviour panel = g.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name.EndsWith("PanelView"));
		if (panel != null)
		{
			Console.WriteLine("[" + panel.GetType().Name + "]");
		}
		Text text = g.GetComponent<Text>();
		if (text != null && text.enabled && text.text.Length > 0)
		{
			Console.WriteLine("  " + SceneContent.Path(g.transform) + ": " + text.text);
		}
	}
}
