using System;
using UnityEngine;

/// <summary>
/// Owns the five painted wargear textures and the three blit materials, and draws livery and item
/// paint into temporary render targets before reading the result back into those textures.
/// </summary>
public class WargearTexturer
{
	// -----------------------------------
	// PUBLIC METHODS - LIVERY
	// -----------------------------------

	public WargearTexturer()
	{
		// Set some global variables for patching textures for performance
		// Used for performance testing
		if (PerformanceManager.LowResCustomisation())
		{
			// Halves every texture allocated below, so the livery becomes 512x512 and the other
			// slots 128x128.
			m_downscaleFactor = 2;
		}
		else
		{
			m_downscaleFactor = 1;
		}

		m_textureCache = WargearTexturerCache.GetInstance();

		// Each material is copied from the database template, so setting textures on it here never
		// alters the shared asset.
		m_mtlSimpleBlit = new Material(WargearDatabase.GetInstance().SimpleBlitMaterial);
		m_mtlMaskAndColorize = new Material(WargearDatabase.GetInstance().MaskedColourizeMtl);
		m_mtlEmblemsAndPattern = new Material(WargearDatabase.GetInstance().EmblemsAndPatternMtl);
	}

	/// <summary>
	/// Only the livery is 1024x1024; every other slot is 256x256, and both sizes are later divided
	/// by m_downscaleFactor.
	/// </summary>
	private Texture2D AllocTexture(WargearTexture eTex)
	{
		// Only the main livery uses a 1024x1024 texture while it is live needs lots of work, all other textures will only be used at bake time
		if (eTex == WargearTexture.Livery)
		{
			return AllocTexture(eTex, 1024, 1024);
		}
		else
		{
			return AllocTexture(eTex, 256, 256);
		}
	}

	/// <summary>
	/// Always replaces the slot's texture, so a reference held by a caller to the old texture
	/// becomes destroyed.
	/// </summary>
	private Texture2D AllocTexture(WargearTexture eTex, int width, int height)
	{
		// tell the old texture to destroy itself
		if (m_wargearTextures[(int)eTex] != null)
		{
			UnityEngine.Object.Destroy(m_wargearTextures[(int)eTex]);
		}

		// allocate the new texture
		m_wargearTextures[(int)eTex] = new Texture2D(width / m_downscaleFactor, height / m_downscaleFactor, TextureFormat.ARGB32, true);
		// Mipmaps are generated on Apply, so trilinear filtering has levels to blend between.
		m_wargearTextures[(int)eTex].filterMode = FilterMode.Trilinear;
		m_wargearTextures[(int)eTex].wrapMode = TextureWrapMode.Clamp;
		m_wargearTextures[(int)eTex].anisoLevel = 2;

		return m_wargearTextures[(int)eTex];
	}

	// Called when any livery attribute has changed.
	public void BeginLiveryTextureUpdate()
	{
		// Create the wargear texture if needs be
		Texture2D livColTex = AllocTexture(WargearTexture.Livery);

		// Get a handle to the colour render target and clear it
		m_LiveryRT = RenderTexture.GetTemporary(livColTex.width, livColTex.height, 0, RenderTextureFormat.ARGB32);

		// Begin and End must bracket every UpdateLiveryTextureRegion call; the region draws only
		// happen while m_LiveryRT is set.
		if (m_LiveryRT != null)
		{
			// DiscardContents does not clear the target, so pixels outside every drawn region are
			// left undefined.
			m_LiveryRT.DiscardContents();
			Graphics.SetRenderTarget(m_LiveryRT);
		}
	}

	/// <summary>
	/// Reads the render target currently set, so no other render target may be bound between Begin
	/// and End.
	/// </summary>
	public void EndLiveryTextureUpdate()
	{
		if (m_LiveryRT != null)
		{
			Texture2D tex = m_wargearTextures[(int)WargearTexture.Livery];

			// finish reading pixels into the tex
			tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0, false);

			// apply the modified texture to the card on the GPU
			tex.Apply(true, true);

			// Release the temp render target
			Graphics.SetRenderTarget(null);
			// The temporary target must be released and nulled, or later region updates would draw
			// into a released target.
			RenderTexture.ReleaseTemporary(m_LiveryRT);
			m_LiveryRT = null;
		}
	}

	/// <summary>
	/// Draws one slot's region of the shared livery texture; slots with no livery data are skipped
	/// and leave their region undrawn.
	/// </summary>
	public void UpdateLiveryTextureRegion(KnightState ks, WargearSlotState ss)
	{
		WargearLiveryData livery = ss.m_livery;
		if (livery == null)
		{
			return;
		}

		// 3-way split here; normal livery, magma knights, and everything else.

		//  A bit grim, but as this will vanish completely when the shaders are unified we're going with doing it this way.  
		if (ks.KnightMesh == KnightModel.MeshType.ChaosKnight)
		{
			// Exactly one of the two keywords stays enabled, so the material always selects one
			// variant.
			ss.m_instancedMtl.EnableKeyword("MAGMA_FX_ON");
			ss.m_instancedMtl.DisableKeyword("MAGMA_FX_OFF");
		}
		else
		{
			ss.m_instancedMtl.DisableKeyword("MAGMA_FX_ON");
			ss.m_instancedMtl.EnableKeyword("MAGMA_FX_OFF");
		}

		WargearDatabase wgdb = WargearDatabase.GetInstance();

		// Draw into the live RT
		if (m_LiveryRT != null)
		{
			// A missing diffuse map shows the checkerboard; a missing specular map is passed as
			// null.
			Texture2D base_tex = GetTextureFromCache(livery.m_diffuseMapFileName, true, wgdb.CheckerboardTexture);
			Texture2D spec_tex = GetTextureFromCache(livery.m_specularMapFileName, true);

			// Need the livery definition rectangle here
			Rect r = WargearDatabase.GetInstance().FindItemDef(ss.m_slot, ItemSubType.None).uvRect;

			// OOC liveries skip all colouring and are copied straight through with only the
			// specular map.
			if (livery.m_type == WargearLiveryType.OOC)
			{
				m_mtlSimpleBlit.SetTexture("_SpecMap", spec_tex);
				BlitRect(m_LiveryRT, m_mtlSimpleBlit, base_tex, r);
			}
			else
			{
				Texture2D baseColMask_tex = GetTextureFromCache(livery.m_baseColMaskFileName);
				Texture2D traceMask1_tex = GetTextureFromCache(livery.m_trimMaskFileName, true, wgdb.PlainBlackTexture);

				// Get the overlay textures and tweak some params from it.
				Texture2D pattern_tex = wgdb.PlainBlackTexture;
				// Plain black stands in for every overlay, so unpainted slots draw no pattern or
				// emblem.
				Texture2D pattLayout_tex = wgdb.PlainBlackTexture;
				Texture2D emblemColorMap_tex = wgdb.PlainBlackTexture;
				Texture2D emblemMaskMap_tex = wgdb.PlainBlackTexture;

				//  Only draw paint stuff if it's not unpainted.
				if (ss.m_paintState == ItemPaintState.Painted)
				{

					WargearTextureListEntry pattern_entry = livery.GetPattern(ks.CurrentPattern);

					if (pattern_entry != null)
					{
						pattern_tex = GetTextureFromCache(pattern_entry.m_textureFileName, true, wgdb.PlainBlackTexture);
					}

					// PattLayout is the thing graphical designers draw to decide where the pattern will go 
					WargearTextureListEntry pattLayout_entry = livery.GetPatternLayout(ks.CurrentPatternLayout);
					if (pattLayout_entry != null)
					{
						pattLayout_tex = GetTextureFromCache(pattLayout_entry.m_textureFileName, true, wgdb.PlainBlackTexture);
					}

					WargearTextureListEntry emblem_entry = wgdb.GetEmblem(ks.CurrentEmblem);
					if (emblem_entry != null)
					{
						emblemColorMap_tex = GetTextureFromCache(emblem_entry.m_textureFileName, true, wgdb.PlainBlackTexture);
					}
					// The emblem colour map and mask always come from the same entry, so both stay
					// black together or load together.
					if (emblem_entry != null)
					{
						emblemMaskMap_tex = GetTextureFromCache(emblem_entry.m_maskFileName, true, wgdb.PlainBlackTexture);
					}

					//  No secondary colour means no pattern.
					if (ss.m_secondaryCol == "none")
					{
						// Blacking the layout removes the pattern while the emblem still draws.
						pattLayout_tex = wgdb.PlainBlackTexture;
					}
				}

				// Set the shader parameters -- no pattern stuff, we can do that separately in a bit.
				m_mtlMaskAndColorize.SetTexture("_BaseColMask", baseColMask_tex);
				m_mtlMaskAndColorize.SetTexture("_SpecMap", spec_tex);
				// Both materials take the trim mask, so trimmed areas are kept out of pattern and
				// emblem as well.
				m_mtlMaskAndColorize.SetTexture("_TrimMask", traceMask1_tex);
				m_mtlMaskAndColorize.SetTexture("_PrimaryCol", wgdb.GetColorGradient(WargearColorUsage.Primary, ss.m_primaryCol));
				m_mtlMaskAndColorize.SetTexture("_TrimCol", wgdb.GetColorGradient(WargearColorUsage.Trim, ks.CurrentTrimColor));
				m_mtlMaskAndColorize.SetTexture("_EmblemMask", emblemMaskMap_tex);

				// do the blit operation
				BlitRect(m_LiveryRT, m_mtlMaskAndColorize, base_tex, r);

				// Set the shader parameters -- no color stuff.
				m_mtlEmblemsAndPattern.SetTexture("_PatternTex", pattern_tex);
				m_mtlEmblemsAndPattern.SetTexture("_TrimMask", traceMask1_tex);
				m_mtlEmblemsAndPattern.SetTexture("_PatternMask", pattLayout_tex);
				m_mtlEmblemsAndPattern.SetTexture("_SecondaryCol", wgdb.GetColorGradient(WargearColorUsage.Secondary, ss.m_secondaryCol));
				m_mtlEmblemsAndPattern.SetTexture("_EmblemOverlay", emblemColorMap_tex);
				m_mtlEmblemsAndPattern.SetTexture("_EmblemMask", emblemMaskMap_tex);

				// do the blit operation
				if (pattern_tex != null && pattLayout_tex != null)
				{
					// The region rectangle is given in full-resolution pixels and scaled by
					// BlitRect, so the same rect works at either downscale.
					BlitRect(m_LiveryRT, m_mtlEmblemsAndPattern, base_tex, r);
				}
			}
		}
	}


	// ------------------------------------------
	// items

	public void UpdateItemTexture(KnightState knightState, WargearSlotState wargearSlotState)
	{
		// The loaded prefab must carry a WargearItem; without one nothing is painted.
		WargearItem itemData = wargearSlotState.m_loadedPrefab.GetComponent<WargearItem>();
		WargearDatabase wgdb = WargearDatabase.GetInstance();
		if (itemData != null)
		{
			// allocate a texture if the one we have has become unassigned
			Texture2D itemTexture = AllocTexture(GetTextureEnumForSlot(wargearSlotState.m_slot));

			// Get a handle to the colour render target and clear it
			RenderTexture rt = RenderTexture.GetTemporary(itemTexture.width, itemTexture.height, 0, RenderTextureFormat.ARGB32);
			if (rt != null)
			{
				rt.DiscardContents();
				Graphics.SetRenderTarget(rt);

				// Set the colour stuff.
				Texture2D base_tex = GetTextureFromCache(itemData.m_DiffuseMapFileName, true, wgdb.CheckerboardTexture);
				Texture2D spec_tex = GetTextureFromCache(itemData.m_SpecularMapFileName, true);
				Texture2D baseColMask_tex = GetTextureFromCache(itemData.m_PrimaryMaskFileName, true);
				Texture2D patternMask_tex = GetTextureFromCache(itemData.m_SecondaryMaskFileName, true, wgdb.PlainBlackTexture);
				Texture2D trimMask_tex = GetTextureFromCache(itemData.m_TrimMaskFileName, true, wgdb.PlainBlackTexture);

				// Unpainted or single-colour items get no secondary mask, so only primary and trim
				// colours appear.
				if (wargearSlotState.m_paintState != ItemPaintState.Painted || wargearSlotState.m_secondaryCol == "none")
				{
					patternMask_tex = wgdb.PlainBlackTexture;
				}

				// set the colored livery material, and anything relevant
				m_mtlMaskAndColorize.SetTexture("_BaseColMask", baseColMask_tex);
				m_mtlMaskAndColorize.SetTexture("_SpecMap", spec_tex);
				m_mtlMaskAndColorize.SetTexture("_TrimMask", trimMask_tex);
				m_mtlMaskAndColorize.SetTexture("_PrimaryCol", wgdb.GetColorGradient(WargearColorUsage.Primary, wargearSlotState.m_primaryCol));
				m_mtlMaskAndColorize.SetTexture("_TrimCol", wgdb.GetColorGradient(WargearColorUsage.Trim, knightState.CurrentTrimColor));
				m_mtlMaskAndColorize.SetTexture("_EmblemMask", wgdb.PlainBlackTexture);

				// Unlike the livery, items fill the whole target, so a full-screen blit is used
				// instead of BlitRect.
				Graphics.Blit(base_tex, rt, m_mtlMaskAndColorize);

				// set the emblem/pattern livery material, and anything relevant
				m_mtlEmblemsAndPattern.SetTexture("_PatternTex", null);
				m_mtlEmblemsAndPattern.SetTexture("_TrimMask", trimMask_tex);
				m_mtlEmblemsAndPattern.SetTexture("_PatternMask", patternMask_tex);
				m_mtlEmblemsAndPattern.SetTexture("_SecondaryCol", wgdb.GetColorGradient(WargearColorUsage.Secondary, wargearSlotState.m_secondaryCol));
				m_mtlEmblemsAndPattern.SetTexture("_EmblemOverlay", wgdb.PlainBlackTexture);
				m_mtlEmblemsAndPattern.SetTexture("_EmblemMask", wgdb.PlainBlackTexture);

				Graphics.Blit(base_tex, rt, m_mtlEmblemsAndPattern);

				// grab the pixels from the render target to the texture
				itemTexture.ReadPixels(new Rect(0, 0, itemTexture.width, itemTexture.height), 0, 0, false);

				// apply the modified texture to the GPU
				itemTexture.Apply(true, true);

				// Release the temp render target
				Graphics.SetRenderTarget(null);
				RenderTexture.ReleaseTemporary(rt);
				rt = null;
			}

			// Bump map
			Texture2D normal_tex = GetTextureFromCache(itemData.m_NormalMapFileName);
			// Normal and damage maps go on the slot material for the mesh the knight uses.
			WargearDatabase.GetInstance().GetItemSlotMaterials(knightState.KnightMesh)[(int)wargearSlotState.m_slot].SetTexture("_BumpMap", normal_tex);

			// Damage Map
			Texture2D damage_tex = GetTextureFromCache(itemData.m_DamageMapFileName);
			WargearDatabase.GetInstance().GetItemSlotMaterials(knightState.KnightMesh)[(int)wargearSlotState.m_slot].SetTexture("_Damage", damage_tex);
		}
	}

	//
	// Perform a blit operation into the frame buffer, with a rectangle into sub-rect of the texture, and
	// a uv-rectangle into the sub-rect of the destination
	// 
	public void BlitRect(RenderTexture rt, Material mtl, Texture2D mainTex, Rect r)
	{
		mtl.SetTexture("_MainTex", mainTex);
		mtl.SetPass(0);

		// Get the blit vertices necessary to blit the customisation segment of the texture in the frame buffer.  The UV segment is what we want
		// the new blit to work on in the destination texture.  The areas are normalised into the final texture's space because reasons.
		float w = rt.width * m_downscaleFactor;
		float h = rt.height * m_downscaleFactor;
		Vector2 a1 = new Vector2(r.min.x / w, r.min.y / h);
		Vector2 b1 = new Vector2(r.max.x / w, r.max.y / h);

		// Blit. whee.
		GL.PushMatrix();
		GL.LoadOrtho();
		GL.Color(Color.white);
		GL.Begin(GL.QUADS);
		// Texture and vertex coordinates are equal, so each texel of the source lands on the same
		// normalised spot in the target.
		GL.TexCoord2(a1.x, b1.y); GL.Vertex3(a1.x, b1.y, 0f);
		GL.TexCoord2(b1.x, b1.y); GL.Vertex3(b1.x, b1.y, 0f);
		GL.TexCoord2(b1.x, a1.y); GL.Vertex3(b1.x, a1.y, 0f);
		GL.TexCoord2(a1.x, a1.y); GL.Vertex3(a1.x, a1.y, 0f);
		GL.End();
		GL.PopMatrix();
	}

	// Get textures for things
	public Texture2D GetTextureForSlot(ItemSlot slot) 
	{ 
		switch (slot)
		{
		// All go to WargearTexture.Livery
		case ItemSlot.Carapace:
		case ItemSlot.Pauldrons:
		case ItemSlot.Chest:
		case ItemSlot.Legs:
		case ItemSlot.Shield:
		case ItemSlot.Weapon_Gun:	
			// Body slots and the gun share the single livery texture, each drawing into its own
			// uvRect region.
			return m_wargearTextures[(int)WargearTexture.Livery];
	
		case ItemSlot.Weapon_Cannon:
			return m_wargearTextures[(int)WargearTexture.Cannon];
		case ItemSlot.Weapon_Carapace:
			return m_wargearTextures[(int)WargearTexture.CarapaceWeapon];
		case ItemSlot.Weapon_Melee:
			return m_wargearTextures[(int)WargearTexture.MeleeWeapon];
		case ItemSlot.Helm:
			return m_wargearTextures[(int)WargearTexture.Helm];
		// Unknown slots return null here but map to Livery in GetTextureEnumForSlot.
		default:
			return null;
		}
	}

	public WargearTexture GetTextureEnumForSlot(ItemSlot slot)
	{
		switch (slot)
		{
			// All go to WargearTexture.Livery
			case ItemSlot.Carapace:
			case ItemSlot.Pauldrons:
			case ItemSlot.Chest:
			case ItemSlot.Legs:
			case ItemSlot.Shield:
			case ItemSlot.Weapon_Gun:
				return WargearTexture.Livery;

			case ItemSlot.Weapon_Cannon:
				return WargearTexture.Cannon;
			case ItemSlot.Weapon_Carapace:
				return WargearTexture.CarapaceWeapon;
			case ItemSlot.Weapon_Melee:
				return WargearTexture.MeleeWeapon;
			case ItemSlot.Helm:
				return WargearTexture.Helm;
			default:
				return WargearTexture.Livery;
		}
	}

	public void MarkCachedTexturesAsUnused(TexCacheKnightInstance knightInstance)
	{
		// Clearing this knight's bit leaves textures still used by other knights marked as used.
		for (int i = 0; i < m_textureCache.GetCachedTextures().Count; i++)
		{
			WargearCachedTexture wct = m_textureCache.GetCachedTextures()[i];

			// Because the textures are used for several knights, you need to bitfield for usage amongst knights & un-set the bit for this knight
			wct.m_knightinstancesUsedOn &= ~knightInstance;

			// If there are no knights using this texture, clear the usage flags & set ready for collection in flush below
			if (m_textureCache.GetCachedTextures()[i].m_knightinstancesUsedOn == TexCacheKnightInstance.None)
			{
				// Once no knight uses a texture, both flags drop so FlushUnusedTextures can remove
				// it.
				m_textureCache.GetCachedTextures()[i].m_usedDirectly = false;
				m_textureCache.GetCachedTextures()[i].m_usedInBake = false;
			}
		}
	}

	// Make sure all the textures needed for livery rendering are cached.
	public void CacheTexturesForLivery(TexCacheKnightInstance texCacheKnightInst, KnightState ks, WargearLiveryData livery)
	{
		// Early-out for an empty asset
		WargearDatabase wgdb = WargearDatabase.GetInstance();
		// A null livery caches nothing.
		if (livery != null)
		{
			// Actual wargear textures
			string livBasePath = WargearDatabase.GetWargearLiveryBaseResourcePath();
			string livEmbBasePath = WargearDatabase.GetWargearEmblemsBaseResourcePath();
			LoadTextureViaCache(texCacheKnightInst, livery.m_diffuseMapFileName, livBasePath, true, false);
			LoadTextureViaCache(texCacheKnightInst, livery.m_specularMapFileName, livBasePath, true, false);

			// OOC liveries only need diffuse and specular, matching the draw path above.
			if (livery.m_type != WargearLiveryType.OOC)
			{
				LoadTextureViaCache(texCacheKnightInst, livery.m_trimMaskFileName, livBasePath, true, false);
				LoadTextureViaCache(texCacheKnightInst, livery.m_baseColMaskFileName, livBasePath, true, false);

				WargearTextureListEntry pattern_entry = livery.GetPattern(ks.CurrentPattern);
				if (pattern_entry != null)
				{
					LoadTextureViaCache(texCacheKnightInst, pattern_entry.m_textureFileName, livBasePath, true, false);
				}

				// PattLayout is the thing graphical designers draw to decide where the pattern will go 
				WargearTextureListEntry pattLayout_entry = livery.GetPatternLayout(ks.CurrentPatternLayout);
				if (pattLayout_entry != null)
				{
					LoadTextureViaCache(texCacheKnightInst, pattLayout_entry.m_textureFileName, livBasePath, true, false);
				}

				WargearTextureListEntry emblem_entry = wgdb.GetEmblem(ks.CurrentEmblem);
				if (emblem_entry != null)
				{
					LoadTextureViaCache(texCacheKnightInst, emblem_entry.m_textureFileName, livEmbBasePath, true, false);
				}
				if (emblem_entry != null)
				{
					LoadTextureViaCache(texCacheKnightInst, emblem_entry.m_maskFileName, livEmbBasePath, true, false);
				}				
			}
		}
	}

	// Make sure all the textures needed for item rendering are cached.
	public void CacheTexturesForItem(TexCacheKnightInstance texCacheKnightInst, WargearItem wgi)
	{
		// Early-out for an empty asset
		WargearDatabase wgdb = WargearDatabase.GetInstance();
		if (wgi != null)
		{
			string itemBasePath = WargearDatabase.GetWargearItemTextureBaseResourcePath();

			LoadTextureViaCache(texCacheKnightInst, wgi.m_DiffuseMapFileName, itemBasePath, true, false);
			LoadTextureViaCache(texCacheKnightInst, wgi.m_SpecularMapFileName, itemBasePath, true, false);
			// The normal map is the only texture set directly on a material rather than baked, so
			// it is flagged used directly.
			LoadTextureViaCache(texCacheKnightInst, wgi.m_NormalMapFileName, itemBasePath, false, true);
			LoadTextureViaCache(texCacheKnightInst, wgi.m_PrimaryMaskFileName, itemBasePath, true, false);
			LoadTextureViaCache(texCacheKnightInst, wgi.m_SecondaryMaskFileName, itemBasePath, true, false);
			LoadTextureViaCache(texCacheKnightInst, wgi.m_TrimMaskFileName, itemBasePath, true, false);
			LoadTextureViaCache(texCacheKnightInst, wgi.m_DamageMapFileName, itemBasePath, true, false);
		}
	}

	// If we find the texture, sets it directly to rebuild-friendly values.
	protected Texture2D GetTextureFromCache(string relativeFileName, bool setStateForBaking = false, Texture2D fallback = null)
	{
		// Matches on file name alone, so two base paths with the same file name share one entry.
		for (int i = 0; i < m_textureCache.GetCachedTextures().Count; i++)
		{
			if (m_textureCache.GetCachedTextures()[i].m_texFileName == relativeFileName)
			{
				Texture2D tex = m_textureCache.GetCachedTextures()[i].m_tex;
				if (tex != null && setStateForBaking)
				{
					// Point filtering stops the bake from blending neighbouring texels of the
					// source.
					tex.filterMode = FilterMode.Point;
				}

				return tex;
			}
		}

		return fallback;
	}

	public void FlushUnusedTextures(bool bIncludingBakeTextures)
	{
		// Work BACKWARDS to make removal of list entries easier...
		WargearDatabase wgdb = WargearDatabase.GetInstance();

		// Backwards iteration keeps indices valid after RemoveAt.
		for (int i = m_textureCache.GetCachedTextures().Count - 1; i >= 0; i--)
		{
			WargearCachedTexture wct = m_textureCache.GetCachedTextures()[i];
			if (!wct.m_usedDirectly)
			{
				// can it be safe to cull?  For the bake you never want to cull bake textures - if it's called not in the bake it's ok to cull.
				if (!wct.m_usedInBake || bIncludingBakeTextures)
				{
					// Unload the asset directly and drop it from the cache.
					if (wct.m_tex != null && wct.m_tex != wgdb.CheckerboardTexture)
					{
						Resources.UnloadAsset(wct.m_tex);
						m_textureCache.GetCachedTextures().RemoveAt(i);
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------
	// Internal methods here
	//------------------------------------------------------------------------
	private WargearCachedTexture LoadTextureViaCache(TexCacheKnightInstance texCacheKnightInst, string fileName, string basePath, bool usedInBake, bool usedDirectly)
	{
		WargearCachedTexture cacheTex = null;

		// search for this first
		for (int i = 0; i < m_textureCache.GetCachedTextures().Count; i++)
		{
			cacheTex = m_textureCache.GetCachedTextures()[i];
			// An existing entry only gains usage flags; the flags are OR'd so no knight's usage is
			// lost.
			if (cacheTex.m_texFileName == fileName)
			{
				// cached textures are OR'd to keep track of how they will be used amongst all saved knights
				cacheTex.m_usedDirectly |= usedDirectly;
				cacheTex.m_usedInBake |= usedInBake;
				cacheTex.m_knightinstancesUsedOn |= texCacheKnightInst;
				return cacheTex;
			}
		}

		// Nope, not there, so cache it.
		cacheTex = new WargearCachedTexture();
		cacheTex.m_usedDirectly = usedDirectly;
		cacheTex.m_usedInBake = usedInBake;
		cacheTex.m_knightinstancesUsedOn |= texCacheKnightInst;
		cacheTex.m_texFileName = fileName;
		string path = string.Format("{0}/{1}", basePath, fileName);
		cacheTex.m_tex = Resources.Load(path) as Texture2D;
		// Failed loads are not cached, so a missing file is retried on every call and null is
		// returned.
		if (cacheTex.m_tex != null)
		{
			m_textureCache.GetCachedTextures().Add(cacheTex);
			return cacheTex;
		}

		return null;
	}

	// Members
	private WargearTexturerCache m_textureCache;
	private RenderTexture m_LiveryRT;
	private Material m_mtlSimpleBlit;
	private Material m_mtlMaskAndColorize;
	private Material m_mtlEmblemsAndPattern;
	/// <summary>
	/// One slot per WargearTexture value; indexes are the enum cast to int.
	/// </summary>
	private Texture2D[] m_wargearTextures = new Texture2D[5];
	private int m_downscaleFactor = 1;

	private static WargearTexturer m_instance = null;
}

public class WargearCachedTexture
{
	// Where is it?  Where is the texture located?  This will just set it on load.
	public Texture2D m_tex;

	// Is it only used for the bake?  Are we just delay-loading one of these & we think we've created a texture but don't need to?
	public bool m_usedInBake;
	/// <summary>
	/// Textures set straight onto materials are never flushed while this is set.
	/// </summary>
	public bool m_usedDirectly;

	// What's the name of the fellow, or the fellow's mate?
	public string m_texFileName = string.Empty;

	// Which knights are using this fella?
	public TexCacheKnightInstance m_knightinstancesUsedOn = TexCacheKnightInstance.None;
}
