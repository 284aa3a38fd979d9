// The host's input: each typed command becomes frames, touches, keys or a message.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;

public static class Commands
{
	/// <summary>
	/// Static readonly, so the centre is taken from the screen size once, when the class is first
	/// used, and every tap and drag starts from that point.
	/// </summary>
	static readonly Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);

	public static void Run(string line)
	{
		// Splitting with RemoveEmptyEntries means repeated spaces give no empty words, and a blank
		// or all-space line gives no words and runs nothing.
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		switch (words[0])
		{
			case "wait":
				// The invariant culture means "0.5" always reads with a dot. Host.Run rounds to
				// whole frames, so 0.5 s runs 30 frames of 1/60 s.
				Host.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "tap":
				// Each Touch call runs its own frame, so the began and ended phases arrive in two
				// frames and are never seen together.
				Touch(TouchPhase.Began, centre);
				Touch(TouchPhase.Ended, centre);
				break;
			case "swipe":
				// Any word other than "left" swipes right, by 100 pixels.
				Drag(words[1] == "left" ? -100 : 100);
				break;
			case "drag":
				Drag(int.Parse(words[1]));
				break;
			case "key":
				// The key is held for exactly one frame, because the host clears input at the end
				// of every frame. The name must match a KeyCode member exactly, since Enum.Parse
				// is case-sensitive here.
				Input.keys.Add(Enum.Parse<KeyCode>(words[1]));
				Host.Frame();
				break;
			case "send":
				GameObject target = GameObject.Find(words[1]);
				if (target == null)
				{
					Host.Print("no active object " + words[1]);
					// No frame runs when the object is not found.
					return;
				}
				Host.Send(target, words[2]);
				Host.Frame();
				break;
			case "show":
				Show();
				break;
			default:
				Host.Print("unknown command: " + line);
				break;
		}
	}

	static void Touch(TouchPhase phase, Vector2 position)
	{
		// Exactly one touch is present per frame. It is cleared when that frame ends.
		Input.touches.Add(new Touch { phase = phase, position = position });
		Host.Frame();
	}

	/// <summary>A touch that begins at the centre, moves dx pixels in steps of 10, and ends.</summary>
	static void Drag(int dx)
	{
		Touch(TouchPhase.Began, centre);
		// For dx = 35, step is 10, so the touch moves through 10, 20 and 30, then ends at 35. For
		// dx = -25 it moves through -10 and -20 and ends at -25. For dx = 0, step is 0, so the
		// step != 0 check skips the loop and the touch begins and ends at the centre.
		int step = Math.Sign(dx) * 10;
		for (int moved = step; Math.Abs(moved) <= Math.Abs(dx) && step != 0; moved += step)
		{
			Touch(TouchPhase.Moved, centre + Vector2.right * moved);
		}
		Touch(TouchPhase.Ended, centre + Vector2.right * dx);
	}

	/// <summary>The screen as text: the scene, the player's car and the road ahead of it where
	/// there is one, then each active text and image.</summary>
	static void Show()
	{
		Host.Print("[" + Host.sceneName + "]");
		Player player = UnityEngine.Object.FindObjectOfType<Player>();
		// No player exists in the Init and Garage scenes, so they print no car or road lines.
		if (player != null)
		{
			Car car = player.GetComponent<Car>();
			Host.Print("  car " + car.ID + " at " + player.transform.position + ", speed " + player.speed.ToString("0.0") + ", " + GameController.gameState
				+ ", " + WeatherSystem.GetInstance().currentWeather + (car.carEffects.frontLights.activeSelf ? ", lights on" : ""));
			string road = "";
			foreach (GameObject go in Host.objects.ToArray())
			{
				float ahead = go.transform.position.z - player.transform.position.z;
				// The road keeps only instantiated clones other than the player's car, from 5
				// units behind it to 80 ahead, and within 20 units of the road's centre line.
				if (go.activeInHierarchy && go.name.EndsWith("(Clone)") && go != player.gameObject && ahead > -5 && ahead < 80 && Math.Abs(go.transform.position.x) < 20)
				{
					Car other = go.GetComponent<Car>();
					NonPlayer traffic = go.GetComponent<NonPlayer>();
					// The "+0;-0;0" format rounds and signs the distance, so 12.4 prints "+12",
					// -3.6 prints "-4" and zero prints "0".
					road += " " + go.name.Replace("(Clone)", "") + " x " + go.transform.position.x.ToString("0.0") + " " + ahead.ToString("+0;-0;0")
						+ (other != null && other.speed == 0 ? " stopped" : "") + (traffic != null && traffic.shouldPlaySirenSound ? " siren" : "") + ";";
				}
			}
			Host.Print("  road:" + road);
		}
		foreach (GameObject go in Host.objects.ToArray())
		{
			if (!go.activeInHierarchy)
			{
				continue;
			}
			Text text = go.GetComponent<Text>();
			// Empty texts are skipped. Newlines become spaces so that each element stays on one
			// output line.
			if (text != null && text.enabled && text.text != "")
			{
				Host.Print("  " + go.name + ": " + text.text.Replace("\n", " "));
			}
			Image image = go.GetComponent<Image>();
			if (image != null && image.enabled)
			{
				Host.Print("  " + go.name + " [image, fill " + image.fillAmount.ToString("0.0") + "]");
			}
		}
	}
}
