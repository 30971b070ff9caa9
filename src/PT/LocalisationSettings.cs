/*
 * Holds the localisation settings asset with its list of font atlas setups. Each setup's Reference
 * string is split by DecryptReference into a character set, a shared flag and a font name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PT
{
	public class LocalisationSettings : ScriptableObject
	{
		[SerializeField][HideInInspector]
		public List<AtlasCreationSetting> AtlasSetups;
		
		/// <summary>
		/// Returns s_Instance when it is set; otherwise it returns whatever
		/// ScriptableObjectUtility.FindOrCreateSettingsAsset gives for the name "PTLocSettings".
		/// </summary>
		public static LocalisationSettings Instance
		{
			get
			{
				if (s_Instance != null)
					return s_Instance;
				
				return ScriptableObjectUtility.FindOrCreateSettingsAsset<LocalisationSettings>("PTLocSettings");
			}
		}
		
		static LocalisationSettings s_Instance = null;
		
		private static void _SetDirty()
		{

		}
		
		[Serializable]
			public class AtlasCreationSetting
		{
			/// <summary>
			/// These flags are not written to the asset, so each loaded setting starts with both
			/// set to true.
			/// </summary>
			[NonSerialized]
			public bool SelectedForRebuild = true;
			[NonSerialized]
			public bool ValidForRebuild = true;

			public AtlasCreationSetting() { }

			public AtlasCreationSetting(string reference)
			{
				Reference = reference;
				// The true or false result is not kept here; on a bad reference the three fields
				// take the fallback values.
				DecryptReference(reference, out Charset, out Shared, out PTFont); 
			}
			
			public int fontSizingMode = 1;
			public int fontSize = 30;
			public int fontPadding = 5;
			
			public int fontCharacterSet = 8;
			public int fontRenderMode = 6;
			
			public bool fontKerning = true;
			
			public string Reference;
			
			public EPTFontSet Charset;
			
			public bool Shared;
			public string PTFont;
			
			public string CharacterSetFile;
			
			public string fontSourcePath;
			
			public int fontPackingMode;
			public int fontAtlasWidth;
			public int fontAtlasHeight;
			
			public int fontStyle;
			public float fontStlyeModifier;

			/// <summary>
			/// The reference must be exactly two space-separated parts. For example, "Latin
			/// (Title)" gives Latin, not shared and "Title". A second part containing "shared"
			/// gives shared with no font name. Enum.Parse throws if the first part is not an
			/// EPTFontSet name.
			/// </summary>
			bool DecryptReference(string reference, out EPTFontSet charset, out bool shared, out string fontName)
			{
				string[] split = reference.Split(' ');
				if (split.Length == 2)
				{
					charset = ( EPTFontSet )Enum.Parse(typeof(EPTFontSet), split[0]);
					
					if (split[1].Contains("shared"))
					{
						shared = true;
						fontName = string.Empty;
					}
					else
					{
						shared = false;
						fontName = split[1].Replace("(", string.Empty).Replace(")", string.Empty);
					}
					
					return true;
				}
				else
				{
					Debug.LogError("invalid atlas reference: " + reference);
					charset = EPTFontSet.Latin;
					shared = false;
					fontName = string.Empty;
					return false;
				}
			}
		}
	}
}
