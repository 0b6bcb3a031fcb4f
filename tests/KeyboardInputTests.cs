/*
 * Drives the record scene with typed MIDI lines and checks each key's status, velocities and pedal
 * flags, then runs Program.Main on an empty input to see what quitting leaves in each scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class KeyboardInputTests : SceneTest {
	[Fact]
	public void EachKeyFollowsPressReleaseAndPedal(){
		// Fresh reruns this test in a new load and returns true here, so the body only runs on
		// fresh static state.
		if(Fresh())
			return;
		Load("record");
		Seconds(10);
		// Middle C sits at index 60 - 21 = 39.
		Note key = KeyboardInput.notes[60 - Values.lowNote];

		Type("on 60 100");
		Assert.Equal(NoteStatus.Triggered, key.status);
		Assert.Equal(100, key.velocity);
		Assert.Equal(100 / 127f, key.velocityF);
		Assert.Equal(1f, KeyboardInput.velocitiesRT[60]);
		Assert.True(KeyboardInput.hasNotes);
		Assert.Equal(100 / 127f, parameterTracker.currentVelocity);
		Assert.Single(Graphics.drawn); // the recorder's bar
		Frames(1);
		Assert.Equal(NoteStatus.Held, key.status);
		Frames(119);
		// One frame plus 119 makes 120 frames, two seconds after the press.
		Assert.Equal(0.6, KeyboardInput.velocitiesRT[60], 3);

		// Released under the sustain pedal, the key stays Sustained until the pedal is up.
		Type("cc 64 127", "off 60");
		// Type hands over both lines before its one frame, so the pedal is down when the release
		// arrives.
		Assert.Equal(NoteStatus.Sustained, key.status);
		Assert.Equal(1, KeyboardInput.pedalHeld);
		Frames(5);
		Assert.Equal(NoteStatus.Sustained, key.status);
		Type("cc 64 0");
		Assert.Equal(NoteStatus.Released, key.status);
		Assert.Equal(0, key.velocity);
		Frames(1);
		Assert.Equal(NoteStatus.Off, key.status);
		Assert.False(KeyboardInput.hasNotes);

		// Pressed and released within one frame: never Triggered.
		Type("on 62 90", "off 62");
		Assert.Equal(NoteStatus.Released, KeyboardInput.notes[62 - Values.lowNote].status);

		KeyboardInput keyboard = piano.GetComponent<KeyboardInput>();
		Type("cc 67 127");
		Assert.True(keyboard.inputPedal);
		Type("cc 67 0");
		Assert.False(keyboard.inputPedal);
	}

	[Fact]
	public void QuittingClosesTheInput(){
		if(Fresh())
			return;
		Console.SetIn(new StringReader(""));
		// The empty reader ends input at once, so Main quits and returns 0 after a few frames.
		Assert.Equal(0, Program.Main(new[]{ "record" }));
		Program.Hand("on 60 100");
		// Frame still runs with isPlaying false; the key staying Off shows the quit stopped the
		// input.
		Player.Frame(Time.time + 1);
		Assert.Equal(NoteStatus.Off, KeyboardInput.notes[60 - Values.lowNote].status);
	}

	[Fact]
	public void QuittingTurnsEveryNoteOff(){
		if(Fresh())
			return;
		Console.SetIn(new StringReader(""));
		Assert.Equal(0, Program.Main(new[]{ "play" }));
		// Exactly one NoteOff for each pitch 0 to 127 and nothing else, so no note sounded before
		// the quit.
		Assert.Equal(Enumerable.Range(0, 128).Select(p => "NoteOff " + p + " 0"), MidiOut());
	}
}
