/*
 * Checks the core services one at a time: text lookup with token replacement and time formatting,
 * CoreValues read from its XML resource, XmlUtil reading values from an element, and one analytics
 * transaction reaching the DeltaDNA recorded events. The class shares the "Engine" xUnit
 * collection, so its tests never run in parallel with other tests of that collection. There is no
 * shared setup, so each test initialises what it reads.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DeltaDNA;
using Xunit;

/// <summary>
/// The core classes: text, tuning values, XML reading and analytics.
/// </summary>
[Collection("Engine")]
public class CoreTests
{
	[Fact]
	public void TextEntryOfTheMainBlockComesBackWithItsTokensReplaced()
	{
		// Called in each text test because the class has no constructor to do it once.
		GameText.Initialise();

		string entry = GameText.Get("STR_SOFT_NOTIFICATION_SALVAGE");
		string shown = GameText.ReplaceTokens(entry);

		// Get returns the entry as stored, with bracketed tokens; ReplaceTokens turns [ORE] and
		// [GOLD] into sprite tags.
		Assert.Equal("Tell me when my salvage team is back with [ORE] ore and [GOLD] gold.", entry);
		Assert.Equal("Tell me when my salvage team is back with <sprite name=\"Ore\"> ore and <sprite name=\"Gold\"> gold.", shown);
		// An ID not in the block yields the "[MISSING!]" marker, not null or an exception.
		Assert.Equal("[MISSING!]", GameText.Get("STR_NOT_IN_THE_BLOCK"));
	}

	[Fact]
	public void TimesAndCostsAreFormattedThroughTheTextEntries()
	{
		GameText.Initialise();

		Assert.Equal("1m 30s", GameText.GetDaysHoursMinsSecs(TimeSpan.FromSeconds(90)));
		// Zero parts are dropped: 2 days, 0 hours, 0 minutes and 5 seconds gives "2d 5s", while
		// zero in all parts still gives "0s".
		Assert.Equal("2d 5s", GameText.GetDaysHoursMinsSecs(new TimeSpan(2, 0, 0, 5)));
		Assert.Equal("0s", GameText.GetDaysHoursMinsSecs(TimeSpan.Zero));
		// Hours do not roll over into days here: 30 hours stays "30:00:00".
		Assert.Equal("30:00:00", GameText.GetHoursMinsSecs(TimeSpan.FromHours(30)));
		Assert.Equal("1 day", GameText.GetDays(1));
		// With a soft amount of zero, the dual string is the same as the hard currency string
		// alone.
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Hard, 25), GameText.GetDualCurrencyString(25, 0));
		Assert.Equal("XIV", GameText.RomanNumerals(14));
	}

	[Fact]
	public void CoreValuesLoadFromTheirResourceAndPriceAnUpgrade()
	{
		// The resource is loaded into the container before CoreValues.Init is called.
		Assert.True(PTXmlResourceContainer.Load("CoreValues"));
		CoreValues.Init();
		CoreValues values = CoreValues.Get();

		Assert.Equal(GameDataCraftingPipeline.NumSlots, values.CrSlots.Count);
		Assert.Equal(0.25f, values.StrInt.MH);
		Assert.Equal(1.5f, values.VIPBens[5].CuRe);
		// Soft cost of level 1 (80) x first upgrade (0.5) x Common quality (1).
		Assert.Equal(40, InventoryItem.CalcUpgradeCost(1, 0, ItemQuality.Common));
	}

	[Fact]
	public void XmlValuesAreReadFromAttributesThenChildElementsElseTheDefault()
	{
		XmlDocument doc = new XmlDocument();
		// id is set as both an attribute and a child element to show that the attribute wins;
		// "Bogus" is not an ItemSlot name, so its read falls back to the default.
		doc.LoadXml("<Item level='12' quality='superior' new='1' id='attr'><id>element</id><strength>2.5</strength><slot>Bogus</slot></Item>");
		XmlElement item = doc.DocumentElement;

		Assert.Equal(12, XmlUtil.GetInt(item, "level", 1));
		Assert.Equal("attr", XmlUtil.GetString(item, "id", string.Empty));
		Assert.Equal(2.5f, XmlUtil.GetFloat(item, "strength", 0f));
		Assert.Equal(ItemQuality.Superior, XmlUtil.GetEnum(item, "quality", ItemQuality.Common));
		Assert.True(XmlUtil.GetBool(item, "new", false));
		Assert.Equal(ItemSlot.None, XmlUtil.GetEnum(item, "slot", ItemSlot.None));
		Assert.Equal(7, XmlUtil.GetInt(item, "missing", 7));

		// SetFloat writes a value that GetFloat then reads back.
		XmlUtil.SetFloat(item, "toughness", 0.1f);
		Assert.Equal(0.1f, XmlUtil.GetFloat(item, "toughness", 0f));
	}

	[Fact]
	public void RecordedTransactionReachesDeltaDNAWithWhatWasSpent()
	{
		Analytics.CreateInstance();
		Analytics analytics = Analytics.GetCastedInstance();
		analytics.Init();

		PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction("Crafting", "Pipeline unlocked [1]", ECurrencyType.Hard, 50);
		analytics.RecordEvent_Transaction(transaction);

		// The newest recorded event is the one just sent.
		KeyValuePair<string, Dictionary<string, object>> recorded = DDNA.Instance.RecordedEvents[DDNA.Instance.RecordedEvents.Count - 1];
		Assert.Equal("transaction", recorded.Key);
		Assert.Equal("Pipeline unlocked [1]", recorded.Value["productID"]);
		Dictionary<string, object> spent = (Dictionary<string, object>)recorded.Value["productsSpent"];
		// Path: productsSpent, then its virtualCurrencies list, then the first entry's
		// virtualCurrency dictionary.
		Dictionary<string, object> gold = (Dictionary<string, object>)((Dictionary<string, object>)((List<object>)spent["virtualCurrencies"])[0])["virtualCurrency"];
		// Hard currency is reported to DeltaDNA as "PREMIUM".
		Assert.Equal("PREMIUM", gold["virtualCurrencyType"]);
		Assert.Equal(50, gold["virtualCurrencyAmount"]);
		Assert.Equal(Analytics.BlockedState.Available, analytics.GetAnalyticsServiceState(Analytics.AnalyticsSystems.ddna));
	}
}
