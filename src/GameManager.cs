/*
 * Runs the game's menus and save data on Unity. At start, a thread pool worker loads the table
 * data, the table groups and the saved game while the UI panels are set up. Once the worker is
 * done, the main menu is built and packs are opened by star count or by the free-pack list. One
 * auto-reset wait handle is shared by the loading worker, the table-list worker and each
 * WriteSaveToFile worker, so only one of them touches the shared data at a time. The static
 * currentMenu and lastMenu values drive OnBack, and an ignore panel blocks input during fades and
 * popups.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class GameManager : MonoBehaviour
{
	#region Const data
	public const int eachFileTableCount = 50;
	/// <summary>
	/// Speed value handed to every MainData fade and popup Show/Hide call here, so changing it
	/// retimes most menu transitions at once.
	/// </summary>
	public const float fadeSpeed = 3.3f;
	public const string serverDomain = "http://www.puzzlehost.example";
	/// <summary>
	/// Handed both to DataStore.LoadTableFromDic when decoding the table asset and to the news
	/// board's server message check.
	/// </summary>
	public const string cryptKey = "CRYPT_KEY_PLACEHOLDER";
	#endregion

	#region Public Variable
	/// <summary>
	/// Null until the loading worker queued in Start has run; main-thread readers in Start wait on
	/// waitHandle before touching it.
	/// </summary>
	public static GamepalyData.SaveGame saveData;
	public MonoBehaviour blur;
	[SerializeField]
	GameObject ignorePanel;
	public GameObject blackPanel;

	public MainMenu mainMenu;
	public Gameplay _gamePlay;
	public ChooseTable chooseMenu;
	public PopUp popupMenu;
	public PurchaseManager purchase;
	[SerializeField]
	HeaderManager header;
	[SerializeField]
	UserManager userManager;
	[SerializeField]
	LeaderBoard leaderBorad;
	[SerializeField]
	NewsBoardManager boardManager;
	[SerializeField]
	SlideManager slideManager;
	#endregion

	#region Properties
	public static GameManager Ins { get; private set; }
	public UserManager GetUserManager { get { return userManager; } }
	/// <summary>
	/// While the ignore panel is active it blocks touches on the UI behind it, and Update also
	/// ignores Escape.
	/// </summary>
	public bool IgnorePanelState
	{
		get { return ignorePanel.activeSelf; }
		set { ignorePanel.SetActive(value); }
	}
	/// <summary>
	/// The getter reads only the blur component, but the setter switches blur, ignore panel and
	/// black panel together, so setting false also releases input.
	/// </summary>
	public bool blurBackground
	{
		get { return blur.enabled; }
		set
		{
			this.IgnorePanelState = value;
			blur.enabled = value;
			blackPanel.gameObject.SetActive(value);
		}
	}
	public float WaitTime { get { return userManager.waitTime; } }
	public bool IsTutActive { get { return slideManager.Activation; } }
	#endregion

	#region Fields
	public static Menus currentMenu;
	private static Menus lastMenu;

	private static int selectedCat;
	private Action OnMainMenuLoad;
	// Set when CheckToUnlockPack starts an unlock animation, which releases the input panel when it ends.
	private bool packUnlocked;
	/// <summary>
	/// Starts signaled and auto-resets, so each WaitOne takes the single signal and blocks every
	/// other waiter until Set. A WaitOne followed at once by Set is used as a "wait until the
	/// worker has finished" check.
	/// </summary>
	private EventWaitHandle waitHandle = new EventWaitHandle(true, EventResetMode.AutoReset);
	#endregion



	#region Monobehavior
	/// <summary>
	/// The server message check runs on regaining focus only when no check is running and no news
	/// board, shop, purchase, leaderboard or gameplay is showing, so a message panel never opens
	/// over them.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		//check for server message after resume of app
		if (focusStatus && !boardManager.IsChecking && !boardManager.Activation && !purchase.Activation && !PurchaseManager.IsPurchasing && !leaderBorad.Activation && !_gamePlay.Activation)
		{
			MainData.Ins.StartCoroutine(boardManager.CheckForServerMessage(30, cryptKey, serverDomain));
		}
	}
	/// <summary>
	/// Steps run in this order: start the data worker, show tutorials, set Ins, set up the panels,
	/// then block until the data is loaded before building the main menu and unlocking packs.
	/// </summary>
	void Start()
	{
		//multi thread loading for prevet freeze
		this.IgnorePanelState = true;
		// Resources.Load is called here on the main thread, as Unity requires; only the byte
		// arrays are handed to the worker.
		byte[] tableByte = (Resources.Load("tables") as TextAsset).bytes;
		byte[] metaGroupByte = (Resources.Load("MetaGroup") as TextAsset).bytes;
		// Takes the signal before queuing the worker, so the WaitOne further down blocks until the
		// worker calls Set and tableBuffer, tableGroup and saveData are filled.
		this.waitHandle.WaitOne();
		WaitCallback saveGameDataThread = (obj =>
		{
			tableBuffer = DataStore.LoadTableFromDic(tableByte, cryptKey);
			tableGroup = DataStore.LoadMetaGroupFromDic(metaGroupByte);
			GameManager.saveData = DataStore.LoadData<GamepalyData.SaveGame>("GameData");
			this.waitHandle.Set();
		});
		ThreadPool.QueueUserWorkItem(saveGameDataThread);

		// A value of 2 presents every second vertical blank, for example 30 frames per second on a
		// 60 Hz screen.
		QualitySettings.vSyncCount = 2;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;



		//Initlize tutorial
		this.slideManager.Initialize();
		#region Show turtorial 
		// The first tutorial is shown only once; SignFirstToturial records that it ran, and its
		// callback releases the ignore panel.
		if (!MainData.IsFristToturialUse)
		{
			this.IgnorePanelState = true;
			this.slideManager.ShowToturial1(this.DisableIgonrePanel);
			MainData.SignFirstToturial();
		}
		// The third tutorial waits for at least 3 stars, since the test is strictly greater than
		// 2.
		if (!MainData.IsThirdToturialUse && MainData.GetStarCount > 2)
		{
			this.IgnorePanelState = true;
			this.slideManager.ShowToturial3(this.DisableIgonrePanel);
			MainData.SignThirdToturial();
		}
		#endregion

		// Static callers such as UnlockCategory and SaveSolvedQuestion go through Ins, so they
		// work only after this assignment.
		Ins = this;
		currentMenu = Menus.Main;

		//Initilize components 
		MainData data = MainData.Ins;
		this.purchase.Enable(false);
		this.purchase.Initilize();
		// Each panel is switched on just for its initialization and off again, so it starts
		// hidden.
		this.popupMenu.Activation = true;
		this.popupMenu.Initialize();
		this.popupMenu.Activation = false;
		this.header.Initilize();

		//Initilize gameplay menu
		this._gamePlay.gameObject.SetActive(true);
		// The callback hides the ignore panel directly, without the blur check that
		// DisableIgonrePanel makes.
		this._gamePlay.Initilize(data, () => { this.ignorePanel.SetActive(false); });
		this._gamePlay.gameObject.SetActive(false);

		//Initilize choose table menu
		this.chooseMenu.Activation = true;
		this.chooseMenu.Initilize(MainData.Ins.prefabs.tableButtonPrefab, 25);
		this.chooseMenu.Activation = false;

		//Initilize leaderboard
		this.leaderBorad.Activation = true;
		this.leaderBorad.Initilize(MainData.Ins.prefabs.topBoardPrefab, MainData.Ins.prefabs.defualtBoardPrefab);
		this.leaderBorad.Activation = false;

		//Initilize UserCreation
		this.userManager.Activation = true;
		this.userManager.Initilize(CancleUserCreation);
		this.userManager.Activation = false;

		//Initilize client server message
		this.boardManager.Initilize(MainData.Ins.prefabs.newPanelPrefab, 15);

		//Load Data from asset
		this.packData = GetPackData();

		//Refresh HUD
		RefreshHUD();

		this.mainMenu.gameObject.SetActive(true);
		#region Unlock free pack
		int[] free = null;
		// The returned ids index packData and are unlocked below; free is used only for the
		// new-item badges.
		int[] newCategoryId = DataStore.GetFreePack(out free);
		// Blocks the main thread until the loading worker has called Set, then puts the signal
		// back so later saves and workers can take it; the code below needs saveData and
		// tableGroup.
		this.waitHandle.WaitOne();
		this.waitHandle.Set();
		#endregion
		//Set menu data
		int[] tableCount = GetTableCount(this.packData);
		// The pack states are read before the unlock calls below change them, so newly opened
		// packs show their new state through the delayed ChangeCategoryState calls instead.
		Dictionary<string, GamepalyData.PackState> state = saveData.GetPackState();
		this.mainMenu.Initialize(this.packData, state, tableCount, data.prefabs.categoryButtonPrefab);
		mainMenu.SetNewBadge(MainData.Ins.prefabs.badgeObj, free);

		//Check to unlock all pack
		saveData.lastLockPack = CheckToUnlockPack(saveData.lastLockPack, this.packData, saveData, MainData.GetStarCount);

		//Unlock Free Pack
		UnlockFreePack(newCategoryId, this.packData, saveData);

		// Saves once the unlocks above have changed saveData.
		WriteSaveToFile(1f);

		SoundManager.Ins.PlayMainMusic();
		StartCoroutine(EnableTouch());
		TapsellDeveloper.getInstance().setKey("TAPSELL_KEY_PLACEHOLDER");
	}
	/// <summary>
	/// Waits past the end of the frame plus 2 seconds. Input is released here only if no tutorial
	/// slide is showing, since the tutorial callback does it otherwise. The GraphicRaycaster is
	/// switched on last so the UI starts taking clicks.
	/// </summary>
	IEnumerator EnableTouch()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(2f);
		if (!this.slideManager.Activation)
		{
			this.DisableIgonrePanel();
		}
		this.GetComponent<GraphicRaycaster>().enabled = true;
	}
	#endregion

	#region Server Process
	private static GamepalyData.PackData[] GetPackData()
	{
		GamepalyData.PackData[] packageData = DataStore.LoadPackAsset();

		return packageData;
	}
	#endregion

	#region Data Processing

	/// <summary>
	/// Returns null when tableId is not in tableBuffer.
	/// </summary>
	private GamepalyData.TableAssetData GetTable(int tableId)
	{
		GamepalyData.TableAssetData tableAsset = null;
		tableBuffer.TryGetValue(tableId, out tableAsset);

		return tableAsset;
	}
	/// <summary>
	/// Maps a table id to its table asset; tableGroup maps a pack name to its table ids, and
	/// packData is indexed by the category index the main menu buttons use.
	/// </summary>
	private static Dictionary<int, GamepalyData.TableAssetData> tableBuffer;
	private Dictionary<string, int[]> tableGroup;
	private GamepalyData.PackData[] packData;
	#region Retrive data in server
	/// <summary>
	/// Builds, in packData order, the number of table ids each pack has in tableGroup.
	/// </summary>
	private int[] GetTableCount(GamepalyData.PackData[] data)
	{
		int[] tableCount = new int[data.Length];

		for (int i = 0; i < tableCount.Length; i++)
		{
			int[] check = null;
			this.tableGroup.TryGetValue(data[i].name, out check);
			tableCount[i] = check.Length;
		}

		return tableCount;
	}

	private int GetTableCount(string catName)
	{
		int[] check = null;
		tableGroup.TryGetValue(catName, out check);
		return check.Length;
	}

	/// <summary>
	/// freePackId values are indexes into packages. Only packs still in state 0 are set to 10, and
	/// each button change is delayed by 1 second. packId is declared inside the loop, so each
	/// lambda captures its own value.
	/// </summary>
	private void UnlockFreePack(int[] freePackId, GamepalyData.PackData[] packages, GamepalyData.SaveGame saveData)
	{
		int packCount = freePackId.Length;

		for (int i = 0; i < packCount; i++)
		{
			int packId = freePackId[i];
			if (saveData.GetPackState(packages[packId].name) == 0)
			{
				saveData.ChangeCategoryState(10, packages[packId].name);
				StartCoroutine(MainData.DelayAction(1f, () =>
				{
					this.mainMenu.ChangeCategoryState(packId, packages[packId].name, this.mainMenu.catButtonList[packId], false);
				}));
			}
		}
	}

	/// <summary>
	/// Walks forward from index while the pack's StarCost is within myStar, opening packs with a
	/// negative CoinCost that are still in state 0. Packs with a CoinCost of 0 or more are passed
	/// over and stay locked. It returns the first index whose StarCost is too high, and that value
	/// is stored as lastLockPack so the next call resumes there. Example: StarCost 0, 3, 6 with
	/// myStar 4 and index 0 checks packs 0 and 1 and returns 2.
	/// </summary>
	private int CheckToUnlockPack(int index, GamepalyData.PackData[] packages, GamepalyData.SaveGame saveData, int myStar)
	{
		for (; index < packages.Length && packages[index].StarCost <= myStar; index++)
		{
			if (packages[index].CoinCost < 0)
			{
				if (saveData.GetPackState(packages[index].name) == 0)
				{
					saveData.ChangeCategoryState(10, packages[index].name);
					this.packUnlocked = true;
					// The copy fixes the value for the delayed lambda; index keeps increasing and
					// ends past the last checked pack.
					int packId = index;
					this.StartCoroutine(MainData.DelayAction(1f, () =>
					{
						this.mainMenu.ChangeCategoryState(packId, packages[packId].name, mainMenu.catButtonList[packId], false);
					}));
				}
			}
		}

		return index;
	}
	#endregion
	#endregion
	#region Server message

	public void ApplyOffSell(string[] packCode, int[] precentage)
	{
		this.purchase.ApplyMultiOffSell(packCode, precentage);
	}
	#endregion
	#region Gamplay process

	/// <summary>
	/// Blocks input, fades the main menu out and the table list in, and loads the category's table
	/// ids and solve states in a coroutine. selectedCat is kept for AfterCompeletTable and
	/// EnableTableListMenu.
	/// </summary>
	public void ShowTableList(int categoryIndex, string categoryName)
	{
		this.IgnorePanelState = true;
		GameManager.currentMenu = Menus.ChooseTable;
		// Input is released when the main menu fade ends, which may come before the table list
		// data has arrived.
		StartCoroutine(MainData.FadeOut(3f, mainMenu.group, () => { this.ignorePanel.SetActive(false); }));
		this.chooseMenu.SetActivationFade(true);
		selectedCat = categoryIndex;
		SoundManager.Ins.PlayClick();
		StartCoroutine(ShowTableListProcess(categoryName, categoryIndex));
	}

	/// <summary>
	/// Marks the pack opened (state 10) and queues a save through Ins.
	/// </summary>
	public static void UnlockCategory(string packName)
	{
		GameManager.saveData.ChangeCategoryState(10, packName);
		GameManager.Ins.WriteSaveToFile(1f);
	}

	public static void CheckForAd(AddType type, Action<bool, bool> OnAdvetiseExist)
	{
		DeveloperCtaInterface ctaInterface = DeveloperCtaInterface.getInstance();
		ctaInterface.checkCtaAvailability((int)type, 20, true, OnAdvetiseExist);
	}

	public static void ShowAdd(int minAward, Action<bool, bool, int> onDone)
	{
		DeveloperCtaInterface ctaInterface = DeveloperCtaInterface.getInstance();
		ctaInterface.showNewCta(3, minAward, onDone);
	}

	/// <summary>
	/// Given to chooseMenu.SetData as the selection callback; tableIndex is the table id used both
	/// as the save key and as the tableBuffer key.
	/// </summary>
	private void LoadGamepaly(int tableIndex, string tableNumber)
	{
		this.IgnorePanelState = true;

		if (!MainData.IsSecondToturialUse)
		{
			slideManager.ShowToturial2(DisableIgonrePanel);
			MainData.SignSecondToturial();
		}

		this._gamePlay.Activation = true;
		SoundManager.Ins.StopMainMusic();
		SoundManager.Ins.PlayClick();
		StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, this._gamePlay.group));
		StartCoroutine(MainData.FadeOut(GameManager.fadeSpeed, chooseMenu.group, DisableIgonrePanel));
		// Save entries are keyed by short, so the id is cast to short here and in the other save
		// helpers.
		GamepalyData.TableSaveData tableSave = GameManager.saveData.GetTableSave((short)tableIndex);
		bool[] questionState = tableSave.questionState;
		GameManager.currentMenu = Menus.Gamplay;
		GamepalyData.TableAssetData tableAsset = GetTable(tableIndex);
		this._gamePlay.StartGamePlay(tableAsset, tableNumber, tableIndex, tableSave.hintStatus, questionState, tableSave.buttonState);
	}

	/// <summary>
	/// Returns null when the category name has no entry in tableGroup.
	/// </summary>
	private int[] LoadCategoryTableId(string categoryName)
	{
		int[] check = null;
		tableGroup.TryGetValue(categoryName, out check);
		return check;
	}

	/// <summary>
	/// Returns to the main menu. It shows tutorial 3 if it is due, opens any packs the new star
	/// count allows and saves. Input is released when the fade ends only if nothing was unlocked
	/// and no completion action is pending.
	/// </summary>
	private void LoadMainMenu()
	{
		GameManager.currentMenu = Menus.Main;
		#region Show turtorial 
		if (!MainData.IsThirdToturialUse && MainData.GetStarCount > 2)
		{
			this.IgnorePanelState = true;
			this.slideManager.ShowToturial3(this.DisableIgonrePanel);
			MainData.SignThirdToturial();
		}
		#endregion
		this.IgnorePanelState = true;
		// Stars may have risen during play, so more packs may have opened; if one did, or a category
		// was completed, the input panel is not released here but by the delayed OnMainMenuLoad or
		// unlock animation instead.
		this.packUnlocked = false;
		saveData.lastLockPack = CheckToUnlockPack(saveData.lastLockPack, this.packData, saveData, MainData.GetStarCount);
		if (this.packUnlocked || OnMainMenuLoad != null)
		{
			StartCoroutine(MainData.FadeIn(fadeSpeed, this.mainMenu.group));
		}
		else
		{
			StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, this.mainMenu.group, () =>
			{
				this.DisableIgonrePanel();
				this.mainMenu.ResetTabVerticalHeight();
			}));
		}

		WriteSaveToFile(0.7f);

		// Set by AfterCompeletTable. After 1 second it plays the pack sound, blocks input, runs
		// the action and clears it so it runs only once.
		if (OnMainMenuLoad != null)
		{
			Action d = () =>
		   {
			   SoundManager.Ins.PlayCompletePack();
			   this.IgnorePanelState = true;
			   OnMainMenuLoad.Invoke();
			   OnMainMenuLoad = null;
		   };
			StartCoroutine(MainData.DelayAction(1f, d));
		}

		this.mainMenu.ResetTabCategory();
	}
	#endregion

	#region Save data
	/// <summary>
	/// Runs asynchronously from SaveSolvedQuestion. Any exception is logged and not rethrown, so
	/// the call still returns and the caller's wait ends.
	/// </summary>
	private void SetTablePlayState(int tableId, bool[] questionState, int appId)
	{
		try {
			GamepalyData.PlayState state = DataStore.GetTablePlayState(tableId);
			state.state = questionState;
			state.date = DateTime.Now;
			DataStore.SetTablePlayState(state, appId);
		}
		catch(Exception ex){
			UnityEngine.Debug.Log(ex.ToString());
		}
	}

	/// <summary>
	/// Gives each table a state: 0 if it has no save or no solved question, 1 if some questions are
	/// solved, and 2 if exactly 7 are solved. Example: a save with 3 true entries gives 1. It runs
	/// on the worker thread in ShowTableListProcess and on the main thread in EnableTableListMenu.
	/// </summary>
	private int[] LoadCategorySolveState(int[] tableId)
	{
		int tableCount = tableId.Length;
		int[] state = new int[tableCount];
		for (int i = 0; i < tableCount; i++)
		{
			GamepalyData.TableSaveData data = null;
			GameManager.saveData.tableSave.TryGetValue((short)tableId[i], out data);
			int solveState = 0;
			if (data != null)
			{

				int solvedQuestion = 0;
				for (int j = 0; j < data.questionState.Length; j++)
				{
					if (data.questionState[j])
						solvedQuestion++;
				}
				//if solvedquestion = 7 => completed table
				if (solvedQuestion == 7)
				{

					solveState = 2;
				}
				else if (solvedQuestion > 0)
				{
					solveState = 1;

				}

				// Tables without a save keep the array's default of 0.
				state[i] = solveState;
			}
		}

		return state;
	}

	/// <summary>
	/// Stops the gameplay reward if gameplay is the current menu, then refreshes the header counts.
	/// </summary>
	private void DisableAllPopup()
	{
		if (GameManager.currentMenu == Menus.Gamplay)
		{
			this._gamePlay.StopRewardProcess();
		}
		this.RefreshHUD();
	}
	/// <summary>
	/// Polls each fixed update until the ignore panel is off; ShowNewsPanel waits on it.
	/// </summary>
	private IEnumerator WaitForAnimationDone()
	{
		while (this.IgnorePanelState)
		{
			yield return new WaitForFixedUpdate();
		}
	}
	/// <summary>
	/// Waits the given delay (6 seconds from AfterCompeletTable), stops the reward, fades gameplay
	/// out and rebuilds the main menu.
	/// </summary>
	private IEnumerator BackToMainMenu(float interval)
	{
		yield return new WaitForSeconds(interval);
		this._gamePlay.reward.Stop();

		StartCoroutine(MainData.FadeOut(fadeSpeed, this._gamePlay.group));
		SoundManager.Ins.PlayMainMusic();
		LoadMainMenu();
	}
	/// <summary>
	/// Same delay as BackToMainMenu, but returns to the selected category's table list, and input
	/// is released when the gameplay fade ends.
	/// </summary>
	public IEnumerator BackToTableList(float interval)
	{
		yield return new WaitForSeconds(interval);
		this._gamePlay.reward.Stop();
		StartCoroutine(MainData.FadeOut(fadeSpeed, this._gamePlay.group, this.DisableIgonrePanel));
		RefreshHUD();
		EnableTableListMenu();
	}

	/// <summary>
	/// Marks the question solved and starts SetTablePlayState asynchronously. It then marks each
	/// checked button, queues a save and finally blocks until the asynchronous call has finished.
	/// </summary>
	public static void SaveSolvedQuestion(int tableId, int questionId, int[] checkedButton)
	{
		GamepalyData.TableSaveData data = GameManager.saveData.GetTableSave((short)tableId);
		data.questionState[questionId] = true;

		// The same questionState array object is passed on, so the asynchronous call sees the
		// question just marked solved.
		Action<int, bool[], int> temp = GameManager.Ins.SetTablePlayState;
		var result = temp.BeginInvoke(tableId, data.questionState, MainData.GetAppId(), null, null);

		for (int i = 0; i < checkedButton.Length; i++)
		{
			int index = checkedButton[i];
			data.buttonState[index] = true;
		}

		GameManager.Ins.WriteSaveToFile(0.7f);
		result.AsyncWaitHandle.WaitOne();
	}
	/// <summary>
	/// Stores the chosen hint id as a short in the question's slot and queues a save.
	/// </summary>
	public static void SaveChooseHint(int tableId, int questionId, int hintId)
	{
		GamepalyData.TableSaveData data = GameManager.saveData.GetTableSave((short)tableId);
		data.hintStatus[questionId] = (short)hintId;

		GameManager.Ins.WriteSaveToFile(0.7f);
	}
	public static GamepalyData.TableSaveData LoadTableSaveGame(int tableId)
	{
		return GameManager.saveData.GetTableSave((short)tableId);
	}
	/// <summary>
	/// categoryId indexes packData; a negative cost marks a pack that CheckToUnlockPack opens by
	/// stars.
	/// </summary>
	public static int GetPackCost(int categoryId)
	{
		GamepalyData.PackData[] check = GameManager.Ins.packData;
		return check[categoryId].CoinCost;
	}
	#endregion

	#region Purchase Menu
	/// <summary>
	/// Returns false and does nothing if the shop is already the current menu. Otherwise it stops
	/// the gameplay reward and switches music as needed, and records the menu it came from in
	/// lastMenu so OnBack can return there.
	/// </summary>
	public bool ShowPurchaseMenu()
	{
		bool stat = false;

		if (GameManager.currentMenu != Menus.Purchase)
		{
			SoundManager.Ins.PlayPurchaseMenu();

			if (GameManager.currentMenu == Menus.Gamplay)
			{
				this._gamePlay.StopRewardProcess();
				SoundManager.Ins.PlayMainMusic();
				SoundManager.Ins.StopCompeleteTable();
			}
			else if (GameManager.currentMenu == Menus.Hint)
			{
				SoundManager.Ins.PlayMainMusic();
			}
			GameManager.lastMenu = GameManager.currentMenu;
			stat = true;
			GameManager.currentMenu = Menus.Purchase;
			this.purchase.Enable(true);
		}

		return stat;
	}

	/// <summary>
	/// Records the given caller as lastMenu instead of the current menu and leaves the music
	/// unchanged.
	/// </summary>
	public void ShowPurchaseMenu(Menus caller)
	{
		if (GameManager.currentMenu != Menus.Purchase)
		{

			SoundManager.Ins.PlayClick();

			GameManager.lastMenu = caller;

			GameManager.currentMenu = Menus.Purchase;
			this.purchase.Enable(true);
		}
	}
	#endregion

	#region HeaderMenu
	public void SetCoinText(int count)
	{
		this.header.SetCoinText = Convert.ToString(count);
	}
	public void RefreshHUD()
	{
		this.header.SetCoinText = Convert.ToString(MainData.GetCoinCount);
		this.header.SetStarText = Convert.ToString(MainData.GetStarCount);
	}
	#endregion

	/// <summary>
	/// Adds one solved table to the selected pack and asks the main menu for a completion action. A
	/// non-null action marks the pack as state 20 and returns to the main menu after 6 seconds;
	/// otherwise play returns to the table list. It returns the pack's GiftCoin for the caller to
	/// award.
	/// </summary>
	public int AfterCompeletTable()
	{
		int currentCategory = selectedCat;

		int improveCount = saveData.IncreaseTableCount(packData[currentCategory].name);
		this.OnMainMenuLoad = this.mainMenu.RefreshButton(improveCount, this.GetTableCount(packData[currentCategory].name), currentCategory, this.DisableIgonrePanel);

		if (OnMainMenuLoad != null)
		{
			saveData.ChangeCategoryState(20, this.packData[currentCategory].name);
			// Started on the gameplay component, so the StopAllCoroutines call in OnBack's
			// gameplay case also cancels this pending return.
			_gamePlay.StartCoroutine(BackToMainMenu(6f));
		}
		else
		{
			_gamePlay.StartCoroutine(BackToTableList(6f));
		}

		WriteSaveToFile(0.7f);

		int coinAmount = this.packData[currentCategory].GiftCoin;

		SoundManager.Ins.PlayCompeleteTableMusic();

		// The star is added after this check, so with 3, 7, 11 stars the check passes and the rate
		// prompt shows as the 4th, 8th, 12th star is earned, while the gift is still unused.
		if (MainData.GetGiftState() && (MainData.GetStarCount + 1) % 4 == 0)
		{
			StartCoroutine(this.ShowRatePopup());
		}

		MainData.AddStar(1);
		return coinAmount;
	}

	/// <summary>
	/// Reloads solve states for the selected category on the main thread so the table list shows
	/// the table just finished.
	/// </summary>
	public void EnableTableListMenu()
	{
		SoundManager.Ins.PlayMainMusic();
		int currentCategory = GameManager.selectedCat;
		int[] tableId = this.LoadCategoryTableId(this.packData[currentCategory].name);
		int[] solveData = this.LoadCategorySolveState(tableId);
		this.chooseMenu.Activation = true;
		StartCoroutine(MainData.FadeIn(fadeSpeed, this.chooseMenu.group));

		GameManager.currentMenu = Menus.ChooseTable;
		chooseMenu.RefreshSolveState(solveData);
	}

	#region Back opration
	/// <summary>
	/// Does nothing while input is blocked or a tutorial slide is showing. Otherwise it blocks
	/// input and undoes the current menu. Each case either releases input in a fade callback or
	/// leaves the release to the menu it opens.
	/// </summary>
	public void OnBack()
	{
		if (!this.IgnorePanelState && !this.slideManager.Activation)
		{
			this.IgnorePanelState = true;
			SoundManager.Ins.PlayPopupClick();
			this.RefreshHUD();
			switch (GameManager.currentMenu)
			{
				case Menus.ChooseTable:
					StartCoroutine(MainData.FadeOut(fadeSpeed, chooseMenu.group));
					LoadMainMenu();
					break;
				case Menus.Gamplay:
					this._gamePlay.StopAllCoroutines();
					this._gamePlay.reward.Stop();
					StartCoroutine(MainData.FadeOut(fadeSpeed, this._gamePlay.group, this.DisableIgonrePanel));
					EnableTableListMenu();
					SoundManager.Ins.PlayMainMusic();
					SoundManager.Ins.StopCompeleteTable();
					break;
				case Menus.Main:
					ShowQuitPopup();
					break;
				case Menus.Hint:
					StartCoroutine(MainData.FadeOut(fadeSpeed, this._gamePlay.hintManager.Group, DisableIgonrePanel));
					this._gamePlay.group.gameObject.SetActive(true);
					StartCoroutine(MainData.FadeIn(fadeSpeed, this._gamePlay.group));
					GameManager.currentMenu = Menus.Gamplay;
					break;
				case Menus.Purchase:
					// Back from the shop to gameplay or a hint, gameplay music resumes unless the
					// table is already complete, in which case main music is stopped.
					if (GameManager.lastMenu == Menus.Gamplay || GameManager.lastMenu == Menus.Hint)
					{
						if (!this._gamePlay.IsComplete)
						{
							SoundManager.Ins.PlayGamePlayMusic();
						}
						else
						{
							SoundManager.Ins.StopMainMusic();
						}
					}
					GameManager.currentMenu = GameManager.lastMenu;
					// A shop opened from a popup kept the dark panel behind it; it goes with the shop.
					this.blackPanel.SetActive(false);
					StartCoroutine(this.purchase.FadeOff());
					this.RefreshHUD();

					break;
				case Menus.Leaderborad:
					StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, this.mainMenu.group));
					StartCoroutine(MainData.FadeOut(GameManager.fadeSpeed, this.leaderBorad.Group, this.DisableIgonrePanel));
					GameManager.currentMenu = Menus.Main;
					break;
			}
		}
	}
	#endregion

	#region Popup Function
	/// <summary>
	/// Opens a confirmation popup whose Yes button calls Application.Quit and whose No button
	/// closes it and lifts the blur.
	/// </summary>
	public void ShowQuitPopup()
	{

		SoundManager.Ins.PlayOpenPopUp();
		this.popupMenu.Show(GameManager.fadeSpeed);
		string message = "آیا می خواهید از بازی خارج شوید؟";
		message = Fa.faConvert(message);
		this.popupMenu.SetData(message, true, true);
		this.blurBackground = true;
		this.popupMenu.SetYesData(null, Application.Quit);
		this.popupMenu.SetNoData(null, () =>
		{
			this.popupMenu.Activation = false;
			this.blurBackground = false;
			SoundManager.Ins.PlayPopupClick();
		});
	}
	/// <summary>
	/// The Yes button opens the shop and turns off only the blur component, so the black panel and
	/// the ignore panel stay until OnBack closes the shop. The popup is returned so the caller can
	/// add to it.
	/// </summary>
	public PopUp ShowBuyPopup(string forDoing, CanvasGroup group)
	{
		this.IgnorePanelState = true;
		SoundManager.Ins.PlayOpenPopUp();
		this.popupMenu.Show(GameManager.fadeSpeed);
		this.popupMenu.SetData(forDoing, true, true);
		this.blurBackground = true;
		this.popupMenu.SetYesData(null, () =>
		{
			this.ShowPurchaseMenu();
			this.blur.enabled = false;
		});
		this.popupMenu.SetNoData(null, () =>
		{
			this.popupMenu.Hide(GameManager.fadeSpeed, () =>
				{
					this.blurBackground = false;
				}
			);
			SoundManager.Ins.PlayPopupClick();
		});

		return this.popupMenu;
	}
	/// <summary>
	/// blurBackground reads blur.enabled, so input stays blocked while a blurred popup is open; for
	/// example, a fade that ends under the quit popup does not unblock it.
	/// </summary>
	public void DisableIgonrePanel()
	{
		if (!this.blurBackground)
		{
			this.IgnorePanelState = false;
		}
	}
	public PopUp GetPopupMenu()
	{
		this.blurBackground = true;
		SoundManager.Ins.PlayOpenPopUp();

		this.popupMenu.Show(GameManager.fadeSpeed);
		return this.popupMenu;
	}
	#endregion
	#region User menu
	public UserManager GetUserConnectionMenu()
	{
		this.IgnorePanelState = true;
		SoundManager.Ins.PlayOpenPopUp();
		this.userManager.Activation = true;
		StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, this.userManager.Group));
		return this.userManager;
	}
	/// <summary>
	/// Escape is the Android back button in Unity; it is ignored while the ignore panel is active.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!ignorePanel.activeSelf)
				this.OnBack();
		}
	}
	#endregion


	public static string GetPlayerName()
	{
		return MainData.GetProfileName();
	}
	void CancleUserCreation()
	{
		this.blurBackground = false;
		this.userManager.Activation = false;
		SoundManager.Ins.PlayPopupClick();
	}
	/// <summary>
	/// A user id above -1 opens the leaderboard request; otherwise the account creation panel is
	/// shown.
	/// </summary>
	public void OpenUserPopup()
	{
		this.IgnorePanelState = true;
		SoundManager.Ins.PlayOpenPopUp();
		int id = MainData.GetUserId();
		if (id > -1)
			this.TryOpenLeaderborad();
		else
			this.userManager.ShowCreationPanel(serverDomain);
		this.blurBackground = true;
	}
	public static void AddCoin(int amount)
	{
		MainData.AddCoin(amount);
		GameManager.Ins.RefreshHUD();
	}
	public void UnlockAllCategoty()
	{
		// Coin packs below lastLockPack may still be locked, so every pack is looked at; opened and
		// completed packs keep their state.
		for (int i = 0; i < this.packData.Length; i++)
		{
			if (saveData.GetPackState(this.packData[i].name) == 0)
				saveData.ChangeCategoryState(10, this.packData[i].name);
		}

		WriteSaveToFile(0.1f);
		MainData.PremiumState = true;
	}
	#region LeaderBorad Part
	/// <summary>
	/// Fills the total, monthly and weekly tabs. Blur and black panel are turned off directly
	/// rather than through blurBackground, so input stays blocked until the main menu fade ends.
	/// </summary>
	public void SetLeaderborad(LeaderboardPack pack)
	{
		this.leaderBorad.Activation = true;
		GameManager.currentMenu = Menus.Leaderborad;
		this.leaderBorad.SetBoardData(pack.leaderboard.topusers, pack.leaderboard.userposition, BoardType.Main);
		this.leaderBorad.SetBoardData(pack.mleaderboard.topusers, pack.mleaderboard.userposition, BoardType.Month);
		this.leaderBorad.SetBoardData(pack.wleaderboard.topusers, pack.wleaderboard.userposition, BoardType.Weakly);
		this.leaderBorad.ResetTabs();
		blur.enabled = false;
		blackPanel.gameObject.SetActive(false);
		StartCoroutine(MainData.FadeIn(GameManager.fadeSpeed, this.leaderBorad.Group));
		StartCoroutine(MainData.FadeOut(GameManager.fadeSpeed, this.mainMenu.group, this.DisableIgonrePanel));
	}
	public void TryOpenLeaderborad()
	{

		this.userManager.ShowWaitForLeaderboard(serverDomain, serverDomain, leaderBorad.topBoardCount, MainData.GetUserId());
	}
	#endregion

	public void RefreshStar()
	{
		this.header.SetStarText = Convert.ToString(MainData.GetStarCount);
	}
	public void CoinReciveEffect()
	{
		this.RefreshHUD();
		SoundManager.Ins.PlayCoinRewardDone();
		this.header.BoldCoinRecived();

	}

	#region Async Processing
	/// <summary>
	/// Uses the same handle pattern as Start. The worker loads ids and solve states, and after 0.1
	/// seconds the coroutine blocks the main thread on the handle if the worker is not yet done,
	/// then puts the signal back before filling the table list.
	/// </summary>
	private IEnumerator ShowTableListProcess(string categoryName, int categoryIndex)
	{
		int[] tableId = null;
		int[] solveData = null;
		this.waitHandle.WaitOne();
		WaitCallback retriveSave = (obj =>
		{
			tableId = LoadCategoryTableId(categoryName);
			solveData = LoadCategorySolveState(tableId);
			this.waitHandle.Set();
		});
		ThreadPool.QueueUserWorkItem(retriveSave);

		yield return new WaitForSeconds(0.1f);

		this.waitHandle.WaitOne();
		this.waitHandle.Set();

		this.chooseMenu.SetData(categoryName, categoryIndex, tableId, solveData, LoadGamepaly);
	}

	/// <summary>
	/// Waits 2 seconds so the gift check runs after the table-complete effects have started.
	/// </summary>
	private IEnumerator ShowRatePopup()
	{
		yield return new WaitForSeconds(2f);
		this.mainMenu.BackgroundGiftCheck();
	}
	#endregion
	#region NewsBoard
	public void ProprationShowNewsPanel()
	{
		StartCoroutine(ShowNewsPanel());
	}
	/// <summary>
	/// Waits one frame and then until input is released, so the news panel never opens during a
	/// fade or popup.
	/// </summary>
	private IEnumerator ShowNewsPanel()
	{
		yield return null;
		yield return StartCoroutine(this.WaitForAnimationDone());
		SoundManager.Ins.PlayOpenPopUp();
		this.IgnorePanelState = true;
		this.boardManager.Show(GameManager.fadeSpeed);
	}
	#endregion
	#region WriteToFile
	/// <summary>
	/// The worker takes the handle before writing, so a save waits for any loading worker or
	/// earlier save to finish. The worker is handed to MainData.AsyncAction along with joinTime and
	/// the handle.
	/// </summary>
	void WriteSaveToFile(float joinTime)
	{
		WaitCallback thread = (obj =>
			{
				this.waitHandle.WaitOne();
				DataStore.SaveData<GamepalyData.SaveGame>(GameManager.saveData, "GameData");
				this.waitHandle.Set();
			});
		StartCoroutine(MainData.AsyncAction(joinTime, this.waitHandle, thread));
	}

	#endregion
}
