/*
 * Holds Inspector-editable settings on a Unity component that choose how a simulated store
 * behaves: purchase and restore outcomes, purchase duration, whether store data exists at boot,
 * payment validation, and which product names to restore.
 */
using System.Collections.Generic;
using UnityEngine;

public class PTStoreSimulatorControls : MonoBehaviour
{
	public enum PurchaseResults
	{
		Cancel,
		Succeed,
		Fail,
		FailAndThenQuicklySucceed
	}

	public enum RestoreResults
	{
		Succeed,
		Fail
	}

	[Tooltip("The result of a call to Restore Purchases.")]
	public PTStoreSimulatorControls.RestoreResults RestoreResult;

	[Header("GameRoom Platform")]
	[Tooltip("Toggle simulating Facebook payment validation")]
	public bool PaymentValidation;

	[Header("iOS & Android Platforms")]
	[Tooltip("Set FALSE to simulate running on Android with no Google Play account set up. NOTE: THIS SETTING ONLY WORKS AT BOOT, NOT AT RUNTIME.")]
	public bool GotStoreData = true;

	[Tooltip("The result of a store purchase. 'FailThenSucceed' simulates what happens when an iOS user changes card details mid-purchase.")]
	public PTStoreSimulatorControls.PurchaseResults PurchaseResult = PTStoreSimulatorControls.PurchaseResults.Succeed;

	[Tooltip("How long a purchase should take.  During this time you can hit Escape to cancel the purchase.")]
	public float TimeForPurchase = 2f;

	[Tooltip("The names of any IAPs that you want to restore. These can be existing or old (now hidden) IAPs, for testing. See the code file for examples.")]
	public List<string> ProductsToRestore = new List<string> ();

	[Tooltip("Payment Validation signed request")]
	public string SignedRequest = "<SIGNED_REQUEST>";
}
