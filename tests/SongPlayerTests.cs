/*
 * Runs the play scene on the shipped song and checks the printed MIDI lines, the note bars and key
 * colours drawn, and how Space, Q, E, the wheel and Escape change playback.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the song that ships with the project: 60, 64 and 67 one after another from 0 s, then 72
/// and 48 together from 1.5 s to 3.5 s.
/// </summary>
public class SongPlayerTests : SceneTest {
	[Fact]
	public void PlaybackSendsEachNoteInTimeOrder(){
		if(Fresh())
			return;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // the song's times are written 0.5, not 0,5
		Load("play");
		Seconds(2.5f);
		// Two and a half seconds in and nothing sent: playback starts paused.
		Assert.Empty(MidiOut());
		Mesh noteMesh = piano.GetComponent<MeshFilter>().mesh;
		// 88 keys spread over 16 units from -8 put pitch 60 at -8 + 16 * 39 / 88, about -0.91.
		float x = -8 + 16f * (60 - Values.lowNote) / (Values.highNote - Values.lowNote + 1);
		Assert.Contains(Graphics.drawn, d => d.mesh == noteMesh && Math.Abs(d.matrix.position.x - x) < 1e-4);

		Type("Space");
		// At most 600 frames, ten seconds, waiting for the third note to start.
		for(int i = 0; i < 600 && !MidiOut().Contains("NoteOn 67 85"); i++)
			Frames(1);
		// Key draw calls are expected in pitch order, so index 67 - 21 = 46 is the sounding G.
		Color key = Graphics.drawn.Where(d => d.mesh == piano.GetComponent<SongPlayer>().keyMesh).ElementAt(67 - Values.lowNote).material.color;
		Color hue = parameterTracker.getColourFromSemi(67);
		Assert.True(Math.Abs(key.r - hue.r) + Math.Abs(key.g - hue.g) + Math.Abs(key.b - hue.b) < 0.1);

		Seconds(3);
		// Three more seconds reach past 3.5 s, so the list holds the whole song with each note's
		// off.
		Assert.Equal(new[]{ "NoteOn 60 90", "NoteOff 60 0", "NoteOn 64 85", "NoteOff 64 0", "NoteOn 67 85", "NoteOff 67 0",
			"NoteOn 72 100", "NoteOn 48 80", "NoteOff 72 0", "NoteOff 48 0" }, MidiOut());
	}

	[Fact]
	public void ControlsPauseStepSpeedZoomAndLeave(){
		if(Fresh())
			return;
		Load("play");
		Seconds(3.5f);
		Assert.Empty(MidiOut()); // starts paused

		Type("Space");
		Seconds(2);
		Type("Q");
		Assert.Equal("0 x", GameObject.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
		int played = MidiOut().Length;
		Seconds(1);
		Assert.Equal(played, MidiOut().Length); // frozen

		Mesh noteMesh = piano.GetComponent<MeshFilter>().mesh;
		float bar = Graphics.drawn.First(d => d.mesh == noteMesh).matrix.scale.y;
		Type("scroll 1");
		// One wheel step scales the bar's height by 1.2; the opposite step undoes it.
		Assert.Equal(bar * 1.2f, Graphics.drawn.First(d => d.mesh == noteMesh).matrix.scale.y, 3);
		Type("scroll -1");
		Assert.Equal(bar, Graphics.drawn.First(d => d.mesh == noteMesh).matrix.scale.y, 3);

		Type("Q");
		Assert.Equal("-1 x", GameObject.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
		Seconds(2.5f);
		// At -1 x the song runs backward from about 2 s, ending the chord before replaying the
		// three single notes in reverse.
		Assert.Equal(new[]{ "NoteOff 72 0", "NoteOff 48 0", "NoteOn 67 85", "NoteOff 67 0", "NoteOn 64 85", "NoteOff 64 0",
			"NoteOn 60 90", "NoteOff 60 0" }, MidiOut().Skip(played));
		Type("E");
		Assert.Equal("0 x", GameObject.Find("Text").GetComponent<UnityEngine.UI.Text>().text);

		played = MidiOut().Length;
		Type("Escape");
		Assert.Equal(Enumerable.Range(0, 128).Select(p => "NoteOff " + p + " 0"), MidiOut().Skip(played));
		Assert.EndsWith("LoadLevel UIScene", output.ToString().Trim());
		Assert.False(Application.isPlaying);
	}
}
