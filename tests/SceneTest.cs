using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

// The scripts keep static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a scene of the start on the stand-in's frames, at 60 a second of test time, handing typed
/// lines over as the start does.
/// </summary>
public abstract class SceneTest : IDisposable {
	readonly TextWriter console = Console.Out;
	readonly CultureInfo culture = CultureInfo.CurrentCulture;
	protected StringWriter output = new StringWriter();
	protected GameObject piano;
	float time;

	protected SceneTest(){
		Console.SetOut(output);
	}

	/// <summary>
	/// Runs the named method of this class on a fresh load of the scripts, the stand-ins and the
	/// start, as a new process would, so no earlier test's static state is left.
	/// </summary>
	protected object RunFresh(string method, params object[] args){
		Type type = new FreshLoad().LoadFromAssemblyPath(GetType().Assembly.Location).GetType(GetType().FullName);
		object test = Activator.CreateInstance(type);
		try{
			return type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(test, BindingFlags.DoNotWrapExceptions, null, args, null);
		} finally {
			((IDisposable)test).Dispose();
		}
	}

	/// <summary>
	/// Runs the calling test on a fresh load and gives true, or gives false when already on one.
	/// </summary>
	protected bool Fresh([CallerMemberName] string test = null){
		if(AssemblyLoadContext.GetLoadContext(GetType().Assembly) != AssemblyLoadContext.Default)
			return false;
		RunFresh(test);
		return true;
	}

	class FreshLoad : AssemblyLoadContext {
		protected override Assembly Load(AssemblyName name){
			string[] own = { "Scripts", "stubs", "start", "tests" };
			return own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}

	protected void Load(string scene){
		piano = Program.BuildScene(scene);
		Frames(1);
	}

	/// <summary>Hands the lines over, then runs one frame.</summary>
	protected void Type(params string[] lines){
		foreach(string line in lines)
			Program.Hand(line);
		Frames(1);
	}

	protected void Frames(int count){
		for(int i = 0; i < count; i++){
			time += 1 / 60f;
			Player.Frame(time);
		}
	}

	protected void Seconds(float seconds){
		Frames((int)Math.Round(seconds * 60));
	}

	protected string[] MidiOut(){
		return output.ToString().Split('\n').Where(l => l.StartsWith("MIDI out: ")).Select(l => l.Substring(10).Trim()).ToArray();
	}

	public void Dispose(){
		Console.SetOut(console);
		CultureInfo.CurrentCulture = culture;
	}
}
