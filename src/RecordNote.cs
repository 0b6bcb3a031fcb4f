/*
 * A recorded note with press, release and note-off times and a pedal flag. During SongPlayer
 * playback, playbackStatus 0, 1 and 2 mean not started, sounding and ended. displayOffTime is
 * where its drawn bar ends.
 */
using UnityEngine;

public class RecordNote {
	public int pitch;
	public int velocity;
	public float pressTime;
	public float releaseTime;
	public bool pedal;
	public float noteOffTime;
	public bool finished;
	public int playbackStatus;
	public float displayOffTime;
	public Material drawMat;

	/// <summary>
	/// This form sets every end time to the press time, so the note starts with zero length.
	/// </summary>
	public RecordNote(int Pitch, int Velocity, float PressTime){
		pitch = Pitch;
		velocity = Velocity;
		pressTime = PressTime;
		releaseTime = PressTime;
		pedal = false;
		noteOffTime = PressTime;
		displayOffTime = PressTime;
		playbackStatus = 0;
	}
	public RecordNote(int Pitch, int Velocity, float PressTime, float ReleaseTime, float NoteOffTime, bool Pedal){
		pitch = Pitch;
		velocity = Velocity;
		pressTime = PressTime;
		releaseTime = ReleaseTime;
		pedal = Pedal;
		noteOffTime = NoteOffTime;
		displayOffTime = NoteOffTime;
		playbackStatus = 0;
	}
}
