/*
 * Builds the daily challenge's description panel: intro text with the challenge level, a livery
 * thumbnail and four weapon rows. Init reads the active periodic challenge, previews the weapons
 * the inventory would generate for its item quality, level and seed, and hands each row an icon, a
 * name, a gear score and a quality colour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PeriodicChallengeInventoryDesc : MonoBehaviour
{
    [SerializeField] private RawImage m_liveryImg;
    [SerializeField] private DrateLinMeshPro m_introText;

    [SerializeField] private Sprite[] m_itemSubTypeSprites;
    [SerializeField] private PeriodicChallengeInventoryDescListItem m_gunDescItem = null;
    [SerializeField] private PeriodicChallengeInventoryDescListItem m_cannonDescItem = null;
    [SerializeField] private PeriodicChallengeInventoryDescListItem m_CarapaceDescItem = null;
    [SerializeField] private PeriodicChallengeInventoryDescListItem m_meleeDescItem = null;

    public void Init()
    {
        GameDataPeriodicChallengeBase periodicChallenge = GameData.GetInstance().GetActivePeriodicChallenge();

        // Intro text
        m_introText.text = string.Format(GameText.Get("STR_DAILY_KNIGHT_INTRO_DESC", false), periodicChallenge.Level);

        // Livery
        WargearLiveryData liveryData = WargearDatabase.GetInstance().GetLivery(periodicChallenge.GetLiveryID());

        // Items
        List<InventoryItem> items = GameData.GetInstance().GetInventory().PeakAtDailyChallengeWeapons(periodicChallenge.ItemQuality, periodicChallenge.Level, periodicChallenge.Seed);

        // Rows match by position: loadout entry and item 0 feed m_gunDescItem, 1 m_cannonDescItem,
        // 2 m_CarapaceDescItem and 3 m_meleeDescItem, so both lists need at least four entries.
        // Each loadout value is cast to int to index m_itemSubTypeSprites, so that array's order
        // must follow the loadout enum.
        m_gunDescItem.Init(m_itemSubTypeSprites[(int)periodicChallenge.GetWeaponLoadout()[0]], items[0].GetNameText(), items[0].CalcGearScore(), items[0].GetQualityColor());
        m_cannonDescItem.Init(m_itemSubTypeSprites[(int)periodicChallenge.GetWeaponLoadout()[1]], items[1].GetNameText(), items[1].CalcGearScore(), items[1].GetQualityColor());
        m_CarapaceDescItem.Init(m_itemSubTypeSprites[(int)periodicChallenge.GetWeaponLoadout()[2]], items[2].GetNameText(), items[2].CalcGearScore(), items[2].GetQualityColor());
        m_meleeDescItem.Init(m_itemSubTypeSprites[(int)periodicChallenge.GetWeaponLoadout()[3]], items[3].GetNameText(), items[3].CalcGearScore(), items[3].GetQualityColor());

        m_liveryImg.texture = WargearDatabase.GetInstance().LoadLiveryThumbnail(liveryData);
    }
}
