/*
 * Loads a recorded song and draws it as a piano roll: note bars fall toward a row of keys at the
 * bottom of the view. It also sends note-on and note-off to MidiPlayer whenever playbackTime
 * crosses a note's press or note-off time. The mouse wheel zooms the visible time window, Q and E
 * step the speed (0 stops, negative plays backwards), Space toggles pause and Escape silences
 * output and loads UIScene. Playback starts paused. After loading, a two-second ease zooms from
 * the whole song to 0.5 s and moves playbackTime to just before the first note.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.UI;

public class SongPlayer : MonoBehaviour {

	public string date;
	public string time;

	private List<RecordNote> notes;

	private Material tempMat;
	private Mesh tempMesh;
	public Mesh keyMesh;
	public Material keyMat;
	private Material[] keyMats;
	/// <summary>
	/// For each pitch, the index in notes of the note now sounding, or -1 if none.
	/// </summary>
	private int[] indicies;

	public float songLength = -1;

	public float playbackTime;

	private float camRectHeight = 10;
	private float camRectWidth = 10;

	private MidiPlayer player;

	private Text debugText;

	private float playbackSpeed = 1;
	/// <summary>
	/// Seconds of song shown across the full view height.
	/// </summary>
	private float displayedTime = 0.5f;

	private bool paused = true;

	// Use this for initialization
	void Start () {
		tempMesh = gameObject.GetComponent<MeshFilter>().mesh;
		tempMat = Resources.Load("NoteMat") as Material;

		player = gameObject.GetComponent<MidiPlayer>();

		keyMats = new Material[Values.highNote-Values.lowNote+1];
		for(int i = 0; i < keyMats.Length; i++){
			keyMats[i] = Instantiate(keyMat) as Material;
		}
		indicies = new int[127];
		for(int i = 0; i < indicies.Length; i++){
			indicies[i] = -1;
		}

		Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		// These steps give a height of twice orthographicSize. For example, a size of 5 gives 2.5,
		// then 10.
		camRectHeight = cam.orthographicSize * 1f/2f;
		camRectWidth = camRectHeight * cam.aspect;
		camRectHeight *= 4f;
		camRectWidth *= 4f;
		Debug.Log("Set size to " + camRectWidth + " x " + camRectHeight);

		debugText = GameObject.Find("Text").GetComponent<Text>();

		loadFile(Values.defaultSongPath);
	}

	/// <summary>
	/// First line: field 1 is the song length. Lines whose first field starts with "M" are skipped.
	/// Every other line holds pitch, velocity, press, release, note-off and pedal in fields 1–6.
	/// Times are written with a dot, whatever the system's locale.
	/// </summary>
	private void loadFile(string path){
		notes = new List<RecordNote>();
		bool metaData = true;
		using StreamReader reader = new StreamReader(path);
		while(reader.Peek() != -1){
			var line = reader.ReadLine();
			string[] entry = line.Split(new string[] {","}, System.StringSplitOptions.RemoveEmptyEntries);
			if(metaData){
				metaData = false;
				songLength = float.Parse(entry[1], CultureInfo.InvariantCulture);
				continue;
			}
			if(entry[0].Substring(0,1).Equals("M")){
				continue;
			}
			notes.Add(new RecordNote(int.Parse(entry[1]),int.Parse(entry[2]),float.Parse(entry[3], CultureInfo.InvariantCulture),float.Parse(entry[4], CultureInfo.InvariantCulture),float.Parse(entry[5], CultureInfo.InvariantCulture),bool.Parse(entry[6])));
			notes[notes.Count-1].drawMat = Instantiate(tempMat) as Material;
			notes[notes.Count-1].drawMat.color = HSBColor.ToColor(Values.getHueFromPitch(notes[notes.Count-1].pitch),1f,1f);
			// Caps how long a bar is drawn, as a linear function of pitch and velocity. Example:
			// pitch 60 at velocity 80 gives -2.414 + 10.078 + 4.845, about 12.51 s. Longer notes
			// stop drawing at pressTime plus that cap but still play to noteOffTime.
			float maxTime = -0.04023f * notes[notes.Count-1].pitch + 0.12598f * notes[notes.Count-1].velocity + 4.84482f;
			if(notes[notes.Count-1].noteOffTime - notes[notes.Count-1].pressTime > maxTime)
				notes[notes.Count-1].displayOffTime = notes[notes.Count-1].pressTime + maxTime;
			else
				notes[notes.Count-1].displayOffTime = notes[notes.Count-1].noteOffTime;
		}
		reader.Close();
		reader.Dispose();
		Debug.Log("Loaded " + notes.Count + " notes");
		StartCoroutine(lerpDisplayedTime(songLength,0.5f));
	}

	/// <summary>
	/// Moves i from 0 to 1 over about two seconds. notes[0] is read on every step, so the file must
	/// contain at least one note. At the end only displayedTime is snapped to its final value.
	/// </summary>
	private IEnumerator lerpDisplayedTime(float start, float end){
		displayedTime = start;
		for(float i = 0; i < 1; i+= Time.deltaTime/2f){
			displayedTime = Mathf.Lerp(start,end,lerpCubic(i));
			playbackTime = Mathf.Lerp(0,notes[0].pressTime-0.1f,lerpCubic(i));
			yield return null;
		}
		displayedTime = end;
	}
	
	// Update is called once per frame
	void Update () {		
		// active is cleared first so that later NoteOn and NoteOff calls do nothing. The try block
		// lets the scene load even if closing the device fails.
		if(Input.GetKeyDown(KeyCode.Escape)){
			player.active = false;

			try{
				player.closeAll();
			} catch (System.Exception){
				Debug.LogError("Failed to closeAll()");
			}

			Application.LoadLevel("UIScene");
		}
		if(Input.GetKeyDown(KeyCode.Space)){
			paused = !paused;
		}

		if(Input.GetAxis("Mouse ScrollWheel") > 0){
			// Scrolling up divides the window by 1.2 so that fewer seconds fill the view, which
			// zooms in.
			displayedTime /= 1.2f;
		} else if(Input.GetAxis("Mouse ScrollWheel") < 0){
			displayedTime *= 1.2f;
		}

		if(Input.GetKeyDown(KeyCode.Q)){
			playbackSpeed--;
		} else if(Input.GetKeyDown(KeyCode.E)){
			playbackSpeed++;
		}
		if(playbackSpeed != 1){
			debugText.text = playbackSpeed + " x";
		} else {
			debugText.text = string.Empty;
		}

		float height = camRectHeight;
		float width = camRectWidth;
		float densityY = height/displayedTime;
		float offsetY = height/2f;
		float cellW = width/(Values.highNote-Values.lowNote+1);
		float minX = -width/2f;

		if(notes.Count > 0){
			for(int i = 0; i < notes.Count; i++){
				float t = ((float)notes[i].pitch-Values.lowNote)/(Values.highNote-Values.lowNote+1);
				float x = minX + width*t;

				// The press end maps lower than the later end, so bars move down toward the keys
				// as playbackTime grows.
				float top = convertY(notes[i].pressTime);
				float bottom = convertY(notes[i].displayOffTime);
				
				if(notes[i].drawMat == null){
					notes[i].drawMat = new Material(tempMat);
					notes[i].drawMat.color = HSBColor.ToColor(Values.getHueFromPitch(notes[i].pitch),1f,1f);

				}

				// Draws the bar only if it overlaps the view vertically. The y scale is half the
				// bar's length because the mesh is scaled about its centre.
				if(top < camRectHeight/2f && bottom > -camRectHeight/2f){
					Matrix4x4 trans = Matrix4x4.TRS(new Vector3(x,top + (bottom-top)/2f,0f), Quaternion.Euler(180f,0f,0f), new Vector3(0.07874016f,((bottom-top)/2f),1f));
					Graphics.DrawMesh(tempMesh, trans, notes[i].drawMat, 0);
				}
			}
			// Each note advances at most one status step per frame, so a note whose press and
			// note-off are both passed in one frame takes two frames to finish.
			for(int i = 0; i < notes.Count; i++){
				if(playbackSpeed > 0){
					if(notes[i].playbackStatus == 0){
						if(playbackTime > notes[i].pressTime){
							player.NoteOn(notes[i].pitch,notes[i].velocity);
							notes[i].playbackStatus = 1;
							indicies[notes[i].pitch] = i;
						}
					} else if(notes[i].playbackStatus == 1){
						if(playbackTime > notes[i].noteOffTime){
							player.NoteOff(notes[i].pitch);
							notes[i].playbackStatus = 2;
							indicies[notes[i].pitch] = -1;
						}
					}
				} else {

					// In reverse the steps mirror forward play: an ended note sounds again once
					// playbackTime drops below its noteOffTime, and stops once it drops below its
					// pressTime.
					if(notes[i].playbackStatus == 2){
						if(playbackTime < notes[i].noteOffTime){
							player.NoteOn(notes[i].pitch,notes[i].velocity);
							notes[i].playbackStatus = 1;
							indicies[notes[i].pitch] = i;
						}
					} else if(notes[i].playbackStatus == 1){
						if(playbackTime < notes[i].pressTime){
							player.NoteOff(notes[i].pitch);
							notes[i].playbackStatus = 0;
							indicies[notes[i].pitch] = -1;
						}
					}
				}
			}
		}

		float keyHeight = 1f;
		for(int i = Values.lowNote; i <= Values.highNote; i++){
			float t = ((float)i-Values.lowNote)/(Values.highNote-Values.lowNote+1);
			float x = minX + width*t;
			// offsetY - densityY × displayedTime is -height/2, so the keys sit on the bottom edge
			// where playbackTime is drawn.
			Matrix4x4 keyTrans = Matrix4x4.TRS(new Vector3(x,offsetY-densityY*displayedTime + keyHeight/2f, 0f), Quaternion.identity, new Vector3(0.39370078f,keyHeight,1f));
			if(indicies[i] == -1){
				keyMats[i-Values.lowNote].SetColor("_Color",Values.isWhite(i)?Color.white:Color.black);
				Graphics.DrawMesh(keyMesh, keyTrans, keyMats[i-Values.lowNote], 0);
			} else {
				// Fades from the pitch colour toward the key's resting colour as the note
				// progresses. Example: press at 2 s, note-off at 4 s, playbackTime 3 s gives a
				// fraction of 0.5, halfway between the two colours.
				keyMats[i-Values.lowNote].SetColor("_Color",Color.Lerp(HSBColor.ToColor(Values.getHueFromPitch(i),1f,1f),Values.isWhite(i)?Color.white:Color.black,Mathf.InverseLerp(notes[indicies[i]].pressTime,notes[indicies[i]].noteOffTime,playbackTime)));
				Graphics.DrawMesh(keyMesh, keyTrans, keyMats[i-Values.lowNote], 0);
			}
		}

		// Time advances after drawing and triggering, so a change of speed or pause shows from the
		// next frame.
		if(playbackSpeed != 0 && !paused)
			playbackTime += Time.deltaTime*playbackSpeed;
	}

	/// <summary>
	/// Maps playbackTime to the bottom edge and playbackTime plus displayedTime to the top edge.
	/// Example: height 10 and a 0.5 s window put a note 0.25 s ahead at y = 0.
	/// </summary>
	private float convertY(float time){
		float t = (time-playbackTime)/displayedTime;
		float bottom = -camRectHeight/2f;
		float top = camRectHeight/2f;
		return bottom + (t*(top-bottom));
	}

	/// <summary>
	/// Cubic ease-in-out that passes through 0.5 at t = 0.5. Example: t = 0.25 gives 0.0625 and t =
	/// 0.75 gives 0.9375.
	/// </summary>
	private float lerpCubic(float t){
		if(t < 0.5f){
			return 4*t*t*t;
		} else {
			t-=1;
			return 4*t*t*t + 1;
		}

	}
}
