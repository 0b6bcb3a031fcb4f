using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

public class SongRecorder : MonoBehaviour {
	public float songLength; //in seconds

	private List<RecordNote> songNotes;
	private List<RecordNote> pedalNotes;
	private int[] noteIndicies;
	private bool pedalHeld;

	private Material tempMat;
	private Mesh tempMesh;
	private Text tempText;

	private float idleTimer;
	public float idleTime = 5.0f;

	private int[] pitchCounts;

	private long programStart = -1;
	private float startTime = -1.0f;

	private float camRectHeight = 10;
	private float camRectWidth = 10;
	// Use this for initialization
	void Start () {
		programStart = System.DateTime.Now.Ticks;
		tempText = GameObject.Find ("Text").GetComponent<Text> ();

		tempMesh = gameObject.GetComponent<MeshFilter> ().mesh;
		tempMat = Resources.Load("NoteMat") as Material;

		Camera cam = GameObject.Find ("Main Camera").GetComponent<Camera> ();
		// The net scale is 2 × orthographicSize. A size of 5 with aspect 1.6 gives 16 × 10.
		camRectHeight = cam.orthographicSize * .5f;
		camRectWidth = camRectHeight * cam.aspect; // where aspect = width / height
		camRectHeight *= 4.0f; // This is fine tuning (manual)
		camRectWidth *= 4.0f;
		Debug.Log("Set size to " + camRectWidth + " x " + camRectHeight);

		pitchCounts = new int[12];

		songNotes = new List<RecordNote> ();
		pedalNotes = new List<RecordNote>();
		noteIndicies = new int[127];
		System.Array.Fill (noteIndicies, -1);
	}
	
	// Update is called once per frame. NoteOn, NoteOff and PedalUp come on the MIDI input's thread,
	// so all four are synchronized.
	[MethodImpl(MethodImplOptions.Synchronized)]
	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape) && songNotes.Count == 0) { // Should only be able to escape if not recording
			KeyboardInput.input.Close ();
			Application.LoadLevel ("UIScene");
		}

		if (startTime == -1.0f) { // no notes hit yet, nothing to draw or save
			return;
		}

		// Ticks are 100 ns units, so dividing by 10,000,000 gives seconds: 25,000,000 ticks is 2.5
		// s.
		float curTime = ((float)((System.DateTime.Now.Ticks - programStart) / 10000000.0));

		songLength = curTime - startTime;
		tempText.text = string.Empty;

		if (songNotes.Count > 0) {
			float editedHeight = camRectHeight; // use camRect~ as source for distance to extremes
			float editedWidth = camRectWidth;
			// The whole take always fills the height, so bars shrink as the take grows. A height
			// of 20 over a 10 s take gives 2 units per second.
			float ratio = editedHeight / songLength; // find ratio of distance : seconds
			float starty = editedHeight / 2.0f; // should start here in the world (ish)
			float stepSize = editedWidth / (Values.highNote - Values.lowNote + 1);
			float startx = -editedWidth / 2.0f; // should start here in our world
	
			for (int i = 0; i < songNotes.Count; i++) {
				// Notes still sounding are stretched to the current moment each frame, so held
				// bars grow.
				if (!songNotes [i].finished) {
					songNotes [i].noteOffTime = songLength;
				}
				float finalx = (float)(songNotes [i].pitch - Values.lowNote) / (Values.highNote - Values.lowNote + 1);
				finalx = startx + (editedWidth * finalx);
				// Time runs downward from the top edge, so later notes sit lower.
				float starttime = starty - (ratio * songNotes[i].pressTime);
				float endtime = starty - (ratio * songNotes [i].noteOffTime);

				if (songNotes [i].drawMat == null) {
					songNotes[i].drawMat = new Material(tempMat);
					songNotes [i].drawMat.color = HSBColor.ToColor (Values.getHueFromPitch (songNotes [i].pitch), 1.0f, 1.0f);
				}

				Graphics.DrawMesh (tempMesh, Matrix4x4.TRS (new Vector3(finalx, starttime + ((endtime - starttime) / 2.0f), 0.0f), Quaternion.identity, new Vector3(0.07874016f, (endtime - starttime) / 2.0f, 1.0f)), songNotes [i].drawMat, 0);
			}
		}

		if (KeyboardInput.hasNotes) { // if there was activity this frame
			idleTimer = 0.0f;
		} else {
			idleTimer += Time.deltaTime;
			if (idleTimer > idleTime) {
				idleTimer = 0.0f;
				saveCurrentSong();
			}
		}


	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void NoteOn(int pitch, int velocity) {
		float pressTime = 0.0f;
		pitchCounts [pitch % 12]++;
		if (startTime == -1.0f) { // if it was a first note
			startTime = ((float)((System.DateTime.Now.Ticks - programStart) / 10000000.0));
			pressTime = 0.0f; 
		} else {
			pressTime = (float)((System.DateTime.Now.Ticks - programStart) / 10000000.0) - startTime;
		}
		if (pedalNotes.Count > 0) {
			for (int i = 0; i < pedalNotes.Count; i++) {
				if (pedalNotes [i].pitch == pitch) {
					// Pressing a pitch that is still ringing under the pedal ends that ringing
					// note at the new press time. The i-- keeps the loop from skipping the entry
					// after the removed one.
					songNotes [songNotes.IndexOf (pedalNotes [i])].noteOffTime = pressTime; //when you hit the note, then it is set to be released
					songNotes [songNotes.IndexOf (pedalNotes [i])].finished = true;
					pedalNotes.RemoveAt (i);
					i--;
				}
			}
		}
		songNotes.Add (new RecordNote (pitch, velocity, pressTime));
		// This is the latest note for each pitch, so NoteOff closes the most recent press. It is
		// -1 when there is none, as after songNotes is cleared.
		noteIndicies [pitch] = songNotes.Count - 1;

		
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void NoteOff(int pitch) {
			// Note release
		if (noteIndicies [pitch] == -1) { // pressed before the take began or went with a saved one
			return;
		}


		System.DateTime curTime = System.DateTime.Now;
		float releaseTime = (float)((curTime.Ticks - programStart) / 10000000.0) - startTime; // position since the song began
		// releaseTime keeps the key release. noteOffTime may be moved later by the pedal.
		songNotes[noteIndicies [pitch]].releaseTime = songNotes[noteIndicies [pitch]].noteOffTime = releaseTime;
		if (pedalHeld) {
			songNotes [noteIndicies [pitch]].pedal = true;
			pedalNotes.Add (songNotes[noteIndicies [pitch]]);
		} else {
			songNotes [noteIndicies [pitch]].finished = true;
		}

	}

	public void PedalDown() {
		pedalHeld = true;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void PedalUp() {
		pedalHeld = false;
		float curTime = (float)((System.DateTime.Now.Ticks - programStart) / 10000000.0) - startTime;
		for (int i = 0; i < pedalNotes.Count; i++) {
			songNotes[songNotes.IndexOf(pedalNotes[i])].noteOffTime = curTime;
			songNotes[songNotes.IndexOf(pedalNotes[i])].finished = true;
		}
		pedalNotes.Clear ();
	}
	private void saveCurrentSong() {
		string path = Values.songFolder + "/Songs/" + padZeroes(System.DateTime.Now.Year, 4) + 
				"-" + padZeroes(System.DateTime.Now.Month, 2) + "-" + padZeroes(System.DateTime.Now.Day, 2) + 
				"/" + padZeroes(System.DateTime.Now.Hour, 2) + "-" + padZeroes(System.DateTime.Now.Minute, 2) + "-" + padZeroes(System.DateTime.Now.Second, 2) + ".txt";
		Debug.Log("Saving file to " + path);
		// Returning early keeps songNotes, so the next idle period tries to save again.
		if (System.IO.File.Exists (path)) {
			Debug.LogError("Error - file already exists!");
			return;
		}
		System.IO.Directory.CreateDirectory (System.IO.Path.GetDirectoryName (path));

		System.IO.StreamWriter writer = new System.IO.StreamWriter (path);
		// The save fires after idleTime of silence, so that tail is dropped: a 12.3 s take with
		// idleTime 5 gives 7.3.
		writer.WriteLine (System.DateTime.Now.Ticks + "," + (songLength - idleTime).ToString (CultureInfo.InvariantCulture) );
		int pitchsum = 0;
		for (int i = 0; i < pitchCounts.Length; i++) {
			pitchsum += pitchCounts [i];
		}
		float[] normPitchCounts = new float[pitchCounts.Length];
		for (int i = 0; i < pitchCounts.Length; i++) {
			// The fractions sum to 1. Three C presses out of 12 give 0.25.
			normPitchCounts[i] = (float)pitchCounts [i] / pitchsum;
		}
		writer.Write ("META_pitch");
		for (int i = 0; i < normPitchCounts.Length; i++) {
			writer.Write (","+normPitchCounts[i].ToString (CultureInfo.InvariantCulture));
		}
		writer.WriteLine ();
		for (int i = 0; i < songNotes.Count; i++) {
			writer.WriteLine (i + "," + songNotes[i].pitch + "," + songNotes[i].velocity + "," + songNotes[i].pressTime.ToString (CultureInfo.InvariantCulture) + "," + songNotes[i].releaseTime.ToString (CultureInfo.InvariantCulture) + "," + songNotes[i].noteOffTime.ToString (CultureInfo.InvariantCulture) + "," + songNotes[i].pedal);
		}
		writer.Close (); writer.Dispose ();
		Debug.Log ("Successfully saved file");
		// Resetting here makes the next NoteOn restart the clock, and stops drawing and saving
		// until then. The next take counts its own pitches.
		startTime = -1.0f;
		songNotes.Clear ();
		pedalNotes.Clear ();
		System.Array.Fill (noteIndicies, -1);
		pitchCounts = new int[12];
	}

	/// <summary>
	/// padZeroes(7, 2) gives "07". Longer values are left unchanged.
	/// </summary>
	private string padZeroes(int source, int length) {
		string result = source.ToString ();
		while (result.Length < length) {
			result = "0" + result;
		}
		return result;
	}
}
