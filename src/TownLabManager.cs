/*
 * Runs the job lab screen. The user picks a job, pays FoD to roll one random stat for it, then
 * applies or abandons the rolled result. A job can hold up to 5 results, and past that the confirm
 * button leads to a reset that costs soulstones. Paying, UnderConfirming, LastSelectedJob and
 * LastRemodel are shared by every handler. The usual order is OpenLabMenu, then OnChangeDDJob,
 * then a first OnClickLabConfirm that rolls and charges, then a second OnClickLabConfirm that
 * applies, or CloseLabMenu to abandon.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using LitJson;

public class TownLabManager : MonoBehaviour {
	public RawImage ImgDoc;
	public Image ImgIconDoF;
	public Text LblCurrency;
	public Text LblDiscountDetail;

	/// <summary>
	/// FoD cost of one roll for the selected job. It is 0 once the job has 5 results, and also
	/// after a roll has been charged.
	/// </summary>
	double Paying;

	[Header("Detail")]
	public GameObject GOPanel;
	public Dropdown DDJobs;
	public EquipDetailManager LabDetail;
	public Button BtnReset;
	public Text LblBtnClose;
	public Text LblBtnDo;

	/// <summary>
	/// True from the moment a result is rolled until it is applied or abandoned. While it is true,
	/// job changes are refused and closing the menu abandons the result.
	/// </summary>
	bool UnderConfirming = false;

	ExMasterData LastSelectedJob = null;
	StoredStateData LastRemodel = null;

	/// <summary>
	/// Set on the first abandon and never cleared here, so later abandons skip the confirmation
	/// dialog.
	/// </summary>
	bool NoCheckAbandon = false;

	void OnEnable(){
		TextureManager.SetImage(this.ImgDoc,L.S("WORD_IMAGE_LAB_DOCTOR"),Color.grey,null);
		TextureManager.SetSpriteImage(this.ImgIconDoF,"IconAtlas",L.S("WORD_IMAGE_FOD"),Color.white,null);

		SetCurrency();
		SetBtnLabels(false);

		// Kills any earlier tween first, so enabling the screen again does not stack a second
		// endless wobble.
		DOTween.Kill(this.ImgDoc.transform,false);
		this.ImgDoc.transform.DORotate(new Vector3(0,0,0.5f),0.1f).SetEase(Ease.InOutElastic).SetLoops(-1,LoopType.Yoyo);

		Paying = 0;
		UnderConfirming = false;
		LastSelectedJob = null;
		LastRemodel = null;

		// Option index i is the i-th entry of Masters.GetAll("job"), and CurrentJob maps the
		// dropdown value back by the same position.
		this.DDJobs.options.Clear();
		foreach(var l in Masters.GetAll("job")){
			string sj = DDJobName(l);
			this.DDJobs.options.Add(new Dropdown.OptionData(){
				text = sj
			});
		}
		this.DDJobs.captionText.text = this.DDJobs.options.FirstOrDefault().text;
	}

	void OnDisable(){
		DOTween.Kill(this.ImgDoc.transform,false);
	}

	void SetCurrency(){
		if(Paying != 0){
			// SetTemp with the negative cost makes the label preview the balance after payment.
			UserData.FoD.SetTemp(-Paying);
			this.LblCurrency.text = UserData.FoD.CurrentForPlusMinus("N0");
		}else{
			UserData.FoD.ResetTemp();
			this.LblCurrency.text = UserData.FoD.Current().ToString("N0");
		}
	}

	void SetBtnLabels(bool Confirming){
		if(Confirming){
			this.LblBtnDo.text = L.S("WORD_APPLY_RESULT");
			this.LblBtnClose.text = L.S("WORD_CANCEL");
			this.BtnReset.gameObject.SetActive(false);
		}else{
			// For example, with Paying at 1200 the button shows the lab label plus a red "-1,200"
			// on a second line.
			this.LblBtnDo.text = L.S("WORD_BTN_DO_LAB") + S.F("\n<color=#F00>-{0}</color>",Paying.ToString("N0"));
			this.LblBtnClose.text = L.S("WORD_CLOSE");
			this.BtnReset.gameObject.SetActive(true);
		}

		this.LblDiscountDetail.text = string.Empty;
		this.LblDiscountDetail.gameObject.SetActive(DeployManager.Values.UnderLabDiscount());
		if(DeployManager.Values.UnderLabDiscount()){
			DateTime SpanTo = DateTime.Parse(DeployManager.Values.LabDiscountRow().SpanTo );
			// The month is not padded but the other parts are, so a discount ending March 5 at
			// 9:30 shows as "3/05 09:30".
			string span = S.F("{0}/{1} {2}:{3}",SpanTo.Month.ToString(),SpanTo.Day.ToString("00"),SpanTo.Hour.ToString("00"),SpanTo.Minute.ToString("00"));
			this.LblDiscountDetail.text = L.S("TEXT_DESC_LAB_DISCOUNT_DETAIL",span,DeployManager.Values.LabDiscountRow().RewardMasterID );

		}
	}

	public void OpenLabMenu(){
		this.GOPanel.SetActive(true);
		OnChangeDDJob();
		UnderConfirming = false;
		LastRemodel = null;
	}
	public void CloseLabMenu(){
		// When no result is pending, the panel closes and SetCurrency runs with Paying at 0, which
		// clears the temporary FoD preview.
		if(!UnderConfirming){
			this.GOPanel.SetActive(false);
			Paying = 0;
			UnderConfirming = false;
			LastSelectedJob = null;
			LastRemodel = null;
			SetCurrency();
		}else{
			if(!NoCheckAbandon){
				ConfirmManager.OpenDialog(
					L.S("TEXT_ALERT_CANCEL_LAB"),
					L.S("WORD_ABANDON_RESULT"),
					L.S("WORD_CANCEL"),
					(t) =>{
						if(t){
							AbandonRemodelResult();
						}
					});
			}else{
				AbandonRemodelResult();
			}
		}
	}

	void AbandonRemodelResult(){
		AudioManager.PlaySE("avoid");
		NoCheckAbandon = true;
		// Saving here keeps the FoD charge that OpenConfirmLabResult already applied, while the
		// rolled result is simply dropped.
		UserData.SaveDataImmediately();

		UnderConfirming = false;
		LastRemodel = null;
		OnChangeDDJob();
		SetBtnLabels(false);
	}

	public void OnChangeDDJob(){
		if(UnderConfirming){
			// Puts the dropdown back on the pending job, whose option index is its Order minus 1.
			this.DDJobs.value = (int)LastSelectedJob.Order - 1;
			DialogManager.OpenDialog(L.S("TEXT_ALERT_NO_CHANGE_JOB_LAB"),L.S("WORD_CLOSE"));
			return;
		}

		var job = CurrentJob();
		LastSelectedJob = job;

		this.LabDetail.SetData(UserData.Instance.GetRemodelList(job));

		// Once a job holds 5 results no roll is charged. The confirm button then opens the reset
		// flow instead.
		if(UserData.Instance.GetRemodelList(job).States.Count >= 5){
			Paying = 0;
		}else{
			Paying = UserData.Instance.CostForRemodel(job);
		}

		var cap = this.DDJobs.captionText;
		var optionname = DDJobName(LastSelectedJob);
		// The option label is rebuilt so its red mark and +count reflect the job's current state.
		this.DDJobs.options[(int)(LastSelectedJob.Order - 1)].text = optionname;
		cap.text = optionname;

		SetCurrency();
		SetBtnLabels(false);
	}

	public void OnClickLabConfirm(){
		if(!UnderConfirming){
			if(this.DDJobs.value < 0){ // no actually selected job
				DialogManager.OpenDialog(L.S("TEXT_ALERT_LAB_SELECT_JOB"),L.S("WORD_CLOSE"));
				return;
			}
			// Default jobs can be rolled without owning them, while any other job must be owned.
			if(!LastSelectedJob.IsDefault && !UserData.Instance.HasJob(LastSelectedJob.ID)){
				DialogManager.OpenDialog(L.S("TEXT_ALERT_NO_JOB_LAB"),L.S("WORD_CLOSE"));
				return;
			}

			if(!UserData.ThisData.FlagOfDeath.Enough(Paying)){
				DialogManager.OpenDialog(L.S("TEXT_NOT_ENOUGH_FOD"),L.S("WORD_CLOSE"));
				return;
			}

			if(UserData.Instance.GetRemodelList(LastSelectedJob).States.Count >= 5){
				OnClickResetRemodel();
				return;
			}

			OpenConfirmLabResult();

		}else{// under confirming
			// This is the second press: it stores the pending result, saves, refreshes the count
			// and cost, and sends a log of the job's data as JSON.
			UnderConfirming = false;
			AudioManager.PlaySE("parry");
			UserData.Instance.AddRemodelData(LastSelectedJob,LastRemodel);
			UserData.SaveDataImmediately();

			OnChangeDDJob();
			SetBtnLabels(false);
			GameServerHelper.PostLog("LabResult:"+LastSelectedJob.ID,JsonMapper.ToJson(UserData.ThisData.JobDataByID(LastSelectedJob.ID)) );
		}
	}

	public ExMasterData CurrentJob(){
		var jobs = Masters.GetAll("job");
		// Returns null when the dropdown value is past the end of the job list.
		return jobs.Skip(this.DDJobs.value).FirstOrDefault();
	}

	public void OpenConfirmLabResult(){
		AudioManager.PlaySE("buff");
		LastRemodel = LabResultState(LastSelectedJob);

		UserData.SetCurrencyChecker();
		// The cost is taken and saved before the user chooses to apply or abandon, so abandoning
		// does not refund it.
		UserData.FoD.Use(Paying);
		UserData.SaveDataImmediately();
		Paying = 0;
		SetCurrency();

		UnderConfirming = true;
		// The preview is built on a copy of the stored results plus the new one, so the saved list
		// stays untouched until the result is applied.
		var newStates = new List<StoredStateData>( UserData.Instance.GetRemodelList(LastSelectedJob).States );
		newStates.Add(LastRemodel);
		var Sed = new StoredEquipData(){
			DispImage = string.Empty,
			States = newStates
		};
		this.LabDetail.SetData(Sed);

		SetBtnLabels(true);
	}

	public static StoredStateData LabResultState(ExMasterData job){

		// Seeding from the "LabDice" value makes the roll repeatable until that value is reset at
		// the end of this method.
		int seed = (int)UserData.GetDiceFreeValue("LabDice");
		var rnd = new System.Random(seed);
		var JobCategorys = new List<int>(){
			job.JobCategory
		};
		JobCategorys.Add(job.SubJobCategory);
		// Adds two random categories from 0 to 4, since the upper bound of Next is exclusive. A
		// repeat of the job's own category leaves that category more likely to be matched.
		JobCategorys.Add(rnd.Next(0,5));
		JobCategorys.Add(rnd.Next(0,5));

		int rarity = RarityForRemodel(rnd);

		var masterstate = Masters.GetByCond("lab",(ExMasterData l)=>{
			return JobCategorys.Contains(l.JobCategory) && l.Rarity == rarity && l.AllowPop;
		});

		// Picks one matching lab entry uniformly, then looks up the effect entry that has the same
		// ParamKey.
		var state = masterstate[ rnd.Next(0,masterstate.Count) ];
		var affix = Masters.GetOneByCond("effect",(ExMasterData e)=>{
			return e.ParamKey == state.ParamKey; 
		});

		UserData.ResetDiceFreeValue("LabDice");

		return new StoredStateData(){
			ParamKey = state.ParamKey,
			value = state.DefaultValue,
			EffectID = affix.ID
		};
	}

	/// <summary>
	/// Each step raises the rarity with a 30% chance until max is reached. With the defaults the
	/// odds are: rarity 1 at 70%, rarity 2 at 21%, rarity 3 at 6.3% and rarity 4 at 2.7%.
	/// </summary>
	public static int RarityForRemodel(System.Random r,int min = 1,int max = 4){
		var ret = min;
		while( r.Next(0,10000) < 3000 && ret < max){
			ret++;
		}
		return ret;
	}

	public void OnClickResetRemodel(){
		// The reset cost is first shown only as a temporary deduction in the header. It is applied
		// only after confirmation and a balance check, and is undone on cancel.
		UserData.SetTempPayingSoulstone( - Masters.Values.RemodelResetCost );
		LblHeaderSoulstone.SetValues();

		ConfirmManager.OpenDialog(
			L.S("TEXT_ALERT_JOB_LAB_RESET",LastSelectedJob.DispName,L.S("TEXT_EVENT_ADD_PAYING",Masters.Values.RemodelResetCost.ToString())),
			L.S("WORD_RESET_CONFIRM"),L.S("WORD_CANCEL"),
			(t)=>{
				if(!t){
					UserData.ResetTempPayingSoulstone();
					LblHeaderSoulstone.SetValues();
					return;
				}

				if(!UserData.EnoughSoulstone( Masters.Values.RemodelResetCost )){
					DialogManager.OpenDialog(L.S("TEXT_NOT_ENOUGH_STONES"),L.S("WORD_CLOSE"));
					UserData.ResetTempPayingSoulstone();
					LblHeaderSoulstone.SetValues();
					return;
				}
				AudioManager.PlaySE("debuff");
				UserData.ApplyTempPayingSoulstone();
				// Clears the job's stored results, so OnChangeDDJob below charges FoD for a roll
				// again.
				UserData.Instance.ResetRemodel(LastSelectedJob);
				LblHeaderSoulstone.SetValues();
				UserData.SaveDataImmediately();
				DialogManager.OpenDialog(L.S("TEXT_CONFIRM_JOB_LAB_RESET",LastSelectedJob.DispName),L.S("WORD_CLOSE"));

				OnChangeDDJob();
			});
	}

	/// <summary>
	/// Shows help pages 1 to 4 in turn. Each "progress" answer opens the next page, and a stop
	/// answer or passing page 4 ends the chain.
	/// </summary>
	public void OnClickHelp(int val = 1){
		if(val > 4) return;
		ConfirmManager.OpenDialog(L.S("TEXT_ABOUT_LAB"+val),L.S("WORD_PROGRESS"),L.S("WORD_STOP"),(t) => {
			if(t) OnClickHelp(val + 1);
		});
	}

	/// <summary>
	/// DD labels ゲットデータ
	/// </summary>
	public static string DDJobName(ExMasterData job){
		string ret = job.DispName;
		// A red name marks a job that is neither default nor owned, and a green "+N" shows how
		// many results are stored, for example "Knight +3".
		if(!job.IsDefault && !UserData.Instance.HasJob(job.ID) ){
			ret = string.Format("<color=#F00>{0}</color>", ret);
		}

		int RCount = UserData.Instance.GetRemodelList(job).States.Count;
		if(RCount > 0){
			ret = string.Format("{0} <color=#0F0>+{1}</color>",ret,RCount.ToString());
		}

		return ret;
	}
}
