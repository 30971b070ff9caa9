using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The engine stand-in's player loop, which every job of the game runs on: scene loads with their placeholders,
/// the order of the MonoBehaviour messages, coroutine waits, Instantiate and DontDestroyOnLoad.
/// </summary>
[Collection("Engine")]
public class EngineTests : IDisposable
{
	private static readonly List<string> s_calls = new List<string>();

	public EngineTests()
	{
		EngineLoop.Reset();
		s_calls.Clear();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Serializable]
	public class Settings
	{
		public GameObject m_marker;
		public List<int> m_values;
	}

	public class Recorder : MonoBehaviour
	{
		public string m_label;
		public GameObject m_art;
		[SerializeField] private Recorder m_partner = null;
		public Settings m_settings;
		public int[] m_counts;

		public Recorder Partner { get { return m_partner; } }

		private void Awake() { s_calls.Add(m_label + ".Awake art=" + (m_art != null) + " settings=" + (m_settings != null && m_settings.m_marker != null)); }
		private void OnEnable() { s_calls.Add(m_label + ".OnEnable"); }
		private void Start() { s_calls.Add(m_label + ".Start"); }
		private void Update() { s_calls.Add(m_label + ".Update"); }
		private void OnDisable() { s_calls.Add(m_label + ".OnDisable"); }
		private void OnDestroy() { s_calls.Add(m_label + ".OnDestroy"); }
	}

	public class Waiter : MonoBehaviour
	{
		public IEnumerator Run()
		{
			s_calls.Add("begin " + Time.frameCount);
			yield return null;
			s_calls.Add("next frame " + Time.frameCount);
			yield return new WaitForSeconds(0.1f);
			s_calls.Add("after 0.1s " + Time.frameCount);
			yield return Nested();
			s_calls.Add("after nested " + Time.frameCount);
			yield return new WaitForEndOfFrame();
			s_calls.Add("end of frame " + Time.frameCount);
		}

		private IEnumerator Nested()
		{
			yield return null;
			s_calls.Add("nested " + Time.frameCount);
		}

		public IEnumerator Forever()
		{
			while (true)
			{
				s_calls.Add("tick " + Time.frameCount);
				yield return null;
			}
		}

		private void LateUpdate() { s_calls.Add("LateUpdate " + Time.frameCount); }
	}

	public class Holder : MonoBehaviour
	{
		public Transform m_child;
		public List<string> m_names = new List<string>();
		public GameObject m_outside;
	}

	[Fact]
	public void SceneLoadFillsPlaceholdersThenWakesInCreationOrderAndStartsBeforeFirstUpdate()
	{
		Recorder b = null;
		SceneManager.RegisterScene("Test", () =>
		{
			new GameObject("A").AddComponent<Recorder>().m_label = "a";
			b = new GameObject("B").AddComponent<Recorder>();
			b.m_label = "b";
			b.gameObject.SetActive(false);
			Assert.Empty(s_calls);
		});
		List<string> loaded = new List<string>();
		SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name + " after " + s_calls.Count);

		EngineLoop.LoadFirstScene("Test");

		// Awake already sees the placeholders; the placeholder Recorders wake after the scene's own.
		Assert.Equal(new[] { "a.Awake art=True settings=True", "a.OnEnable", ".Awake art=True settings=True", ".OnEnable" }, s_calls.GetRange(0, 4));
		Assert.DoesNotContain(s_calls, c => c.StartsWith("b."));
		Assert.Equal(new[] { "Test after " + s_calls.Count }, loaded);
		Recorder a = GameObject.Find("A").GetComponent<Recorder>();
		Assert.Same(a.transform, a.m_art.transform.parent);
		Assert.Equal("m_partner", a.Partner.name);
		Assert.Empty(a.m_counts);
		Assert.Empty(a.m_settings.m_values);
		// Placeholders are filled down to a depth of 3, so the chain of partners ends.
		Assert.NotNull(a.Partner.Partner.Partner);
		Assert.Null(a.Partner.Partner.Partner.Partner);

		s_calls.Clear();
		EngineLoop.Step();
		Assert.Equal("a.Start", s_calls[0]);
		Assert.True(s_calls.IndexOf("a.Update") > s_calls.IndexOf("a.Start"));

		s_calls.Clear();
		b.gameObject.SetActive(true);
		Assert.Equal(new[] { "b.Awake art=True settings=True", "b.OnEnable" }, s_calls.GetRange(0, 2));

		s_calls.Clear();
		UnityEngine.Object.Destroy(b.gameObject);
		Assert.True(b != null);
		EngineLoop.Step();
		Assert.Contains("b.OnDisable", s_calls);
		Assert.Contains("b.OnDestroy", s_calls);
		Assert.True(b == null);
		Assert.Null(GameObject.Find("B"));
	}

	[Fact]
	public void CoroutinesWaitForFramesScaledTimeNestedRoutinesAndEndOfFrameAndStopOnDeactivation()
	{
		Waiter waiter = new GameObject("W").AddComponent<Waiter>();
		waiter.StartCoroutine(waiter.Run());
		Assert.Equal(new[] { "begin 0" }, s_calls);

		EngineLoop.Run(5);

		s_calls.RemoveAll(c => c.StartsWith("LateUpdate") && c != "LateUpdate 4");
		Assert.Equal(new[] { "begin 0", "next frame 0", "after 0.1s 3", "nested 4", "after nested 4", "LateUpdate 4", "end of frame 4" }, s_calls);

		s_calls.Clear();
		waiter.StartCoroutine(waiter.Forever());
		EngineLoop.Step();
		waiter.gameObject.SetActive(false);
		waiter.gameObject.SetActive(true);
		EngineLoop.Run(2);
		// Once at once, once in the next frame, then no more: deactivation stopped it for good.
		Assert.Equal(new[] { "tick 5", "tick 5" }, s_calls.FindAll(c => c.StartsWith("tick")));
	}

	[Fact]
	public void InstantiateCopiesTheTreeAndPointsInnerReferencesAtTheCopy()
	{
		GameObject outside = new GameObject("Outside");
		Holder source = new GameObject("Src").AddComponent<Holder>();
		GameObject child = new GameObject("Child");
		child.transform.SetParent(source.transform, false);
		child.transform.localPosition = new Vector3(1f, 2f, 3f);
		child.AddComponent<Recorder>().m_label = "c";
		source.m_child = child.transform;
		source.m_names.Add("x");
		source.m_outside = outside;
		s_calls.Clear();

		Holder copy = UnityEngine.Object.Instantiate(source, new Vector3(10f, 0f, 0f), Quaternion.identity);

		Assert.Equal("Src(Clone)", copy.name);
		Assert.NotSame(source.m_child, copy.m_child);
		Assert.Same(copy.transform.GetChild(0), copy.m_child);
		Assert.Equal(new Vector3(11f, 2f, 3f), copy.m_child.position);
		Assert.Equal("c", copy.m_child.GetComponent<Recorder>().m_label);
		Assert.NotSame(source.m_names, copy.m_names);
		Assert.Equal(new[] { "x" }, copy.m_names);
		Assert.Same(outside, copy.m_outside);
		Assert.Equal(new[] { "c.Awake art=False settings=False", "c.OnEnable" }, s_calls);
	}

	[Fact]
	public void SingleLoadKeepsOnlyDontDestroyOnLoadAndAsyncLoadHoldsAtNinetyPercent()
	{
		SceneManager.RegisterScene("One", () =>
		{
			new GameObject("Keep");
			new GameObject("Lose");
		});
		SceneManager.RegisterScene("Two", typeof(Holder));
		List<string> errors = new List<string>();
		Application.logMessageReceived += (message, stack, type) =>
		{
			if (type == LogType.Error)
			{
				errors.Add(message);
			}
		};
		EngineLoop.LoadFirstScene("One");
		UnityEngine.Object.DontDestroyOnLoad(GameObject.Find("Keep"));

		AsyncOperation op = SceneManager.LoadSceneAsync("Two", LoadSceneMode.Single);
		op.allowSceneActivation = false;
		EngineLoop.Run(5);
		Assert.Equal(0.9f, op.progress);
		Assert.False(op.isDone);
		Assert.NotNull(GameObject.Find("Lose"));

		op.allowSceneActivation = true;
		EngineLoop.Step();
		Assert.True(op.isDone);
		Assert.Equal("Two", SceneManager.GetActiveScene().name);
		Assert.NotNull(GameObject.Find("Holder").GetComponent<Holder>());
		Assert.NotNull(GameObject.Find("Keep"));
		Assert.Null(GameObject.Find("Lose"));

		AsyncOperation missing = SceneManager.LoadSceneAsync("Missing", LoadSceneMode.Additive);
		EngineLoop.Run(2);
		Assert.True(missing.isDone);
		Assert.Single(errors);
		Assert.NotNull(GameObject.Find("Holder"));
	}
}
