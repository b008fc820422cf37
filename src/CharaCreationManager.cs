/*
 * Runs the character-creation screen. SetInit reads saved user state to fill the job, food, amulet
 * and consumable dropdowns, restores the last job, dungeon and name, and prices the current
 * choices. Each dropdown's backing list holds a null at index 0, so a dropdown value is used
 * directly as a list index, with 0 meaning a random job or no item. Choosing a job loads that
 * job's stored preset into the item slots, and most selection handlers rerun CalcPayingStones,
 * which stores a negative pending soulstone amount in UserData. Confirming checks that amount,
 * asks before buying a job the user does not own, then SubmitCreateChara saves the choices, builds
 * the character and hands it to the town controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharaCreationManager : MonoBehaviour
{
	/// <summary>
	/// Holds the generated random name. SubmitCreateChara compares the field text against it to
	/// decide whether the typed name is worth saving as LastName.
	/// </summary>
	public string DefaultCharaName = string.Empty;

	[Header ("Toggle Line")]
	public GameObject GOFood;
	public GameObject GOAmulet;
	public GameObject GODungeon;
	
	[Header ("Selectable")]
	public GameObject GOListjob;
	public GridPanelBase GridListJob;
	public Text LblSelListHeader;
	public GameObject GOListCommon;
	public GameObject GOListDungeon;
	public Text LblDistDungeon;
	public GridPanelBase GridListOther;
	public GridPanelBase GridListDungeon;
	
	[Header ("Targets")]
	public InputField IPFName;
	public Text LblJobName;
	public RawImage ImgJob;
	public Image IconMission;
	public TextAsset TxtsNameJp;
	public TextAsset TxtsNameEn;
	
	[Header ("Job")]
	public Dropdown DDJob;
	/// <summary>
	/// Parallel to DDJob's options: list entry i is dropdown option i, and the null at index 0 is
	/// the "Random" option.
	/// </summary>
	public List<ExMasterData> SelectablejobList;
	public ExMasterData CurrentJob;
	
	[Header ("Food")]
	public Dropdown DDFood;
	/// <summary>
	/// Same pattern as the job list: index 0 is null and shows as an empty option meaning no food.
	/// </summary>
	public List<ExMasterData> SelectableFoodList;
	public ExMasterData CurrentFood;
	public Image ImgIconFood;
	
	[Header ("Amulet")]
	public Dropdown DDAmulet;
	public List<ExMasterData> SelectableAmuletList;
	public ExMasterData CurrentAmulet;
	public Image ImgIconAmulet;
	
	[Header ("Consumable")]
	public Dropdown DDConsumable;
	public List<ExMasterData> SelectableConsumableList;
	public ExMasterData CurrentConsumable;
	public Image ImgIconConsumable;
	
	// Dungeon
	public ExMasterData CurrentDungeon;
	
	/// <summary>
	/// These rows show the current food, amulet and consumable in the grid UI, and tapping one
	/// reopens the matching picker.
	/// </summary>
	public GridAnyDictRow FoodRow;
	public GridAnyDictRow AmulRow;
	public GridAnyDictRow ConsRow;

	[Header ("Free Cost")]
	public Text LblNextBonus;
	/// <summary>
	/// These icons are shown exactly when the FreeCost key is set.
	/// </summary>
	public GameObject[] IconFreeCosts;
	public Button BtnFreeCost;
	public EquipDetailManager StatusList;

	/// <summary>
	/// Builds the whole screen state. It must run before any selection handler, because those index
	/// the Selectable lists and read CurrentJob. OnClickFreeCost also calls it again after free
	/// cost is switched on.
	/// </summary>
	public void SetInit ()
	{
		// Marks these two dungeons as cleared from saved free values. This runs before the dungeon
		// availability checks further down.
		if (UserData.GetFreeValue("KilledProphet") > 0)
			Singleton<UserData>.Instance.AddDungeonCleared("DG000000");
		
		if (UserData.GetFreeValue("OpenedHell") > 0)
			Singleton<UserData>.Instance.AddDungeonCleared("DG000001");

		IconFreeCosts.ToList().ForEach(go => go.SetActive(UserData.HasStrKey("FreeCost")));
		// The button is offered only when free cost is not already active and enough free-cost
		// uses remain.
		BtnFreeCost.gameObject.SetActive(!UserData.HasStrKey("FreeCost") && UserData.EnoughFreeCostPoss());

		LblNextBonus.text = string.Empty;
		if (UserData.GetNextBonus() != null)
			LblNextBonus.text = UserData.GetNextBonus().VisualStateName();
		
		GOFood.SetActive(Singleton<UserData>.Instance.GainedFood().Count > 0);
		GOAmulet.SetActive(Singleton<UserData>.Instance.GainedAmulet().Count > 0);
		// The dungeon row appears only when there is a real choice, meaning more than one dungeon
		// is available.
		GODungeon.SetActive(ExMasterData.GetAvailableDungeons().Count > 1);
		
		// The random name is stored in DefaultCharaName before a saved LastName can overwrite the
		// field. This lets SubmitCreateChara tell a typed name apart from the generated one.
		IPFName.text = GetRandomDefaultName();
		DefaultCharaName = IPFName.text;
		if (!string.IsNullOrEmpty(UserData.PossKey("LastName")))
			IPFName.text = UserData.PossKey("LastName");

		// Lists jobs that are owned or visible. The null inserted next shifts every job one index
		// up, so option 0 becomes "Random".
		SelectablejobList = Masters.GetByCond("job", j => Singleton<UserData>.Instance.HasJob(j.ID) || j.IsVisible);
		DDJob.ClearOptions();
		SelectablejobList.Insert(0, null);

		SelectablejobList.ForEach(j => {
				if(j == null){
					DDJob.options.Add(new Dropdown.OptionData(){ text = "Random" });
					return;
				}
				string text = j.DispName;
				
				// An unowned job gets a red price prefix at size 14. A job with remodel states
				// gets a green suffix: with 3 states the option ends in "+3".
				if(!Singleton<UserData>.Instance.HasJob(j.ID))
					text = L.Z(L.CL(L.S("TEXT_EVENT_ADD_PAYING", new string[]{ j.CurrentPrice().ToString() }), "F00"), 14) + " " + text;
				
				if(Singleton<UserData>.Instance.GetRemodelList(j).States.Count > 0){
					text += L.CL("+" + Singleton<UserData>.Instance.GetRemodelList(j).States.Count, "0F0");
				}
				
				Dropdown.OptionData od = new Dropdown.OptionData() { text = text };
				DDJob.options.Add(od);
			});
		
		SelectableFoodList = Masters.GetByCond("food", f => Singleton<UserData>.Instance.HasFood(f.ID) );
		// The list is sorted by display name before the null is inserted, so the empty option
		// stays first.
		SelectableFoodList.Sort((a, b) => string.Compare(a.DispName, b.DispName));
		SelectableFoodList.Insert(0, null);
		
		DDFood.ClearOptions();
		SelectableFoodList.ForEach(f => {
				if(f == null){
					DDFood.options.Add(new Dropdown.OptionData() { text = string.Empty, });
					return;
				}
				// The price text is added only when CurrentPrice is above zero.
				string text = f.DispName + ( f.CurrentPrice() > 0 ? L.S("TEXT_EVENT_ADD_PAYING", new string[] { f.CurrentPrice().ToString() }) : string.Empty );
				Dropdown.OptionData od = new Dropdown.OptionData() { text = text, };
				DDFood.options.Add(od);
			});
			
		SelectableAmuletList = Masters.GetByCond("skill", s => Singleton<UserData>.Instance.HasAmulet(s.ID));
		SelectableAmuletList.Sort((a, b) => string.Compare(a.DispName, b.DispName));
		SelectableAmuletList.Insert(0, null);
		
		DDAmulet.ClearOptions();
		SelectableAmuletList.ForEach(f => {
				if(f == null){
					DDAmulet.options.Add(new Dropdown.OptionData() { text = string.Empty, });
					return;
				}
				string text = f.DispName + ( f.CurrentPrice() > 0 ? L.S("TEXT_EVENT_ADD_PAYING", new string[] { f.CurrentPrice().ToString() }) : string.Empty );
				Dropdown.OptionData od = new Dropdown.OptionData() { text = text, };
				DDAmulet.options.Add(od);
			});

		// Consumables keep the order returned by GetAvailableConsumableList; this dropdown does
		// not sort them.
		SelectableConsumableList = ExMasterData.GetAvailableConsumableList();
		SelectableConsumableList.Insert(0, null);
		
		DDConsumable.ClearOptions();
		SelectableConsumableList.ForEach(f => {
				if(f == null){
					DDConsumable.options.Add(new Dropdown.OptionData() { text = string.Empty, });
					return;
				}
				string text = f.DispName + ( f.CurrentPrice() > 0 ? L.S("TEXT_EVENT_ADD_PAYING", new string[] { f.CurrentPrice().ToString() }) : string.Empty );
				Dropdown.OptionData od = new Dropdown.OptionData() { text = text, };
				DDConsumable.options.Add(od);
			});

		// The default is the first owned job. A saved LastJob that resolves through
		// Masters.GetByID replaces it.
		CurrentJob = Masters.GetOneByCond("job", j => Singleton<UserData>.Instance.HasJob(j.ID));
		if(!S.N(UserData.PossKey("LastJob")) && Masters.GetByID(UserData.PossKey("LastJob")) != null)
			CurrentJob = Masters.GetByID(UserData.PossKey("LastJob"));
		
		// Besides setting the job, this applies the job's stored preset and refreshes the three
		// item icons and captions.
		SetCurrentJob(CurrentJob);
		
		CurrentDungeon = ExMasterData.GetAvailableDungeons().FirstOrDefault();
		// A saved dungeon that is no longer available falls back to the first available one.
		if(!S.N(UserData.PossKey("LastDungeon"))){
			ExMasterData d = Masters.GetByID(UserData.PossKey("LastDungeon"));
			if(ExMasterData.GetAvailableDungeons().Contains(d))
				CurrentDungeon = d;
		}
		LblDistDungeon.text = CurrentDungeon.DispName;
		
		// With a null row this returns at once, without touching CurrentDungeon or closing any
		// panel.
		OnClickSelectDungeon(false, null);
		
		// Recalculates the price once the dungeon is set, then closes the loading overlay as the
		// last step.
		CalcPayingStones();
		LoadingManager.CloseLoading();
	}

	/// <summary>
	/// Picks the name list by language, splits it on commas and returns one entry at random. The
	/// integer Range excludes its upper bound, so for "A,B,C" r is 0 to 2. Spaces around commas are
	/// kept as part of the names.
	/// </summary>
	public string GetRandomDefaultName ()
	{
		TextAsset ret = DeployManager.IsJp ? TxtsNameJp : TxtsNameEn;
		string[] sts = ret.text.Split(new char[]{ ',' });
		int r = UnityEngine.Random.Range(0, sts.Length);
		return sts[r];
	}

	public void SetCurrentJob (ExMasterData Job)
	{
		// A null job, such as the "Random" option, is resolved through GetOneByCond using an
		// owned-or-default filter.
		if(Job == null)
			 Job = Masters.GetOneByCond("job", j => Singleton<UserData>.Instance.HasJob(j.ID) || j.IsDefault, true);

		// The dropdown index is found by reference in SelectablejobList, which is offset by one
		// because of the leading null.
		DDJob.value = SelectablejobList.IndexOf(Job);
		
		// The job name is written into the caption only when the caption is empty.
		if (S.N(DDJob.captionText.text))
			DDJob.captionText.text = Job.DispName;
		
		CurrentJob = Job;
			
		// Order matters here. ChangeCurrentJob writes the item dropdown values from the job's
		// preset, and the OnSelect handlers below read those values back to set icons, captions
		// and the price.
		ChangeCurrentJob();

		OnSelectFood();
		OnSelectAmulet();
		OnSelectConsumable();
	}

	/// <summary>
	/// Shows the job's image and name, then applies its stored preset to the three item slots.
	/// </summary>
	public void ChangeCurrentJob ()
	{
		TextureManager.SetImage(ImgJob, CurrentJob.DispImage);
		LblJobName.text = CurrentJob.DispName;

		// This price uses the item choices from before the preset below is applied. The OnSelect
		// handlers called by SetCurrentJob recalculate it afterwards.
		CalcPayingStones();
		
		IconMission.gameObject.SetActive(Singleton<UserData>.Instance.HasMissionForMaster(CurrentJob.ID));

		// Presets are keyed by job ID. A job with no preset resets all three slots to index 0,
		// which means no item.
		StoredPresetData spd = null;
		if (UserData.ThisData.JobPreset.ContainsKey(CurrentJob.ID))
			spd = UserData.ThisData.JobPreset[CurrentJob.ID];
		
		if (spd != null) {
			CurrentFood = spd.ThisFood();
			CurrentAmulet = spd.ThisAmulet();
			CurrentConsumable = spd.ThisConsumable();
			
			if (CurrentFood != null)
				DDFood.value = SelectableFoodList.IndexOf(CurrentFood);
			else
				DDFood.value = 0;
			
			if (CurrentAmulet != null)
				DDAmulet.value = SelectableAmuletList.IndexOf(CurrentAmulet);
			else
				DDAmulet.value = 0;
			
			if (CurrentConsumable != null)
				DDConsumable.value = SelectableConsumableList.IndexOf(CurrentConsumable);
			else
				DDConsumable.value = 0;
			
		} else {
			CurrentFood = null;
			CurrentAmulet = null;
			CurrentConsumable = null;
			
			DDFood.value = 0;
			DDAmulet.value = 0;
			DDConsumable.value = 0;
		}
	}

	public void OnClickJobHelp ()
	{
		// Shows the job name in colour FB0 at size 24, followed by its description.
		DialogManager.OpenDialog(L.CL(L.Z(CurrentJob.DispName, 24), "FB0")
		                         + "\n" + CurrentJob.DispDesc, L.S("WORD_CLOSE"));
	}
    
	public void OnClickAboutJobHelp ()
	{
		DialogManager.OpenDialog(L.S("TEXT_HELP_SELECT_JOB"), L.S("WORD_CLOSE"));
	}
    
	public void OnClickAboutJobMission ()
	{
		DialogManager.OpenDialog(L.S("TEXT_HELP_MISSION_JOB"), L.S("WORD_CLOSE"));
	}
    
	/// <summary>
	/// With no food chosen this shows general help. Otherwise it shows the name, the base Price in
	/// soulstones and the description.
	/// </summary>
	public void OnClickFoodHelp ()
	{
		if(CurrentFood == null){
			DialogManager.OpenDialog(L.S("TEXT_HELP_SELECT_FOOD"), L.S("WORD_CLOSE"));
			return;
		}

		ExMasterData em = CurrentFood;
		DialogManager.OpenDialog(string.Format("{0}\n" + L.S("WORD_COST") + " {1}\n{2}", em.DispName, L.S("WORD_NUMED_SOULSTONES", new string[]{ em.Price.ToString() }), em.DispDesc), L.S("WORD_CLOSE"));
	}
    
	public void OnClickAmuletHelp ()
	{
		if(CurrentAmulet == null){
			DialogManager.OpenDialog(L.S("TEXT_HELP_SELECT_AMULET"), L.S("WORD_CLOSE"));
			return;
		}
        
		ExMasterData em = CurrentAmulet;
		
		// Amulets show their skill detail text with cooldown instead of a price line.
		DialogManager.OpenDialog(em.SkillDetailTextWithCooldown(), L.S("WORD_CLOSE"));
	}

	public void OnClickFreeHelp ()
	{
		DialogManager.OpenDialog(L.S("WORD_FREE_COST"), L.S("WORD_CLOSE"));
	}
    
	public void OnClickConsumableHelp ()
	{
		if(CurrentConsumable == null){
			DialogManager.OpenDialog(L.S("TEXT_HELP_SELECT_CONSUME"), L.S("WORD_CLOSE"));
			return;
		}

		ExMasterData em = CurrentConsumable;
		// Uses the same layout as the food help: name, base Price in soulstones, then description.
		DialogManager.OpenDialog(string.Format("{0}\n" + L.S("WORD_COST") + " {1}\n{2}", em.DispName, L.S("WORD_NUMED_SOULSTONES", new string[]{ em.Price.ToString() }), em.DispDesc), L.S("WORD_CLOSE"));
	}

	/// <summary>
	/// Parameterless overloads let a UI button call the versions that also serve as row-tap
	/// callbacks.
	/// </summary>
	public void OnClickOpenJobSelect ()
	{
		OnClickOpenJobSelect(false, null);
	}

	public void OnClickOpenDungeonSelect ()
	{
		OnClickOpenDungeonSelect(false, null);
	}

	/// <summary>
	/// Uses the same owned-or-visible filter as the dropdown, but keeps GetAll order and has no
	/// Random entry. The grid is filled through a 0.1 second delayed action after the panel is
	/// activated.
	/// </summary>
	public void OnClickOpenJobSelect (bool result = false, RowDataBase row = null)
	{
		GOListjob.SetActive(true);
		List<MasterRowData> set = new List<MasterRowData>();
		Masters.GetAll("job").ForEach(j => {
				if(!Singleton<UserData>.Instance.HasJob(j.ID) && !j.IsVisible )
					return;

				set.Add(new MasterRowData(){ ThisMaster = j, OnTapEvent = OnClickSelectJob });
			});
		AsyncManager.AddDelayedAction(0.1f, () => GridListJob.SetData(set));
	}

	public void OnClickOpenFoodSelect (bool result = false, RowDataBase row = null)
	{
		LblSelListHeader.text = L.S("WORD_CONTRACT");
		GOListCommon.SetActive(true);
		List<GridAnyDictRow.DictRowData> set = new List<GridAnyDictRow.DictRowData>();
		// The first row has a null master and acts as the "no food" choice.
		set.Add(new GridAnyDictRow.DictRowData(){ TitleName = string.Empty , Opened = true, OnTapEvent = OnClickSelectFood, ThisMaster = null });
		
		List<ExMasterData> list = Masters.GetByCond("food", f => Singleton<UserData>.Instance.HasFood(f.ID) );
			list.Sort((a, b) => string.Compare(a.DispName, b.DispName));
		list.ForEach(f => {
				if(!Singleton<UserData>.Instance.HasFood(f.ID))
					return;
				
				set.Add(new GridAnyDictRow.DictRowData(){ 
						TitleName = f.DispName +　( f.CurrentPrice() > 0 ? L.S("TEXT_EVENT_ADD_PAYING", new string[] { f.CurrentPrice().ToString() }) : string.Empty ),
						DescBody = f.FoodStateIn().First().ThisEffect().DispDesc,
					 	TouchToOpen = false, Opened = true, IconPath = f.DispImage, OnTapEvent = OnClickSelectFood, ThisMaster = f });
			});
		AsyncManager.AddDelayedAction(0.1f, () => GridListOther.SetData(set));
	}

	public void OnClickOpenAmuletSelect (bool result = false, RowDataBase row = null)
	{
		LblSelListHeader.text = L.S("WORD_AMULET");
		GOListCommon.SetActive(true);
		List<GridAnyDictRow.DictRowData> set = new List<GridAnyDictRow.DictRowData>();
		set.Add(new GridAnyDictRow.DictRowData(){ TitleName = string.Empty, Opened = true,
				OnTapEvent = OnClickSelectAmulet, ThisMaster = null });
		List<ExMasterData> list = Masters.GetByCond("skill", s => Singleton<UserData>.Instance.HasAmulet(s.ID));
			list.Sort((a, b) => string.Compare(a.DispName, b.DispName));
		list.ForEach(f => {
				set.Add(new GridAnyDictRow.DictRowData(){ 
						TitleName = f.DispName,
						DescBody = f.SkillDetailTextWithCooldown(),
					 	TouchToOpen = false, Opened = true, IconPath = f.DispImage,
						OnTapEvent = OnClickSelectAmulet, ThisMaster = f });
			});
		
		AsyncManager.AddDelayedAction(0.1f, () => GridListOther.SetData(set));
	}

	public void OnClickOpenConsumableSelect (bool result = false, RowDataBase row = null)
	{
		LblSelListHeader.text = L.S("WORD_TAKING");
		GOListCommon.SetActive(true);
		List<GridAnyDictRow.DictRowData> set = new List<GridAnyDictRow.DictRowData>();
		set.Add(new GridAnyDictRow.DictRowData(){ TitleName = string.Empty , Opened = true, OnTapEvent = OnClickSelectConsumable, ThisMaster = null });
		List<ExMasterData> list = ExMasterData.GetAvailableConsumableList();
		// Sorts by Order ascending, with the difference cast to int.
		list.Sort((a, b) => (int)(a.Order - b.Order));
		list.ForEach(f => {
				set.Add(new GridAnyDictRow.DictRowData(){ 
						TitleName = f.DispName +　( f.CurrentPrice() > 0 ? L.S("TEXT_EVENT_ADD_PAYING", new string[] { f.CurrentPrice().ToString() }) : string.Empty ),
						DescBody = f.SkillDetailTextWithCooldown(),
					 	TouchToOpen = false, Opened = true, IconPath = f.DispImage, OnTapEvent = OnClickSelectConsumable, ThisMaster = f });
			});
		AsyncManager.AddDelayedAction(0.1f, () => GridListOther.SetData(set));
	}

	public void OnClickOpenDungeonSelect (bool result = false, RowDataBase row = null)
	{
		LblSelListHeader.text = L.S("WORD_DIST");
		GOListDungeon.SetActive(true);
		List<MasterRowData> set = new List<MasterRowData>();
		// Lists every dungeon, not only the available ones. OnClickSelectDungeon checks
		// availability when a row is tapped.
		ExMasterData.GetAllDungeons().ForEach(f => {
				set.Add(new MasterRowData(){ 
						OnTapEvent = OnClickSelectDungeon, ThisMaster = f });
			});
		AsyncManager.AddDelayedAction(0.1f, () => GridListDungeon.SetData(set));
	}

	public void OnClickSelectJob (bool result, RowDataBase row)
	{
		// The row is expected to be a MasterRowData built by OnClickOpenJobSelect.
		ExMasterData em = ((MasterRowData)row).ThisMaster;
		SetCurrentJob(em);
		OnCloseAllSelector();
	}

	public void OnCloseAllSelector ()
	{
		GOListjob.SetActive(false);
		GOListCommon.SetActive(false);
		GOListDungeon.SetActive(false);
	}

	public void OnSelectJob ()
	{
		// Dropdown callback. Index 0 gives null, which SetCurrentJob resolves to a concrete job.
		CurrentJob = SelectablejobList[DDJob.value];
		SetCurrentJob(CurrentJob);
	}

    public void OnSelectFood()
    {
        // Reads the dropdown, updates the icon (a clear colour when empty), writes the index back
        // and sets the caption, then reprices and closes any open picker.
        CurrentFood = SelectableFoodList[DDFood.value];

        if (CurrentFood != null)
            TextureManager.SetSpriteImage(ImgIconFood, "IconAtlas", CurrentFood.DispImage);
        else
            ImgIconFood.color = Color.clear;
            
		DDFood.value = SelectableFoodList.IndexOf(CurrentFood);
		if (CurrentFood != null)
			DDFood.captionText.text = CurrentFood.DispName;
				
		CalcPayingStones();
		OnCloseAllSelector();
    }

    public void OnSelectAmulet()
    {
        CurrentAmulet = SelectableAmuletList[DDAmulet.value];
        
        if (CurrentAmulet != null)
            TextureManager.SetSpriteImage(ImgIconAmulet, "IconAtlas", CurrentAmulet.DispImage);
        else
            ImgIconAmulet.color = Color.clear;
            
		DDAmulet.value = SelectableAmuletList.IndexOf(CurrentAmulet);
		if (CurrentAmulet != null)
			DDAmulet.captionText.text = CurrentAmulet.DispName;
				
		CalcPayingStones();
		OnCloseAllSelector();
    }

    public void OnSelectConsumable()
    {
        // Same flow as OnSelectFood, using the consumable list and icon.
        CurrentConsumable = SelectableConsumableList[DDConsumable.value];
        
        if (CurrentConsumable != null)
            TextureManager.SetSpriteImage(ImgIconConsumable, "IconAtlas", CurrentConsumable.DispImage);
        else
            ImgIconConsumable.color = Color.clear;
        
		DDConsumable.value = SelectableConsumableList.IndexOf(CurrentConsumable);
		if (CurrentConsumable != null)
			DDConsumable.captionText.text = CurrentConsumable.DispName;
				
		CalcPayingStones();
		OnCloseAllSelector();
    }

	public void OnClickSelectFood (bool result, RowDataBase row)
	{
		// A null row keeps the current food and only redraws FoodRow. A row whose master is null
		// clears the food.
		if (row != null)
			CurrentFood = ((GridAnyDictRow.DictRowData)row).ThisMaster;

		if (CurrentFood != null)
			FoodRow.SetData(new GridAnyDictRow.DictRowData()
			                { TitleName = CurrentFood.DispName, DescBody = string.Empty,
					 	IconPath = CurrentFood.DispImage, 
						OnTapEvent = OnClickOpenFoodSelect, Opened = true });
		else
			FoodRow.SetData(new GridAnyDictRow.DictRowData()
			                { TitleName = string.Empty, DescBody = string.Empty,
					 	IconPath = string.Empty, 
						OnTapEvent = OnClickOpenFoodSelect, Opened = true });
        
		CalcPayingStones();
		OnCloseAllSelector();
	}

	public void OnClickSelectAmulet (bool result, RowDataBase row)
	{
		if (row != null)
			CurrentAmulet = ((GridAnyDictRow.DictRowData)row).ThisMaster;

		// Unlike the food and consumable handlers, this one does not reprice; CalcPayingStones
		// does not read the amulet.
		if (CurrentAmulet != null)
			AmulRow.SetData(new GridAnyDictRow.DictRowData()
			                { TitleName = CurrentAmulet.DispName, DescBody = string.Empty,
					 	IconPath = CurrentAmulet.DispImage, 
						OnTapEvent = OnClickOpenAmuletSelect, Opened = true });
		else
			AmulRow.SetData(new GridAnyDictRow.DictRowData()
			                { TitleName = string.Empty, DescBody = string.Empty,
					 	IconPath = string.Empty, 
						OnTapEvent = OnClickOpenAmuletSelect, Opened = true });
        
		OnCloseAllSelector();
	}

	public void OnClickSelectConsumable (bool result, RowDataBase row)
	{
		if (row != null)
			CurrentConsumable = ((GridAnyDictRow.DictRowData)row).ThisMaster;

		if (CurrentConsumable != null)
			ConsRow.SetData(new GridAnyDictRow.DictRowData()
			                { TitleName = CurrentConsumable.DispName, DescBody = string.Empty,
					 	IconPath = CurrentConsumable.DispImage, 
						OnTapEvent = OnClickOpenConsumableSelect, Opened = true });
		else
			ConsRow.SetData(new GridAnyDictRow.DictRowData()
			                { TitleName = string.Empty, DescBody = string.Empty,
					 	IconPath = string.Empty, 
						OnTapEvent = OnClickOpenConsumableSelect, Opened = true });
        
		CalcPayingStones();
		OnCloseAllSelector();
	}


	public void OnClickSelectDungeon (bool result, RowDataBase row)
	{
		// Only a dungeon that passes IsInCond and IsActiveNow is accepted. Any other tap returns
		// early, so the picker stays open.
		if(row == null)
			return;
		
		MasterRowData rd = (MasterRowData) row;
		ExMasterData em = rd.ThisMaster;
		
		if(em == null)
			return;
		
		if(em.IsInCond() && em.IsActiveNow()){
			CurrentDungeon = em;
			LblDistDungeon.text = CurrentDungeon.DispName;
		} else {
			return;
		}
		
		OnCloseAllSelector();
	}

	/// <summary>
	/// Adds the job's CurrentPrice if the job is not owned, plus the base Price of food and
	/// consumable unless FreeCost is set, then stores the negated total. Example: an unowned job at
	/// 100, food at 20 and a consumable at 5 give -125; with FreeCost set the result is -100.
	/// CurrentJob must be non-null.
	/// </summary>
	public void CalcPayingStones ()
	{
		double p = 0.0;
		bool free_usage = UserData.HasStrKey("FreeCost");
		
		// The pending amount is reset first, so repeated calls replace the value instead of adding
		// to it.
		UserData.ResetTempPayingSoulstone();
		
		if (!Singleton<UserData>.Instance.HasJob(CurrentJob.ID))
			p += CurrentJob.CurrentPrice();
		
		if (CurrentFood != null && !free_usage)
			p += CurrentFood.Price;
		
		if (CurrentConsumable != null && !free_usage)
			p += CurrentConsumable.Price;
				
		UserData.SetTempPayingSoulstone(-p);
		LblHeaderSoulstone.SetValues();
	}
	
	public void OnClickConfirmChara ()
	{
		// The stored amount is negative, so it is negated back to a positive cost before the
		// balance check.
		if (!UserData.EnoughSoulstone(-UserData.TempPayingSoulstone)) {
			DialogManager.OpenDialog(L.S("TEXT_NOT_ENOUGH_STONES"), L.S("WORD_CLOSE"));
			return;
		}
		
		// An unowned job needs confirmation. Only on accept is the pending charge applied, the job
		// added and logged, and the character submitted. Declining leaves the pending amount
		// unapplied.
		if (!Singleton<UserData>.Instance.HasJob(CurrentJob.ID)) {
			LblHeaderSoulstone.SetValues();
			ConfirmManager.OpenDialog(
				L.S("TEXT_CONFIRM_BUY_JOB_IN_CREATE", new string[]{ CurrentJob.DispName, L.S("WORD_NUMED_SOULSTONES", new string[]{ CurrentJob.CurrentPrice().ToString() }) }),
				"こうにゅう", "やめる", t => {
					if (!t)
						return;
					
					UserData.ApplyTempPayingSoulstone();
					LblHeaderSoulstone.SetValues();
					
					Singleton<UserData>.Instance.AddNewJob(CurrentJob.ID);
					Singleton<UserData>.Instance.AddAdventureLog("NEWJOB", CurrentJob.ID);
					SubmitCreateChara();
				});
			
			return;
		} else {
			// For an owned job the charge is applied only when something is actually owed.
			if(UserData.TempPayingSoulstone != 0){
				UserData.ApplyTempPayingSoulstone();
				LblHeaderSoulstone.SetValues();
			}

			SubmitCreateChara();
		}
	}

	void SubmitCreateChara ()
	{
		// Saves the last job and dungeon and overwrites this job's preset, so SetInit and
		// ChangeCurrentJob restore them next time.
		UserData.SetPossKey("LastJob", CurrentJob.ID);
		UserData.SetPossKey("LastDungeon", CurrentDungeon.ID);
		
		UserData.ThisData.JobPreset[CurrentJob.ID] = new StoredPresetData() {
			JobID = CurrentJob != null ? CurrentJob.ID : string.Empty,
			FoodID = CurrentFood != null ? CurrentFood.ID : string.Empty,
			AmuletID = CurrentAmulet != null ? CurrentAmulet.ID : string.Empty,
			ConsumableID = CurrentConsumable != null ? CurrentConsumable.ID : string.Empty
		};
		
		ExMasterData j = CurrentJob;
		ExMasterData f = CurrentFood;
		ExMasterData s = CurrentAmulet;
		ExMasterData o = CurrentConsumable;
		
		// An empty name gets a fresh random one, which becomes both the field text and
		// DefaultCharaName. LastName is cleared, so the equality check below skips saving it.
		if (string.IsNullOrEmpty(IPFName.text)){
			IPFName.text = DefaultCharaName = GetRandomDefaultName();
			UserData.SetPossKey("LastName", string.Empty);
		}
		
        StoredCharaData cp = new StoredCharaData();
        // Only the stored name passes through FilterWords. Init takes its item IDs in the order
        // food, consumable, amulet, with an empty string for an empty slot.
        cp.Init(StringHelper.FilterWords(IPFName.text), j.ID, f != null ? f.ID : string.Empty, o != null ? o.ID : string.Empty, s != null ? s.ID : string.Empty);
        cp.FreeKeys.Gain("QKxYrQ1k");
        // The dungeon's Order, cast to int, is written to both the character and its battler.
        cp.ThisDungeonTypes = cp.CharaBattler.ThisDungeonTypes = (int)CurrentDungeon.Order;
        
        // The unfiltered field text is compared with the generated name, so only a name the user
        // changed is remembered.
        if(IPFName.text != DefaultCharaName)
			UserData.SetPossKey("LastName", IPFName.text);

        Singleton<UserData>.Instance.AddNewChara(cp);

        // Clears FreeCost after creation, so one activation covers one character.
        UserData.RemoveStrKey("FreeCost");
		Singleton<UserData>.Instance.GainChallengeCount();
		
		Singleton<ControllerTown>.Instance.OnClickSelectChara(cp);
	}

	/// <summary>
	/// Builds a temporary character with the same Init call, using the unfiltered name, only to
	/// display its parameter list. It is not added to UserData.
	/// </summary>
	public void OnClickViewParams ()
	{
		ExMasterData j = CurrentJob;
		ExMasterData f = CurrentFood;
		ExMasterData s = CurrentAmulet;
		ExMasterData o = CurrentConsumable;
		
		StoredCharaData cp = new StoredCharaData();
		cp.Init(IPFName.text, j.ID, f != null ? f.ID : string.Empty, o != null ? o.ID : string.Empty, s != null ? s.ID : string.Empty);
		cp.FreeKeys.Gain("QKxYrQ1k");
		
		StatusList.SetData(new StoredEquipData() { States = cp.CharaBattler.CurrentParamList });
		
		StatusList.gameObject.SetActive(true);
	}
	
	public void OnClickFreeCost ()
	{
		// Hides the button if free cost is already active or too few uses remain.
		if (UserData.HasStrKey("FreeCost")) {
			BtnFreeCost.gameObject.SetActive(false);
			return;
		}
		
		if(!UserData.EnoughFreeCostPoss()){
			BtnFreeCost.gameObject.SetActive(false);
			return;
		}
			
		// The confirmation shows the use count dropping by one, e.g. "3→2(-1)".
		ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_USE_BRASS_KEY") + "\n" + 
			S.F("{0}: {1}→{2}{3}", 
				L.S("WORD_CONSUMABLE_FREE_COST"),
				UserData.NumFreeCostPoss().ToString(),
				(UserData.NumFreeCostPoss() - 1).ToString(),
				L.CL("(-1)", "F00")),
			L.S("WORD_OK"), L.S("WORD_CANCEL"),t => {
				if(t){
					UserData.SetStrKey("FreeCost");
					UserData.LoseFreeCostPoss(1);
					// SetInit rebuilds the screen with the key now set, which shows the icons and
					// reprices without food and consumable costs, before the data is saved.
					SetInit();

					UserData.SaveData();

					IconFreeCosts.ToList().ForEach(go => go.SetActive(UserData.HasStrKey("FreeCost")));
					BtnFreeCost.gameObject.SetActive(false);
				}
				// Refreshes the header whether the dialog was accepted or cancelled.
				LblHeaderSoulstone.SetValues();
		});
	}
}
