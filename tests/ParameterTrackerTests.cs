/*
 * Checks the tracker's playing styles and detected key against typed note patterns, using fresh
 * loads where earlier static state would carry over.
 */
using UnityEngine;
using Xunit;

public class ParameterTrackerTests : SceneTest {
	[Fact]
	public void StylesComeFromTheLastCullTimeSeconds(){
		if(Fresh())
			return;
		Load("record");
		// Each round takes six frames, so ten notes a second, all at pitch 100 and full velocity.
		for(int i = 0; i < 10; i++){
			Type("on 100 127");
			Frames(2);
			Type("off 100");
			Frames(2);
		}
		Assert.Equal(TimeStyle.Fast, parameterTracker.timeStyle);
		Assert.Equal(VelocityStyle.Heavy, parameterTracker.velocityStyle);
		Assert.Equal(PitchStyle.High, parameterTracker.pitchStyle);

		// 360 frames with no input, after which every style reads Unset.
		Seconds(6);
		Assert.Equal(TimeStyle.Unset, parameterTracker.timeStyle);
		Assert.Equal(VelocityStyle.Unset, parameterTracker.velocityStyle);
		Assert.Equal(PitchStyle.Unset, parameterTracker.pitchStyle);

		Type("on 21 100", "off 21");
		Seconds(1);
		Type("on 108 100", "off 108");
		Assert.Equal(PitchStyle.Wide, parameterTracker.pitchStyle);
	}

	[Fact]
	public void KeyComesFromTheRecentNotes(){
		for(int run = 0; run < 10; run++){
			// Each call rebuilds the scene in a new load, so one triad's key cannot carry into the
			// next.
			Assert.Equal(4, RunFresh(nameof(PlayKey), new[]{ 64, 68, 71 })); // E major
			Assert.Equal(5, RunFresh(nameof(PlayKey), new[]{ 65, 69, 72 })); // F major
		}
		Assert.Equal(0, RunFresh(nameof(PlayKey), new[]{ 60, 62, 64, 65, 67, 69, 71 }));
		Assert.Equal(new Color(1f, .5f, 0), parameterTracker.getColourFromSemi(67)); // G orange
	}

	int PlayKey(int[] pitches){
		Load("record");
		foreach(int pitch in pitches){
			Type("on " + pitch + " 100");
			Type("off " + pitch);
		}
		return parameterTracker.currentKey;
	}
}
