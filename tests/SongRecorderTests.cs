/*
 * Records two takes from typed lines and checks the saved files: path, header, the pitch-class
 * share line and one line per note, including pedal-held notes and a take written under a
 * comma-decimal culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class SongRecorderTests : SceneTest {
	[Fact]
	public void TakeIsSavedAfterIdleTime(){
		if(Fresh())
			return;
		Load("record");
		// Changed after the scene has started, yet the take is expected under it.
		Values.songFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		SongRecorder recorder = piano.GetComponent<SongRecorder>();

		Type("off 62"); // held from before the scene
		Type("cc 64 127", "on 60 100");
		// Real sleeps between events; the later asserts expect each written time to exceed the one
		// before.
		Thread.Sleep(30);
		Type("off 60");
		Thread.Sleep(30);
		Type("on 60 80"); // ends the first 60, still ringing under the pedal
		Thread.Sleep(30);
		Type("off 60");
		Thread.Sleep(30);
		Type("cc 64 0"); // ends the second 60
		Thread.Sleep(30);
		Type("on 64 90");
		// The third draw call of the frame in which 64 goes down.
		float pressed = Graphics.drawn[2].matrix.scale.y;
		Thread.Sleep(30);
		Frames(1);
		Assert.True(Math.Abs(Graphics.drawn[2].matrix.scale.y) > Math.Abs(pressed)); // grows while held
		Type("off 64");

		Type("Escape"); // nothing leaves while recording
		Assert.True(Application.isPlaying);
		// The idle time plus half a second of frames with no input lets the take be saved.
		Seconds(recorder.idleTime + 0.5f);

		string[] file = Directory.GetFiles(Values.songFolder, "*.txt", SearchOption.AllDirectories);
		Assert.Single(file);
		Assert.Matches(@"/Songs/\d{4}-\d\d-\d\d/\d\d-\d\d-\d\d\.txt$", file[0]);
		string[][] lines = Array.ConvertAll(File.ReadAllLines(file[0]), l => l.Split(','));
		Assert.Equal((recorder.songLength - recorder.idleTime).ToString(), lines[0][1]);
		// Two notes of pitch class 0 and one of class 4, out of three, give 2/3 and 1/3; the lone
		// off 62 adds nothing.
		Assert.Equal(new[]{ "META_pitch", (2 / 3f).ToString(), "0", "0", "0", (1 / 3f).ToString(), "0", "0", "0", "0", "0", "0", "0" }, lines[1]);
		Assert.Equal(5, lines.Length);
		// Fields as asserted: index, pitch, velocity, start, release, end and a pedal flag; the
		// first 60 ends where the second starts.
		Assert.Equal(new[]{ "0", "60", "100", lines[3][3], "True" }, new[]{ lines[2][0], lines[2][1], lines[2][2], lines[2][5], lines[2][6] });
		Assert.Equal(new[]{ "1", "60", "80", "True" }, new[]{ lines[3][0], lines[3][1], lines[3][2], lines[3][6] });
		// The pedal kept the second 60 sounding past its release.
		Assert.True(float.Parse(lines[3][5]) > float.Parse(lines[3][4]));
		Assert.True(float.Parse(lines[4][3]) > float.Parse(lines[3][5]));
		Assert.Equal(new[]{ "2", "64", "90", lines[4][4], "False" }, new[]{ lines[4][0], lines[4][1], lines[4][2], lines[4][5], lines[4][6] });

		Directory.Delete(Values.songFolder, true);
		Values.songFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // writes 0.5 as 0,5
		Type("on 67 80"); // a second take counts only its own pitches
		Thread.Sleep(30);
		Type("off 67");
		Seconds(recorder.idleTime + 0.5f);
		lines = Array.ConvertAll(File.ReadAllLines(Directory.GetFiles(Values.songFolder, "*.txt", SearchOption.AllDirectories)[0]), l => l.Split(','));
		// Comma decimals would split fields, so these counts check the numbers are not written
		// with the culture's comma.
		Assert.Equal(2, lines[0].Length);
		// 67 % 12 = 7, so the whole share falls at index 7.
		Assert.Equal("META_pitch,0,0,0,0,0,0,0,1,0,0,0,0", string.Join(",", lines[1]));
		Assert.Equal(7, lines[2].Length);

		Type("Escape");
		Assert.False(Application.isPlaying);
		Assert.Contains("LoadLevel UIScene", output.ToString());
		Directory.Delete(Values.songFolder, true);
	}
}
