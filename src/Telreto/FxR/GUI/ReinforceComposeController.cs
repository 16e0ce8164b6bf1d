/*
 * Runs a two-tab screen where the player picks two inventory items, actors or weapons, and then
 * either reinforces or composes them. The selection lives in the shared InventoryStorage. The
 * controller subscribes to its SelectStateChanged event and redraws both slots, both previews and
 * the cost each time it fires. Tab presses switch the mode and reset the selection. Select presses
 * record which slot is being filled and open the inventory popup. The start press confirms the
 * price, then sends ReqReinforce or ReqCompose; the success handler opens a result popup and keeps
 * or clears the selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{

	public class ReinforceComposeController : ControllerBase {

        /// <summary>
        /// The underlying values 0 and 1 are passed as ints to TapMenu.TapChange and
        /// Set_selectTargetState, and Init passes a literal 0 for reinforce, so reordering these
        /// members changes what those calls receive.
        /// </summary>
        public enum RCTapType
        {
            TapReinforce, TapCompose
        }
        /// <summary>
        /// Set in Init by casting the base view; every handler writes through it, so none of them
        /// may run before Init.
        /// </summary>
        private ReinforceComposeView RCtView;

        private InventoryStorage inventoryStorage;

        /// <summary>
        /// Chooses the start-button label, which price function is shown and charged, and whether
        /// OnProcStart leads to Reinforce or Compose.
        /// </summary>
        private RCTapType TapType;

        /// <summary>
        /// Init replaces any inspector value with the TapBase found on the same GameObject.
        /// </summary>
        [SerializeField]
        private TapBase TapMenu;

        [SerializeField]
        private string inventoryPopupPath;

        [SerializeField]
        private string resultPopupPath;

        /// <summary>
        /// Container handed to the result popup after a successful request; its actor or weapon is
        /// overwritten on each result.
        /// </summary>
        [SerializeField]
        private SlotModel virtualSlotModel;
        /// <summary>
        /// Preview containers for slots 1 and 2; OnSelectStateChanged clears both model fields
        /// before filling one, so an item of the other kind never lingers.
        /// </summary>
        [SerializeField]
        private SlotModel virtualSlotModel1;
        [SerializeField]
        private SlotModel virtualSlotModel2;

        /// <summary>
        /// Tooltip lists for tutorial phases 0 and 1 of the reinforce tutorial, chosen in
        /// ReinforceTutorial.
        /// </summary>
        [SerializeField]
        private List<TutorialManager.TutorialInfo> Reinforce_1_Tooltips;

        [SerializeField]
        private List<string> Reinforce_1_TooltipsButtons;

        [SerializeField]
        private List<TutorialManager.TutorialInfo> Reinforce_2_Tooltips;

        private void Start()
        {
            
        }

        /// <summary>
        /// Sets up the view, the tab menu, the mode and the labels. It then subscribes to the
        /// storage, resets the selection into the reinforce state, shows the reinforce panel and
        /// schedules the tutorial check.
        /// </summary>
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            RCtView = this.view as ReinforceComposeView;
            TapMenu = this.GetComponent<TapBase>();
            TapMenu.Init();
            // Must precede inIt_TextLabel, because set_ProcStartText reads TapType to pick the
            // reinforce label.
            this.TapType = RCTapType.TapReinforce;
            inIt_TextLabel();
            this.inventoryStorage = ModelManager.Instance.InventoryStorage;
            // OnDestroy removes a new delegate for the same method; C# delegate equality matches
            // it, so the subscription really is dropped.
            this.inventoryStorage.SelectStateChanged += new System.Action(OnSelectStateChanged);
            this.inventoryStorage.init_selectStateType();
            // 0 is (int)RCTapType.TapReinforce, the same state the tab buttons pass when switching
            // back to reinforce.
            this.inventoryStorage.Set_selectTargetState(0);
            this.RCtView.SetReinforceInfo(true);
            this.RCtView.SetComposeInfo(false);
            // TutorialCheck yields a plain float, which Unity treats as a one-frame wait, not a
            // one-second one.
            StartCoroutine(TutorialCheck());
        }

        protected override void OnDestroy()
        {
            this.inventoryStorage.SelectStateChanged -= new System.Action(OnSelectStateChanged);
        }

        public override void PrepareToDestory()
        {
            base.PrepareToDestory();
        }

        /// <summary>
        /// Fills the two tab captions, then the mode-dependent start label and the empty-slot
        /// prompts through the two helpers.
        /// </summary>
        private void inIt_TextLabel()
        {
            RCtView.TabLabel1 = TextManager.Instance["ReinforceCompose.TabLabel1_reinforce"];
            RCtView.TabLabel2 = TextManager.Instance["ReinforceCompose.TabLabel2_compose"];
            set_ProcStartText();
            set_SelectTargetText();
        }

        /// <summary>
        /// Called again on every tab switch. The label index 0 for reinforce and 1 for compose is
        /// the same scheme setInfo receives at the end of OnSelectStateChanged.
        /// </summary>
        private void set_ProcStartText()
        {
            if (TapType == RCTapType.TapReinforce)
            {
                RCtView.ProcStart = TextManager.Instance["ReinforceCompose.ProcLabel_reinforce"];
                RCtView.SetLabelInfo(0);
            }
            else
            {
                RCtView.ProcStart = TextManager.Instance["ReinforceCompose.ProcLabel_compose"];
                RCtView.SetLabelInfo(1);
            }
        }

        private void set_SelectTargetText()
        {
            RCtView.SelectTarget1 = TextManager.Instance["ReinforceCompose.selectMsg1"];
            RCtView.SelectTarget2 = TextManager.Instance["ReinforceCompose.selectMsg2"];
        }

        /// <summary>
        /// Rebuilds the whole selection display from selectState. For each slot that has an id, it
        /// clears the prompt, resets the virtual slot, looks the item up by the shared Type and
        /// builds a caption. An actor at level 12 with ReinforceVal 3 reads "Lv.12 &lt;name&gt;
        /// +3"; at ReinforceVal 0 the suffix is omitted. Empty slots get their prompt, the empty
        /// marker and a null preview back. The method ends by showing the current mode's price.
        /// </summary>
        private void OnSelectStateChanged()
        {
            if (inventoryStorage.selectState.selectTarget1_Id != null)
            {
                this.RCtView.SelectTarget1 = string.Empty;
                this.virtualSlotModel1.ActorModel = null;
                this.virtualSlotModel1.WeaponModel = null;
                if (inventoryStorage.selectState.Type == InventoryStorage.EquipType.Actor)
                {
                    // The lookup may return null. The slot model is still assigned and the preview
                    // drawn, but the caption row is left as it was.
                    ActorModel actor = inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget1_Id);
                    this.virtualSlotModel1.ActorModel = actor;
                    if (actor != null)
                    {
                        string actorName = "Lv." + actor.Level + " " + TextManager.Instance["Hero." + actor.Id + ".Name"];
                        if (actor.ReinforceVal > 0)
                        {
                            actorName += " +" + actor.ReinforceVal;
                        }
                        this.RCtView.SetSelectInfoList(0, actor.Rank, actorName);
                    }
                    // The last argument is false for actors and true for weapons, in both slots.
                    this.RCtView.SetPreview(1, virtualSlotModel1, false);
                }
                else
                {
                    WeaponModel weapon = inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget1_Id);
                    this.virtualSlotModel1.WeaponModel = weapon;
                    if (weapon != null)
                    {
                        string weaponName = "Lv." + weapon.Level + " " + TextManager.Instance["Weapon." + weapon.Id + ".Name"];
                        if (weapon.ReinforceVal > 0)
                        {
                            weaponName += " +" + weapon.ReinforceVal;
                        }
                        this.RCtView.SetSelectInfoList(0, weapon.Rank, weaponName);
                    }
                    this.RCtView.SetPreview(1, virtualSlotModel1, true);
                }
                // Only slot 1 toggles the help info: it hides once a first target exists, whatever
                // slot 2 holds.
                this.RCtView.SetHelpInfo(false);
                this.RCtView.SetEmptySlot(0, false);
            }
            else
            {
                this.RCtView.SelectTarget1 = TextManager.Instance["ReinforceCompose.selectMsg1"];
                this.RCtView.SetHelpInfo(true);
                this.RCtView.SetEmptySlot(0, true);
                // The bool overload of SetSelectInfoList is used here to switch the caption row
                // off.
                this.RCtView.SetSelectInfoList(0, false);
                this.RCtView.SetPreview(1, null, true);
            }

            // Slot 2 mirrors slot 1, using index 1 for the caption and empty marker and preview
            // index 2. It uses the same Type, so both ids are looked up as the same kind.
            if (inventoryStorage.selectState.selectTarget2_Id != null)
            {
                this.RCtView.SelectTarget2 = string.Empty;
                this.virtualSlotModel2.ActorModel = null;
                this.virtualSlotModel2.WeaponModel = null;
                if (inventoryStorage.selectState.Type == InventoryStorage.EquipType.Actor)
                {
                    ActorModel actor = inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget2_Id);
                    this.virtualSlotModel2.ActorModel = actor;
                    if (actor != null)
                    {
                        string actorName = "Lv." + actor.Level + " " + TextManager.Instance["Hero." + actor.Id + ".Name"];
                        if (actor.ReinforceVal > 0)
                        {
                            actorName += " +" + actor.ReinforceVal;
                        }
                        this.RCtView.SetSelectInfoList(1, actor.Rank, actorName);
                    }
                    this.RCtView.SetPreview(2, virtualSlotModel2, false);
                }
                else
                {
                    WeaponModel weapon = inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget2_Id);
                    this.virtualSlotModel2.WeaponModel = weapon;
                    if (weapon != null)
                    {
                        string weaponName = "Lv." + weapon.Level + " " + TextManager.Instance["Weapon." + weapon.Id + ".Name"];
                        if (weapon.ReinforceVal > 0)
                        {
                            weaponName += " +" + weapon.ReinforceVal;
                        }
                        this.RCtView.SetSelectInfoList(1, weapon.Rank, weaponName);
                    }
                    this.RCtView.SetPreview(2, virtualSlotModel2, true);
                }
                this.RCtView.SetEmptySlot(1, false);
            }
            else
            {
                this.RCtView.SelectTarget2 = TextManager.Instance["ReinforceCompose.selectMsg2"];
                this.RCtView.SetEmptySlot(1, true);
                this.RCtView.SetSelectInfoList(1, false);
                this.RCtView.SetPreview(2, null, true);
            }

            // Both price functions return 0 while slot 1 is empty, so the shown cost stays 0 until
            // a first target is chosen.
            this.RCtView.setInfo(TapType == RCTapType.TapReinforce ? 0 : 1, TapType == RCTapType.TapReinforce ? reinforcePrice() : composePrice());
        }

        /// <summary>
        /// The reinforce cost depends only on slot 1's rank and current ReinforceVal. Each rank's
        /// base rises by 200 per step up to +3, then by 300 at +4. For example, rank B at +3 costs
        /// 1300, and rank S at +4 costs 1800. Any other rank, or a ReinforceVal outside 0–4, falls
        /// through to 0.
        /// </summary>
        private int reinforcePrice()
        {
            if (inventoryStorage.selectState.selectTarget1_Id != null)
            {
                string targetRank;
                int reinforceValue = 0;

                if (inventoryStorage.selectState != null)
                {
                    if (inventoryStorage.selectState.Type == InventoryStorage.EquipType.Actor)
                    {
                        // Each item is looked up twice. If a lookup returns null, reading Rank or
                        // ReinforceVal throws instead of yielding 0.
                        targetRank = inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget1_Id).Rank;
                        reinforceValue = inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget1_Id).ReinforceVal;
                    }
                    else
                    {
                        targetRank = inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget1_Id).Rank;
                        reinforceValue = inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget1_Id).ReinforceVal;
                    }

                    // string.Equals here is exact and case-sensitive, so only the literal
                    // single-letter ranks match.
                    if (targetRank.Equals("S"))
                    {
                        if (reinforceValue == 0) { return 900; }
                        if (reinforceValue == 1) { return 1100; }
                        if (reinforceValue == 2) { return 1300; }
                        if (reinforceValue == 3) { return 1500; }
                        if (reinforceValue == 4) { return 1800; }
                    }

                    else if (targetRank.Equals("A"))
                    {
                        if (reinforceValue == 0) { return 800; }
                        if (reinforceValue == 1) { return 1000; }
                        if (reinforceValue == 2) { return 1200; }
                        if (reinforceValue == 3) { return 1400; }
                        if (reinforceValue == 4) { return 1700; }
                    }

                    else if (targetRank.Equals("B"))
                    {
                        if (reinforceValue == 0) { return 700; }
                        if (reinforceValue == 1) { return 900; }
                        if (reinforceValue == 2) { return 1100; }
                        if (reinforceValue == 3) { return 1300; }
                        if (reinforceValue == 4) { return 1600; }
                    }

                    else if (targetRank.Equals("C"))
                    {
                        if (reinforceValue == 0) { return 600; }
                        if (reinforceValue == 1) { return 800; }
                        if (reinforceValue == 2) { return 1000; }
                        if (reinforceValue == 3) { return 1200; }
                        if (reinforceValue == 4) { return 1500; }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The compose cost is fixed by slot 1's rank alone: A costs 7500, B 4500 and C 2500. Rank
        /// S, any other rank or an empty slot 1 gives 0.
        /// </summary>
        private int composePrice()
        {
            if (inventoryStorage.selectState.selectTarget1_Id != null)
            {
                string targetRank = null;
                if (inventoryStorage.selectState.Type == InventoryStorage.EquipType.Actor)
                {
                    targetRank = inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget1_Id).Rank;
                }
                else
                {
                    targetRank = inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget1_Id).Rank;
                }

                if (targetRank.Equals("A")) { return 7500; }
                if (targetRank.Equals("B")) { return 4500; }
                if (targetRank.Equals("C")) { return 2500; }
            }
            return 0;
        }

        /// <summary>
        /// Pressing the tab that is already active does nothing. Switching back to reinforce
        /// updates the tab, mode and label, then resets the selection and swaps the info panels.
        /// Unlike tab 2, it does not touch the tutorial.
        /// </summary>
        public void OnTapButton1_Press()
        {
            switch (this.TapType)
            {
                case RCTapType.TapReinforce:
                    break;

                case RCTapType.TapCompose:
                    this.TapMenu.TapChange((int)RCTapType.TapReinforce);
                    this.TapType = RCTapType.TapReinforce;
                    set_ProcStartText();
                    // The selection is reset before the new target state is set, so items chosen
                    // under one mode are not carried into the other.
                    this.inventoryStorage.init_selectStateType();
                    this.inventoryStorage.Set_selectTargetState((int)RCTapType.TapReinforce);
                    this.RCtView.SetReinforceInfo(true);
                    this.RCtView.SetComposeInfo(false);
                    break;
            }
        }

        /// <summary>
        /// Switching to compose does the same steps as tab 1, then advances the tutorial phase and
        /// re-runs TutorialCheck so that tooltips for the new current phase can start.
        /// </summary>
        public void OnTapButton2_Press()
        {
            switch (this.TapType)
            {
                case RCTapType.TapReinforce:
                    this.TapMenu.TapChange((int)RCTapType.TapCompose);
                    this.TapType = RCTapType.TapCompose;
                    set_ProcStartText();
                    this.inventoryStorage.init_selectStateType();
                    this.inventoryStorage.Set_selectTargetState((int)RCTapType.TapCompose);
                    this.RCtView.SetReinforceInfo(false);
                    this.RCtView.SetComposeInfo(true);
                    // 튜토리얼
                    TutorialManager.Instance.NewNextPhase();
                    StartCoroutine(TutorialCheck());
                    break;

                case RCTapType.TapCompose:
                    break;
            }
        }


        /// <summary>
        /// Records slot 1 as the target number before opening the popup. Slot 1 always opens on the
        /// actor list.
        /// </summary>
        public void OnSelectButton1_Press()
        {
            this.inventoryStorage.Set_selectTargetNum(1);
            InventoryEntityMetaData m = new InventoryEntityMetaData();
            m.InventoryType = InventoryItemType.ACTOR.ToString();

            GUIController.Instance.OpenEntityPopup(inventoryPopupPath, m);
        }

        /// <summary>
        /// Slot 2 can be filled only after slot 1. Its popup lists the kind given by
        /// selectState.Type, so both targets are of one kind. Without a first target, an alert
        /// shows the slot-2 prompt text instead.
        /// </summary>
        public void OnSelectButton2_Press()
        {
            if (this.inventoryStorage.selectState.selectTarget1_Id != null)
            {
                this.inventoryStorage.Set_selectTargetNum(2);
                string type = inventoryStorage.selectState.Type == InventoryStorage.EquipType.Actor ?
                        InventoryItemType.ACTOR.ToString() : InventoryItemType.WEAPON.ToString();

                InventoryEntityMetaData m = new InventoryEntityMetaData();
                m.InventoryType = type;

                GUIController.Instance.OpenEntityPopup(inventoryPopupPath, m);
            }

            else
            {
                string alertTitle = TextManager.Instance["ReinforceCompose.TabLabel1_reinforcePopup.Title"];
                string alertContents = TextManager.Instance["ReinforceCompose.selectMsg2"];

                PopupUtil.ShowAlertPopup(alertTitle, alertContents);
            }
        }

        /// <summary>
        /// Both slots must be filled. The mode's price is formatted into an OK/Cancel confirmation,
        /// and only OK calls Reinforce or Compose, which recompute the price from the same
        /// selection for the request body. With a slot missing, a mode-specific alert is shown
        /// instead.
        /// </summary>
        public void OnProcStart()
        {
            if (this.inventoryStorage.selectState.selectTarget1_Id != null && this.inventoryStorage.selectState.selectTarget2_Id != null)
            {
                if (this.TapType == RCTapType.TapReinforce)
                {
                    string alertContents = string.Empty;
                    alertContents = string.Format(TextManager.Instance["ReinforceCompose.ReinforcePopup.Contents"], reinforcePrice().ToString());
                    string alertTitle = TextManager.Instance["ReinforceCompose.ReinforcePopup.Title"];

                    PopupUtil.ShowAlertPopupOKCancel(alertTitle, alertContents, () =>
                    {
                        Reinforce();
                    });
                }
                else
                {
                    string alertContents = string.Empty;
                    alertContents = string.Format(TextManager.Instance["ReinforceCompose.ComposePopup.Contents"], composePrice().ToString());
                    string alertTitle = TextManager.Instance["ReinforceCompose.ComposePopup.Title"];

                    PopupUtil.ShowAlertPopupOKCancel(alertTitle, alertContents, () =>
                    {
                        Compose();
                    });
                }
            }
            else
            {
                if (this.TapType == RCTapType.TapReinforce)
                {
                    PopupUtil.ShowAlertPopupTextKey("ReinforceCompose.TabLabel1_reinforcePopup");
                }
                else
                {
                    PopupUtil.ShowAlertPopupTextKey("ReinforceCompose.TabLabel2_composePopup");
                }
            }
        }

        /// <summary>
        /// The success roll happens on the client and is sent with the request. The same bool is
        /// captured by the success lambda, so the result popup shows the outcome that was
        /// submitted.
        /// </summary>
        public void Reinforce()
        {
            if (inventoryStorage != null)
            {
                // The integer Random.Range excludes its maximum, so rolls run from 0 to 99. A rate
                // of 30 succeeds on rolls 0–29, which is 30 of 100 outcomes. The storage read here
                // is the same instance that Init stored in the field.
                bool reinforceResult = UnityEngine.Random.Range(0, 100) < ModelManager.Instance.InventoryStorage.GetReinforceRate();

                // Convert.ToInt64 throws if either id cannot be turned into a 64-bit integer,
                // before any overlay or request.
                Hashtable body = new Hashtable
                {
                 { "UID", ModelManager.Instance.UserDataStorage.UID },
                 { "ItemType", (int)inventoryStorage.selectState.Type },
                 { "ItemIdx_1", System.Convert.ToInt64(inventoryStorage.selectState.selectTarget1_Id) },
                 { "ItemIdx_2", System.Convert.ToInt64(inventoryStorage.selectState.selectTarget2_Id) },
                 { "price", reinforcePrice() },
                 { "reinforceResult", reinforceResult },
                };
                // The loading overlay stays up until the success or failure handler calls
                // CloseEntityAllOverlayPanels.
                PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.Training");

                ApiManager.Instance.CallApi("ReqReinforce", body, (datas) => { OnReqReinforceSucceed(datas, reinforceResult); }, OnReinforceFailed);
            }
        }

        /// <summary>
        /// The response is not read. The item is looked up again after the call, so its
        /// ReinforceVal is whatever the storage holds at that point. Actor results pass the slot
        /// model to the popup, and weapon results pass only the weapon. PrevActorModel or
        /// PrevWeaponModel is cleared after the popup is opened.
        /// </summary>
        private void OnReqReinforceSucceed(Hashtable response, bool reinforceResult)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();

            string reinforcePopupType = reinforceResult ? GotchaPopupType.REINFORCE_SUC.ToString() : GotchaPopupType.REINFORCE_FAIL.ToString();

            int reinforceValue = 0;

            if (inventoryStorage.selectState.Type == InventoryStorage.EquipType.Actor)
            {
                ActorModel tmpActor = inventoryStorage.GetActorByKey(inventoryStorage.selectState.selectTarget1_Id);
                this.virtualSlotModel.ActorModel = tmpActor;
                reinforceValue = tmpActor.ReinforceVal;

                GotchaPopupEntityMetaData m = new GotchaPopupEntityMetaData();
                m.Popup = reinforcePopupType;
                m.Slot = this.virtualSlotModel;
                m.SoundType = SoundType.LEVEL_UP_POPUP.ToString();
                GUIController.Instance.OpenEntityPopup(resultPopupPath, m);
                tmpActor.PrevActorModel = null;
            }
            else
            {
                WeaponModel tmpWeapon = inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.selectTarget1_Id);
                this.virtualSlotModel.WeaponModel = tmpWeapon;
                reinforceValue = tmpWeapon.ReinforceVal;

                GotchaPopupEntityMetaData m = new GotchaPopupEntityMetaData();
                m.Popup = reinforcePopupType;
                m.Weapon = this.virtualSlotModel.WeaponModel;
                m.SoundType = SoundType.LEVEL_UP_POPUP.ToString();
                GUIController.Instance.OpenEntityPopup(resultPopupPath, m);
                tmpWeapon.PrevWeaponModel = null;
            }
            // Below +5, slot 1 is kept and slot 2 cleared so the same item can go again. At +5 or
            // more the whole selection resets; reinforcePrice has no entry for 5, so it would read
            // 0 anyway.
            if (reinforceValue < 5)
            {
                inventoryStorage.Set_selectTargetNum(1);
                inventoryStorage.Set_selectStateTargetId(2, null);
            }
            else
            {
                this.inventoryStorage.init_selectStateType();
            }
        }

        /// <summary>
        /// Used for both requests. Error code 206 goes to the not-enough-payment handler with
        /// "ruby", and every other code goes to the generic API error handler.
        /// </summary>
        private void OnReinforceFailed(int errorCode, string errorMsg, Hashtable param)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            if (errorCode == 206)
            {
                ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
            }
            else
            {
                ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param, null);
            }
        }

        /// <summary>
        /// Builds the same body as Reinforce, but without a roll result and with composePrice as
        /// the price.
        /// </summary>
        public void Compose()
        {
            if (inventoryStorage != null)
            {
                Hashtable body = new Hashtable
                {
                 { "UID", ModelManager.Instance.UserDataStorage.UID },
                 { "ItemType", (int)inventoryStorage.selectState.Type },
                 { "ItemIdx_1", System.Convert.ToInt64(inventoryStorage.selectState.selectTarget1_Id) },
                 { "ItemIdx_2", System.Convert.ToInt64(inventoryStorage.selectState.selectTarget2_Id) },
                 { "price", composePrice() },
                };
                PopupUtil.ShowLoadingOverlayPopupTextKey("Inventory.Training");

                ApiManager.Instance.CallApi("ReqCompose", body, (datas) => { OnReqComposeSucceed(datas); }, OnReinforceFailed);
            }
        }

        /// <summary>
        /// The popup shows the item at drawTarget_Id, a third id in selectState rather than either
        /// input. If that id is null, no popup opens, but the selection is still reset. Actor
        /// results play NORMAL_POPUP, and weapon results play LEVEL_UP_POPUP.
        /// </summary>
        private void OnReqComposeSucceed(Hashtable response)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();

            if (inventoryStorage.selectState.Type == InventoryStorage.EquipType.Actor)
            {
                if (inventoryStorage.selectState.drawTarget_Id != null)
                {
                    ActorModel tmpActor = inventoryStorage.GetActorByKey(inventoryStorage.selectState.drawTarget_Id);
                    this.virtualSlotModel.ActorModel = tmpActor;

                    GotchaPopupEntityMetaData m = new GotchaPopupEntityMetaData();
                    m.Popup = GotchaPopupType.COMPOSE.ToString();
                    m.Slot = this.virtualSlotModel;
                    m.SoundType = SoundType.NORMAL_POPUP.ToString();
                    GUIController.Instance.OpenEntityPopup(resultPopupPath, m);
                    tmpActor.PrevActorModel = null;
                }
            }
            else
            {
                if (inventoryStorage.selectState.drawTarget_Id != null)
                {
                    WeaponModel tmpWeapon = inventoryStorage.GetWeaponByKey(inventoryStorage.selectState.drawTarget_Id);
                    this.virtualSlotModel.WeaponModel = tmpWeapon;

                    GotchaPopupEntityMetaData m = new GotchaPopupEntityMetaData();
                    m.Popup = GotchaPopupType.COMPOSE.ToString();
                    m.Weapon = this.virtualSlotModel.WeaponModel;
                    m.SoundType = SoundType.LEVEL_UP_POPUP.ToString();
                    GUIController.Instance.OpenEntityPopup(resultPopupPath, m);
                    tmpWeapon.PrevWeaponModel = null;
                }
            }
            this.inventoryStorage.init_selectStateType();
        }

        /// <summary>
        /// Same branching on error code as OnReinforceFailed.
        /// </summary>
        private void OnComposeFailed(int errorCode, string errorMsg, Hashtable param)
        {
            GUIController.Instance.CloseEntityAllOverlayPanels();
            if (errorCode == 206)
            {
                ErrorHandleUtil.Call_NOT_ENOUGH_PAYMENT("ruby");
            }
            else
            {
                ErrorHandleUtil.ApiErrorHandler(errorCode, errorMsg, param, null);
            }
        }

        /// <summary>
        /// After a one-frame wait, this acts only when no tutorial phase is running. It clears
        /// MAIN_Buildup and starts REINFORCE when checkPhaseType allows each one. It then shows the
        /// reinforce tooltips whenever REINFORCE is the current phase type.
        /// </summary>
        IEnumerator TutorialCheck()
        {
            yield return 1f;

            if (TutorialManager.Instance != null)
            {
                if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.NONE)
                {
                    if (TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.MAIN_Buildup))
                        TutorialManager.Instance.setClearPhaseType(TutorialManager.PhaseType.MAIN_Buildup);
                    if (TutorialManager.Instance.checkPhaseType(TutorialManager.PhaseType.REINFORCE))
                        TutorialManager.Instance.setPhaseType(TutorialManager.PhaseType.REINFORCE);
                }
            }

            if (TutorialManager.Instance.currenPhaseType == TutorialManager.PhaseType.REINFORCE)
            {
                ReinforceTutorial();
            }
        }

        /// <summary>
        /// Phase 0 maps to Reinforce_1_Tooltips and phase 1 to Reinforce_2_Tooltips; any other
        /// phase number does nothing. The text is cached before EndScene and StartTooltips run.
        /// </summary>
        private void ReinforceTutorial()
        {
            switch (TutorialManager.Instance.currentPhase)
            {
                case 0: // 강화 1페이즈
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(Reinforce_1_Tooltips);
                    TutorialManager.Instance.EndScene();
                    TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { Reinforce_1_Tooltips }, null);
                    break;
                case 1: // 강화 2페이즈
                    GUIController.Instance.TutorialTextCache.SetTextForCaching(Reinforce_2_Tooltips);
                    TutorialManager.Instance.EndScene();
                    TutorialManager.Instance.StartTooltips(new List<TutorialManager.TutorialInfo>[] { Reinforce_2_Tooltips }, null);
                    break;
            }
        }

        public void Tutorial_EndEvent()
        {
            TutorialManager.Instance.NewSkipPhase();
        }
    }
}
