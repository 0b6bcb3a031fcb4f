// Stand-in for the Unity engine, which this machine lacks: only the members the scripts call,
// and Player, which does what Unity's player does for them frame by frame. Nothing is rendered:
// Graphics.DrawMesh keeps the current frame's calls so a caller can read what would be drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public static Object Instantiate(Object original){
			return (Object)original.MemberwiseClone();
		}
	}

	public class Component : Object {
		public GameObject gameObject;
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void StartCoroutine(IEnumerator routine){
			Player.StartCoroutine(routine);
		}
	}

	public class GameObject : Object {
		public string name;
		internal List<Component> components = new List<Component>();

		public GameObject(string name){
			this.name = name;
			Player.scene.Add(this);
		}
		public static GameObject Find(string name){
			return Player.scene.Find(o => o.name == name);
		}
		public T GetComponent<T>() where T : Component {
			return components.Find(c => c is T) as T;
		}
		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	/// <summary>
	/// The player loop: Start once before a behaviour's first Update, Update once a frame, then
	/// the coroutines that are due.
	/// </summary>
	public static class Player {
		class Routine { public IEnumerator body; public float resumeAt; }

		internal static List<GameObject> scene = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();

		public static void Frame(float time){
			Time.deltaTime = time - Time.time;
			Time.time = time;
			Graphics.drawn.Clear();
			Routine[] due = routines.ToArray();
			foreach(MonoBehaviour behaviour in Behaviours()){
				if(!behaviour.started){
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			}
			foreach(MonoBehaviour behaviour in Behaviours()){
				Send(behaviour, "Update");
			}
			foreach(Routine routine in due){
				if(time >= routine.resumeAt && !Step(routine)){
					routines.Remove(routine);
				}
			}
			Input.EndFrame();
		}

		internal static void StartCoroutine(IEnumerator body){
			Routine routine = new Routine{ body = body };
			if(Step(routine)){
				routines.Add(routine);
			}
		}

		// yield return null resumes next frame, a WaitForSeconds once Time.time has passed it.
		static bool Step(Routine routine){
			if(!routine.body.MoveNext()){
				return false;
			}
			WaitForSeconds wait = routine.body.Current as WaitForSeconds;
			routine.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
			return true;
		}

		internal static void SendAll(string message){
			foreach(MonoBehaviour behaviour in Behaviours()){
				Send(behaviour, message);
			}
		}

		static List<MonoBehaviour> Behaviours(){
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach(GameObject o in scene){
				foreach(Component c in o.components){
					if(c is MonoBehaviour){
						behaviours.Add((MonoBehaviour)c);
					}
				}
			}
			return behaviours;
		}

		static void Send(MonoBehaviour behaviour, string message){
			MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(method != null){
				method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}

	public static class Application {
		public static bool isPlaying = true;

		/// <summary>
		/// The other scenes are not part of this project: the scene is left and the player stops.
		/// </summary>
		public static void LoadLevel(string name){
			Console.WriteLine("LoadLevel " + name);
			isPlaying = false;
		}
		public static void Quit(){
			Player.SendAll("OnApplicationQuit");
			isPlaying = false;
		}
	}

	public static class Time {
		public static float time = 0;
		public static float deltaTime = 0;
	}

	public enum KeyCode { Space, Escape, Q, E }

	/// <summary>
	/// PressKey and Scroll hand over the next frame's input; GetAxis has one axis, the mouse wheel.
	/// </summary>
	public static class Input {
		static List<KeyCode> keysDown = new List<KeyCode>();
		static float scroll = 0;

		public static bool GetKeyDown(KeyCode key){
			return keysDown.Contains(key);
		}
		public static float GetAxis(string axisName){
			return scroll;
		}
		public static void PressKey(KeyCode key){
			keysDown.Add(key);
		}
		public static void Scroll(float amount){
			scroll += amount;
		}
		internal static void EndFrame(){
			keysDown.Clear();
			scroll = 0;
		}
	}

	public static class Debug {
		public static void Log(object message){
			Console.WriteLine(message);
		}
		public static void LogError(object message){
			Console.Error.WriteLine(message);
		}
	}

	public static class Resources {
		/// <summary>
		/// Finds a material under the Resources folder copied beside the program, or gives null.
		/// </summary>
		public static Object Load(string path){
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".mat");
			return File.Exists(file) ? new Material() : null;
		}
	}

	public class Mesh : Object {
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
	}

	public class Sprite : Object {
	}

	public class Material : Object {
		public Color color = Color.white;

		internal Material(){
		}
		public Material(Material source){
			color = source.color;
		}
		// The stand-in keeps only the main colour, _Color.
		public void SetColor(string name, Color value){
			color = value;
		}
	}

	public class Camera : Component {
		public float orthographicSize = 5;
		public float aspect = 1;
	}

	public static class Graphics {
		public static List<(Mesh mesh, Matrix4x4 matrix, Material material)> drawn = new List<(Mesh, Matrix4x4, Material)>();

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer){
			drawn.Add((mesh, matrix, material));
		}
	}

	/// <summary>
	/// Keeps the position and scale of a transform; rotations are not kept, nothing is rendered.
	/// </summary>
	public struct Matrix4x4 {
		public Vector3 position;
		public Vector3 scale;

		public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale){
			return new Matrix4x4{ position = position, scale = scale };
		}
	}

	public struct Quaternion {
		public static Quaternion identity = new Quaternion();

		public static Quaternion Euler(float x, float y, float z){
			return identity;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z){
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b){
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1;
		}
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0); } }

		public static Color Lerp(Color from, Color to, float t){
			t = Mathf.Clamp01(t);
			return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t);
		}
	}

	public static class Mathf {
		public static float Clamp01(float value){
			return value < 0 ? 0 : value > 1 ? 1 : value;
		}
		public static float Lerp(float from, float to, float t){
			return from + (to - from) * Clamp01(t);
		}
		public static float InverseLerp(float from, float to, float value){
			return from == to ? 0 : Clamp01((value - from) / (to - from));
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		// The maximum is excluded.
		public static int Range(int min, int max){
			return random.Next(min, max);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds){
			this.seconds = seconds;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}
}
