/*
 * Builds the main scene in code and returns its GameManager. Template objects go under an inactive
 * "Prefabs" holder and are stored in MainData's Prefabs. MainData and the SoundManager are root
 * objects, and the Canvas carries GameManager with every menu built as its child. Public fields
 * are assigned directly, and non-public serialized fields are filled through Set by reflection, so
 * each field name string must match the class exactly. Menus are added to the canvas in build
 * order, so in Unity's UI later ones draw over earlier ones.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stand-in for the blur image effect on the main canvas: GameManager only switches it on and off.
/// </summary>
public class BlurEffect : MonoBehaviour
{
}

/// <summary>
/// The main scene, built in code as Unity's player would load it from the scene file: the objects,
/// their components and the references the game's serialized fields hold.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Rebuilt on every Build call. It is the parent of all templates.
    /// </summary>
    static Transform prefabHolder;

    public static GameManager Build()
    {
        prefabHolder = new GameObject("Prefabs").transform;
        // Because the holder is inactive, the templates under it stay inactive in the hierarchy.
        prefabHolder.gameObject.SetActive(false);

        MainData mainData = Make("MainData", null).AddComponent<MainData>();
        // Templates are built before any menu, so they exist before the menus that use them.
        mainData.prefabs = BuildPrefabs();
        SoundManager sound = BuildSound();

        GameObject canvas = Make("Canvas", null);
        canvas.AddComponent<GraphicRaycaster>().enabled = false;
        GameManager game = canvas.AddComponent<GameManager>();
        game.blur = canvas.AddComponent<BlurEffect>();
        game.blur.enabled = false;
        Transform root = canvas.transform;

        // Sibling order follows this sequence. The black panel, shop, header, ignore panel, popup,
        // user panel, news board and tutorial are each added later than the panels above them, so
        // they draw over them.
        game.mainMenu = BuildMainMenu(root);
        game.chooseMenu = BuildChooseTable(root);
        game._gamePlay = BuildGameplay(root);
        Set(game, "leaderBorad", BuildLeaderBoard(root));
        game.blackPanel = FullScreen(root, "Black Panel").gameObject;
        // The black panel is hidden at start; the ignore panel below stays active.
        game.blackPanel.SetActive(false);
        game.purchase = BuildPurchase(root);
        Set(game, "header", BuildHeader(root, game, sound));
        Set(game, "ignorePanel", FullScreen(root, "Ignore Panel").gameObject);
        game.popupMenu = BuildPopUp(root);
        Set(game, "userManager", BuildUserPanel(root));
        Set(game, "boardManager", BuildNewsBoard(root));
        Set(game, "slideManager", BuildSlides(root));
        return game;
    }

    #region Prefabs
    static Prefabs BuildPrefabs()
    {
        Prefabs prefabs = new Prefabs();

        GameObject category = Make("Category Button", prefabHolder);
        CategoryButton categoryButton = category.AddComponent<CategoryButton>();
        category.AddComponent<Image>();
        categoryButton.button = category.AddComponent<Button>();
        // Texts start empty and are filled by the component at run time; only icons get named
        // sprites here.
        categoryButton.context = Label(category.transform, "Name", "");
        categoryButton.description = Label(category.transform, "Description", "");
        categoryButton.coinImage = Picture(category.transform, "Coin Icon", "coin");
        categoryButton.coinText = Label(category.transform, "Coin Cost", "");
        categoryButton.starImage = Picture(category.transform, "Star Icon", "star");
        categoryButton.starText = Label(category.transform, "Star Cost", "");
        // A null sprite name gives an image with no sprite.
        categoryButton.stateImage = Picture(category.transform, "State", null);
        prefabs.categoryButtonPrefab = category;

        // The same builder makes the 25 grid buttons of the table list.
        prefabs.tableButtonPrefab = TableButton(prefabHolder);

        GameObject key = Make("Game Button", prefabHolder);
        key.AddComponent<Image>();
        key.AddComponent<Button>();
        // The key template has no script; its letter sits in the child label "Piece".
        Label(key.transform, "Piece", "");
        prefabs.gameButtonPrefab = key;

        prefabs.QuestionPrefab = QuestionRow(prefabHolder);
        // The two leaderboard row templates differ only in name and font size, 40 for the top row
        // and 30 for the others.
        prefabs.topBoardPrefab = BoardRow(prefabHolder, "Top Row", 40);
        prefabs.defualtBoardPrefab = BoardRow(prefabHolder, "Row", 30);

        GameObject panel = Panel("News Panel", prefabHolder);
        NotificationPanel notification = panel.AddComponent<NotificationPanel>();
        Set(notification, "message", Label(panel.transform, "Message", ""));
        Set(notification, "loadImage", Picture(panel.transform, "Loading", "loading").transform);
        Image billboard = Picture(panel.transform, "Billboard", null);
        billboard.gameObject.AddComponent<Button>();
        Set(notification, "billboard", billboard);
        Set(notification, "close", MakeButton(panel.transform, "Close", "×"));
        Set(notification, "offSellSprite", new[] { Blank("off-coin4"), Blank("off-coin5"), Blank("off-coin6") });
        prefabs.newPanelPrefab = panel;

        prefabs.badgeObj = Picture(prefabHolder, "New Badge", "new").gameObject;
        return prefabs;
    }

    static GameObject TableButton(Transform parent)
    {
        GameObject table = Make("Table Button", parent);
        table.AddComponent<Image>();
        table.AddComponent<Button>();
        TableButton tableButton = table.AddComponent<TableButton>();
        tableButton.context = Label(table.transform, "Number", "");
        tableButton.editState = Picture(table.transform, "Started", "edit").gameObject;
        tableButton.compeleteState = Picture(table.transform, "Complete", "complete").gameObject;
        return table;
    }

    /// <summary>
    /// QuestionUI's private fields are filled by reflection. normalColor is not set, so its field
    /// default, black, is the colour ResetQuestion restores.
    /// </summary>
    static GameObject QuestionRow(Transform parent)
    {
        GameObject row = Make("Question", parent);
        QuestionUI question = row.AddComponent<QuestionUI>();
        Set(question, "numberText", Label(row.transform, "Number", ""));
        Set(question, "clueText", Label(row.transform, "Clue", ""));
        Set(question, "answerText", Label(row.transform, "Answer", ""));
        return row;
    }

    static GameObject BoardRow(Transform parent, string name, int fontSize)
    {
        GameObject row = Make(name, parent);
        PlayerBoard board = row.AddComponent<PlayerBoard>();
        Set(board, "avatar", Picture(row.transform, "Avatar", null));
        Text playerName = Label(row.transform, "Name", "");
        playerName.fontSize = fontSize;
        Set(board, "playerName", playerName);
        Set(board, "starText", Label(row.transform, "Stars", ""));
        return row;
    }
    #endregion

    static SoundManager BuildSound()
    {
        GameObject obj = Make("SoundManager", null);
        SoundManager sound = obj.AddComponent<SoundManager>();
        Set(sound, "mainMusicSource", Source(obj.transform, "Main Music", "main-music"));
        // The gameplay source gets no clip.
        Set(sound, "gamePlaySource", Source(obj.transform, "Gameplay Music", null));
        Set(sound, "rewardBackgroundSource", Source(obj.transform, "Reward", "reward"));
        Set(sound, "rewardBackgroundSource2", Source(obj.transform, "Star Gift", "star-gift"));
        Set(sound, "rewardBackgroundSource3", Source(obj.transform, "Table Complete", "table-complete"));
        Set(sound, "gameMusic", new[] { Clip("game-music-1"), Clip("game-music-2") });
        // Each clip name is the field name with "Clip" removed: "clickClip" gives "click" and
        // "sendCoinClip" gives "sendCoin". Replace is case-sensitive, so "popupClick" keeps its
        // full name.
        foreach (string clip in new[] { "clickClip", "openHintClip", "openPopupClip", "openRecieveHintClip", "compeletWordClip",
            "compeletePackClip", "openPurchaseMenuClip", "sendCoinClip", "coinRewardDoneClip", "unlockPackClip", "popupClick" })
        {
            Set(sound, clip, Clip(clip.Replace("Clip", "")));
        }
        Set(sound, "removeClip", new[] { Clip("remove-1"), Clip("remove-2") });
        Set(sound, "keyboardSound", new[] { Clip("key-1"), Clip("key-2"), Clip("key-3") });
        return sound;
    }

    static MainMenu BuildMainMenu(Transform root)
    {
        GameObject obj = Panel("Main Menu", root);
        MainMenu menu = obj.AddComponent<MainMenu>();
        GameObject list = Make("Pack List", obj.transform);
        Set(menu, "packScroll", list.AddComponent<ScrollRect>());
        // The list content is a child of the scroll object.
        Set(menu, "listContent", Make("Content", list.transform).transform);
        Set(menu, "lockedSprite", Blank("locked"));
        Set(menu, "openSprite", Blank("open"));
        Set(menu, "completeSprite", Blank("complete"));
        obj.SetActive(false);
        return menu;
    }

    static ChooseTable BuildChooseTable(Transform root)
    {
        GameObject obj = Panel("Table List", root);
        ChooseTable choose = obj.AddComponent<ChooseTable>();
        choose.billboardName = Label(obj.transform, "Title", "");
        choose.grid = Make("Grid", obj.transform).transform;
        // Exactly 25 table buttons are made under the grid, named "Table 1" to "Table 25" from i +
        // 1.
        for (int i = 0; i < 25; i++)
        {
            TableButton(choose.grid).name = "Table " + (i + 1);
        }
        Set(choose, "AdButton", MakeButton(obj.transform, "Ad", ""));
        Set(choose, "compeleteSprite", Blank("complete"));
        Set(choose, "EditSprite", Blank("edit"));
        obj.SetActive(false);
        return choose;
    }

    static Gameplay BuildGameplay(Transform root)
    {
        GameObject obj = Make("Gameplay", root);
        Gameplay gameplay = obj.AddComponent<Gameplay>();
        // Dark green, with red 0, green 0.5 and blue 0.
        gameplay.answerColor = new Color(0f, 0.5f, 0f);

        GameObject game = Panel("Game", obj.transform);
        gameplay.mainGameMenu = game;
        Set(gameplay, "tableNumberText", Label(game.transform, "Table Number", ""));
        GameObject questions = Make("Questions", game.transform);
        // The question block sits 2 units above the panel's centre and the input bar 2 below.
        questions.transform.localPosition = new Vector3(0, 2, 0);
        Set(gameplay, "questionSection", questions.AddComponent<QuestionSection>());
        // Seven question rows are built, matching the seven clue buttons in BuildHint.
        for (int i = 0; i < 7; i++)
        {
            QuestionRow(questions.transform);
        }
        GameObject bar = Make("Input Bar", game.transform);
        bar.transform.localPosition = new Vector3(0, -2, 0);
        InputAnswer input = bar.AddComponent<InputAnswer>();
        Set(input, "background", bar.AddComponent<Image>());
        Set(input, "warningColor", Color.red);
        Text inputText = Label(bar.transform, "Guess", "");
        // The guess text is 600 by 60. The flying answer label copies this size further down, so
        // both have the same rectangle.
        inputText.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 60);
        Set(input, "inputText", inputText);
        Set(input, "placeHolder", Label(bar.transform, "Hint Text", ""));
        Set(gameplay, "inputAnswer", input);
        Set(gameplay, "keyboard", Make("Keyboard", game.transform).AddComponent<Keyboard>());
        Button hint = MakeButton(game.transform, "Hint", "راهنما".faConvert());
        // The hint, reset and clear buttons call Gameplay methods directly.
        hint.onClick.AddListener(gameplay.OnHint);
        gameplay.hintButton = hint.gameObject;
        MakeButton(game.transform, "Reset", "از نو".faConvert()).onClick.AddListener(gameplay.OnGameReset);
        MakeButton(game.transform, "Clear", "پاک کردن".faConvert()).onClick.AddListener(gameplay.ResetAnswer);
        gameplay.textCarrier = Label(game.transform, "Flying Answer", "");
        gameplay.textCarrier.GetComponent<RectTransform>().sizeDelta = inputText.GetComponent<RectTransform>().sizeDelta;

        // The hint panel is a child of the Gameplay object, beside the game panel rather than
        // inside it.
        gameplay.hintManager = BuildHint(obj.transform);

        GameObject rewardObj = Make("Reward", game.transform);
        RewardSection reward = rewardObj.AddComponent<RewardSection>();
        GameObject smile = Picture(rewardObj.transform, "Smile", "smile").gameObject;
        // The smile gets a CanvasGroup because RewardSection sets its alpha through one.
        Set(reward, "smile", smile.AddComponent<CanvasGroup>());
        GameObject coins = Picture(rewardObj.transform, "Coins", "coins").gameObject;
        Set(reward, "coinPart", coins);
        // The coin count is a child of the coins image, so RewardSection hiding coinPart hides the
        // count too.
        Set(reward, "coinText", Label(coins.transform, "Coin Count", ""));
        gameplay.reward = reward;
        obj.SetActive(false);
        return gameplay;
    }

    static HintManager BuildHint(Transform parent)
    {
        GameObject obj = Panel("Hint Panel", parent);
        HintManager hint = obj.AddComponent<HintManager>();
        // Three hint costs, matching the three option buttons made below.
        hint.hintCost = new[] { 20, 40, 80 };
        GameObject list = Make("Clue List", obj.transform);
        list.AddComponent<ScrollRect>();
        DropControl drop = list.AddComponent<DropControl>();
        Button[] clues = new Button[7];
        for (int i = 0; i < clues.Length; i++)
        {
            // Each clue button sits inside its own "Slot n" object, and the seven buttons go to
            // DropControl as one array.
            clues[i] = MakeButton(Make("Slot " + (i + 1), list.transform).transform, "Clue " + (i + 1), "");
        }
        Set(drop, "dropButton", clues);
        GameObject options = Make("Hint Options", obj.transform);
        hint.hintOptionMenu = options.AddComponent<VerticalLayoutGroup>();
        string[] names = { "First Letter", "Two Letters", "Whole Word" };
        string[] labels = { "حرف اول", "دو حرف اول", "کل کلمه" };
        for (int i = 0; i < 3; i++)
        {
            Button button = MakeButton(options.transform, names[i], labels[i]);
            HintOptionButton option = button.gameObject.AddComponent<HintOptionButton>();
            Set(option, "moneyText", Label(button.transform, "Price", ""));
            GameObject mark = Picture(button.transform, "Bought", "bought").gameObject;
            // The bought mark starts hidden.
            mark.SetActive(false);
            Set(option, "openMark", mark);
        }
        return hint;
    }

    static LeaderBoard BuildLeaderBoard(Transform root)
    {
        GameObject obj = Panel("Leaderboard", root);
        LeaderBoard leaderBoard = obj.AddComponent<LeaderBoard>();
        string[] titles = { "همه", "ماه", "هفته" };
        Board[] boards = new Board[3];
        for (int i = 0; i < boards.Length; i++)
        {
            Board board = new Board();
            // Board i gets enum value i for i = 0, 1, 2. The tab and content names use the enum's
            // name through string concatenation.
            board.type = (BoardType)i;
            board.tabButton = MakeButton(obj.transform, "Tab " + (BoardType)i, titles[i].faConvert());
            board.tabContent = Make("Board " + (BoardType)i, obj.transform);
            board.tabContent.AddComponent<ScrollRect>();
            // Each tab content gets a "Player List" child that no field refers to.
            Make("Player List", board.tabContent.transform);
            boards[i] = board;
        }
        Set(leaderBoard, "board", boards);
        Set(leaderBoard, "tabOnSprit", Blank("tab-on"));
        Set(leaderBoard, "tabOffSprit", Blank("tab-off"));
        Set(leaderBoard, "textOnColor", Color.white);
        Set(leaderBoard, "textOffColor", Color.black);
        Set(leaderBoard, "playerAvatar", Blank("you"));
        Set(leaderBoard, "playerTextColor", Color.red);
        Set(leaderBoard, "defualtAvatar", Blank("player"));
        Set(leaderBoard, "defualtTextColor", Color.black);
        obj.SetActive(false);
        return leaderBoard;
    }

    static HeaderManager BuildHeader(Transform root, GameManager game, SoundManager sound)
    {
        GameObject obj = Make("Header", root);
        HeaderManager header = obj.AddComponent<HeaderManager>();
        Picture(obj.transform, "Coin Icon", "coin");
        Set(header, "coinText", Label(obj.transform, "Coins", ""));
        Picture(obj.transform, "Star Icon", "star");
        Set(header, "starText", Label(obj.transform, "Stars", ""));
        Set(header, "soundManager", sound);
        Set(header, "soundButton", MakeButton(obj.transform, "Sound", ""));
        Set(header, "soundOnSprite", Blank("sound-on"));
        Set(header, "soundOffSprite", Blank("sound-off"));
        // The header is built after the shop, so its buttons draw above it.
        MakeButton(obj.transform, "Shop", "فروشگاه".faConvert()).onClick.AddListener(() => game.ShowPurchaseMenu());
        MakeButton(obj.transform, "Leaderboard", "رتبه ها".faConvert()).onClick.AddListener(game.OpenUserPopup);
        MakeButton(obj.transform, "Back", "بازگشت".faConvert()).onClick.AddListener(game.OnBack);
        return header;
    }

    static PurchaseManager BuildPurchase(Transform root)
    {
        GameObject obj = Panel("Shop", root);
        PurchaseManager purchase = obj.AddComponent<PurchaseManager>();
        FullScreen(obj.transform, "Background");
        purchase.log = Label(obj.transform, "Log", "");
        purchase.log.gameObject.SetActive(false);
        // PurchaseData comes from Resources. Each coin pack gets an item, with a buy label of
        // amount and price joined by " - ".
        PurchaseData data = Resources.Load<PurchaseData>("PurchaseData");
        OffSalePanel[] badges = new OffSalePanel[data.coinPack.Length];
        for (int i = 0; i < data.coinPack.Length; i++)
        {
            string amount = data.GetPackAmount(i) + " سکه";
            string price = data.GetPackCost(i) + " تومان";
            GameObject item = Make("Pack " + (i + 1), obj.transform);
            PurchaseItem purchaseItem = item.AddComponent<PurchaseItem>();
            Set(purchaseItem, "commit", MakeButton(item.transform, "Buy " + data.coinPack[i].itemId, (amount + " - " + price).faConvert()));
            Set(purchaseItem, "offPivot", Make("Discount Pivot", item.transform).transform);
        }
        // The discount badges are separate children of the shop, one per pack, in the same order
        // as the packs.
        for (int i = 0; i < badges.Length; i++)
        {
            string itemId = data.coinPack[i].itemId;
            Button badge = MakeButton(obj.transform, "Discount " + itemId, "");
            badges[i] = badge.gameObject.AddComponent<OffSalePanel>();
            Set(badges[i], "precentText", Label(badge.transform, "Percent", ""));
            Set(badges[i], "priceText", Label(badge.transform, "Price", ""));
            // itemId is declared inside the loop body, so each lambda captures its own pack's id.
            badge.onClick.AddListener(() => purchase.OffSellPackClick(itemId));
        }
        Set(purchase, "offSaleEffect", badges);
        return purchase;
    }

    static PopUp BuildPopUp(Transform root)
    {
        GameObject obj = Panel("PopUp", root);
        PopUp popUp = obj.AddComponent<PopUp>();
        Set(popUp, "context", Label(obj.transform, "Message", ""));
        Set(popUp, "yes", MakeButton(obj.transform, "Yes", ""));
        Set(popUp, "no", MakeButton(obj.transform, "No", ""));
        obj.SetActive(false);
        return popUp;
    }

    /// <summary>
    /// UserManager's Group is not set here. Its Initilize fetches the CanvasGroup that Panel adds
    /// to this object.
    /// </summary>
    static UserManager BuildUserPanel(Transform root)
    {
        GameObject obj = Panel("User Panel", root);
        UserManager user = obj.AddComponent<UserManager>();
        GameObject creation = Make("Sign Up", obj.transform);
        Set(user, "creationPart", creation);
        Label(creation.transform, "Title", "نام خود را وارد کنید".faConvert());
        Set(user, "nameField", Make("Name", creation.transform).AddComponent<InputField>());
        Set(user, "okButton", MakeButton(creation.transform, "OK", "تایید".faConvert()));
        Set(user, "creationMessage", Label(creation.transform, "Message", ""));
        GameObject wait = Make("Wait", obj.transform);
        Set(user, "waitPart", wait);
        Set(user, "waitMessage", Label(wait.transform, "Message", ""));
        // Cancel sits outside both parts, so it shows during sign-up and while waiting.
        Set(user, "cancelButton", MakeButton(obj.transform, "Cancel", "انصراف".faConvert()));
        obj.SetActive(false);
        return user;
    }

    static NewsBoardManager BuildNewsBoard(Transform root)
    {
        GameObject obj = Panel("News Board", root);
        NewsBoardManager board = obj.AddComponent<NewsBoardManager>();
        Set(board, "content", Make("Panels", obj.transform).transform);
        obj.SetActive(false);
        return board;
    }

    static SlideManager BuildSlides(Transform root)
    {
        // Unlike the other menus, the tutorial object is not a Panel and stays active;
        // SlideManager.Initialize hides only its slide menu.
        GameObject obj = Make("Tutorial", root);
        SlideManager slides = obj.AddComponent<SlideManager>();
        GameObject menuObj = Make("Slides", obj.transform);
        SlideMenu menu = menuObj.AddComponent<SlideMenu>();
        FullScreen(menuObj.transform, "Background");
        Set(menu, "background", Picture(menuObj.transform, "Slide", null));
        Set(menu, "nextButton", MakeButton(menuObj.transform, "Next", "بعدی".faConvert()));
        Set(menu, "nextAssistor", MakeButton(menuObj.transform, "Next Assistor", ""));
        Set(slides, "slideMenu", menu);
        return slides;
    }

    #region Helpers
    static GameObject Make(string name, Transform parent)
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
        {
            // With false as the second argument the child keeps its local position, rotation and
            // scale instead of its world ones.
            obj.transform.SetParent(parent, false);
        }
        return obj;
    }

    static GameObject Panel(string name, Transform parent)
    {
        GameObject obj = Make(name, parent);
        // Panels get a CanvasGroup so the whole subtree can be faded as one.
        obj.AddComponent<CanvasGroup>();
        return obj;
    }

    static Text Label(Transform parent, string name, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Picture(Transform parent, string name, string sprite)
    {
        Image image = Make(name, parent).AddComponent<Image>();
        image.sprite = sprite == null ? null : Blank(sprite);
        // Turning off raycastTarget keeps pictures from taking clicks meant for the buttons under
        // them.
        image.raycastTarget = false;
        return image;
    }

    static Button MakeButton(Transform parent, string name, string label)
    {
        GameObject obj = Make(name, parent);
        obj.AddComponent<Image>();
        Button button = obj.AddComponent<Button>();
        // Every button carries a child text named "Label".
        Label(obj.transform, "Label", label);
        return button;
    }

    static Image FullScreen(Transform parent, string name)
    {
        Image image = Make(name, parent).AddComponent<Image>();
        RectTransform rect = image.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        // Anchors from (0,0) to (1,1) stretch the image with its parent.
        rect.anchorMax = Vector2.one;
        return image;
    }

    static AudioSource Source(Transform parent, string name, string clip)
    {
        AudioSource source = Make(name, parent).AddComponent<AudioSource>();
        source.clip = clip == null ? null : Clip(clip);
        return source;
    }

    static Sprite Blank(string name)
    {
        // A Sprite carrying only the name.
        return new Sprite { name = name };
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    static void Set(object target, string field, object value)
    {
        // GetField returns null for a name it does not find, which makes this line throw
        // NullReferenceException. A value of the wrong type makes SetValue throw
        // ArgumentException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
    #endregion
}
