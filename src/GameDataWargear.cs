/// <summary>
/// The knight's looks: the player's own paint scheme (the stored customisable livery, kept while a
/// special livery is worn) and the knight-wide choices (trim, special livery, pattern, emblem).
/// Slot colours travel with the items; the rest is kept in the save game here.
/// </summary>
public class GameDataWargear
{
	private KnightStateWithSaveableCustomisation m_storedCustomisableLivery = new KnightStateWithSaveableCustomisation();

	public GameDataWargear()
	{
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	/// <summary>
	/// Puts the player's own paint scheme back on the active knight, taking off any special livery.
	/// </summary>
	public void ApplyStoredCustomisableLivery()
	{
		GameData.GetInstance().GetActiveKnightState().CopyCustomisationFrom(m_storedCustomisableLivery);
	}

	/// <summary>
	/// Keeps the active knight's paint as the player's own paint scheme.
	/// </summary>
	public void UpdateStoredCustomisableLivery()
	{
		m_storedCustomisableLivery.CopyCustomisationFrom(GameData.GetInstance().GetActiveKnightState());
	}

	/// <summary>
	/// A copy of the active knight's looks that ApplyCustomisationState can go back to.
	/// </summary>
	public KnightState CreateCustomizationSnapshot()
	{
		KnightState snapshot = new KnightState();
		snapshot.CopyFrom(GameData.GetInstance().GetActiveKnightState());
		return snapshot;
	}

	public void ApplyCustomisationState(KnightState state, bool refreshKnight)
	{
		GameData.GetInstance().GetActiveKnightState().CopyCustomisationFrom(state);
		if (refreshKnight)
		{
			WargearManagers.Get(KnightInstance.Player).RefreshKnight();
		}
	}

	public void ApplyAutomatedColoring()
	{
		GameData.GetInstance().GetActiveKnightState().ApplyAutomatedColoring();
	}

	/// <summary>
	/// After the knight's items change, paints them to match the knight: its special livery when
	/// one is worn, else the player's paint scheme.
	/// </summary>
	public void ReapplyCurrentCustomisation()
	{
		KnightState knight = GameData.GetInstance().GetMainKnightState();
		if (knight.CurrentSpecialLivery != string.Empty)
		{
			knight.ApplySpecialLivery(knight.CurrentSpecialLivery);
		}
		else
		{
			foreach (ItemSlot slot in System.Enum.GetValues(typeof(ItemSlot)))
			{
				if (knight.GetSlot(slot) != null)
				{
					knight.GetSlot(slot).CopyCustomisation(m_storedCustomisableLivery.GetSlot(slot));
				}
			}
			knight.ApplyAutomatedColoring();
		}
		knight.ApplyCustomisationToItems();
	}

	/// <summary>
	/// The item effect bonus of the special livery the active knight wears, if any.
	/// </summary>
	public bool GetCustomisationBonus(out EItemEffectType effectType, out float bonusPercent, out string displayName)
	{
		WargearLiveryData livery = GameData.GetInstance().GetActiveKnightState().GetEquippedSpecialLivery();
		if (livery == null || livery.m_bonusStatType == EItemEffectType.None)
		{
			effectType = EItemEffectType.None;
			bonusPercent = 0.0f;
			displayName = string.Empty;
			return false;
		}

		effectType = livery.m_bonusStatType;
		bonusPercent = livery.m_bonusStatPercentage;
		displayName = GameText.Get(livery.m_name, false);
		return true;
	}

	public void Load(RenleRen kvs)
	{
		m_storedCustomisableLivery = new KnightStateWithSaveableCustomisation();
		m_storedCustomisableLivery.Load(kvs, "Wargear.Stored");

		KnightState knight = GameData.GetInstance().GetMainKnightState();
		knight.CurrentTrimColor = kvs.GetString("Wargear.Trim", m_storedCustomisableLivery.CurrentTrimColor);
		knight.CurrentSpecialLivery = kvs.GetString("Wargear.SpecialLivery", string.Empty);
		knight.CurrentPattern = kvs.GetString("Wargear.Pattern", string.Empty);
		knight.CurrentPatternLayout = kvs.GetString("Wargear.PatternLayout", string.Empty);
		knight.CurrentEmblem = kvs.GetString("Wargear.Emblem", string.Empty);
		knight.KnightMesh = kvs.GetEnum("Wargear.Mesh", KnightModel.MeshType.ImperialKnight);
	}

	public void Save(RenleRen kvs)
	{
		m_storedCustomisableLivery.Save(kvs, "Wargear.Stored");

		KnightState knight = GameData.GetInstance().GetMainKnightState();
		kvs.SetString("Wargear.Trim", knight.CurrentTrimColor);
		kvs.SetString("Wargear.SpecialLivery", knight.CurrentSpecialLivery);
		kvs.SetString("Wargear.Pattern", knight.CurrentPattern);
		kvs.SetString("Wargear.PatternLayout", knight.CurrentPatternLayout);
		kvs.SetString("Wargear.Emblem", knight.CurrentEmblem);
		kvs.SetEnum("Wargear.Mesh", knight.KnightMesh);
	}
}
