using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues dialogs and shows them one at a time, each over its background, once its delay has run
/// out in real time; the next one shows when the open dialog closes. The dialogs, definitions and
/// backgrounds are the ones under the loaded screen groups, found by name. The manager's object is
/// made on first use and lives across scenes.
/// </summary>
public class PTUIDialogManager : MonoBehaviour
{
	public enum BackgroundMode
	{
		Blur,
		Solid,
	}

	private class Entry
	{
		public PTUIDialogBase dialog;
		public PTUIDialogDefinition definition;
		public BackgroundMode mode;
		public float delay;
		public float maxAlpha;
	}

	private static PTUIDialogManager s_instance = null;
	private static List<Entry> s_queue = new List<Entry>();
	private static PTUIDialogBase s_activeDialog = null;
	private static PTUIDialogBoxBackground s_background = null;
	private static float s_backgroundMaxAlpha = 1.0f;

	public static void QueueDialog(PTUIDialogDefinition definition, BackgroundMode mode = BackgroundMode.Blur, float delay = 0.0f)
	{
		Enqueue(null, definition, mode, delay);
	}

	public static void QueueDialog(PTUIDialogBase dialog, BackgroundMode mode = BackgroundMode.Blur, float delay = 0.0f)
	{
		Enqueue(dialog, null, mode, delay);
	}

	/// <summary>
	/// Applies to the background of the next dialog queued.
	/// </summary>
	public static void SetBackgroundMaxAlpha(float maxAlpha)
	{
		s_backgroundMaxAlpha = maxAlpha;
	}

	public static PTUIDialogBase GetListedDialog(string strName)
	{
		return PTUIScreenGroup.FindListed<PTUIDialogBase>(strName);
	}

	public static PTUIDialogDefinition GetListedDialogDef(string strName)
	{
		return PTUIScreenGroup.FindListed<PTUIDialogDefinition>(strName);
	}

	/// <summary>
	/// The plain PTUIDefaultDialog of the loaded groups, which shows definitions that name no
	/// dialog of their own.
	/// </summary>
	public static PTUIDefaultDialog GetDefaultDialog()
	{
		List<PTUIDefaultDialog> dialogs = PTUIScreenGroup.FindAllListed<PTUIDefaultDialog>();
		for (int i = 0; i < dialogs.Count; i++)
		{
			if (dialogs[i].GetType() == typeof(PTUIDefaultDialog))
			{
				return dialogs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// True once the dialogs are loaded.
	/// </summary>
	public static bool IsReady()
	{
		return GetDefaultDialog() != null;
	}

	public static PTUIDialogBase GetActiveDialog()
	{
		if (s_activeDialog != null && s_activeDialog.IsOpen())
		{
			return s_activeDialog;
		}
		return null;
	}

	public static bool IsDialogActive()
	{
		return GetActiveDialog() != null;
	}

	public static bool IsDialogQueued()
	{
		return s_queue.Count > 0;
	}

	public static bool IsDialogActiveOrQueued()
	{
		return IsDialogActive() || IsDialogQueued();
	}

	private static void Enqueue(PTUIDialogBase dialog, PTUIDialogDefinition definition, BackgroundMode mode, float delay)
	{
		if (s_instance == null)
		{
			GameObject oNewGameObject = new GameObject("[UIDialogManager]");
			DontDestroyOnLoad(oNewGameObject);
			s_instance = oNewGameObject.AddComponent<PTUIDialogManager>();
		}

		Entry entry = new Entry();
		entry.dialog = dialog;
		entry.definition = definition;
		entry.mode = mode;
		entry.delay = delay;
		entry.maxAlpha = s_backgroundMaxAlpha;
		s_backgroundMaxAlpha = 1.0f;
		s_queue.Add(entry);

		// With nothing open and no delay, the dialog opens straight away, so the caller can adjust
		// it after queueing.
		Process(0.0f);
	}

	void Update()
	{
		Process(RealTime.deltaTime);
	}

	private static void Process(float fDeltaTime)
	{
		if (s_activeDialog != null && GetActiveDialog() == null)
		{
			s_activeDialog = null;
			if (s_queue.Count == 0)
			{
				SetBackground(null, 1.0f);
			}
		}

		if (s_activeDialog == null && s_queue.Count > 0)
		{
			Entry entry = s_queue[0];
			entry.delay -= fDeltaTime;
			if (entry.delay <= 0.0f)
			{
				s_queue.RemoveAt(0);
				PTUIDialogBase dialog = (entry.definition != null) ? entry.definition.GetDialog() : entry.dialog;
				// A dialog whose group was unloaded while it waited is dropped.
				if (dialog != null)
				{
					s_activeDialog = dialog;
					SetBackground(FindBackground(entry.mode), entry.maxAlpha);
					if (entry.definition != null)
					{
						dialog.Open(entry.definition);
					}
					else
					{
						dialog.Open();
					}
				}
			}
		}
	}

	private static PTUIDialogBoxBackground FindBackground(BackgroundMode mode)
	{
		List<UIDialogBoxBackground> backgrounds = PTUIScreenGroup.FindAllListed<UIDialogBoxBackground>();
		for (int i = 0; i < backgrounds.Count; i++)
		{
			if (backgrounds[i].m_useBlurEffect == (mode == BackgroundMode.Blur))
			{
				return backgrounds[i];
			}
		}
		return null;
	}

	private static void SetBackground(PTUIDialogBoxBackground background, float maxAlpha)
	{
		if (s_background != null && s_background != background)
		{
			s_background.FadeOut();
		}
		s_background = background;
		if (s_background != null)
		{
			s_background.SetMaxAlpha(maxAlpha);
			s_background.FadeIn();
		}
	}
}
