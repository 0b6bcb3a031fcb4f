/// <summary>
/// Settings shared by the scripts: the piano's range, the MIDI devices and where songs are kept.
/// </summary>
public class Values {
	// The 88 keys of a piano, A0 to C8.
	public static int lowNote = 21;
	public static int highNote = 108;

	// Indexes into InputDevice.InstalledDevices and OutputDevice.InstalledDevices.
	public static int inputDevice = 0;
	public static int outputDevice = 0;

	// SongRecorder saves under songFolder/Songs/.
	public static string songFolder = ".";
	// A short song in SongRecorder's file format that ships beside the program.
	public static string defaultSongPath = System.AppContext.BaseDirectory + "Songs/default.txt";

	/// <summary>
	/// Steps round the circle of fifths as parameterTracker.getColourFromSemi does: C gives 0
	/// (red), G 1/12 (orange), D 2/12 (yellow) and so on.
	/// </summary>
	public static float getHueFromPitch(int pitch){
		return (pitch*7%12)/12f;
	}

	public static bool isWhite(int pitch){
		switch(pitch%12){
		case 1: case 3: case 6: case 8: case 10:
			return false;
		}
		return true;
	}
}
