// The labs on panel 9: the remodel lab (TownLabManager; its job detail opens over the doctor) and
// the parts lab (TownNewLabManager: the remodel panel, the job chooser and the parts list), with
// their row prefabs.
using UnityEngine;
using static Host.SceneBuilder;

namespace Host {
	public static partial class Scenes {
		static partial void TownLabs(ControllerTown town, GameObject[] panels) {
			var panel = panels[9].transform;

			var lab = Make<TownLabManager>("TownLabManager", panel);
			// The doctor and the currency sit on the lab screen, outside the detail panel.
			Under(lab.gameObject, lab.ImgDoc, lab.ImgIconDoF, lab.LblCurrency, lab.LblDiscountDetail);
			lab.LabDetail.Rows.RowPrefab = Prefab(typeof(GridParamRow), lab.LabDetail.Rows.transform);
			// The job dropdown calls OnChangeDDJob, as the scene's event does.
			lab.DDJobs.onValueChanged.AddListener(i => lab.OnChangeDDJob());
			Hide(lab, "GOPanel");

			var lab2 = Make<TownNewLabManager>("TownNewLabManager", panel);
			Under(lab2.GOPoss, lab2.ListPoss, lab2.BtnSortPoss);
			Under(lab2.GORemodel, lab2.LblJob, lab2.LabDetail, lab2.GOFreeLab.transform);
			Under(lab2.GOSelectJob, lab2.ListSelectJob);
			lab2.ListPoss.RowPrefab = Prefab(typeof(GridLabPartsRow), lab2.ListPoss.transform);
			lab2.ListSelectJob.RowPrefab = Prefab(typeof(GridSelectJobRow), lab2.ListSelectJob.transform);
			lab2.LabDetail.Rows.RowPrefab = Prefab(typeof(GridParamRow), lab2.LabDetail.Rows.transform);
			Hide(lab2, "GOPoss", "GORemodel", "GOSelectJob", "GOFreeLab");
		}
	}
}
