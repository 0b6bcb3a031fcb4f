/*
 * Receives notes and sustain pedal changes from the MIDI input device chosen by Values.inputDevice
 * and passes each one straight to the SongRecorder. It also queues presses and releases so that
 * Update can turn them into per-key Note states. Static arrays expose, per pitch, the raw
 * velocity, a level that fades out after each press, and the pedal state. Start must run before
 * any callback arrives, because it builds the notes array and the queues that the callbacks and
 * Update both use.
 */
using UnityEngine;
using System.Collections;
using Midi;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Tracks live MIDI input. Callbacks only queue presses and releases in ons/offs, and Update
/// applies them once per frame, so every key state change happens in frame order. The callbacks
/// come on the MIDI input's thread, so both sides hold the lock on ons.
/// </summary>
public class KeyboardInput : MonoBehaviour {
	private DateTime time;
	public static InputDevice input;
	/// <summary>
	/// Pending presses, stored as {pitch, velocity} pairs. This list is also the lock object that
	/// guards both queues.
	/// </summary>
	private List<int[]> ons;
	private List<int> offs;
	public int device;

	/// <summary>
	/// One Note per key from Values.lowNote to Values.highNote, indexed by pitch minus lowNote.
	/// </summary>
	public static Note[] notes;
	private static List<RecordNote> songNotes;
	private static List<RecordNote> pedalNotes;

	private float startTime = -1;

	/// <summary>
	/// Raw velocity from 0 to 127 for each pitch. It is written directly on the MIDI thread and set
	/// back to 0 on release.
	/// </summary>
	public static float[] velocities = new float[127];
	public static int[] triggeredThisFrame = new int[127];
	/// <summary>
	/// Starts at the press velocity divided by 127. After that, falloffVelocity replaces it with a
	/// fade from 1 down to 0.
	/// </summary>
	public static float[] velocitiesRT = new float[127];
	private static float[] velocityTimes = new float[127];

	public static bool hasNotes = false;

	private static int[] noteIndicies;

	/// <summary>
	/// A value of 2 or -1 is a pedal press or release that handlePedal has not applied yet. A value
	/// of 1 means held and 0 means up.
	/// </summary>
	public static int pedalHeld = 0;

	public bool inputPedal = false;
	
	private Text tempText;
	private Mesh tempMesh;
	private Material tempMat;

	private SongRecorder recorder;

	private int debugVel = 50;
	
	// Use this for initialization
	void Start () {
		tempText = GameObject.Find("Text").GetComponent<Text>();
		tempMesh = gameObject.GetComponent<MeshFilter>().mesh;
		tempMat = Resources.Load("NoteMat") as Material;

		recorder = gameObject.GetComponent<SongRecorder>();
		
		time = new DateTime(DateTime.Now.Ticks);
		songNotes = new List<RecordNote>();
		pedalNotes = new List<RecordNote>();
		notes = new Note[Values.highNote-Values.lowNote+1];
		noteIndicies = new int[127];
		for(int i = Values.lowNote; i <= Values.highNote; i++) {
			notes[i-Values.lowNote] = new Note(i,i-Values.lowNote);
		}
		ons = new List<int[]>();
		offs = new List<int>();
		
		for(int x = 0; x < InputDevice.InstalledDevices.Count; x++){
			Debug.Log("Input[" + x + "]: " + InputDevice.InstalledDevices[x].Name);
		}

		// The index refers to the device order logged by the loop above.
		input = InputDevice.InstalledDevices[Values.inputDevice];
		input.Open();
		input.NoteOn += NoteOn;
		input.NoteOff += NoteOff;
		input.ControlChange += ControlChange;
		input.StartReceiving(null);
	}

	private void NoteOn(NoteOnMessage msg){
		recorder.NoteOn((int)msg.Pitch,msg.Velocity);
		
		lock(ons) ons.Add(new int[]{(int)msg.Pitch, msg.Velocity});
		velocities[(int)msg.Pitch] = msg.Velocity;
		// Example: a velocity of 100 gives 100/127, about 0.787.
		float normVel = msg.Velocity/127f;
		velocitiesRT[(int)msg.Pitch] = normVel;
	}

	private void NoteOff(NoteOffMessage msg){
		recorder.NoteOff((int)msg.Pitch);
		
		lock(ons) offs.Add((int)msg.Pitch);
		velocities[(int)msg.Pitch] = 0;
	}

	private void ControlChange(ControlChangeMessage msg){
		if(msg.Control.Equals(Control.SustainPedal)){
			// Only a value of exactly 127 counts as pressed. Any other value is treated as a
			// release.
			if(msg.Value == 127){
				pedalHeld = 2;
				recorder.PedalDown();
			} else {
				pedalHeld = -1;
				recorder.PedalUp();
			}
		} else if((int)msg.Control == 67){
			if(msg.Value == 127)
				inputPedal = true;
			else
				inputPedal = false;
		}
	}

	void OnApplicationQuit(){
		input.Close();
	}
	
	// Update is called once per frame
	void Update () {
		// handleNotes runs before handlePedal. A release that arrives in the same frame as a pedal
		// press (pedalHeld still 2) is therefore sustained. A release that arrives with a pedal
		// release (-1) takes effect at once.
		lock(ons) handleNotes();
		falloffVelocity();
		handlePedal();
	}

	/// <summary>
	/// Queues a press and then a release of one pitch at velocities 80, 82, up to 126. Each note is
	/// held for 0.1 s with 0.3 s between notes.
	/// </summary>
	private IEnumerator playDebugNotes(int pitch){
		float holdTime = 0.1f;
		float waitTime = 0.3f;

		int vel = 80;
		while(vel < 128){
			ons.Add(new int[]{pitch, vel});
			yield return new WaitForSeconds(holdTime);
			offs.Add(pitch);
			yield return new WaitForSeconds(waitTime);

			vel+=2;
		}
	}

	private void handlePedal(){
		if(pedalHeld == 2){
			pedalHeld=1;
		}
		if(pedalHeld == -1){
			pedalHeld=0;
			removeSustainedNotes();
		}
	}

	/// <summary>
	/// Triggered and Released last exactly one frame, because the previous frame's values move on
	/// to Held and Off before new events are applied.
	/// </summary>
	private void handleNotes(){
		for(int i = 0; i < notes.Length; i++){
			if(notes[i].status.Equals(NoteStatus.Triggered)){
				notes[i].status = NoteStatus.Held;
			} else if (notes[i].status.Equals(NoteStatus.Released)){
				notes[i].status = NoteStatus.Off;				
			}
		}
		// A press and release of the same pitch queued in one frame fire noteOn and noteOff here
		// and the press is dropped. The key never shows as Triggered and goes straight to the
		// release handling below.
		for(int j = 0; j < offs.Count; j++){
			for(int k = 0; k < ons.Count; k++){
				if(ons[k][0] == offs[j]){
					noteOn(ons[k][0],ons[k][1]);
					noteOff(offs[j]);
					ons.RemoveAt(k);
				}
			}
		}
		for(int x = 0; x < ons.Count; x++){
			int pitch = ons[x][0];
			int velocity = ons[x][1];
			notes[pitch-Values.lowNote].velocity = velocity;
			notes[pitch-Values.lowNote].velocityF = velocity/127f;
			notes[pitch-Values.lowNote].status = NoteStatus.Triggered;

			noteOn(pitch,velocity);
		}
		for(int x = 0; x < offs.Count; x++){
			int pitch = offs[x];
			// While the pedal is down the key keeps its velocity and stays Sustained until
			// removeSustainedNotes releases it.
			if(pedalHeld > 0){
				notes[pitch-Values.lowNote].status = NoteStatus.Sustained;
			} else {
				notes[pitch-Values.lowNote].status = NoteStatus.Released;
				notes[pitch-Values.lowNote].velocity = 0;
				notes[pitch-Values.lowNote].velocityF = 0;
			}
		}
		ons.Clear();
		offs.Clear();

		// True while any key is in a state other than Off, including the one-frame Released state.
		hasNotes = false;
		for(int j = 0; j < notes.Length; j++){
			if(!notes[j].status.Equals(NoteStatus.Off)){
				hasNotes = true;
				break;
			}
		}
	}

	private void removeSustainedNotes(){
		for(int i = 0; i < notes.Length; i++){
			if(notes[i].status.Equals(NoteStatus.Sustained)){
				notes[i].status = NoteStatus.Released;
				notes[i].velocity = 0;
				notes[i].velocityF = 0;
			}
		}
	}


	void noteOn(int pitch, int velocity){
		Debug.Log("NoteOn: " + pitch + ", " + velocity);
		parameterTracker.addNote(pitch,velocity);
		// Every noteOn, including the press-and-release case, records the press time that
		// falloffVelocity counts from.
		triggeredThisFrame[pitch] = 2;

		velocityTimes[pitch] = Time.time;
	}
	
	void noteOff(int pitch){
		Debug.Log("NoteOff: " + pitch);
	}

	private void falloffVelocity(){
		// Only pitches from Values.lowNote up to 109 fade. noteOn sets the press time earlier in
		// the same Update, so a new press restarts at 1 instead of at its velocity. For example, 2
		// s after the press the level is 1 - 2/5 = 0.6. A level that reaches 0 stays there until
		// the next press.
		for(int i = Values.lowNote; i < 110; i++){
			if(velocitiesRT[i] != 0){
				velocitiesRT[i] = 1f-(Time.time - velocityTimes[i])/5f;
				if(velocitiesRT[i] < 0){
					velocitiesRT[i] = 0;
				}
			}
		}
	}
}
