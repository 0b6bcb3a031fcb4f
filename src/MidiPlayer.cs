/*
 * Sends notes on channel 1 to the output device chosen by Values.outputDevice, which Start opens.
 * The active flag gates NoteOn and NoteOff.
 */
using UnityEngine;
using Midi;

public class MidiPlayer : MonoBehaviour {

	OutputDevice output;

	public bool active = true;

	// Use this for initialization
	void Start () {
		for(int x = 0; x < OutputDevice.InstalledDevices.Count; x++){
			Debug.Log("Output[" + x + "]: " + OutputDevice.InstalledDevices[x].Name);
		}
		output = OutputDevice.InstalledDevices[Values.outputDevice];
		output.Open();
	}
	
	public void NoteOn(int pitch, int velocity){
		if(active)
			output.SendNoteOn(Channel.Channel1,(Pitch)pitch,velocity);
	}
	public void NoteOff(int pitch){
		if(active)
			output.SendNoteOff(Channel.Channel1,(Pitch)pitch,0);
	}
	/// <summary>
	/// Ignores active and sends a note-off for all 128 pitches before closing the device, so
	/// sounding notes stop even after playback is disabled.
	/// </summary>
	public void closeAll(){
		for(int i = 0; i < 128; i++){
			output.SendNoteOff(Channel.Channel1,(Pitch)i,0);
		}
		output.Close();
	}
	void OnApplicationQuit(){
		closeAll();
	}
}
