/*
 * Slides the bet panel and its raise sub-panel in and out, and works out the amounts offered to
 * the player. stateShow works as a small state machine: 0 means hidden, 1 means the panel is
 * shown, and 2 means the raise sub-panel and its buttons are raised as well. Each show or hide
 * method checks stateShow, stops the running move coroutines, starts new ones and updates
 * stateShow. setMoneyView sets the slider range, the all-in amount and the quick-bet buttons, and
 * onChangeValueRaiseMoney turns the slider position into MoneySelectRaise. Start has to run before
 * onShowRaise or onHideRise, because it records the resting positions those moves use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace samgong
{
    public class SamgongPanelBTBetController : MonoBehaviour
    {
        public GameObject bt_bet_max;
        public GameObject bt_bet_raise;
        /// <summary>
        /// The most local units an object moves in one frame. It is not scaled by frame time, so
        /// the on-screen speed depends on the frame rate.
        /// </summary>
        public float move_speed = 10f;
        public GameObject panell_bt_raise;

        public Slider sliderRaise;
        public Text textMoneyRaise;

        //button quck bet
        public GameObject bt_betQuick_small;
        public GameObject bt_betQuick_medium;
        public GameObject bt_betQuick_big;


        public Text textMoneybt_bet_max;
        /// <summary>
        /// The local position the whole panel slides to when hidden. onShowPannelBet slides it back
        /// to Vector3.zero.
        /// </summary>
        public Vector3 posHide = new Vector3(0, -3, 0);

        /// <summary>
        /// Fallback labels, replaced in Start when the language manager is initialized and holds
        /// the matching keys.
        /// </summary>
        private string str_bt_raise = "Raise";
        /// <summary>
        /// 0 means hidden, 1 means the panel is shown, and 2 means the raise sub-panel is also up.
        /// </summary>
        private int stateShow;
        private long moneySelectRaise;
        private long moneyMinDeck, moneyMediumDeck, moneyBigDeck;
        private long moneyAllIn;
        /// <summary>
        /// Set 0.15 s after the raise button is pressed. Update forces it back to false whenever
        /// stateShow is 0 or 1.
        /// </summary>
        private bool isbtRiseSummit;

        private string strMaxLang="MAX";
        private Vector3 posPanelRaiseHide, posBtMaxHide, posBtRaiseHide;

        public long MoneySelectRaise
        {
            get
            {
                return moneySelectRaise;
            }

            set
            {
                moneySelectRaise = value;
            }
        }

        public long MoneyMinDeck
        {
            get
            {
                return moneyMinDeck;
            }

            set
            {
                moneyMinDeck = value;
            }
        }

        public long MoneyMediumDeck
        {
            get
            {
                return moneyMediumDeck;
            }

            set
            {
                moneyMediumDeck = value;
            }
        }

        public long MoneyBigDeck
        {
            get
            {
                return moneyBigDeck;
            }

            set
            {
                moneyBigDeck = value;
            }
        }

        public long MoneyAllIn
        {
            get
            {
                return moneyAllIn;
            }

            set
            {
                moneyAllIn = value;
            }
        }

        public bool IsbtRiseSummit
        {
            get
            {
                return isbtRiseSummit;
            }

            set
            {
                isbtRiseSummit = value;
            }
        }

        // Use this for initialization
        void Start()
        {
            // The positions placed in the scene become the lowered positions. onShowRaise offsets
            // from them and onHideRise returns to them.
            posPanelRaiseHide = panell_bt_raise.transform.localPosition;
            posBtMaxHide = bt_bet_max.transform.localPosition;
            posBtRaiseHide = bt_bet_raise.transform.localPosition;
            if (TextLanguageManager.IsInitialized)
            {
                if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_bt_raise_max))
                {
                    strMaxLang = TextLanguageManager.MapText[ShanKeyLanguage.shan_bt_raise_max];
                }
                if (TextLanguageManager.MapText.ContainsKey(ShanKeyLanguage.shan_bt_raise))
                {
                    str_bt_raise = TextLanguageManager.MapText[ShanKeyLanguage.shan_bt_raise];
                }
            }

        }

        // Update is called once per frame
        void Update()
        {
            // Because this runs every frame, isbtRiseSummit can stay true only while stateShow is
            // 2.
            if (stateShow == 0 || stateShow == 1)
            {
                isbtRiseSummit = false;
            }
        }

        public void onShowPannelBet()
        {
            // Acts only from the hidden state, so repeated calls while the panel is shown do
            // nothing.
            if (stateShow == 0)
            {
                // Every move coroutine is stopped first, so two coroutines never push the same
                // object toward different targets.
                if (animationMove != null)
                {
                    StopCoroutine(animationMove);
                }
                if (animationPanel != null)
                {
                    StopCoroutine(animationPanel);
                }

                if (animationBTMax != null)
                {
                    StopCoroutine(animationBTMax);
                }

                if (animationBTRise != null)
                {
                    StopCoroutine(animationBTRise);
                }
                animationMove = onMove(gameObject, Vector3.zero);
                StartCoroutine(animationMove);
                stateShow = 1;
            }
        }

        public void onHidePanelBet()
        {
            if (stateShow == 1)
            {
                if (animationMove != null)
                {
                    StopCoroutine(animationMove);
                }
                if (animationPanel != null)
                {
                    StopCoroutine(animationPanel);
                }

                if (animationBTMax != null)
                {
                    StopCoroutine(animationBTMax);
                }

                if (animationBTRise != null)
                {
                    StopCoroutine(animationBTRise);
                }
                animationMove = onMove(gameObject, posHide);
                StartCoroutine(animationMove);
                stateShow = 0;
            }
            else if (stateShow == 2)
            {
                // From state 2 the sub-panel must also come down and the raise label must be
                // restored. onHideStateShow2 does this in steps.
                StartCoroutine(onHideStateShow2());
            }
        }

        public void onShowRaise()
        {
            // Acts only from state 1. The sub-panel rises 89 units and both buttons rise 57 units
            // above their resting positions; for example, a button resting at y = -120 moves to y
            // = -63.
            if (stateShow == 1)
            {
                if (animationMove != null)
                {
                    StopCoroutine(animationMove);
                }
                if (animationPanel != null)
                {
                    StopCoroutine(animationPanel);
                }

                if (animationBTMax != null)
                {
                    StopCoroutine(animationBTMax);
                }

                if (animationBTRise != null)
                {
                    StopCoroutine(animationBTRise);
                }

                Vector3 posPanelRaise = posPanelRaiseHide;
                posPanelRaise.y = posPanelRaise.y + 89;
                animationPanel = onMove(panell_bt_raise, posPanelRaise);
                StartCoroutine(animationPanel);

                Vector3 posBtMax = posBtMaxHide;
                posBtMax.y = posBtMax.y + 57;
                animationBTMax = onMove(bt_bet_max, posBtMax);
                StartCoroutine(animationBTMax);

                Vector3 posBtsRaise = posBtRaiseHide;
                posBtsRaise.y = posBtsRaise.y + 57;
                animationBTRise = onMove(bt_bet_raise, posBtsRaise);
                StartCoroutine(animationBTRise);

                stateShow = 2;
            }
        }

        public void onHideRise()
        {
            // Acts only from state 2. It moves the sub-panel and both buttons back to the
            // positions recorded in Start and returns to state 1, so the whole panel stays shown.
            if (stateShow == 2)
            {
                if (animationMove != null)
                {
                    StopCoroutine(animationMove);
                }
                if (animationPanel != null)
                {
                    StopCoroutine(animationPanel);
                }

                if (animationBTMax != null)
                {
                    StopCoroutine(animationBTMax);
                }

                if (animationBTRise != null)
                {
                    StopCoroutine(animationBTRise);
                }

                animationPanel = onMove(panell_bt_raise, posPanelRaiseHide);
                StartCoroutine(animationPanel);

                animationBTMax = onMove(bt_bet_max, posBtMaxHide);
                StartCoroutine(animationBTMax);

                animationBTRise = onMove(bt_bet_raise, posBtRaiseHide);
                StartCoroutine(animationBTRise);
                stateShow = 1;
            }
        }




        /// <summary>
        /// Sets state 1 first so that onHidePanelBet takes its hide branch and starts sliding the
        /// panel down; in state 2 it would start this coroutine again. After 0.2 s it restores the
        /// raise label. It then sets state 2 for a moment so onHideRise lowers the sub-panel and
        /// buttons, and finally forces state 0.
        /// </summary>
        private IEnumerator onHideStateShow2()
        {
            stateShow = 1;
            onHidePanelBet();
            yield return new WaitForSeconds(0.2f);
            //reset ve ban dau text bws
            Text tx_bt_bet_raise = bt_bet_raise.transform.GetChild(0).GetComponent<Text>();
            tx_bt_bet_raise.text = str_bt_raise;
            stateShow = 2;
            onHideRise();
            stateShow = 0;
        }

        /// <summary>
        /// Handles to the running moves, kept so that a later show or hide can stop them.
        /// animationMove moves the whole panel; the other three move the sub-panel and its two
        /// buttons.
        /// </summary>
        IEnumerator animationMove, animationPanel, animationBTMax, animationBTRise;

        /// <summary>
        /// Each frame, moves the object at most move_speed toward posDes, starting from its current
        /// position, so an interrupted move resumes from wherever it stopped. The loop ends after
        /// about one second of accumulated deltaTime, even if the target has not been reached.
        /// </summary>
        IEnumerator onMove(GameObject gameObjectMove, Vector3 posDes)
        {
            float time = 0f;
            while (time <= 1)
            {
                time += Time.deltaTime;
                Vector3 nextPosition = Vector3.MoveTowards(gameObjectMove.transform.localPosition, posDes, move_speed);
                gameObjectMove.transform.localPosition = nextPosition;
                yield return new WaitForEndOfFrame();
            }
        }

        public void onClickShowRaiseUp()
        {
            StartCoroutine(processChangeStateBtRaise());
        }


        /// <summary>
        /// When stateShow is not 1, onShowRaise does nothing. The flag set after the delay is then
        /// cleared by Update on the next frame.
        /// </summary>
        private IEnumerator processChangeStateBtRaise()
        {
            onShowRaise();
            yield return new WaitForSeconds(0.15f);
            isbtRiseSummit = true;
            Text textBtRaise = bt_bet_raise.transform.GetChild(0).GetComponent<Text>();
            textBtRaise.text = "BET";

        }

        /// <summary>
        /// The slider runs from moneyDeck up to the smaller of user money and bank money, and that
        /// smaller value is also the all-in amount. Only the small quick-bet button is shown, worth
        /// 10% of the bank rounded down to a multiple of 100. For example, a bank of 12,345 gives
        /// 1,234.5, floored to 1,234 and then to 1,200.
        /// </summary>
        public void setMoneyView(long moneyDeck, long moneyUser, long moneyBank)
        {
            onHideButtonQuickBet();
            //view so tien tren panel
            string strMoneyView = string.Format("{0:n0}", moneyDeck);
            textMoneyRaise.text = "$ " + strMoneyView;
            sliderRaise.minValue = moneyDeck;
            sliderRaise.value = moneyDeck;
            moneySelectRaise = moneyDeck;
            if (moneyUser <= moneyBank)
            {
                sliderRaise.maxValue = moneyUser;
                moneyAllIn = moneyUser;
            }
            else
            {
                sliderRaise.maxValue = moneyBank;
                moneyAllIn = moneyBank;
            }
            // % moneybank, chia 100 ve sô nguyên sau do lại nahn 100
            // tính button 1/10 mone bank khi khet qa chia do du cho 100 sau do tra lai button

            long moneyBtMin = (long)System.Math.Floor(moneyBank * 0.1f);
            moneyBtMin = floor100MoneyChip(moneyBtMin);
            string strmoneyBetMin = string.Format("{0:n0}", moneyBtMin);
            bt_betQuick_small.SetActive(true);
            Text txQuickBet = bt_betQuick_small.transform.GetChild(0).GetComponent<Text>();
            txQuickBet.text = strmoneyBetMin;
            moneyMinDeck = moneyBtMin;
            // The max label joins the localized prefix, a colon and the all-in amount, with group
            // separators from the current culture.
            textMoneybt_bet_max.text = strMaxLang+":" + string.Format("{0:n0}", moneyAllIn);

        }

        /// <summary>
        /// SamgongButtonController.setButtonBet uses this overload. The slider maximum and the
        /// all-in amount both come from maxBet. Up to three quick-bet buttons are shown in list
        /// order. Entries past the third are ignored, and an empty list shows none. Buttons left
        /// hidden keep whatever money field value they had before.
        /// </summary>
        public void setMoneyView(long moneyDeck, SamgongQuickBet samgongQuickBet)
        {
            onHideButtonQuickBet();
            //view so tien tren panel
            string strMoneyView = string.Format("{0:n0}", moneyDeck);
            textMoneyRaise.text = "$ " + strMoneyView;
            sliderRaise.minValue = moneyDeck;
            sliderRaise.value = moneyDeck;
            moneySelectRaise = moneyDeck;
            sliderRaise.maxValue = samgongQuickBet.maxBet;
            moneyAllIn = samgongQuickBet.maxBet;
            if (samgongQuickBet.listQuickBet.Count >= 1)
            {
                string strBet = string.Format("{0:n0}", samgongQuickBet.listQuickBet[0]);
                bt_betQuick_small.SetActive(true);
                Text nameButton = bt_betQuick_small.transform.GetChild(0).GetComponent<Text>();
                nameButton.text = strBet;
                moneyMinDeck = samgongQuickBet.listQuickBet[0];

            }

            if (samgongQuickBet.listQuickBet.Count >= 2)
            {
                string strBet = string.Format("{0:n0}", samgongQuickBet.listQuickBet[1]);
                bt_betQuick_medium.SetActive(true);
                Text nameButton = bt_betQuick_medium.transform.GetChild(0).GetComponent<Text>();
                nameButton.text = strBet;
                moneyMediumDeck = samgongQuickBet.listQuickBet[1];
            }

            if (samgongQuickBet.listQuickBet.Count >= 3)
            {
                string strBet = string.Format("{0:n0}", samgongQuickBet.listQuickBet[2]);
                bt_betQuick_big.SetActive(true);
                Text nameButton = bt_betQuick_big.transform.GetChild(0).GetComponent<Text>();
                nameButton.text = strBet;
                moneyBigDeck = samgongQuickBet.listQuickBet[2];
            }

            textMoneybt_bet_max.text = strMaxLang+":" + string.Format("{0:n0}", moneyAllIn);
        }

        /// <summary>
        /// Both setMoneyView overloads call this first, so buttons from an earlier setup do not
        /// stay visible.
        /// </summary>
        public void onHideButtonQuickBet()
        {
            bt_betQuick_small.SetActive(false);
            bt_betQuick_medium.SetActive(false);
            bt_betQuick_big.SetActive(false);
        }

        /// <summary>
        /// Truncates the slider value toward zero, then down to a multiple of 100. For example,
        /// 2,379.6 becomes 2,379 and then 2,300. The label and MoneySelectRaise always get the same
        /// amount.
        /// </summary>
        public void onChangeValueRaiseMoney()
        {
            float valueRaise = sliderRaise.value;
            long innerValue = (long)valueRaise;
            long result = innerValue / 100;
            innerValue = result * 100;
            string moneyBet = string.Format("{0:n0}", innerValue);
            textMoneyRaise.text = "$ " + moneyBet;
            moneySelectRaise = innerValue;
        }

        /// <summary>
        /// Any input of 100 or less, including zero or a negative value, becomes 100. Larger inputs
        /// drop their remainder, so 1,234 becomes 1,200.
        /// </summary>
        private long floor100MoneyChip(long moneyInput)
        {
            if (moneyInput <= 100)
            {
                return 100;
            }
            else
            {
                long remainder = moneyInput % 100;
                long result = moneyInput - remainder;
                return result;
            }
        }

    }
}
