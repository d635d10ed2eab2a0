/*
 * Animates betting chips on the table. Money amounts are split into chip columns by
 * getListIndexMusty and built under an empty parent object. Coroutines then move those stacks
 * between player positions and the dealer bank object chipDealer. The bank methods here never
 * adjust the bank's chips in place: each one sums the values of the bank's child chips, destroys
 * them and rebuilds columns for the new total. Player stacks and amount labels are tracked by
 * player id, and spawned stacks and replaced labels go into a trash list that Reset destroys.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class ShanChipManager: MonoBehaviour {

	public GameObject chipPrefab;

	public GameObject txMoneyViewPrefab;

	/// <summary>
	/// Running total bet by each player id; it is created in Start, so it is null before then.
	/// </summary>
	public Dictionary<int,long> mapPlayerMoneyBetDrawed;

	//tạo parent cho money text
	public GameObject panelTextMoneyParent;
	//chip của người chơi
	//dealer
	private GameObject chipDealer;
	public GameObject ChipDealer {
		get {
			return chipDealer;
		}
		set {
			chipDealer = value;
		}
	}

	// mapping playerId - chip bet
	public Dictionary<int,GameObject> mapPlayerChipBet =  new Dictionary<int,GameObject>();

	/// <summary>
	/// Amount label next to each player's latest bet; a newer bet moves the old label into
	/// listChipTrash rather than destroying it.
	/// </summary>
	public Dictionary<int,GameObject> mapPlayerViewBet =  new Dictionary<int,GameObject>(); 

	/// <summary>
	/// Objects for Reset to destroy; some entries may already have been destroyed by the
	/// move-to-dealer coroutine.
	/// </summary>
	private List<GameObject> listChipTrash = new List<GameObject>(); 



	//delta y giua 2 chip
	public float deltaPosChip=0.3f;
	//delta time giua cac lan di chuyen
	public float deltaTimeChip=0.1f;
	//toc do di chuyen cua chip
	public float speedChip = 2f;
	//so chip toi da tren 1 column
	private int maxChipColumn = 10;

	// Use this for initialization
	void Start () {
		mapPlayerMoneyBetDrawed=new Dictionary<int,long>();
	}

	/// <summary>
	/// Uses the player-payout coroutine, so the bank is rebuilt with whatever remains after the
	/// payout.
	/// </summary>
	public void onDrawMoneyBankBackToDealer(long money,Vector3 posDealer)
	{
		StartCoroutine (onPayBackChipOneChipIEnumerator(posDealer,money));
	}


	//draw 1 song bai 
	public void onDrawMoneyDealerBet(long moneyBet,Vector3 posCreate)
	{
		// The stack is merged into the bank along the same path as a player's lost bet.
		GameObject objBet = onCreateAndChip (moneyBet, posCreate);
		listChipTrash.Add (objBet);
		List<GameObject> lstObj = new List<GameObject> ();
		lstObj.Add (objBet);
		onMoveToDealerList(lstObj);
	}


	// chia tien cho 1 player
	//nguoi chua thi phai su dung ham onDrawMoneyBank sau khi da co du tien 
	public void onPayBackToUser(Vector3 posPlayer,long moneyPayback){
		onPayBackChipOneUser (posPlayer, moneyPayback);
	}

	public void onDrawChipBetBackToUser(int playerId,Vector3 posPlayer)
	{
		// The map entry stays until Reset; only the label is removed here.
		if (mapPlayerChipBet.ContainsKey(playerId)) {
			GameObject chipPlayer = mapPlayerChipBet[playerId];
			onMoveChip(chipPlayer,posPlayer);
		}

		if (mapPlayerViewBet.ContainsKey(playerId)) {
			GameObject obj = mapPlayerViewBet[playerId];
			Destroy(obj);
			mapPlayerViewBet.Remove(playerId);
		}

	}

	public void onDrawChipBetToBank(int playerId)
	{
		// The stack's parent is destroyed by onMoveToDealerIEnumerator about a second after the
		// bank is rebuilt.
		if (mapPlayerChipBet.ContainsKey(playerId)) {
			GameObject chipPlayer = mapPlayerChipBet[playerId];
			listChipTrash.Add(chipPlayer);
			List<GameObject> lstObj = new List<GameObject> ();
			lstObj.Add (chipPlayer);
			onMoveToDealerList(lstObj);
		}

		if (mapPlayerViewBet.ContainsKey(playerId)) {
			GameObject obj = mapPlayerViewBet[playerId];
			Destroy(obj);
			mapPlayerViewBet.Remove(playerId);
		}

	}






	//di chuyen chip cua nguoi choi
	public void onDrawMoneyBet(int playerId,long moneyBet,Vector3 posCreate,Vector3 posDes) 
	{
		GameObject objBet = onCreateAndChip (moneyBet, posCreate);
		onMoveChip (objBet, posDes);
		listChipTrash.Add (objBet);
		// Overwrites any earlier stack for this player, which stays only in listChipTrash, so the
		// draw-back methods move just the latest stack.
		mapPlayerChipBet[playerId] = objBet;
		//Text set money text bet
		if(!mapPlayerMoneyBetDrawed.ContainsKey(playerId))
		{
			mapPlayerMoneyBetDrawed.Add(playerId,moneyBet);
		}else{
			long moneyHistoryBet= mapPlayerMoneyBetDrawed[playerId];
			long moneyNew = moneyHistoryBet + moneyBet;
			mapPlayerMoneyBetDrawed.Remove(playerId);
			mapPlayerMoneyBetDrawed.Add(playerId,moneyNew);
		}

		//text for chip
		GameObject objMoneyBet = GameObject.Instantiate (txMoneyViewPrefab);

		// The label is parented under panelTextMoneyParent, forced to scale 1 and placed 1.5 world
		// units right of the destination.
		objMoneyBet.transform.parent = panelTextMoneyParent.transform;
		objMoneyBet.transform.localScale = new Vector3 (1,1,1);
		Vector3 posText = posDes;
		posText.x = posText.x + 1.5f;
		objMoneyBet.transform.position = posText;

		ShanMoneyBetViewController shanMoneyBetViewController = objMoneyBet.GetComponent<ShanMoneyBetViewController>();
		shanMoneyBetViewController.onViewMoneyBet (moneyBet);

		if (mapPlayerViewBet.ContainsKey(playerId)) {
			listChipTrash.Add( mapPlayerViewBet[playerId]);
			mapPlayerViewBet.Remove(playerId);
		}

		mapPlayerViewBet.Add (playerId, objMoneyBet);
	}

	//draw tien bank
	public void onDrawMoneyBank(long moneyBank)
	{
		//load list hien thi cua chip
		List<GameObject> listChipDealer = new List<GameObject> ();
		for (int c = 0; c < chipDealer.transform.childCount; c++) {
			GameObject obj = chipDealer.transform.GetChild (c).gameObject;
			ChipController chipController = obj.GetComponent<ChipController> ();
			long money = ShanUtils.listMoneyMusty [chipController.indexView];
			listChipDealer.Add (obj);
		}
		//destroy list cu
		for (int i = 0; i < listChipDealer.Count; i++) {
			Destroy (listChipDealer [i]);
		}
		listChipDealer.Clear ();

		//load lai list moi
		List<List<int>> listIndexMusty = getListIndexMusty(moneyBank);
		//chia col
		int countColumn=0;
		// Each inner list is one column: chip k sits k*deltaPosChip above the bank with
		// sortingOrder k, and each column is one unit further left, e.g. the third column starts
		// at x minus 2.
		foreach(List<int> list in listIndexMusty)
		{
			int count = 0;
			foreach(int index in list)
			{
				//create chip for bank
				GameObject chipNew =  GameObject.Instantiate (chipPrefab);
				ChipController chipControllerNew = chipNew.GetComponent<ChipController> ();

				chipControllerNew.indexView = index;
				chipControllerNew.ToggleFace ();


				Vector3 posNew = chipDealer.transform.position;
				//update y
				posNew.y = posNew.y + count * deltaPosChip;
				//update x
				posNew.x = posNew.x - countColumn;

				chipNew.transform.position = posNew;


				chipNew.GetComponent<SpriteRenderer> ().sortingOrder = count;
				chipNew.transform.parent = chipDealer.transform;

				count++;
			}
			countColumn++;
		}

	}

	public void onMoveChip(GameObject chipParent,Vector3 posDes){
		List<GameObject> lstChipParent = new List<GameObject> ();
		for (int c = 0; c < chipParent.transform.childCount; c++) {
			GameObject obj = chipParent.transform.GetChild (c).gameObject;
			lstChipParent.Add (obj);
		}
		StartCoroutine(moveListChip(lstChipParent,chipParent,posDes));
		ShanAudioManager.Instance.startSoundMoveChipOne ();
	}

	public void onMoveToDealerList(List<GameObject> chipParentList){
		StartCoroutine(onMoveToDealerIEnumerator(chipParentList));
	}

	public void onPayBackChipOneUser(Vector3 posDes,long money){
		StartCoroutine(onPayBackChipOneChipIEnumerator(posDes,money));
	}

	/// <summary>
	/// Sums and destroys the bank's chips, and redraws the remainder only if the bank held more
	/// than the payout, so paying 500 from 800 rebuilds 300 and paying 800 or more leaves the bank
	/// empty. The payout stack is always built for the full moneyToUser at the bank position,
	/// whatever the bank held.
	/// </summary>
	private IEnumerator onPayBackChipOneChipIEnumerator(Vector3 posUser,long moneyToUser)
	{
		//load list hien thi cua chip
		List<GameObject> listChipDealer = new List<GameObject> ();
		long moneyDealer = 0;
		for (int c = 0; c < chipDealer.transform.childCount; c++) {
			GameObject obj = chipDealer.transform.GetChild (c).gameObject;
			ChipController chipController = obj.GetComponent<ChipController> ();
			long money = ShanUtils.listMoneyMusty [chipController.indexView];
			moneyDealer += money;
			listChipDealer.Add (obj);
		}
		//destroy list cu
		for (int i = 0; i < listChipDealer.Count; i++) {
			Destroy (listChipDealer [i]);
		}
		listChipDealer.Clear ();

		if (moneyDealer > moneyToUser) {
			long moneyPayBackDealer = moneyDealer - moneyToUser;
			// neu so tien van lon hon 0 thi load chip lai cho Dealer
			if (moneyPayBackDealer > 0) {
				onDrawMoneyBank (moneyPayBackDealer);
			}
		}

		GameObject chipParent  = onCreateAndChip (moneyToUser, chipDealer.transform.position);

		listChipTrash.Add( chipParent);
		onMoveChip(chipParent,posUser);

		yield return null;
	}

	/// <summary>
	/// Runs in order: total the incoming chips, animate them onto the bank and destroy them, total
	/// and destroy the current bank chips, then rebuild the bank for the sum. For example, 300
	/// incoming onto a 700 bank rebuilds 1000.
	/// </summary>
	private IEnumerator onMoveToDealerIEnumerator(List<GameObject> chipParentList){

		// danh sách chip chuẩn bị đẩy vào dealer
		long moneyChipParent = 0;
		List<GameObject> listChipParent = new List<GameObject>();
		foreach( GameObject chipParent in chipParentList){
			for(int c = 0 ;c < chipParent.transform.childCount ; c++)
			{
				GameObject obj = chipParent.transform.GetChild(c).gameObject;
				ChipController chipController = obj.GetComponent<ChipController>();
				long money = ShanUtils.listMoneyMusty[chipController.indexView];
				moneyChipParent += money;
				listChipParent.Add(obj);
			}
		}
		//add money parent into mapChip,chuyen chip qua dealer
		//cac chip bet bang 0 -> xoa di, them list chip thanh dealer
		yield return StartCoroutine(moveListChipAndRemove(listChipParent,chipParentList,chipDealer.transform.position));

		// danh sách chip dealel đang có
		long moneyDealer = 0;
		List<GameObject> listChipDealer = new List<GameObject>();
		for(int c = 0 ;c < chipDealer.transform.childCount ; c++)
		{
			GameObject obj = chipDealer.transform.GetChild(c).gameObject;
			ChipController chipController = obj.GetComponent<ChipController>();
			long money = ShanUtils.listMoneyMusty[chipController.indexView];
			moneyDealer += money;
			listChipDealer.Add(obj);
		}
		//destroy list cu
		for(int i = 0 ; i < listChipDealer.Count ; i ++)
		{
			// Detaching removes the chip from the bank's children at once, while Destroy itself
			// only takes effect at the end of the frame.
			listChipDealer[i].transform.parent = null;
			Destroy(listChipDealer[i]);
		}
		listChipDealer.Clear();

		long totalMoney = moneyChipParent + moneyDealer;
		//render lai dealer list
		
		//load lai tot bo
		List<List<int>> listIndexMusty = getListIndexMusty(totalMoney);
		//chia col
		int countColumn=0;
		foreach(List<int> list in listIndexMusty)
		{
			int count = 0;
			foreach(int index in list)
			{
				//create chip for bank
				GameObject chipNew =  GameObject.Instantiate (chipPrefab);
				ChipController chipControllerNew = chipNew.GetComponent<ChipController> ();
				
				chipControllerNew.indexView = index;
				chipControllerNew.ToggleFace ();
				
				Vector3 posNew = chipDealer.transform.position;
				//update y
				posNew.y = posNew.y + count * deltaPosChip;
				//update x
				posNew.x = posNew.x - countColumn;
				
				chipNew.transform.position = posNew;
				
				chipNew.GetComponent<SpriteRenderer>().sortingOrder =count;
				chipNew.transform.parent = chipDealer.transform;
				
				count++;
			}
			countColumn++;
		}
		//destroy chip money bank
		yield return new WaitForSeconds (1);

		//destroy chip bet
		for(int i = 0 ; i < chipParentList.Count ; i ++)
		{
			// The emptied parents go one second after the rebuild, and the caller's list is left
			// empty.
			Destroy(chipParentList[i]);
		}
		chipParentList.Clear();
		
		
		
	}


	//defalut type hien ben dealer
	//mode is move chip to bank
	private IEnumerator  moveListChipAndRemove(List<GameObject> listChip,List<GameObject> chipParentList,Vector3 posDes){
		// Launches one chip every deltaTimeChip seconds, each aimed deltaPosChip higher, then
		// waits only for the first chip to stop before destroying all of them. With an empty list,
		// the sound starts and stops and nothing else happens.
		int count=0;


		ShanAudioManager.Instance.startSoundMoveChip ();
		ChipController chipControllerFirst=null;

		foreach(GameObject chipCopy in listChip)
		{
			ChipController chipController = chipCopy.GetComponent<ChipController> ();
			if(chipControllerFirst==null){
				chipControllerFirst = chipController;
			}
			Vector3 posDesDelta = posDes;
			posDesDelta.y = posDesDelta.y + count * deltaPosChip;
			chipController.moveToDesNotDelta (posDesDelta,speedChip);
			
			count++;
			
			yield return  new WaitForSeconds(deltaTimeChip);
		}
		foreach(GameObject chipParentNow in chipParentList){
			processLocalPosChip(chipParentNow);
		}

		if(chipControllerFirst!=null){
			yield return new WaitUntil(() => !chipControllerFirst.isMove);
		}
		ShanAudioManager.Instance.stopSoundAction ();

		for(int i = 0 ; i < listChip.Count ; i ++)
		{
			Destroy(listChip[i]);
		}
		listChip.Clear();

	}

	private IEnumerator moveListChip(List<GameObject> listChip,GameObject chipParent,Vector3 posDes){
		int count=0;
		int countColumn = 0;

		// A stack of 11 or more chips halves the interval, e.g. 0.1 s becomes 0.05 s.
		float timeDeltaSpeed = deltaTimeChip;

		//neu qua nhieu thi tang toc
		if(listChip.Count > maxChipColumn)
		{
			timeDeltaSpeed = timeDeltaSpeed * 0.5f;
		}

		foreach(GameObject chipCopy in listChip)
		{
			ChipController chipController = chipCopy.GetComponent<ChipController> ();

			//sau khi vuot qua max thi tang column
			if(count > maxChipColumn)
			{
				countColumn++;

				posDes.x = posDes.x - countColumn;
				count=0;
			}




			Vector3 posDesDelta = posDes;


			posDesDelta.y = posDesDelta.y + count * deltaPosChip;
			chipController.moveToDesNotDelta (posDesDelta,speedChip);

			count++;

			yield return  new WaitForSeconds(timeDeltaSpeed);
		}
	}



	//create obj chip from parent and sort
	public GameObject onCreateAndChip(long money,Vector3 posCreate){
		// Every chip starts at posCreate and is then spread upward; the returned parent is a new
		// empty GameObject that the caller must move or destroy.
		GameObject chipParent = new GameObject ();
		List<List<int>> listIndexMusty = getListIndexMusty (money);
		foreach(List<int> list in listIndexMusty)
		{
			foreach(int index in list)
				{
					GameObject chipNew =  GameObject.Instantiate (chipPrefab);
					ChipController chipControllerNew = chipNew.GetComponent<ChipController> ();
					
					chipControllerNew.indexView = index;
					chipControllerNew.ToggleFace ();
					chipNew.transform.position = posCreate;
					
					chipNew.transform.parent = chipParent.transform;
			}
		}
		processLocalPosChip (chipParent);
		return chipParent;
	}
	//create obj chip from parent and sort
	//input object chip parent
	public GameObject onCreateAndChip(long money,Vector3 posCreate,GameObject chipParent){
		// processLocalPosChip re-offsets every child from its current position, including chips
		// that were already in the parent.
		List<List<int>> listIndexMusty = getListIndexMusty(money);
		foreach(List<int> list in listIndexMusty)
		{
			foreach(int index in list)
			{
				GameObject chipNew =  GameObject.Instantiate (chipPrefab);
				ChipController chipControllerNew = chipNew.GetComponent<ChipController> ();
				
				chipControllerNew.indexView = index;
				chipControllerNew.ToggleFace ();
				chipNew.transform.position = posCreate;
				
				chipNew.transform.parent = chipParent.transform;
			}
		}
		processLocalPosChip (chipParent);
		return chipParent;
	}

	//sapf sep lai vi tri cua cac chip theo z
	public void processLocalPosChip(GameObject chipParent){
		// Child c moves up c*deltaPosChip from where it is and gets sortingOrder c, so later
		// children draw on top; with 0.3 the fourth child rises 0.9.
		int count = chipParent.transform.childCount;
		for(int c = 0 ; c < count ; c ++)
		{
			Transform t = chipParent.transform.GetChild(c);
			Vector3 pos = t.position;
			//update y voi toc do chuan
			pos.y = pos.y + c * deltaPosChip;
			t.position = pos;

			t.GetComponent<SpriteRenderer>().sortingOrder = c;
		}
	}
		
	//mapping data list -> to list musty
	private List<List<int>> getListIndexMusty(long money){
		// Greedy split: each step appends the index ShanUtils.getIndexMustyMax gives for the
		// remaining amount and subtracts that listMoneyMusty value. A list closes once it holds
		// more than maxChipColumn entries, so columns carry 11. Zero or negative money returns one
		// empty list.
		List<List<int>> lstList = new List<List<int>> ();
		List<int> lstMusty = new List<int>();
		while (money > 0) {
			int indexMoneyMax = ShanUtils.getIndexMustyMax(money);
			long mustyMin = ShanUtils.listMoneyMusty[indexMoneyMax];
			//support render diff column
			if(lstMusty.Count > maxChipColumn)
			{
				lstList.Add(lstMusty);
				lstMusty = new List<int>();
			}
			lstMusty.Add(indexMoneyMax);
			money -= mustyMin;
		}
		lstList.Add(lstMusty);
		return lstList;
	}

	public void Reset()
	{
		// Stacks in mapPlayerChipBet are not destroyed separately; they go through listChipTrash,
		// where onDrawMoneyBet put them.
		mapPlayerMoneyBetDrawed.Clear();
		mapPlayerChipBet.Clear();

		foreach(GameObject chipHistoryBet in listChipTrash)
		{
			Destroy(chipHistoryBet);
		}
		listChipTrash.Clear();


		foreach(GameObject txViewMoney in mapPlayerViewBet.Values)
		{
			Destroy(txViewMoney);
		}
		mapPlayerViewBet.Clear();
	}
	
	public void clearChipBank(){
		// Drawing zero destroys the bank chips and creates none, since getListIndexMusty(0) gives
		// one empty column.
		onDrawMoneyBank (0);
	}


}
