/*
 * Drives the lab screen, where remodel parts are attached to owned jobs, reset, sold, or newly
 * developed at four levels. The shared field paying holds a pending currency change. SetCurrency
 * previews it through FoD's temporary value and the header labels, and each confirm callback reads
 * it back before spending or gaining. Every action follows the same order: preview the amount,
 * open a confirm dialog, check the balance again, change UserData, save, and refresh the panels in
 * the save callback. SelectedJob is set on enable to a job the user owns. The job selection list
 * changes it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using uTools;
using System;

//=======================================================
// TownNewLabManager
//=======================================================
public class TownNewLabManager : MonoBehaviour
{
    /// <summary>
    /// Set by OnClickPossListSort and after each develop result. CheckSort clears it when a parts
    /// list is opened.
    /// </summary>
    public static bool NeedSort = false;

    [Header("Poss")]
    public GameObject GOPoss;
    public GridPanelBase ListPoss;
    public Button BtnSortPoss;

    [Header("Remodel")]
    public GameObject GORemodel;
    public Text LblJob;
    public EquipDetailManager LabDetail;
    public ExMasterData SelectedJob;
    public GameObject GOSelectJob;
    public GridPanelBase ListSelectJob;
    public GameObject GOFreeLab;

    [Header("Currency")]
    public Text LblCurrency;
    public Text LblPartsNum;

    /// <summary>
    /// Pending amount: negative for a cost, positive for a sale price. It must be set through
    /// SetCurrency just before each confirm dialog, because the callbacks read it back when the
    /// player answers.
    /// </summary>
    public double paying = 0d;

    public Text LblDiscountDetail;

    //=======================================================
    // OnEnable
    //=======================================================
    void OnEnable()
    {
        // Clears any pending amount left from before, so the labels show the plain balance.
        ResetCurrency();
        SelectedJob = Masters.GetOneByCond("job", (j) => Singleton<UserData>.Instance.HasJob(j.ID));

        // Runs on the first visit only. The flag is stored before the dialog opens, so the dialog
        // never shows twice. Choosing the first button opens the help URL.
        if (UserData.GetFreeValue("Lab2Tutorial") == 0)
        {
            UserData.SetFreeValue("Lab2Tutorial", 1.0f);
            ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_NEW_LAB"), L.S("WORD_OPEN_URL"), L.S("WORD_CLOSE"), (t) =>
            {
                if (t)
                {
                    WebHelper.OpenURL(L.S("URL_ABOUT_LAB"));
                }
            });
        }
    }

    //=============================================
    // SetCurrency
    //=============================================
    public void SetCurrency(double val = 0)
    {
        // The amount goes to FoD as a temporary value, so the label shows the balance together
        // with the pending change.
        paying = val;
        UserData.FoD.SetTemp(paying);
        LblCurrency.text = UserData.FoD.CurrentForPlusMinus();

        // Parts count against the maximum. For example, 3 owned parts reads "3/" followed by
        // LAB_NUM_MAX.
        LblPartsNum.text = S.F("{0}/{1}", UserData.ThisData.PossLabParts.Count.ToString(), UserData.LAB_NUM_MAX.ToString());

        LblHeaderSoulstone.SetValues();

        // The discount label is cleared and hidden unless a lab discount is active.
        LblDiscountDetail.text = string.Empty;
        LblDiscountDetail.gameObject.SetActive(DeployManager.Values.UnderLabDiscount());

        if (DeployManager.Values.UnderLabDiscount())
        {
            // SpanTo is parsed into the discount end. It is formatted as month/day hour:minute,
            // with the day, hour and minute zero-padded, for example 3/05 09:30. DateTime.Parse
            // throws if SpanTo can't be read as a date.
            var endDate = DateTime.Parse(DeployManager.Values.LabDiscountRow().SpanTo);
            var endDateStr = S.F("{0}/{1} {2}:{3}", endDate.Month.ToString(), endDate.Day.ToString("00"), endDate.Hour.ToString("00"), endDate.Minute.ToString("00"));

            LblDiscountDetail.text = L.S("TEXT_DESC_LAB_DISCOUNT_DETAIL", endDateStr, DeployManager.Values.LabDiscountRow().RewardMasterID);
        }

    }

    //=============================================
    // ResetCurrency
    //=============================================
    public void ResetCurrency()
    {
        SetCurrency(0d);
    }

    //=======================================================
    // 現在の主人公を選択してリモデル画面を開く
    //=======================================================
    public void OnClickOpenRemodelPanel()
    {
        GORemodel.SetActive(true);

        // The panel is refilled from SelectedJob each time. It is reopened after selecting a job,
        // attaching a part or resetting.
        LblJob.text = UserData.RemodelJobName(SelectedJob);

        LabDetail.SetData(Singleton<UserData>.Instance.GetRemodelList(SelectedJob));
        // The free-lab marker is shown only while EnableFreeLab holds. OnClickJobPartsDettach uses
        // the same check to make a reset cost 0.
        if (UserData.EnableFreeLab())
        {
            GOFreeLab.SetActive(true);
        }
        else
        {
            GOFreeLab.SetActive(false);
        }
    }

    //=======================================================
    // リモデルを付ける対象となる主人公を選択する
    //=======================================================
    public void OnClickOpenRemodelSelectJob()
    {
        GOSelectJob.SetActive(true);
        var selectList = new List<MasterRowData>();

        Masters.GetAll("job").ForEach(j =>
        {
            // Jobs the user doesn't own are skipped, so every row is a valid remodel target.
            if (!Singleton<UserData>.Instance.HasJob(j.ID)) return;

            selectList.Add(new MasterRowData()
            {
                ThisMaster = j,
                OnTapEvent = OnClickSelectJob
            });
        });

        // The rows are handed to the grid 0.1 seconds later, not in the same frame the panel is
        // activated.
        AsyncManager.AddDelayedAction(0.1f, () =>
        {
            ListSelectJob.SetData(selectList);
        });
    }

    //=======================================================
    // リモデルの対象主人公を選択した時の処理
    //=======================================================
    public void OnClickSelectJob(bool t, RowDataBase r)
    {
        // Rows must be MasterRowData, as built in OnClickOpenRemodelSelectJob.
        var row = r as MasterRowData;

        SelectedJob = row.ThisMaster;

        GOSelectJob.SetActive(false);
        OnClickOpenRemodelPanel();
    }

    //=======================================================
    // 主人公に付けるリモデルを選択する
    //=======================================================
    public void OnClickOpenSelectParts()
    {
        GOPoss.SetActive(true);

        // Any pending sort request is dropped. The attach list is built in inventory order.
        CheckSort();

        //=====================================================
        // 実際にリモデルを付ける
        //=====================================================

        var selectList = new List<GridLabPartsRow.LabPartsRowData>();
        // One row per owned part. A tap goes to OnClickSelectPartsForAttach.
        UserData.ThisData.PossLabParts.ForEach(p =>
        {
            selectList.Add(new GridLabPartsRow.LabPartsRowData()
            {
                TitleName = p.VisualStateName(),
                BtnBody = L.S("WORD_SELL"),
                DescBody = p.StateDetail(),
                OnTapEvent = OnClickSelectPartsForAttach,
                ThisParts = p
            });
        });

        ListPoss.SetData(selectList);
        // The sort button is hidden in attach mode. OnClickOpenPossParts shows it again.
        BtnSortPoss.gameObject.SetActive(false);
    }

    //=======================================================
    // リモデルを実際に付ける
    //=======================================================
    public void OnClickSelectPartsForAttach(bool t, RowDataBase r)
    {
        var rdata = r as GridLabPartsRow.LabPartsRowData;
        // The row has no part attached, so the flow stops with error LAB-004.
        if (rdata.ThisParts == null)
        {
            DeployManager.OpenErrorDialog("LAB-004", L.S("TEXT_ERROR_OPEN_DATA"));
            return;
        }

        DebugHelper.AN(SelectedJob);
        // The master "lab" row is matched by ParamKey and value. Its Rarity decides the checks
        // below, where rarity 5 or more counts as rare.
        var remodelVisual = Masters.GetOneByCond("lab", l => l.ParamKey == rdata.ThisParts.ParamKey && l.DefaultValue == rdata.ThisParts.value);

        // A rare part is refused when JobHasRareParts reports the job already has one.
        if (Singleton<UserData>.Instance.JobHasRareParts(SelectedJob) && remodelVisual.Rarity >= 5)
        {
            DialogManager.OpenDialog(L.S("TEXT_ALERT_MAX_REMODEL_LAB_RARE"), L.S("WORD_CLOSE"), null);
            return;
        }

        // Attaching stops once the job already has 5 remodels.
        if (UserData.JobRemodelCount(SelectedJob) >= 5)
        {
            DialogManager.OpenDialog(L.S("TEXT_ALERT_MAX_REMODEL_LAB", SelectedJob.DispName), L.S("WORD_CLOSE"), null);
            return;
        }

        // The cost is previewed as a negative amount, so -paying below is the positive cost. For
        // example, a cost of 100 gives paying -100, so Enough(100) and Use(100) are called.
        SetCurrency(-Singleton<UserData>.Instance.CostForRemodel(SelectedJob));

        var attachConfirm = L.S("TEXT_CONFIRM_ATTACH_LAB", SelectedJob.DispName);
        if (remodelVisual.Rarity >= 5)
        {
            // For rare parts the message gains a second sentence in color "B00".
            attachConfirm = L.S("TEXT_CONFIRM_ATTACH_LAB_RARE1", SelectedJob.DispName) + L.CL(L.S("TEXT_CONFIRM_ATTACH_LAB_RARE2"), "B00");
        }

        ConfirmManager.OpenDialog(attachConfirm, L.S("WORD_DO_CONFIRM"), L.S("WORD_STOP"), (t2) =>
        {
            if (t2)
            {
                // The balance is checked again on confirm, since the preview only showed it and
                // took nothing.
                if (!UserData.FoD.Enough(-paying))
                {
                    DialogManager.OpenDialog(L.S("TEXT_NOT_ENOUGH_FOD"), L.S("WORD_CLOSE"), null);
                    ResetCurrency();
                    return;
                }

                UserData.SetCurrencyChecker();
                // The money is spent before the part moves from the inventory to the job, and
                // everything is saved together below.
                UserData.FoD.Use(-paying);

                AudioManager.PlaySE("parry");

                //=============================================
                // 既存のリモデルを上書きする
                //=============================================
                Singleton<UserData>.Instance.EquipPartsToJob(SelectedJob.ID, new StoredStateData()
                {
                    EffectID = rdata.ThisParts.EffectID,
                    ParamKey = rdata.ThisParts.ParamKey,
                    value = rdata.ThisParts.value
                });

                Singleton<UserData>.Instance.LostLabParts(rdata.ThisParts);

                // The list closes and the remodel panel refreshes only once saving completes.
                UserData.SaveDataImmediately((ti) =>
                {
                    GOPoss.SetActive(false);
                    OnClickOpenRemodelPanel();
                });

            }
            // Runs on confirm and cancel alike, clearing the preview. It runs as soon as saving
            // starts, not when it finishes.
            ResetCurrency();
        });
    }

    //=======================================================
    // 主人公が付けてるリモデルを外す
    //=======================================================
    public void OnClickJobPartsDettach()
    {
        // The reset price comes from the master values and drops to 0 while a free lab is
        // available.
        var price = Masters.Values.RemodelResetCost;
        if(UserData.EnableFreeLab())
        {
            price = 0;
        }
        // This cost is previewed in soulstones through their own temporary value, not through FoD
        // and paying.
        UserData.SetTempPayingSoulstone(-price);
        LblHeaderSoulstone.SetValues();

        ConfirmManager.OpenDialog(L.S("TEXT_ALERT_JOB_LAB_RESET", SelectedJob.DispName, L.S("TEXT_EVENT_ADD_PAYING", price.ToString())), L.S("WORD_RESET_CONFIRM"), L.S("WORD_CANCEL"), (t) =>
        {
            // On cancel the soulstone preview is undone and the header redrawn.
            if (!t)
            {
                UserData.ResetTempPayingSoulstone();
                LblHeaderSoulstone.SetValues();
                return;
            }

            // Unlike the FoD flows, this check takes the positive price.
            if (!UserData.EnoughSoulstone(price))
            {
                DialogManager.OpenDialog(L.S("TEXT_NOT_ENOUGH_STONES"), L.S("WORD_CLOSE"), null);
                UserData.ResetTempPayingSoulstone();
                LblHeaderSoulstone.SetValues();
                return;
            }

            AudioManager.PlaySE("debuff");
            // The temporary soulstone amount is committed before the job's remodels are reset, and
            // both are saved together below.
            UserData.ApplyTempPayingSoulstone();

            Singleton<UserData>.Instance.ResetRemodel(SelectedJob);

            LblHeaderSoulstone.SetValues();
            // SetCurrency with its default of 0 refreshes the currency and parts-count labels
            // after the reset.
            SetCurrency();

            UserData.SaveDataImmediately((ti) =>
            {
                OnClickOpenRemodelPanel();
            });
        });
    }

    //=======================================================
    // 手持ちのリモデルパーツを一覧表示する
    //=======================================================
    public void OnClickOpenPossParts()
    {
        GOPoss.SetActive(true);

        //=====================================================
        // 手持ちのリモデルパーツを表示する
        //=====================================================
        CheckSort();

        // Owned parts come first, each with a sell button that goes to OnClickSelectPartsForSell.
        var selectList = new List<GridLabPartsRow.LabPartsRowData>();
        UserData.ThisData.PossLabParts.ForEach(p =>
        {
            selectList.Add(new GridLabPartsRow.LabPartsRowData()
            {
                TitleName = p.VisualStateName(),
                BtnBody = L.S("WORD_SELL_LAB_PARTS"),
                DescBody = p.StateDetail(),
                OnTapEvent = OnClickSelectPartsForSell,
                ThisParts = p
            });
        });

        // Appends four develop rows for levels 1 to 4. Each is titled with
        // CostForDevelopLabParts(i) and colored by key WORD_BTN_COLOR_LAB_DEV_i. BuyLevel carries
        // i to OnClickSelectPartsForDev.
        for (int i = 1; i <= 4; i++)
        {
            selectList.Add(new GridLabPartsRow.LabPartsRowData()
            {
                TitleName = L.CL(L.S("WORD_BTN_LAB_DEV", UserData.CostForDevelopLabParts(i).ToString()), L.S("WORD_BTN_COLOR_LAB_DEV_" + i)),
                BtnBody = L.S("WORD_DEV"),
                ShowIcon = false,
                BuyLevel = i,
                OnTapEvent = OnClickSelectPartsForDev
            });
        }

        ListPoss.SetData(selectList);
        BtnSortPoss.gameObject.SetActive(true);
    }

    //=======================================================
    // リスト自体をソートする
    //=======================================================
    public void OnClickPossListSort()
    {
        // The flag is set before the list is rebuilt. CheckSort inside OnClickOpenPossParts then
        // clears it.
        NeedSort = true;
        OnClickOpenPossParts();
    }

    //=======================================================
    // 売却処理
    //=======================================================
    public void OnClickSelectPartsForSell(bool t, RowDataBase r)
    {
        var rdata = r as GridLabPartsRow.LabPartsRowData;
        var parts = rdata.ThisParts;

        // The sell price comes from the master row matched by ParamKey and value. With no match,
        // the flow stops with error LAB-001.
        var remodelVisual = Masters.GetOneByCond("lab", lb => lb.ParamKey == parts.ParamKey && lb.DefaultValue == parts.value);
        if (remodelVisual == null)
        {
            DeployManager.OpenErrorDialog("LAB-001", L.S("TEXT_ERROR_OPEN_DATA"));
            return;
        }

        // A sale is previewed as a positive amount, which Gain(paying) then adds.
        SetCurrency(remodelVisual.SellPrice);
        ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_SELL_LAB_PARTS"), L.S("WORD_DO_CONFIRM"), L.S("WORD_STOP"), (t2) =>
        {
            if (t2)
            {
                UserData.FoD.Gain(paying);

                AudioManager.PlaySE("gold");

                Singleton<UserData>.Instance.LostLabParts(rdata.ThisParts);

                // After saving, the sold row is removed from the grid through its Parent object.
                UserData.SaveDataImmediately((ti) =>
                {
                    GOHelper.Despawn(rdata.Parent);
                });
            }
            ResetCurrency();
        });

    }

    //=======================================================
    // Devボタンタップ
    //=======================================================
    public void OnClickSelectPartsForDev(bool t, RowDataBase r)
    {
        // A full inventory stops the flow before any cost is shown.
        if (Singleton<UserData>.Instance.HasFullLabParts())
        {
            DialogManager.OpenDialog(L.S("TEXT_ALERT_LAB_PARTS_MAX"), L.S("WORD_CLOSE"), null);
            return;
        }

        var rdata = r as GridLabPartsRow.LabPartsRowData;
        if (rdata == null)
        {
            DeployManager.OpenErrorDialog("LAB-002", L.S("TEXT_ERROR_OPEN_DATA"));
            return;
        }

        var buyLevel = rdata.BuyLevel;

        // Only levels 1 to 4 are valid, matching the rows built in OnClickOpenPossParts.
        if (buyLevel < 1 || buyLevel > 4)
        {
            DeployManager.OpenErrorDialog("LAB-003", L.S("TEXT_ERROR_OPEN_DATA"));
            return;
        }

        var cost = UserData.CostForDevelopLabParts(buyLevel);

        // Previewed as a negative amount, the same way as attaching.
        SetCurrency(-cost);
        ConfirmManager.OpenDialog(L.S("TEXT_CONFIRM_DEV_LAB"), L.CL(L.S("WORD_DO_CONFIRM"), "0F0"), L.CL(L.S("WORD_STOP"), "BBB"), (t2) =>
        {
            if (t2)
            {
                if (!UserData.FoD.Enough(-paying))
                {
                    DialogManager.OpenDialog(L.S("TEXT_NOT_ENOUGH_FOD"), L.S("WORD_CLOSE"), null);
                    ResetCurrency();
                    return;
                }

                UserData.SetCurrencyChecker();
                UserData.FoD.Use(-paying);

                // Cleared right after spending, so the label shows the new balance before the
                // result dialogs.
                ResetCurrency();

                AudioManager.PlaySE("parry");

                // A random part for the chosen level. The mission counter and the inventory are
                // updated before saving.
                var st = ExMasterData.GetNewRandomLabByDev(buyLevel);

                Singleton<UserData>.Instance.AddMissionsValue("DevNewParts", 1);
                Singleton<UserData>.Instance.AddNewLabParts(st);

                UserData.SaveDataImmediately((ti) =>
                {
                    // The new row is added to the existing grid and moved to the top, without
                    // rebuilding the list.
                    var go = ListPoss.AddNewRow(new GridLabPartsRow.LabPartsRowData()
                    {
                        TitleName = st.VisualStateName(),
                        BtnBody = L.S("WORD_SELL_LAB_PARTS"),
                        DescBody = st.StateDetail(),
                        OnTapEvent = OnClickSelectPartsForSell,
                        ThisParts = st
                    }, ListPoss.RowPrefab);
                    go.transform.SetAsFirstSibling();

                    ControllerTown.OnOpenReceiveItem(st.VisualStateName(), ExMasterData.GetRewardIconImage("LabParts", string.Empty), false, () =>
                    {
                        // Offers to sell the new part at a fifth of the develop cost. For example,
                        // a cost of 1000 gives paying 200, which is gained if the player picks
                        // sell.
                        SetCurrency(cost / 5d);
                        
                        ConfirmManager.OpenDialog(L.S("TEXT_ALERT_DEV_LAB_PARTS", st.VisualStateName()), L.CL(L.S("WORD_RECEIVE"), "0FF"), L.CL(L.S("WORD_SELL_LAB_PARTS"), "F00"), (t3) =>
                        {
                            // Both answers call this method again with the same row, starting
                            // another develop at the same level. Stopping at that confirm ends the
                            // loop through the cancel branch.
                            if (t3)
                            {
                                ResetCurrency();
                                OnClickSelectPartsForDev(t, r);
                            }
                            else
                            {
                                UserData.FoD.Gain(paying);
                                Singleton<UserData>.Instance.LostLabParts(st);

                                // The freshly added row is removed, since its part was just sold
                                // back.
                                GOHelper.Despawn(go);

                                ResetCurrency();
                                OnClickSelectPartsForDev(t, r);
                            }
                            // The list scroll position is reset, and NeedSort is set after each
                            // develop result.
                            ListPoss.ScrollForInit.verticalNormalizedPosition = 0;
                            NeedSort = true;
                        });
                    });

                });
            }
            else
            {
                ResetCurrency();
            }
        });
    }

    //=======================================================
    // NeedSortフラグを戻す
    //=======================================================
    private void CheckSort()
    {
        // Only clears the flag. None of the code here sorts any list.
        if (NeedSort)
        {
            NeedSort = false;
        }
    }

    //=============================================
    // O.GoFreeレイヤーヘルプ
    //=============================================
    public void OnClickFreeHelp()
    {
        DialogManager.OpenDialog(L.S("WORD_FREE_LAB"), L.S("WORD_CLOSE"), null);
    }
}
