/*
 * Declares a five-value enum and a plain struct pairing a sprite with a length given both as text
 * and as seconds.
 */
using UnityEngine;

	
public enum NoteStatus
{
	Off,
	Triggered,
	Held,
	Sustained,
	Released
};
public struct SongInfo
{
	public Sprite sprite;
	/// <summary>
	/// Nothing here keeps this text in step with lengthInSeconds; whoever fills the struct sets
	/// both.
	/// </summary>
	public string lengthString;
	public float lengthInSeconds;
}
