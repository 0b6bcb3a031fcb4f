using UnityEngine;

/// <summary>
/// Unset means no recent notes are left to judge by.
/// </summary>
public enum PitchStyle
{
	Unset,
	Low,
	Middle,
	High,
	Wide
};

public enum TimeStyle
{
	Unset,
	Slow,
	Neutral,
	Fast
};

public enum VelocityStyle
{
	Unset,
	Light,
	Neutral,
	Heavy,
	Dynamic
};

/// <summary>
/// Tracks recent notes in static fields, so every instance shares one set of readings. Update
/// advances decay and culling each frame, and addNote feeds in new notes.
/// </summary>
public class parameterTracker : MonoBehaviour {
	public static TimeStyle timeStyle = TimeStyle.Unset;
	public static VelocityStyle velocityStyle = VelocityStyle.Unset;
	public static PitchStyle pitchStyle = PitchStyle.Unset;

	private static float velocitySum = 0;
	private static float velocityMax = 1000;
	private static float velocityMin = 1000;
	/// <summary>
	/// pitchMin starts at 1000 and pitchMax at 0 so that any normalised pitch from 0 to 1 replaces
	/// both at once.
	/// </summary>
	private static float pitchMin = 1000;
	private static float pitchMax = 0;
	private static float pitchSum = 0;
	private static float timeSum = 0;

	private static float maxTime = 0;

	//controls how the boxes will widen towards the min/max bounds
	//very low = instant spread to min/max, very high = barely spreads at all
	private static float spreadFalloff = .5f;

	//how many seconds to wait before culling an existing note
	//lowering this will allow for quick changes in style/key, raising this will allow for more consistent readings over time
	private static float cullTime = 5;

	/// <summary>
	/// -1 means no key has been chosen yet, and it never matches a real semitone.
	/// </summary>
	public static int currentKey = -1;
	private static int[] pitchCount = new int[12]; //pitchCount[i] refers to keys with i semitones between their tonic, i.e. pitchCount[0] (c) refers to c major or a minor 
	/// <summary>
	/// keyCount[k] counts the recent notes that belong to the major scale whose tonic is k
	/// semitones above C.
	/// </summary>
	private static int[] keyCount = new int[12];
	/// <summary>
	/// Each entry is {raw MIDI pitch, Time.time}. The raw pitch is kept so the same seven keyCount
	/// slots can be decremented on cull.
	/// </summary>
	private static System.Collections.Generic.List<float[]> lastPitches = new System.Collections.Generic.List<float[]>();

	/// <summary>
	/// Ranges from 0 to 1 once a note has been played, and is -1 before that.
	/// </summary>
	public static float currentVelocity = -1;
	private static System.Collections.Generic.List<float[]> lastVelocities = new System.Collections.Generic.List<float[]>();
	private static float timeOfLastNote = -1;
	public static float velocityAverage = -1;
	public static float velocitySpread = -1;

	public static float timeAverage = -1;
	private static System.Collections.Generic.List<float[]> lastTimes = new System.Collections.Generic.List<float[]>();

	public static float pitchSpread = -1;
	public static float pitchAverage = -1;

	private static System.Collections.Generic.List<float[]> lastPitchPos = new System.Collections.Generic.List<float[]>();

	public static float debugCounter = 0;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < keyCount.Length; i++) {
			keyCount[i] = 0;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Decay and culling run before calculateFinalValues so that the styles reflect this
		// frame's window. The key is refreshed last, after old pitches are dropped.
		updateCurrentVelocity();
		updateVelocityAverage();
		updatePitchAverage();
		updateTimeAverage();
		updateCurrentKey();
		calculateFinalValues();
		debugCounter++;
	}

	//this runs every update for debugging purposes
	public static void calculateFinalValues () 
	{
		//time style
		if (timeAverage == -1) timeStyle = TimeStyle.Unset;
		else if (timeAverage >= 0 && timeAverage < .2) timeStyle = TimeStyle.Fast;
		else if (timeAverage >= .2 && timeAverage < .8) timeStyle = TimeStyle.Neutral;
		else if (timeAverage >= .8) timeStyle = TimeStyle.Slow;
		else timeStyle = TimeStyle.Neutral;

		//velocity style
		if (velocityAverage == -1) velocityStyle = VelocityStyle.Unset;
		else if (velocitySpread > .6) velocityStyle = VelocityStyle.Dynamic;
		else if (velocityAverage >= 0 && velocityAverage < .5) velocityStyle = VelocityStyle.Light;
		else if (velocityAverage >= .5 && velocityAverage < .8) velocityStyle = VelocityStyle.Neutral;
		else if (velocityAverage >= .8) velocityStyle = VelocityStyle.Heavy;
		else velocityStyle = VelocityStyle.Neutral;

		//pitch style
		if (pitchAverage == -1) pitchStyle = PitchStyle.Unset;
		else if (pitchSpread > .4) pitchStyle = PitchStyle.Wide;
		else if (pitchAverage >= 0 && pitchAverage < .3) pitchStyle = PitchStyle.Low;
		else if (pitchAverage >= .3 && pitchAverage < .6) pitchStyle = PitchStyle.Middle;
		else if (pitchAverage >= .6) pitchStyle = PitchStyle.High;
		else pitchStyle = PitchStyle.Middle;
	}

	//actual parameters
	public static void addNote(int pitchI, int velocityI)
	{
		// Maps lowNote to 0 and highNote to 1, so a note halfway between gives .5. Notes outside
		// that range fall below 0 or above 1.
		float pitch = ((float)pitchI - Values.lowNote)/(Values.highNote - Values.lowNote);
		// MIDI velocity runs from 0 to 127, so 127 gives 1 and 64 gives about .504.
		float velocity = (float)velocityI / 127;
		// Only raised here. updateCurrentVelocity lowers it again between notes.
		if (currentVelocity < velocity)	{
			currentVelocity = velocity;
		}
		if (timeOfLastNote != -1) { //ignore the first note hit
			// A gap of 0.05 s or less is not recorded.
			if (Time.time - timeOfLastNote > 0.05) { //ignore any quicker times: user probably just held one key longer than expected
				updateTimeAverage(Time.time-timeOfLastNote); 
			}
		}
		// Set even when the gap was ignored, so the next gap is measured from this note.
		timeOfLastNote = Time.time;
		updateVelocityAverage(velocity);
		updatePitchAverage(pitch);

		//update key information
		lastPitches.Add(new float[] {pitchI, Time.time});
		// Note p belongs to the major scales with tonics p, p+1, p+3, p+5, p+7, p+8 and p+10. For
		// C (0) that is C, C#, D#, F, G, G# and A#.
		keyCount[(pitchI)%12]++;
		keyCount[(pitchI+1)%12]++;
		keyCount[(pitchI+3)%12]++;
		keyCount[(pitchI+5)%12]++;
		keyCount[(pitchI+7)%12]++;
		keyCount[(pitchI+8)%12]++;
		keyCount[(pitchI+10)%12]++;
		currentKey = calculateCurrentKey();
	}
	/// <summary>
	/// Drops notes older than cullTime from the key tally and then re-picks the key.
	/// </summary>
	public static void updateCurrentKey()
	{
		float[] current = new float[2];
		for (int i = 0; i < lastPitches.Count; i++) {
			current = lastPitches[i];
			if (Time.time - current[1] > cullTime) {
				//enough time has passed: count it as old
				keyCount[(int)(current[0])%12]--;
				// These offsets must match the ones in addNote exactly, or keyCount drifts away
				// from the notes actually held in lastPitches.
				keyCount[(int)(current[0]+1)%12]--;
				keyCount[(int)(current[0]+3)%12]--;
				keyCount[(int)(current[0]+5)%12]--;
				keyCount[(int)(current[0]+7)%12]--;
				keyCount[(int)(current[0]+8)%12]--;
				keyCount[(int)(current[0]+10)%12]--;
				lastPitches.RemoveAt(i);
				i--;
			}
		}
		// Before the first note keyCount is all 0, and a pick would be a random key that later
		// notes then keep: currentKey stays -1 until there is a note to judge by.
		if (lastPitches.Count > 0) currentKey = calculateCurrentKey();
	}
	//lets "currentVelocity" fall off over time since the last note
	public static void updateCurrentVelocity()
	{
		if (timeOfLastNote == -1) { //no notes recorded yet
			currentVelocity = -1;
		}
		else if (timeOfLastNote == Time.time) {
			//do nothing, this is a note being triggered now
		}
		else {
			float timeSince = Time.time - timeOfLastNote;
			// The amount subtracted each frame grows with the time since the last note. One second
			// after a note it is .04 per frame. The guard stops it from taking the value past that
			// step.
			if (currentVelocity > timeSince * .04) {
				currentVelocity -= timeSince * .04f;
			}
		}
	}
	//first updateTimeAverage: run whenever a new note is hit
	public static void updateTimeAverage(float newTime)
	{
		// maxTime only ever grows here.
		if (newTime > maxTime) maxTime = newTime;

		float[] time = {newTime, Time.time};
		lastTimes.Add(time);
		timeSum += newTime;
		timeSum = 0;
		float totalWeight = 0;

		float[] tempTimeData = new float[2];
		for (int i = 0; i < lastTimes.Count; i++) {
			//cull out old items
			while (i < lastTimes.Count && Time.time - lastTimes[i][1] > cullTime) {
				//enough time has passed: count it as old
				lastTimes.RemoveAt(i);
			}
			if (i == lastTimes.Count) break; //in case something was culled out this set
			lastTimes[i].CopyTo(tempTimeData, 0);
			// Weight falls linearly from 1 for a brand-new entry to 0 once it is cullTime
			// old, so a 2 s old gap weighs .6.
			float weight = 1 - ((Time.time - tempTimeData[1]) / cullTime);
			tempTimeData[0] = tempTimeData[0] * weight;
			totalWeight += weight;
			timeSum += tempTimeData[0];
		}
		// This is a weighted mean. For example, gaps .5 (weight 1) and .3 (weight .5) give (.5 +
		// .15) / 1.5 ≈ .43. It divides by zero when totalWeight is 0.
		timeAverage = timeSum / totalWeight;
		if (lastTimes.Count == 0) {
			timeAverage = -1;
			return;
		}
	}
	//second updateTimeAverage: runs once every Update cycle - culls out old items and updates the average
	public static void updateTimeAverage()
	{
		// -1 makes calculateFinalValues report TimeStyle.Unset.
		if (lastTimes.Count == 0) {
			timeAverage = -1;
			return;
		}
		timeSum = 0;
		float totalWeight = 0;

		float[] tempTimeData = new float[2];
		for (int i = 0; i < lastTimes.Count; i++) {
			//cull out old items
			while (i < lastTimes.Count && Time.time - lastTimes[i][1] > cullTime) {
				lastTimes.RemoveAt(i);
			}

			// RemoveAt shifts later entries down, so i can equal Count after the last entry is
			// culled.
			if (i == lastTimes.Count) break; //in case something was culled out this set
			lastTimes[i].CopyTo(tempTimeData, 0);
			float weight = 1 - ((Time.time - tempTimeData[1]) / cullTime);
			tempTimeData[0] = tempTimeData[0] * weight;
			totalWeight += weight;
			timeSum += tempTimeData[0];
		}
		timeAverage = timeSum / totalWeight;
		if (lastTimes.Count == 0) {
			timeAverage = -1;
			return;
		}
	}
	//first updateVelocityAverage: run whenever a new note is hit, and also culls out old items
	public static void updateVelocityAverage(float newVel)
	{
		// The new velocity is appended before the weighted average, so it counts with weight 1.
		float[] velocity = {newVel, Time.time};
		lastVelocities.Add(velocity);
		velocitySum = 0;
		float totalWeight = 0;

		float[] tempVeloData = new float[2];
		for (int i = 0; i < lastVelocities.Count; i++) {
			//cull out old items
			while (i < lastVelocities.Count && Time.time - lastVelocities[i][1] > cullTime) {
				//enough time has passed: count it as old
				lastVelocities.RemoveAt(i);
			}

			if (i == lastVelocities.Count) break; //in case something was culled out this set
			lastVelocities[i].CopyTo(tempVeloData, 0);
			float weight = 1 - ((Time.time - tempVeloData[1]) / cullTime);
			tempVeloData[0] = tempVeloData[0] * weight;
			totalWeight += weight;
			velocitySum += tempVeloData[0];
		}
		velocityAverage = velocitySum / totalWeight;

		if (lastVelocities.Count == 0) {
			velocityMin = newVel;
			velocityMax = newVel;
			velocitySpread = 0;
		}
		else {
			//get current min and max
			float[] tempVeloSpread = new float[2];
			float tempVeloMax = newVel;
			float tempVeloMin = newVel;
			for (int i = 0; i < lastVelocities.Count; i++) {
				lastVelocities[i].CopyTo(tempVeloSpread, 0);
				if (tempVeloMax < tempVeloSpread[0]) tempVeloMax = tempVeloSpread[0];
				if (tempVeloMin > tempVeloSpread[0]) tempVeloMin = tempVeloSpread[0];
			}
			velocityMin = tempVeloMin;
			velocityMax = tempVeloMax;

			//spread min and max toward each other - the currently running average is halfway between them
			float currentMidpoint = velocityMin + ((velocityMax - velocityMin) / 2);
			tempVeloMax = 0;
			tempVeloMin = 1000;
			for (int i = 0; i < lastVelocities.Count; i++) {
				lastVelocities[i].CopyTo(tempVeloSpread, 0);
				float diff = currentMidpoint - tempVeloSpread[0];
				// cullTime / spreadFalloff is 10 s, so an entry 3 s old moves 30% of the way
				// toward the midpoint. Older entries narrow the spread more.
				float amount = (Time.time - tempVeloSpread[1]) / (cullTime/spreadFalloff);
				tempVeloSpread[0] += amount * diff;
				if (tempVeloSpread[0] < tempVeloMin) tempVeloMin = tempVeloSpread[0];
				if (tempVeloSpread[0] > tempVeloMax) tempVeloMax = tempVeloSpread[0];
			}
			velocityMin = tempVeloMin;
			velocityMax = tempVeloMax;

			// With this pull-in, the spread is at most velocityMax - velocityMin of the raw
			// values, and it shrinks as notes age.
			velocitySpread = velocityMax - velocityMin;
		}
	}
	//second updateVelocityAverage: runs once every Update cycle - only culls out old items and updates the average
	public static void updateVelocityAverage()
	{
		// With no entries, both values are -1, which calculateFinalValues reads as
		// VelocityStyle.Unset.
		if (lastVelocities.Count == 0) {
			//enough time has passed: count it as old
			velocitySpread = -1;
			velocityAverage = -1;
			return;
		}

		velocitySum = 0;
		float totalWeight = 0;

		float[] tempVeloData = new float[2];
		for (int i = 0; i < lastVelocities.Count; i++) {
			//cull out old items
			while (i < lastVelocities.Count && Time.time - lastVelocities[i][1] > cullTime) {
				//enough time has passed: count it as old
				lastVelocities.RemoveAt(i);
			}

			if (i == lastVelocities.Count) break; //in case something was culled out this set
			lastVelocities[i].CopyTo(tempVeloData, 0);
			float weight = 1 - ((Time.time - tempVeloData[1]) / cullTime);
			tempVeloData[0] = tempVeloData[0] * weight;
			totalWeight += weight;
			velocitySum += tempVeloData[0];
		}
		velocityAverage = velocitySum / totalWeight;

		if (lastVelocities.Count == 0) {
			//enough time has passed: count it as old
			velocitySpread = -1;
			velocityAverage = -1;
			return;
		}

		//get current min and max
		float[] tempVeloSpread = new float[2];
		// The min starts at 1000 and the max at 0 so that the first entry replaces both, since
		// velocities lie from 0 to 1.
		float tempVeloMax = 0;
		float tempVeloMin = 1000;
		for (int i = 0; i < lastVelocities.Count; i++) {
			lastVelocities[i].CopyTo(tempVeloSpread, 0);
			if (tempVeloMax < tempVeloSpread[0]) tempVeloMax = tempVeloSpread[0];
			if (tempVeloMin > tempVeloSpread[0]) tempVeloMin = tempVeloSpread[0];
		}
		velocityMin = tempVeloMin;
		velocityMax = tempVeloMax;

		//spread min and max toward each other - the currently running average is halfway between them
		float currentMidpoint = velocityMin + ((velocityMax - velocityMin) / 2);
		tempVeloMax = 0;
		tempVeloMin = 1000;
		for (int i = 0; i < lastVelocities.Count; i++) {
			lastVelocities[i].CopyTo(tempVeloSpread, 0);
			float diff = currentMidpoint - tempVeloSpread[0];
			float amount = (Time.time - tempVeloSpread[1]) / (cullTime /spreadFalloff);
			tempVeloSpread[0] += amount * diff;
			if (tempVeloSpread[0] < tempVeloMin) tempVeloMin = tempVeloSpread[0];
			if (tempVeloSpread[0] > tempVeloMax) tempVeloMax = tempVeloSpread[0];
		}
		velocityMin = tempVeloMin;
		velocityMax = tempVeloMax;

		velocitySpread = tempVeloMax - tempVeloMin;
	}
	//first updatePitchAverage: run whenever a note is hit, and also culls out old notes
	public static void updatePitchAverage(float newPitch)
	{
		//get spread first
		if (lastPitchPos.Count == 0) {
			//no old notes, simple
			pitchMin = newPitch;
			pitchMax = newPitch;
		}
		else {
			float[] tempPitchSpread = new float[2];
			float tempPitchMax = newPitch;
			float tempPitchMin = newPitch;
			for (int i = 0; i < lastPitchPos.Count; i++) {
				tempPitchSpread = lastPitchPos[i];
				if (tempPitchMax < tempPitchSpread[0]) tempPitchMax = tempPitchSpread[0];
				if (tempPitchMin > tempPitchSpread[0]) tempPitchMin = tempPitchSpread[0];
			}
			pitchMin = tempPitchMin;
			pitchMax = tempPitchMax;
		}
		pitchSpread = pitchMax - pitchMin;

		//then update pitch average
		float[] pitch = {newPitch, Time.time};
		// The new pitch is added only after the first spread pass, then it joins the weighted
		// average.
		lastPitchPos.Add(pitch);
		pitchSum = 0;
		float totalWeight = 0;

		float[] tempPitchData = new float[2];
		for (int i = 0; i < lastPitchPos.Count; i++) {
			//cull out old items
			while (i < lastPitchPos.Count && Time.time - lastPitchPos[i][1] > cullTime) {
				//enough time has passed: count it as old
				lastPitchPos.RemoveAt(i);
			}

			if (i == lastPitchPos.Count) break; //in case something was culled out this set
			lastPitchPos[i].CopyTo(tempPitchData, 0);
			float weight = 1 - ((Time.time - tempPitchData[1]) / cullTime);
			tempPitchData[0] = tempPitchData[0] * weight;
			totalWeight += weight;
			pitchSum += tempPitchData[0];
		}
		pitchAverage = pitchSum / totalWeight;

		//finally, spread min/max - this does NOT currently scale - spreading only moveds min/max a fraction of (difference from current average)
		if (lastPitchPos.Count == 0) { //we just culled a set and have no more notes currently open	
			pitchMin = newPitch;
			pitchMax = newPitch;
			pitchSpread = 0;
		}
		else {
			float[] tempPitchSpread = new float[2];
			float tempPitchMax = newPitch;
			float tempPitchMin = newPitch;
			for (int i = 0; i < lastPitchPos.Count; i++) {
				lastPitchPos[i].CopyTo(tempPitchSpread, 0);
				if (tempPitchMax < tempPitchSpread[0]) tempPitchMax = tempPitchSpread[0];
				if (tempPitchMin > tempPitchSpread[0]) tempPitchMin = tempPitchSpread[0];
			}
			//spread min and max toward each other - the currently running average is halfway between them
			float currentMidpoint = tempPitchMin + ((tempPitchMax - tempPitchMin) / 2);
			tempPitchMax = 0;
			tempPitchMin = 1000;
			for (int i = 0; i < lastPitchPos.Count; i++) {
				lastPitchPos[i].CopyTo(tempPitchSpread, 0);
				float diff = currentMidpoint - tempPitchSpread[0];
				float amount = (Time.time - tempPitchSpread[1]) / (cullTime/spreadFalloff);
				tempPitchSpread[0] += amount * diff;
				if (tempPitchSpread[0] < tempPitchMin) tempPitchMin = tempPitchSpread[0];
				if (tempPitchSpread[0] > tempPitchMax) tempPitchMax = tempPitchSpread[0];
			}
			pitchMin = tempPitchMin;
			pitchMax = tempPitchMax;
			pitchSpread = tempPitchMax - tempPitchMin;
		}
	}
	//second updatePitchAverage: runs once every update cycle: culls out old items and updates the average and spread
	public static void updatePitchAverage()
	{
		// -1 makes calculateFinalValues report PitchStyle.Unset.
		if (lastPitchPos.Count == 0) {
			//enough time has passed: count it as old
			pitchSpread = -1;
			pitchAverage = -1;
			return;
		}
		pitchSum = 0;
		float totalWeight = 0;

		float[] tempPitchData = new float[2];
		for (int i = 0; i < lastPitchPos.Count; i++) {
			//cull out old items
			while (i < lastPitchPos.Count && Time.time - lastPitchPos[i][1] > cullTime) {
				//enough time has passed: count it as old
				lastPitchPos.RemoveAt(i);
			}

			if (i == lastPitchPos.Count) break; //in case something was culled out this set
			lastPitchPos[i].CopyTo(tempPitchData, 0);
			float weight = 1 - ((Time.time - tempPitchData[1]) / cullTime);
			tempPitchData[0] = tempPitchData[0] * weight;
			totalWeight += weight;
			pitchSum += tempPitchData[0];
		}
		pitchAverage = pitchSum / totalWeight;
		if (lastPitchPos.Count == 0) {
			pitchSpread = -1;
			pitchAverage = -1;
			return;
		}

		//finally, update spread
		float[] tempPitchSpread = new float[2];
		// The min starts at 1000 and the max at 0 so that the first stored pitch replaces both.
		float tempPitchMax = 0;
		float tempPitchMin = 1000;
		for (int i = 0; i < lastPitchPos.Count; i++) {
			lastPitchPos[i].CopyTo(tempPitchSpread, 0);
			if (tempPitchMax < tempPitchSpread[0]) tempPitchMax = tempPitchSpread[0];
			if (tempPitchMin > tempPitchSpread[0]) tempPitchMin = tempPitchSpread[0];
		}
		//spread min and max toward each other - the currently running average is halfway between them
		float currentMidpoint = tempPitchMin + ((tempPitchMax - tempPitchMin) / 2);
		tempPitchMax = 0;
		tempPitchMin = 1000;
		for (int i = 0; i < lastPitchPos.Count; i++) {
			lastPitchPos[i].CopyTo(tempPitchSpread, 0);
			float diff = currentMidpoint - tempPitchSpread[0];
			float amount = (Time.time - tempPitchSpread[1]) / (cullTime/spreadFalloff);
			tempPitchSpread[0] += amount * diff;
			if (tempPitchSpread[0] < tempPitchMin) tempPitchMin = tempPitchSpread[0];
			if (tempPitchSpread[0] > tempPitchMax) tempPitchMax = tempPitchSpread[0];
		}
		pitchMin = tempPitchMin;
		pitchMax = tempPitchMax;
		pitchSpread = tempPitchMax - tempPitchMin;
	}

	//can only be called after adding notes to keyCount
	public static int calculateCurrentKey() 
	{
		//get most common count(s)
		int leadCount = 0;
		// Strict > keeps the lowest index among tied counts. When every count is 0, leadValue
		// stays 0.
		int leadValue = 0;
		for (int i = 0; i < keyCount.Length; i++) {
			if (keyCount[i] > leadCount) {
				leadCount = keyCount[i];
				leadValue = i;
			}
		}

		//tally number of other counts that share that value
		int counter = 0;
		for (int i = 0; i < keyCount.Length; i++) {
			if ((i != leadValue) && (keyCount[i] == leadCount))	counter++;
		}

		// One slot for the leader plus one for each tie. When all twelve counts are equal, all
		// twelve keys are listed.
		int[] mostValues = new int[counter+1];
		int current = 0;
		// Filled in ascending key order, so mostValues[0] is the lowest tied key.
		for (int i = 0; i < keyCount.Length; i++) {
			if (keyCount[i] == leadCount) {
				mostValues[current] = i;
				current++;
			}
		}

		//this process semi-randomizes which "tied" key is shown: if the current key hasn't changed, you'll see the current key
		//if the current key HAS changed, you'll get a new value from value pair
		//(this is useful for songs that has gray-note confusion: piano/c major and guitar/g major can get confused, but since in reality
		//its a false reading, the current key will remain unchanged. once it actually changes though, it changes to the entirely new key)
		for (int i = 0; i < mostValues.Length; i++) {
			// If the current key is among the tied leaders, it is kept, so ties do not make the
			// shown key flicker.
			if (mostValues[i] == currentKey) return currentKey;
		}


		//this function handles identifying whether natural minor and major duplicates should effect the final key
		//use the notes to find which of the original lead values has a distance 7 to the "most seen" value
		
		//create array detailing whether FIFTH above key exists
		int[] sharedValues = new int[mostValues.Length];
		for (int i = 0; i < mostValues.Length; i++) {
			sharedValues[i] = keyCount[mostValues[i]] + keyCount[(mostValues[i]+7)%12];
		}

		//do basically the same with this array
		leadCount = 0;
		leadValue = 0;
		for (int i = 0; i < sharedValues.Length; i++) {
			if (sharedValues[i] > leadCount) {
				leadCount = sharedValues[i];
				leadValue = i;
			}
		}

		counter = 0;
		for (int i = 0; i < sharedValues.Length; i++) {
			if (i != leadValue && sharedValues[i] == leadCount) counter++;
		}

		if (counter > 0) {
			//flip a coin to see if we accept this IV value as dominant
			int indexIntoIndex = Random.Range(0, counter);
			int z = 0;
			for (int i = 0; i < sharedValues.Length; i++) {
				if (sharedValues[i] == leadCount) {
					if (z == indexIntoIndex) return mostValues[i];
					z++;
				}
			}
			Debug.Log("Error: something is wrong with my key-detection algorithm! D:");
			return mostValues[leadValue];
		}
		else {
			//mostValues[leadValue] is correct
			return mostValues[leadValue];
		}
	}

	/// <summary>
	/// Hues step around the colour wheel in circle-of-fifths order (C, G, D, A, ...), so keys a
	/// fifth apart get neighbouring colours.
	/// </summary>
	public static Color getColourFromSemi(int pitch)
	{
		// C# % keeps the sign, so a negative pitch gives a negative remainder, matches no case and
		// returns white.
		pitch = pitch%12;
		switch(pitch)
		{
		case 0: //C
			return new Color(1, 0, 0);
		case 7: //G
			return new Color(1f, .5f, 0);
		case 2: //D
			return new Color(1, 1, 0);
		case 9: //A
			return new Color(.5f, 1, 0);
		case 4: //E
			return new Color(0, 1, 0);
		case 11: //B
			return new Color(0, 1, .5f);
		case 6: //F#
			return new Color(0, 1, 1);
		case 1: //C#
			return new Color(0, .5f, 1);
		case 8: //G#
			return new Color(0, 0, 1);
		case 3: //D#
			return new Color(.5f, 0, 1);
		case 10: //Bb
			return new Color(1, 0, 1);
		case 5: //F
			return new Color(1, 0, .5f);
		}
		return Color.white;
	}
}
