/*
 * Holds the per-key state for one pitch. It starts Off with zero velocity, and position is its
 * index in the key array.
 */
using UnityEngine;

public class Note {
	public int pitch;
	public int position;
	public int velocity;
	public float velocityF;
	public NoteStatus status;

	public Note(int pitchI, int positionI){
		pitch = pitchI;
		position = positionI;
		velocity = 0;
		velocityF = 0;
		status = NoteStatus.Off;
	}
}
