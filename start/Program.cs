using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Midi;

/// <summary>
/// Builds the scene the scripts expect, as Unity would load it, and runs it in real time at about
/// 60 frames a second. Each typed line is handed over at the start of a frame; the end of
/// standard input quits the application.
/// </summary>
public static class Program {
	public static int Main(string[] args){
		if(args.Length == 0 || (args[0] != "record" && args[0] != "play")){
			Console.Error.WriteLine("usage: record | play [SONG]");
			return 2;
		}
		// The choice that UIScene, which is not part of this project, would make.
		if(args.Length > 1)
			Values.defaultSongPath = args[1];
		BuildScene(args[0]);

		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		new Thread(() => {
			string typed;
			while((typed = Console.ReadLine()) != null)
				lines.Enqueue(typed);
			lines.Enqueue(null);
		}){ IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		bool ended = false;
		while(Application.isPlaying){
			string line;
			while(lines.TryDequeue(out line)){
				if(line == null)
					ended = true;
				else
					Hand(line);
			}
			Player.Frame((float)clock.Elapsed.TotalSeconds);
			if(ended && Application.isPlaying)
				Application.Quit();
			Thread.Sleep(16);
		}
		return 0;
	}

	/// <summary>
	/// "record": the keyboard, recorder and style tracker. "play": the song player and MIDI output.
	/// Both have the camera and the Text. Gives the object that holds the scripts.
	/// </summary>
	public static GameObject BuildScene(string scene){
		Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
		cam.orthographicSize = 5;
		cam.aspect = 1.6f;
		new GameObject("Text").AddComponent<Text>();

		GameObject piano = new GameObject("Piano");
		piano.AddComponent<MeshFilter>();
		if(scene == "record"){
			piano.AddComponent<KeyboardInput>();
			piano.AddComponent<SongRecorder>();
			piano.AddComponent<parameterTracker>();
		} else {
			SongPlayer player = piano.AddComponent<SongPlayer>();
			player.keyMesh = new Mesh();
			player.keyMat = Resources.Load("NoteMat") as Material;
			piano.AddComponent<MidiPlayer>();
		}
		return piano;
	}

	/// <summary>
	/// MIDI lines ("on", "off", "cc") go to the input device; "scroll N" turns the mouse wheel;
	/// any other line is a key press named as in KeyCode.
	/// </summary>
	public static void Hand(string line){
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		KeyCode key;
		if(words.Length == 0)
			return;
		if(words[0] == "on" || words[0] == "off" || words[0] == "cc")
			InputDevice.InstalledDevices[Values.inputDevice].Receive(line);
		else if(words[0] == "scroll")
			Input.Scroll(float.Parse(words[1], CultureInfo.InvariantCulture));
		else if(Enum.TryParse(words[0], out key))
			Input.PressKey(key);
		else
			Console.Error.WriteLine("Not a MIDI line, a key or scroll: " + line);
	}
}
