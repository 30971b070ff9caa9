/*
 * Gives a knight's state default gear colours when it is built, and saves its customisation to a
 * string key-value store. Save writes five top-level strings under the given prefix, then six gear
 * slots through SaveSlot. Load reads the same keys through LoadSlot and then calls
 * ApplyAutomatedColoring. Save and Load must use the same prefix for values to round-trip.
 */
using UnityEngine;
using System.Xml.Serialization;
using PT;

public class KnightStateWithSaveableCustomisation : KnightState {
    public KnightStateWithSaveableCustomisation() {
        // Make sure all gear pieces are coloured
        SetDefaultColors(ItemSlot.Carapace);
	    SetDefaultColors(ItemSlot.Chest);
	    SetDefaultColors(ItemSlot.Helm);
	    SetDefaultColors(ItemSlot.Legs);
	    SetDefaultColors(ItemSlot.Pauldrons);
	    SetDefaultColors(ItemSlot.Shield);
        m_currentTrimColor = "runefang_steel";
    }

    /// <summary>
    /// Marks the slot as unpainted, with a grey primary colour and no secondary colour. The slot is
    /// found by casting the enum to an index into m_slots.
    /// </summary>
    private void SetDefaultColors(ItemSlot slot) {
        KnightStateSlot state = m_slots[(int)slot];
        state.PaintState = ItemPaintState.Unpainted;
        state.PrimaryColor = "administratum_grey";
        state.SecondaryColor = "none";
    }

    public void Save(RenleRen kvs, string prefix) {
	    kvs.SetString(prefix+".currentTrimColor", CurrentTrimColor);
	    kvs.SetString(prefix+".currentSpecialLivery", CurrentSpecialLivery);
	    kvs.SetString(prefix+".currentPattern", CurrentPattern);
	    kvs.SetString(prefix+".currentPatternLayout", CurrentPatternLayout);
	    kvs.SetString(prefix+".currentEmblem", CurrentEmblem);
	    SaveSlot(kvs, prefix, ItemSlot.Helm);
	    SaveSlot(kvs, prefix, ItemSlot.Carapace);
	    SaveSlot(kvs, prefix, ItemSlot.Pauldrons);
	    SaveSlot(kvs, prefix, ItemSlot.Chest);
	    SaveSlot(kvs, prefix, ItemSlot.Shield);
	    SaveSlot(kvs, prefix, ItemSlot.Legs);
    }

    public void Load(RenleRen kvs, string prefix) {
	    // Each read passes the current value as its fallback, so a key missing from the store
	    // keeps the constructor default or the value loaded before.
	    CurrentTrimColor = kvs.GetString( prefix+".currentTrimColor", CurrentTrimColor);
	    CurrentSpecialLivery = kvs.GetString(prefix+".currentSpecialLivery", CurrentSpecialLivery);
	    CurrentPattern = kvs.GetString(prefix+".currentPattern", CurrentPattern);
	    CurrentPatternLayout = kvs.GetString(prefix+".currentPatternLayout", CurrentPatternLayout);
	    CurrentEmblem = kvs.GetString(prefix+".currentEmblem", CurrentEmblem);
	    LoadSlot(kvs, prefix, ItemSlot.Helm);
        LoadSlot(kvs, prefix, ItemSlot.Carapace);
	    LoadSlot(kvs, prefix, ItemSlot.Pauldrons);
	    LoadSlot(kvs, prefix, ItemSlot.Chest);
	    LoadSlot(kvs, prefix, ItemSlot.Shield);
	    LoadSlot(kvs, prefix, ItemSlot.Legs);

        // Runs only after every field and slot is loaded, so it sees the whole restored state.
        ApplyAutomatedColoring();
    }

    public void SaveSlot(RenleRen kvs, string prefix, ItemSlot slot) {
	    // Keys use the enum member's name: prefix "knight" with ItemSlot.Helm gives
	    // "knight.Helm.colA". Renaming a member leaves values saved under the old name unread.
	    var slotKey = prefix + "." + slot;
	    var state = m_slots[(int)slot];
	    kvs.SetString(slotKey + ".colA", state.PrimaryColor);
	    kvs.SetString(slotKey + ".colB", state.SecondaryColor);
	    kvs.SetEnum(slotKey + ".paint", state.PaintState);
    }

    public void LoadSlot(RenleRen kvs, string prefix, ItemSlot slot) {
	    var slotKey = prefix + "." + slot;
	    var state = m_slots[(int)slot];
	    state.PrimaryColor = kvs.GetString(slotKey + ".colA", state.PrimaryColor);
	    state.SecondaryColor = kvs.GetString(slotKey + ".colB", state.SecondaryColor);
	    state.PaintState = kvs.GetEnum (slotKey + ".paint", state.PaintState);
    }
}
