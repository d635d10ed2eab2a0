/*
 * Routes the game's action buttons to either the dealer panel or the normal-player panel, chosen
 * by IsDealer, and forwards bet-panel calls and queries to the bet controller. The show and hide
 * methods record whether the card buttons and the bet panel are visible. The game-state hooks read
 * those flags and hide a panel only when it is shown and the new state calls for it. IsDealer must
 * be set before a panel is shown, because the matching hide goes to whichever panel the flag
 * selects at that moment.
 */
using UnityEngine;

public class ShanButtonController : MonoBehaviour {

	public ShanPanelBtDealer shanPanelBtDealer;
	public ShanPanelBtUserNormal shanPanelBtUserNormal;
	public samgong.SamgongPanelBTBetController shanPanelBTBetController;
	public SlidingNumber viewMoneyBank;
	
	/// <summary>
	/// Chooses which panel every role-dependent method talks to; changing it between a show and its
	/// hide sends the hide to the other panel.
	/// </summary>
	private bool isDealer;

	public bool IsDealer {
		get {
			return isDealer;
		}
		set {
			isDealer = value;
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
		
	// Update is called once per frame
	void Update () {
			
	}
	
		/// <summary>
		/// Set only by the show and hide methods here; hides done straight on a panel
		/// (onHideGetMoreCardPlayer or onHideGetMoreCardDealer) leave it true.
		/// </summary>
		private bool isShowBTCard;
		private bool isShowBTBet;
	
	#region Config button BET
	
	
	
	public void onShowButonBet(){
			shanPanelBTBetController.onShowPannelBet ();	
			isShowBTBet = true;
		}

		public void onHideButtonBet(){
			shanPanelBTBetController.onHidePanelBet ();	
			isShowBTBet = false; 
		}
		
		public bool isBtRaiseIsBetSummit(){
			return shanPanelBTBetController.IsbtRiseSummit;
		}
		
		public long getMoneyRaiseSelect(){
			return shanPanelBTBetController.MoneySelectRaise;
		}
		
		public long getMoneyBtMin(){
			return shanPanelBTBetController.MoneyMinDeck;
		}
		
		public long getMoneyBtMedium(){
			return shanPanelBTBetController.MoneyMediumDeck;
		}
		
		public long getMoneyBtBig(){
			return shanPanelBTBetController.MoneyBigDeck;
		}
		
		public long getMoneyMax(){
			return shanPanelBTBetController.MoneyAllIn;
		}

		public void setButtonBet(long moneyDeck,samgong.SamgongQuickBet  shanQuickBet){
			shanPanelBTBetController.setMoneyView (moneyDeck,shanQuickBet);
		}
		
	#endregion
	
	
	public int getIndexButtonSelect(){
			if (isDealer) {
				return shanPanelBtDealer.ChoseButton;
			} else {
				return shanPanelBtUserNormal.ChoseButton;
			}
		}
		
		public void onShowGetMoreCard(){
			// dai ca
			if (isDealer) {
				shanPanelBtDealer.onShowGetMoreCard();
			} else {
				shanPanelBtUserNormal.onShowGetMoreCard();
			}
			isShowBTCard = true;
		}
		
		public void onHideGetMoreCard(){
			// dai ca
			if (isDealer) {
				shanPanelBtDealer.onHideGetMoreCard ();
			} else {
				shanPanelBtUserNormal.onHideGetMoreCard();
			}
			isShowBTCard = false;
		}
		
		public void onHideGetMoreCardPlayer(){
			
			shanPanelBtUserNormal.onHideGetMoreCard();
			
		}
		
		public void onHideGetMoreCardDealer(){
			shanPanelBtDealer.onHideGetMoreCard();
		}
		
		public void onHideShow3Card(){
			if (isDealer) {
				shanPanelBtDealer.onHideShow3Card();
			}
		}
		
		/// <summary>
		/// Acts as a toggle: if get-more-card is already the panel's chosen button its light goes
		/// off, otherwise on.
		/// </summary>
		public void onLightOnGetMoreCard(){
			if (isDealer) {
				if (shanPanelBtDealer.ChoseButton == ShanPanelBtDealer.BT_GET_MORE_CARD) {
					shanPanelBtDealer.onLightOfGetMoreCard();
				} else {
					shanPanelBtDealer.onLightOnGetMoreCard();
				}
			} else {
				if (shanPanelBtUserNormal.ChoseButton == ShanPanelBtUserNormal.BT_GET_MORE_CARD) {
					shanPanelBtUserNormal.onLightOffGetMoreCard();
				} else {
					shanPanelBtUserNormal.onLightOnGetMoreCard();
				}
			}
		}
		
		/// <summary>
		/// Dealer-only toggle on the same pattern; for a normal player nothing changes.
		/// </summary>
		public void onLightOnShow3Card(){
			if (isDealer) {
				if (shanPanelBtDealer.ChoseButton == ShanPanelBtDealer.BT_SHOW_3_CARD) {
					shanPanelBtDealer.onLightOfShow3Card();
				} else {
					shanPanelBtDealer.onLightShow3Card();
				}
			}
		}
		
		/// <summary>
		/// Only the normal-player panel has a cancel light, and it is always switched on, never
		/// toggled.
		/// </summary>
		public void onLightOnShowCancel(){
			if (!isDealer) {
				shanPanelBtUserNormal.onLightOnCancel();
			}
		}
		
		public void onLightOnShowAll(){
			if (isDealer) {
				if (shanPanelBtDealer.ChoseButton == ShanPanelBtDealer.BT_SHOW_ALL) {
					shanPanelBtDealer.onLightOfShowAll();
				} else {
					shanPanelBtDealer.onLightShowAll();
				}
			}
		}
		
		/// <summary>
		/// Hides the card buttons only if they are shown and the new state is showdown; any other
		/// state does nothing.
		/// </summary>
		public void onHideBtCardChangeState(int gameState){
			 
			if (isShowBTCard && gameState == ShanUtils.STATE_MSG_SHOWDOWN) {
				onHideGetMoreCard();
			}
		}
		
		/// <summary>
		/// Same guard for the bet panel, keyed to the deal-cards state; the overload below hides it
		/// in any state.
		/// </summary>
		public void onHideBtChipChangeState(int gameState){
			if (isShowBTBet && gameState == ShanUtils.STATE_MSG_DEALCARDS) {
				onHideButtonBet ();
			}
		}
		
		public void onHideBtChipChangeState(){
			if (isShowBTBet) {
			onHideButtonBet ();
			}
		}
		
		public void onViewMoneyBank(long moneyBank){
			
			viewMoneyBank.SetNumber(moneyBank);
		}
		
		public void resetButtonSelect(){
			shanPanelBtDealer.Reset ();
			shanPanelBtUserNormal.Reset ();
		}
	
}
