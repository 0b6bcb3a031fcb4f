// Stand-in for the Midi library and the MIDI hardware, which this machine lacks: one input device
// that raises the messages of typed lines, and one output device that prints each message sent.
using System;
using System.Collections.Generic;

namespace Midi {
	public enum Pitch {}
	public enum Channel { Channel1 }
	public enum Control { SustainPedal = 64 }

	public class NoteOnMessage {
		public Pitch Pitch;
		public int Velocity;
	}

	public class NoteOffMessage {
		public Pitch Pitch;
	}

	public class ControlChangeMessage {
		public Control Control;
		public int Value;
	}

	public class InputDevice {
		public static List<InputDevice> InstalledDevices = new List<InputDevice>{ new InputDevice() };

		public string Name = "MIDI in (typed lines)";
		public event Action<NoteOnMessage> NoteOn;
		public event Action<NoteOffMessage> NoteOff;
		public event Action<ControlChangeMessage> ControlChange;
		bool open;
		bool receiving;

		public void Open(){
			open = true;
		}
		public void Close(){
			open = false;
			receiving = false;
		}
		public void StartReceiving(object clock){
			receiving = open;
		}

		/// <summary>
		/// What the keyboard would send, as a typed line: "on PITCH VELOCITY", "off PITCH" or
		/// "cc CONTROL VALUE". Nothing is raised unless the device is open and receiving.
		/// </summary>
		public void Receive(string line){
			if(!receiving){
				return;
			}
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words[0] == "on"){
				NoteOn?.Invoke(new NoteOnMessage{ Pitch = (Pitch)int.Parse(words[1]), Velocity = int.Parse(words[2]) });
			} else if(words[0] == "off"){
				NoteOff?.Invoke(new NoteOffMessage{ Pitch = (Pitch)int.Parse(words[1]) });
			} else if(words[0] == "cc"){
				ControlChange?.Invoke(new ControlChangeMessage{ Control = (Control)int.Parse(words[1]), Value = int.Parse(words[2]) });
			}
		}
	}

	public class OutputDevice {
		public static List<OutputDevice> InstalledDevices = new List<OutputDevice>{ new OutputDevice() };

		public string Name = "MIDI out (printed lines)";

		public void Open(){
		}
		public void Close(){
		}
		public void SendNoteOn(Channel channel, Pitch pitch, int velocity){
			Console.WriteLine("MIDI out: NoteOn " + (int)pitch + " " + velocity);
		}
		public void SendNoteOff(Channel channel, Pitch pitch, int velocity){
			Console.WriteLine("MIDI out: NoteOff " + (int)pitch + " " + velocity);
		}
	}
}
