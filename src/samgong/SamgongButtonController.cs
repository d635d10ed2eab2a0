/*
 * Routes the samgong table's action-button calls either to the dealer panel or to the
 * normal-player panel, depending on IsDealer. It also forwards bet-panel calls and bet amounts to
 * and from SamgongPanelBTBetController. Two flags record whether the card buttons and the bet
 * panel are currently shown, so the game-state handlers hide them only when they are up. IsDealer
 * must be set before any call that branches on it, because it decides which panel is shown,
 * highlighted or queried.
 */
using UnityEngine;
using UnityEngine.UI;
namespace samgong
{
    public class SamgongButtonController : MonoBehaviour
    {
        public ShanPanelBtDealer shanPanelBtDealer;
        public ShanPanelBtUserNormal shanPanelBtUserNormal;
        public SamgongPanelBTBetController shanPanelBTBetController;
        public SlidingNumber viewMoneyBank;

        /// <summary>
        /// This class only writes the counter through the property setter and when
        /// resetButtonSelect sets it to zero.
        /// </summary>
        private int countClickGetCard;
        private bool isDealer;
        /// <summary>
        /// Set by onShowGetMoreCard and cleared by onHideGetMoreCard. onHideBtCardChangeState reads
        /// it.
        /// </summary>
        private bool isShowBTCard;
        /// <summary>
        /// Set by onShowButonBet and cleared by onHideButtonBet. Both onHideBtChipChangeState
        /// overloads read it.
        /// </summary>
        private bool isShowBTBet;
        public int CountClickGetCard
        {
            get
            {
                return countClickGetCard;
            }

            set
            {
                countClickGetCard = value;
            }
        }

        public bool IsDealer
        {
            get
            {
                return isDealer;
            }

            set
            {
                isDealer = value;
            }
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void onShowButonBet()
        {
            shanPanelBTBetController.onShowPannelBet();
            isShowBTBet = true;
        }

        public void onHideButtonBet()
        {
            shanPanelBTBetController.onHidePanelBet();
            isShowBTBet = false;
        }

        /// <summary>
        /// This is true only after the raise button has been pressed, its label has turned to BET,
        /// and the raise sub-panel is still up. The bet panel's Update clears it in every other
        /// state.
        /// </summary>
        public bool isBtRaiseIsBetSummit()
        {
            return shanPanelBTBetController.IsbtRiseSummit;
        }

        public long getMoneyRaiseSelect()
        {
            return shanPanelBTBetController.MoneySelectRaise;
        }

        public long getMoneyBtMin()
        {
            return shanPanelBTBetController.MoneyMinDeck;
        }

        public long getMoneyBtMedium()
        {
            return shanPanelBTBetController.MoneyMediumDeck;
        }

        public long getMoneyBtBig()
        {
            return shanPanelBTBetController.MoneyBigDeck;
        }

        public long getMoneyMax()
        {
            return shanPanelBTBetController.MoneyAllIn;
        }

        /// <summary>
        /// Forwards to the quick-bet overload of setMoneyView, which fills the slider range, the
        /// all-in amount and the quick-bet buttons.
        /// </summary>
        public void setButtonBet(long moneyDeck, SamgongQuickBet shanQuickBet)
        {
            shanPanelBTBetController.setMoneyView(moneyDeck, shanQuickBet);
        }

        /// <summary>
        /// Returns the ChoseButton of the panel that matches the current role. The highlight
        /// methods below compare this value against the panels' BT_ constants.
        /// </summary>
        public int getIndexButtonSelect()
        {
            if (isDealer)
            {
                return shanPanelBtDealer.ChoseButton;
            }
            else
            {
                return shanPanelBtUserNormal.ChoseButton;
            }
        }

        public void onShowGetMoreCard()
        {
            if (isDealer)
            {
                shanPanelBtDealer.onShowGetMoreCard();
            }
            else
            {
                shanPanelBtUserNormal.onShowGetMoreCard();
            }
            isShowBTCard = true;
        }

        public void onHideGetMoreCard()
        {
            if (isDealer)
            {
                shanPanelBtDealer.onHideGetMoreCard();
            }
            else
            {
                shanPanelBtUserNormal.onHideGetMoreCard();
            }
            isShowBTCard = false;
        }

        /// <summary>
        /// Unlike onHideGetMoreCard, these two methods target one fixed panel whatever IsDealer is,
        /// and they leave isShowBTCard unchanged.
        /// </summary>
        public void onHideGetMoreCardPlayer()
        {
            shanPanelBtUserNormal.onHideGetMoreCard();
        }

        public void onHideGetMoreCardDealer()
        {
            shanPanelBtDealer.onHideGetMoreCard();
        }

        /// <summary>
        /// Only the dealer panel is called here, so this does nothing for a normal player.
        /// </summary>
        public void onHideShow3Card()
        {
            if (isDealer)
            {
                shanPanelBtDealer.onHideShow3Card();
            }
        }

        /// <summary>
        /// Acts as a toggle. If get-more-card is already the chosen button, its light goes off;
        /// otherwise it is lit. For example, a dealer whose ChoseButton equals BT_GET_MORE_CARD
        /// gets onLightOfGetMoreCard.
        /// </summary>
        public void onLightOnGetMoreCard()
        {
            if (isDealer)
            {
                switch (shanPanelBtDealer.ChoseButton)
                {
                    case ShanPanelBtDealer.BT_GET_MORE_CARD:
                        shanPanelBtDealer.onLightOfGetMoreCard();
                        break;
                    default:
                        shanPanelBtDealer.onLightOnGetMoreCard();
                        break;
                }
            }
            else
            {
                switch (shanPanelBtUserNormal.ChoseButton)
                {
                    case ShanPanelBtUserNormal.BT_GET_MORE_CARD:
                        shanPanelBtUserNormal.onLightOffGetMoreCard();
                        break;
                    default:
                        shanPanelBtUserNormal.onLightOnGetMoreCard();
                        break;
                }
            }
        }

        /// <summary>
        /// For the dealer only. It uses the same toggle pattern, checked against BT_SHOW_3_CARD.
        /// </summary>
        public void onLightOnShow3Card()
        {
            if (isDealer)
            {
                switch (shanPanelBtDealer.ChoseButton)
                {
                    case ShanPanelBtDealer.BT_SHOW_3_CARD:
                        shanPanelBtDealer.onLightOfShow3Card();
                        break;
                    default:
                        shanPanelBtDealer.onLightShow3Card();
                        break;
                }
            }
        }

        /// <summary>
        /// For normal players only. It lights the cancel button without checking the current
        /// choice.
        /// </summary>
        public void onLightOnShowCancel()
        {
            if (!isDealer)
            {
                shanPanelBtUserNormal.onLightOnCancel();
            }
        }

        /// <summary>
        /// For the dealer only. It uses the same toggle pattern, checked against BT_SHOW_ALL.
        /// </summary>
        public void onLightOnShowAll()
        {
            if (isDealer)
            {
                switch (shanPanelBtDealer.ChoseButton)
                {
                    case ShanPanelBtDealer.BT_SHOW_ALL:
                        shanPanelBtDealer.onLightOfShowAll();
                        break;
                    default:
                        shanPanelBtDealer.onLightShowAll();
                        break;
                }
            }
        }

        public void onHideBtCardChangeState(int gameState)
        {
            // The card buttons are hidden only when they are shown and the new state is the
            // showdown state. Any other state keeps them.
            if (isShowBTCard && gameState == ShanUtils.STATE_MSG_SHOWDOWN)
            {
                onHideGetMoreCard();
            }
        }

        public void onHideBtChipChangeState(int gameState)
        {
            // The bet panel is hidden only when it is shown and the new state is the deal-cards
            // state.
            if (isShowBTBet && gameState == ShanUtils.STATE_MSG_DEALCARDS)
            {
                onHideButtonBet();
            }
        }

        /// <summary>
        /// This overload has no state check. It hides the bet panel whenever the panel is flagged
        /// as shown.
        /// </summary>
        public void onHideBtChipChangeState()
        {
            if (isShowBTBet)
            {
                onHideButtonBet();
            }
        }

        public void onViewMoneyBank(long moneyBank)
        {
            viewMoneyBank.SetNumber(moneyBank);
        }
        /// <summary>
        /// Resets both panels, not just the active one, and zeroes the click count. isShowBTCard
        /// and isShowBTBet are left as they are.
        /// </summary>
        public void resetButtonSelect()
        {
            shanPanelBtDealer.Reset();
            shanPanelBtUserNormal.Reset();
            countClickGetCard = 0;
        }



    }
}
