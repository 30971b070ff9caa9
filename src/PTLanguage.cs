/// <summary>
/// Identifiers for all supported languages in the expected order
/// </summary>
public enum PTLanguage
{
	/// <summary>
	/// None is 0, so en_GB is 1. The order is stated as expected, so add new languages only at the
	/// end.
	/// </summary>
	None=0,

	en_GB,      // en_GB
	fr_FR,      // fr_FR
	it_IT,      // it_IT
	de_DE,      // de_DE
	es_ES,      // es_ES
	pt_PT,      // pt_PT
	pl_PL,      // pl_PL
	ru_RU,      // ru_RU
	ja_JP,      // ja_JP
	zh_CN,      // zh_CN
	zh_TW,      // zh_TW
	ko_KR,      // ko_KR
	en_US,      // en_US
	pt_BR,      // pt_BR
	es_MX,      // es_MX
	fr_CA,      // fr_CA
	/// <summary>
	/// tr_TR is last (17). No Count member marks the end.
	/// </summary>
	tr_TR       // tr_TR
};
