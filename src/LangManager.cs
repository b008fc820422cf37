using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Holds the "lang" table by its ID column for L.S; each row has one column a supported language.
/// </summary>
public class LangManager : Singleton<LangManager>
{
	public static Dictionary<string, ExMasterData> Texts;

	/// <summary>
	/// Progress of Init from 0 to 1.
	/// </summary>
	public DoubleEvent OnProgress = new DoubleEvent();

	/// <summary>
	/// The text table that ships with the game is in place from the init scene, so the title's
	/// dialogs before its LoadLang step have their text; LoadLang then loads it from the bundle.
	/// </summary>
	void Awake() {
		AssetBundleManager.GetAsset<NeoMasterObject>("lang", "lang", (ok, neo) => { if (ok) Init(neo.GetMasterList(), null); });
	}

	public void Init(List<ExMasterData> rows, UnityAction<bool> OnEnd) {
		if (rows == null) {
			AsyncManager.RunBoolReturn(OnEnd, false);
			return;
		}
		var texts = new Dictionary<string, ExMasterData>();
		for (int i = 0; i < rows.Count; i++) {
			var row = rows[i];
			if (!string.IsNullOrEmpty(row.ID)) {
				texts[row.ID] = row;
			}
			if ((i + 1) % 100 == 0) {
				OnProgress.Invoke((double)(i + 1) / rows.Count);
			}
		}
		Texts = texts;
		OnProgress.Invoke(1d);
		AsyncManager.RunBoolReturn(OnEnd, true);
	}
}
