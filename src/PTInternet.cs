/*
 * A lazily created persistent object polls Application.internetReachability about once a second
 * and caches the result, which IsConnected returns.
 */
using UnityEngine;

public class PTInternet : MonoBehaviour
{
	const float conTestPeriod = 1.0f;

	static bool isConnected_flag = false;

	float timer = conTestPeriod;

	static PTInternet instance = null;

	public static bool IsConnected()
	{
		if(instance == null)
		{
			GameObject gameObject = new GameObject("PTInternet");
			instance = gameObject.AddComponent<PTInternet>();

			// Timer starts at the period, so this first Update normally refreshes the flag at once
			// instead of returning the false default.
			gameObject.GetComponent<PTInternet>().Update();
		}
		
		return isConnected_flag;
	}

	public static bool IsConnected_()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public void Start()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Update()
	{
		timer += Time.deltaTime;

		if (timer > conTestPeriod)
		{
			timer = 0;
			isConnected_flag = IsConnected_();
		}
	}
}
