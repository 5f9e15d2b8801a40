/*
 * Keeps one GameManager that owns the saved player record, the score of the run in progress, the
 * game and menu state and a few settings, and answers Messenger events about them. Creating it,
 * directly or through the lazy Instance getter, loads saved data from PlayerPrefs (moving older
 * loose keys into the record), resets the run record and registers its listeners. During a run,
 * score, distance, close call and health messages update the run record and are echoed back as
 * broadcasts; health falling below zero ends the run in GameOver, which folds the run into the
 * player record, levels the player up, saves, changes state and sends score uploads. The player
 * record persists as a BinaryFormatter payload in Base64 under one PlayerPrefs key, read back
 * through a binder that admits only the saved record types. Static methods let other code start,
 * pause and leave runs and change menus, each followed by a GameStateChange broadcast.
 */
using UnityEngine;

public class GameManager
{

    //----------------------------------------------------------------
    //
    //  Handles all game state, event management and stats - ok fine, does everything it damn well pleases
    //
    //----------------------------------------------------------------

    //----------------------------------------------------------------
    /// 
    /// BEGIN SETUP METHODS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ SETUP METHODS -----------------------------------

    // Constructor...

    public GameManager()
    {
        // A second construction while an instance exists logs an error and returns before Init, so
        // the new object loads nothing and registers no listeners; Instance keeps returning the
        // first one.
        if (instance != null)
        {
            Debug.LogError("Cannot have two instances of singleton. Self destruction in 3...");
            return;
        }

        // The static field must be set before Init runs: LoadStats can reach
        // GenerateDefaultPlayerRecord, which reads GameManager.Instance, and with the field still
        // null that getter would construct and register a second GameManager.
        instance = this;  // We are the singleton

        Init();  // Load call backs and such
    }
    #endregion

    //----------------------------------------------------------------
    /// 
    /// BEGIN SERIALIZATION METHODS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ SERIALIZATION METHODS --------------------------


    /// <summary>
    /// Only lets the saved record types through when reading saved data, here and from the score
    /// service.
    /// </summary>

    internal sealed class SavedRecordBinder : System.Runtime.Serialization.SerializationBinder
    {
        /// <summary>
        /// Matches only on the full type name and ignores assemblyName; the names allowed are the
        /// two record structs and the PlayerRatedGame enum that PlayerRecord contains.
        /// </summary>
        public override System.Type BindToType (string assemblyName, string typeName)
        {
            if (typeName == typeof(PlayerRecord).FullName)
                return typeof(PlayerRecord);
            if (typeName == typeof(PlayerStatsRecord).FullName)
                return typeof(PlayerStatsRecord);
            if (typeName == typeof(PlayerRatedGame).FullName)
                return typeof(PlayerRatedGame);

            // Any other type name in the stream ends deserialization with this exception, which
            // LoadSerializedPlayerRecord and PrintSerializedData do not catch.
            throw new System.Runtime.Serialization.SerializationException ("Unexpected type in saved data: " + typeName);
        }
    }

    /// <summary>
    /// Serializes the data.
    /// </summary>
    /// <returns>The data.</returns>
    /// <param name="argPlayerStats">Argument player stats.</param>

    string SerializePlayerRecord (PlayerRecord argPlayerStats)
    {
        // Inverse of LoadSerializedPlayerRecord: BinaryFormatter writes the struct into memory and
        // the bytes are Base64-encoded so SaveStats can store them as a PlayerPrefs string.
        System.Runtime.Serialization.IFormatter s = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
        System.IO.MemoryStream stream = new System.IO.MemoryStream ();

        s.Serialize (stream, argPlayerStats);
        stream.Close ();

        return System.Convert.ToBase64String (stream.GetBuffer ());
    }

    public static PlayerRecord GenerateDefaultPlayerRecord()
    {
        // A struct local declared without new must have every field assigned before it is
        // returned, so a field added to PlayerRecord needs a line here or the method will not
        // compile.
        PlayerRecord tempPlayerRecord;

        tempPlayerRecord.currentCoins = 0;
        tempPlayerRecord.deviceModel = SystemInfo.deviceModel;
        tempPlayerRecord.deviceOS = SystemInfo.operatingSystem;
        // Needs the singleton to exist; with the table in RequiredDistForPlayerLevel this is
        // 10000, the total distance needed to reach level 2 from level 1 with no distance yet.
        tempPlayerRecord.distForNextLevel = GameManager.Instance.RequiredDistForPlayerLevel(2);
        tempPlayerRecord.donationPurchased = GameManager.Instance.DonationPurchased();
        tempPlayerRecord.gamesPlayedHard = 0;
        tempPlayerRecord.gamesPlayedNormal = 0;
        tempPlayerRecord.health = GameManager.Instance.maxHealth;
        tempPlayerRecord.highScoreHard = 0.0f;
        tempPlayerRecord.highScoreNormal = 0.0f;
        tempPlayerRecord.playerDistMult = 1;
        tempPlayerRecord.playerLevel = 1;
        tempPlayerRecord.recordCreationDate = System.DateTime.UtcNow;
        tempPlayerRecord.totalCloseCalls = 0;
        tempPlayerRecord.totalCoins = 0;
        tempPlayerRecord.totalDistance = 0.0f;
        // A fresh GUID string identifies the player; ResetStats copies the old ID back after
        // reloading, and LoadStats may replace it with a migrated UniqueID key.
        tempPlayerRecord.uniqueID = System.Guid.NewGuid().ToString();
        // ReturnToMainMenu compares the user name against this same placeholder to send a player
        // who never set a name to the FirstTime menu, so the two strings must stay equal.
        tempPlayerRecord.userName = "??????";
        tempPlayerRecord.versionInfo = GameManager.Instance.versionInfo;
        // New players start at No, the only value for which GameOver counts rate-game reminders.
        tempPlayerRecord.playerRatedGame = GameManager.PlayerRatedGame.No;
        tempPlayerRecord.rateGameReminderCount = 0;

        return tempPlayerRecord;
    }

    /// <summary>
    /// Loads the serialized data.
    /// </summary>
    /// <returns>The loaded player record, or a default one if there is no data.</returns>
    /// <param name="argData">Argument data.</param>

    PlayerRecord LoadSerializedPlayerRecord (string argData)
    {
        PlayerRecord returnValue;

        // A null or empty argument means no saved record and yields a default one; LoadStats
        // passes null when the PlayerRecord key is missing.
        if (!string.IsNullOrEmpty (argData)) {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
            bf.Binder = new SavedRecordBinder ();
            // Invalid Base64 throws a FormatException here, before the formatter runs.
            System.IO.MemoryStream ms = new System.IO.MemoryStream (System.Convert.FromBase64String (argData));
                
            // The cast expects the payload's root to be a PlayerRecord; a PlayerStatsRecord
            // payload passes the binder but fails this cast.
            returnValue = (PlayerRecord)bf.Deserialize (ms);

        } else {
            returnValue = GenerateDefaultPlayerRecord ();
        }

        return returnValue;
    }
    #endregion




    //----------------------------------------------------------------
    /// 
    /// BEGIN OLD TEST METHODS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ TEST METHODS -----------------------------------


    /// <summary>
    /// Tests the serialize.
    /// </summary>
    /// <returns>The serialize.</returns>
    /// <param name="argPlayerStats">Argument player stats.</param>

    string TestSerialize (GameManager.PlayerStatsRecord argPlayerStats)
    {
        // Same encoding as SerializePlayerRecord but for the PlayerStatsRecord snapshot, giving
        // Base64 that PrintSerializedData can read back.
        System.Runtime.Serialization.IFormatter s = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
        System.IO.MemoryStream stream = new System.IO.MemoryStream ();

        s.Serialize (stream, argPlayerStats);
        stream.Close ();

        return System.Convert.ToBase64String (stream.GetBuffer ());
    }


    /// <summary>
    /// Prints the serialized data.
    /// </summary>
    /// <param name="argData">Argument data.</param>

    void PrintSerializedData (string argData)
    {
        // Null or empty input logs nothing.
        if (!string.IsNullOrEmpty (argData)) {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
            bf.Binder = new SavedRecordBinder ();
            System.IO.MemoryStream ms = new System.IO.MemoryStream (System.Convert.FromBase64String (argData));
                
            // Expects a PlayerStatsRecord payload; a string made by SerializePlayerRecord passes
            // the binder but fails this cast.
            GameManager.PlayerStatsRecord loadStats = (GameManager.PlayerStatsRecord)bf.Deserialize (ms);

            Debug.Log ("Health: " + loadStats.health + 
                "\nHigh Score (Normal): " + loadStats.highScore + 
                "\nHigh Score (Hard): " + loadStats.highScoreHard + 
                "\nCurrent Coins: " + loadStats.currentCoins + 
                "\nTotal Coins Collected: " + loadStats.totalCoins + 
                "\nTotal Distance Traveled: " + loadStats.totalDistance + 
                "\nUser Name: " + loadStats.userName +
                "\nPlayer Level: " + loadStats.playerLevel + 
                "\nGames Played: " + loadStats.gamesPlayed +
                "\nDistance Mult: " + loadStats.playerDistMult +
                "\nDistance until Next Level: " + loadStats.distForNextLevel +
                "\nUniqueID: " + loadStats.uniqueID +
                "\nVersionInfo: " + loadStats.versionInfo +
                "\nTotal Close Calls: " + loadStats.totalCloseCalls +
                "\nDonation Purchased: " + loadStats.donationPurchased +
                "\nCreation Date: " + loadStats.recordCreationDate);

        }
    }
    #endregion



    //----------------------------------------------------------------
    /// 
    /// BEGIN PLAYER INFO / PERSISTENCE
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ PLAYER INFO METHODS -----------------------------------

    [System.Serializable]
    public struct PlayerRecord {
        /// <summary>
        /// These fields are what SaveStats stores, since BinaryFormatter writes them by name;
        /// GenerateDefaultPlayerRecord and ToString list them field by field as well.
        /// </summary>
        public string userName;
        public string uniqueID;

        /// <summary>
        /// currentCoins is the spendable balance, lowered by purchases and TotalScoreChange and
        /// raised at GameOver, while totalCoins only grows at GameOver, counting every coin
        /// collected in runs.
        /// </summary>
        public int currentCoins;
        public int totalCoins;
        public float totalDistance;
        public int playerLevel;
        /// <summary>
        /// Starts at 1 and gains 1 per DistanceMultiplier purchase; StartGame copies it into
        /// distanceMult only for Normal runs.
        /// </summary>
        public int playerDistMult;

        public float highScoreNormal;
        public float highScoreHard;

        /// <summary>
        /// Set to CalcMaxHealth at StartGame and when it falls below zero, and clamped to it on
        /// gains.
        /// </summary>
        public float health;

        public int gamesPlayedNormal;
        public int gamesPlayedHard;

        /// <summary>
        /// Stored copy, refreshed only by OnRequestPlayerRecord; the stats broadcast computes its
        /// own value each time.
        /// </summary>
        public float distForNextLevel;

        public string versionInfo;

        public int totalCloseCalls;

        public bool donationPurchased;

        public string deviceModel;

        public string deviceOS;

        /// <summary>
        /// SaveStats overwrites this with the current UTC time on each save, so a loaded record
        /// holds the time of its last save.
        /// </summary>
        public System.DateTime recordCreationDate;

        public PlayerRatedGame playerRatedGame;
        /// <summary>
        /// Incremented by GameOver while playerRatedGame is No and replaced with the sent value by
        /// OnPlayerRatedGame.
        /// </summary>
        public int rateGameReminderCount;

        public override string ToString ()
        {
            // Verbatim string with one line per field; the argument list must follow the numbered
            // placeholders, 21 in all, from 0 to 20.
            return string.Format (@"--- Player Record ---
userName={0}
uniqueID={1}
currentCoins={2}
totalCoins={3}
totalDistance={4}
playerLevel={5}
playerDistMult={6}
highScoreNormal={7}
highScoreHard={8}
health={9}
gamesPlayedNormal={10}
gamesPlayedHard={11}
distForNextLevel={12}
versionInfo={13}
totalCloseCalls={14}
donationPurchased={15}
deviceModel={16}
deviceOS={17}
recordCreationTime={18}
playerRatedGame={19}
rateGameReminderCount={20}",
                                  userName, uniqueID, currentCoins, totalCoins, totalDistance, playerLevel, playerDistMult, highScoreNormal, highScoreHard, health, gamesPlayedNormal, gamesPlayedHard, distForNextLevel, versionInfo, totalCloseCalls, donationPurchased, deviceModel, deviceOS, recordCreationDate, playerRatedGame, rateGameReminderCount);
        }
    }

    /// <summary>
    /// Snapshot built by OnRequestPlayerStats for the PlayerStats broadcast; unlike PlayerRecord it
    /// merges both modes' game counts into gamesPlayed and carries the current run's close calls.
    /// </summary>
    [System.Serializable]
    public struct PlayerStatsRecord {
        public string userName;
        public string uniqueID;

        public int currentCoins;
        public int totalCoins;
        public float totalDistance;
        public int playerLevel;
        public int playerDistMult;

        public float highScore;
        public float highScoreHard;

        public float health;

        public int gamesPlayed;

        public float distForNextLevel;

        public string versionInfo;

        public int closeCallsThisGame;
        public int totalCloseCalls;

        public bool donationPurchased;

        public System.DateTime recordCreationDate;
    }

    /// <summary>
    /// Whether the player rated the game.
    /// </summary>

    public enum PlayerRatedGame
    {
        /// <summary>
        /// These numbers are part of each saved PlayerRecord, so changing an existing value changes
        /// how older saves are read.
        /// </summary>
        No = 0,
        Yes = 1,
        Never = 2
    }

    /// <summary>
    /// Gets the game played.
    /// </summary>
    /// <returns>The game played.</returns>

    int TotalGamesPlayed ()
    {
        // Sum of both modes' counts, used in the stats snapshot and in the score upload.
        return playerRecord.gamesPlayedHard + playerRecord.gamesPlayedNormal;
    }

    void OnRequestPlayerRecord ()
    {
        // Refreshes the stored distance still needed before broadcasting the whole record; at
        // level 2 with 25000 total distance it is 30000 - 25000 = 5000.
        playerRecord.distForNextLevel = RequiredDistForPlayerLevel (playerRecord.playerLevel + 1) - playerRecord.totalDistance;

        Messenger.Broadcast<GameManager.PlayerRecord> ("PlayerRecord", playerRecord);

    }

    void OnRequestPlayerStats ()
    {

        PlayerStatsRecord tempPlayerRecord;

        // Reports the maximum health rather than playerRecord.health.
        tempPlayerRecord.health = CalcMaxHealth ();
        tempPlayerRecord.highScore = playerRecord.highScoreNormal;
        tempPlayerRecord.highScoreHard = playerRecord.highScoreHard;
        tempPlayerRecord.currentCoins = playerRecord.currentCoins;
        tempPlayerRecord.totalCoins = playerRecord.totalCoins;
        tempPlayerRecord.totalDistance = playerRecord.totalDistance;
        tempPlayerRecord.userName = playerRecord.userName;
        tempPlayerRecord.playerLevel = playerRecord.playerLevel;
        tempPlayerRecord.gamesPlayed = TotalGamesPlayed ();
        tempPlayerRecord.playerDistMult = playerRecord.playerDistMult;
        // Computed the same way as in OnRequestPlayerRecord but not written back to playerRecord.
        tempPlayerRecord.distForNextLevel = RequiredDistForPlayerLevel (playerRecord.playerLevel + 1) - playerRecord.totalDistance;
        tempPlayerRecord.uniqueID = playerRecord.uniqueID;
        tempPlayerRecord.versionInfo = versionInfo;
        // The only value taken from the run in progress; it is 0 after InitCurrentScoreRecord.
        tempPlayerRecord.closeCallsThisGame = currentScoreRecord.closeCalls;
        tempPlayerRecord.totalCloseCalls = playerRecord.totalCloseCalls;
        tempPlayerRecord.donationPurchased = DonationPurchased ();
        // Filled with the time of the request, not with the record's stored date.
        tempPlayerRecord.recordCreationDate = System.DateTime.UtcNow;

        Messenger.Broadcast<GameManager.PlayerStatsRecord> ("PlayerStats", tempPlayerRecord);

    }
    #endregion



    //----------------------------------------------------------------
    /// 
    /// BEGIN INSTANCE INTERFACE
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ SINGLETON INTERFACE ----------------------------

    // Allows singleton to be instanced automatically if it doesn't exist
    static GameManager Instance {
        get {
            // Lazy creation: the constructor stores itself in instance, so this getter returns the
            // object just built and later accesses get the same one.
            if (instance == null) {
                new GameManager ();  // Constructor sets the instance
            }
              
            return instance;
        }
    }

    /// <summary>
    /// Sets the state of the game.
    /// </summary>
    /// <param name="argGameState">Argument game state.</param>
    /// <param name="argMenuState">Argument menu state.</param>

    void SetGameState (GameManager.GameStates argGameState, GameManager.MenuStates argMenuState)
    {
        // Changes both states without broadcasting; callers send GameStateChange themselves when
        // listeners must know.
        gameState.gameState = argGameState;
        gameState.menuState = argMenuState;

    }
    #endregion



    //----------------------------------------------------------------
    /// 
    /// BEGIN DETERMINE PROPER VERSION
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ VERSION ----------------------------------------

    /// <summary>
    /// Systems the stats.
    /// </summary>

    void SystemStats ()
    {
        Debug.Log ("Device Name : " + SystemInfo.deviceName);
        Debug.Log ("Device Model: " + SystemInfo.deviceModel);
        Debug.Log ("Device OS   : " + SystemInfo.operatingSystem);

    }

    /// <summary>
    /// Checks the version mismatch.
    /// </summary>
    /// <param name="argVersion">Argument version.</param>

    void CheckVersionMismatch (string argVersion)
    {
        // Only logs; it has to run before anything saves, because SaveStats writes the current
        // version under the same key and would hide the stored one.
        if (!PlayerPrefs.HasKey ("VersionInfo")) {
            Debug.Log ("No Saved Version... New Install");
        } else if (PlayerPrefs.GetString ("VersionInfo") != argVersion) {
            Debug.Log ("Saved Version (" + PlayerPrefs.GetString ("VersionInfo") + ") does not match app version (" + argVersion + ")"); 
        } else if (PlayerPrefs.GetString ("VersionInfo") == argVersion) {
            Debug.Log ("Saved version (" + PlayerPrefs.GetString ("VersionInfo") + ") matches app version (" + argVersion + ")");
        }
    }
    #endregion



    //----------------------------------------------------------------
    /// 
    /// BEGIN INITIALIZATION
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ INITIALIZATION ---------------------------------

    /// <summary>
    /// Init this instance.
    /// </summary>

    void Init ()
    {   

        // Order matters: the version check reads the previous VersionInfo before LoadStats can
        // resave it, AndroidPurchases.Load runs before LoadStats, which may build a default record
        // that calls DonationPurchased, and the run record is reset before listeners can report
        // run events into it.
        CheckVersionMismatch (versionInfo);

        // Load Android Purchases and Donation Status
        AndroidPurchases.Load ();

        LoadStats ();
        InitCurrentScoreRecord ();

        Debug.Log (playerRecord.ToString ());


        // Setup message listeners

        // Update Score
        Messenger.AddListener<int> ("ScoreChange", new Callback<int> (OnScoreChange));

        // Update Close Call
        Messenger.AddListener<int> ("CloseCallChange", new Callback<int> (OnCloseCallChange));


        // Update distance
        Messenger.AddListener <float,Vector3>("DistanceChange", new Callback<float,Vector3> (OnDistanceChange));

        // Update Health
        Messenger.AddListener<float> ("HealthChange", new Callback<float> (OnHealthChange));

        // Update Time
        Messenger.AddListener<float> ("TimeChange", new Callback<float> (OnHealthChange));

        // Update Username
        Messenger.AddListener<string> ("UserNameChange", new Callback<string> (OnUserNameChange));

        // Total score change
        Messenger.AddListener<int> ("TotalScoreChange", new Callback<int> (OnTotalScoreChange));

        // Audio
        Messenger.AddListener<bool> ("UpdateAudioStatus", new Callback<bool> (OnUpdateAudioStatus));

        // Item
        Messenger.AddListener<StoreItemBehavior.ItemRecord> ("EquippedItem", new Callback<StoreItemBehavior.ItemRecord> (OnEquippedItem));

        // Request board dim
        Messenger.AddListener ("RequestBoardDim", new Callback (OnRequestBoardDim));

        // Request max helath
        Messenger.AddListener ("RequestMaxHealth", new Callback (OnRequestMaxHealth));

        // Request high scores
        Messenger.AddListener ("RequestHighScores", new Callback (OnRequestHighScores));

        // Request state
        Messenger.AddListener ("RequestGameState", new Callback (OnRequestGameState));
        // The Request listeners take no arguments and answer by broadcasting current values under
        // their own message names.
        Messenger.AddListener ("RequestUserName", new Callback (OnRequestUserName));
        Messenger.AddListener ("RequestPlayerStats", new Callback (OnRequestPlayerStats));
        Messenger.AddListener ("RequestPlayerRecord", new Callback (OnRequestPlayerRecord));

        // Request audio and game mode
        Messenger.AddListener ("RequestGameMode", new Callback (OnRequestGameMode));
        Messenger.AddListener ("RequestAudioStatus", new Callback (OnRequestAudioStatus));

        Messenger.AddListener ("RequestDonationPurchased", new Callback (OnRequestDonationPurchased));
        Messenger.AddListener<bool> ("DonationPurchased", new Callback<bool> (OnDonationPurchased));

        // Requests to purchase items
        Messenger.AddListener<GameManager.ItemPurchaseRequest> ("RequestItemPurchase", new Callback<GameManager.ItemPurchaseRequest> (OnRequestItemPurchase));
        // Quantity changes carry the item type, the amount and whether the amount replaces or adds
        // to the current count.
        Messenger.AddListener<GameManager.StoreItemType,int,bool> ("ItemQuantityChange", new Callback<GameManager.StoreItemType, int, bool> (OnItemQuantityChange));

        // Rate Game
        Messenger.AddListener<GameManager.PlayerRatedGame,int> ("PlayerRatedGame", new Callback<GameManager.PlayerRatedGame, int> (OnPlayerRatedGame));
        // Reminder requests only read state; rating choices arrive through the PlayerRatedGame
        // message registered just above.
        Messenger.AddListener ("RequestReminderPanel", new Callback (OnRequestReminderPanel));

        Debug.Log ("GameManager Singleton Initialization Complete - " + Time.time);
    }

    void OnRequestReminderPanel ()
    {
        // The panel receives the whole record, including playerRatedGame and
        // rateGameReminderCount; nothing changes here.
        Messenger.Broadcast<GameManager.PlayerRecord>("ShowReminderPanel",playerRecord);

        Debug.Log("Reminder Panel Requested: " + playerRecord.playerRatedGame + " / " + playerRecord.rateGameReminderCount);

    }

    void OnPlayerRatedGame (GameManager.PlayerRatedGame argRate, int argCount)
    {
        // Takes both values as sent and saves at once so the choice survives a restart.
        playerRecord.playerRatedGame = argRate;
        playerRecord.rateGameReminderCount = argCount;
        SaveStats ();

    }

    /// <summary>
    /// Inits the current score record.
    /// </summary>

    void InitCurrentScoreRecord ()
    {
        // Resets run values; mode goes back to Normal, so StartGame must set the mode after
        // calling this. coinMult takes defaultCoinMult, 50, which weights coins in the final
        // score.
        currentScoreRecord.closeCalls = 0;
        currentScoreRecord.coinMult = defaultCoinMult;
        currentScoreRecord.coins = 0;
        currentScoreRecord.distance = 0.0f;
        currentScoreRecord.mode = GameManager.GameMode.Normal;
        currentScoreRecord.score = 0.0f;

    }

    /// <summary>
    /// Dos the donation.
    /// </summary>
    /// <returns><c>true</c>, if donation was done, <c>false</c> otherwise.</returns>

    bool DonationPurchased ()
    {
        // Reads the purchase state from AndroidPurchases on each call; nothing here keeps a copy.
        return AndroidPurchases.HasPurchased ();
    }

    /// <summary>
    /// Handles donation status.
    /// </summary>

    void OnRequestDonationPurchased ()
    {
        Messenger.Broadcast<bool> ("DonationPurchaseChange", DonationPurchased ());
    }

    /// <summary>
    /// Ons the donation purchased.
    /// </summary>
    /// <param name="argValue">Argument value.</param>

    void OnDonationPurchased (bool argValue)
    {
        // argValue is not used; the broadcast carries the value read back from AndroidPurchases,
        // as OnRequestDonationPurchased does.
        Messenger.Broadcast<bool> ("DonationPurchaseChange", DonationPurchased ());

    }

    /// <summary>
    /// Ons the item use.
    /// </summary>
    /// <param name="argType">Argument type.</param>
    /// <param name="argQuantity">Argument quantity.</param>
    /// <param name="argAbsolute">If set to <c>true</c> argument absolute.</param>

    void OnItemQuantityChange (GameManager.StoreItemType argType, int argQuantity, bool argAbsolute)
    {
        // Only the equipped item is tracked, so changes for any other type are dropped without
        // saving. With absolute false the amount adds: quantity 3 and argQuantity -1 gives 2; with
        // true, argQuantity 5 sets it to 5.
        if (equippedItem == argType) {
            if (argAbsolute) {
                equippedItemQuantity = argQuantity;
            } else {
                equippedItemQuantity += argQuantity;
            }
            SaveStats ();
        }
    }

    /// <summary>
    /// Ons the update audio status.
    /// </summary>
    /// <param name="argAudioStatus">Argument audio status.</param>

    void OnUpdateAudioStatus (bool argAudioStatus)
    {
        // Stores and saves the value, then echoes it as AudioStatus so every listener, not just
        // the sender, gets the new setting.
        audioStatus = argAudioStatus;
        SaveStats ();
        Messenger.Broadcast<bool> ("AudioStatus", audioStatus);
    }

    /// <summary>
    /// Ons the request audio status.
    /// </summary>

    void OnRequestAudioStatus ()
    {
        Messenger.Broadcast<bool> ("AudioStatus", audioStatus);
    }

    /// <summary>
    /// Ons the request game mode.
    /// </summary>

    void OnRequestGameMode ()
    {
        // Answers with the mode of the current run record, which reads Normal between runs after
        // GameOver resets it.
        Messenger.Broadcast<GameManager.GameMode> ("GameMode", currentScoreRecord.mode);
    }

    /// <summary>
    /// Handles the item purchase.
    /// </summary>
    /// <param name="argItem">Argument item.</param>

    void HandleItemPurchase (GameManager.StoreItemType argItem)
    {
        // Only DistanceMultiplier changes the player record here; every other type falls to the
        // default case and changes nothing in this method.
        switch (argItem) {
        case StoreItemType.DistanceMultiplier:
            playerRecord.playerDistMult += 1;
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Ons the request item purchase.
    /// </summary>
    /// <param name="argRequest">Argument request.</param>

    void OnRequestItemPurchase (GameManager.ItemPurchaseRequest argRequest)
    {
        // A request costing more than the balance is dropped without a message; a price equal to
        // the balance is allowed and leaves 0, as with price 200 and 200 coins.
        if (argRequest.itemPrice <= playerRecord.currentCoins) {

            Debug.Log ("Item Purchased: " + argRequest.item + " - " + argRequest.itemPrice);

            playerRecord.currentCoins -= argRequest.itemPrice;

            // The score info broadcast goes out after the coins are taken, so it shows the reduced
            // coinsOnHand; the stats broadcast after saving also shows any new distance
            // multiplier.
            BroadcastHighScores ();

            HandleItemPurchase (argRequest.item);

            SaveStats ();
            OnRequestPlayerStats ();
        }
    }

    /// <summary>
    /// Ons the equipped item.
    /// </summary>
    /// <param name="argItem">Argument item.</param>

    void OnEquippedItem (StoreItemBehavior.ItemRecord argItem)
    {
        // Copies type, quantity and cooldown from the store's record and persists them under the
        // EquippedItem keys.
        equippedItem = argItem.itemType;
        equippedItemQuantity = argItem.itemQuantity;
        equippedItemCooldown = argItem.itemCooldown;

        SaveStats ();

    }

    /// <summary>
    /// Ons the total score change.
    /// </summary>
    /// <param name="argChange">Argument change.</param>

    void OnTotalScoreChange (int argChange)
    {
        // Subtracts argChange from the spendable balance, flooring at 0: 100 coins with a change
        // of 30 leaves 70, with 150 leaves 0. A negative change adds coins.
        if (playerRecord.currentCoins - argChange > 0) {
            playerRecord.currentCoins -= argChange;
        } else {
            playerRecord.currentCoins = 0;
        }
        SaveStats ();
        BroadcastHighScores ();
    }

    #endregion


    //----------------------------------------------------------------
    /// 
    /// BEGIN MESSENGER BASED EVENTS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ PLAYER RECORD and STATS ----------------

    void OnRequestUserName ()
    {
        // Answers with the name in the player record, which is the placeholder until a name is
        // set.
        Messenger.Broadcast<string> ("UserName", playerRecord.userName);
    }

    void OnUserNameChange (string argChange)
    {
        Debug.Log ("Name = " + argChange);
        // The new name is saved, pushed to the score server through a SetPlayer request, then
        // echoed as UserName.
        playerRecord.userName = argChange;

        SaveStats ();
        SendSetPlayerRequest ();

        Messenger.Broadcast<string> ("UserName", playerRecord.userName);
    }

    #endregion

    #region ------------------------------------ GAME SET AND STATE EVENTS ------------------

    /// <summary>
    /// Ons the game state.
    /// </summary>

    void OnRequestGameState ()
    {
        // Send message back with current game state
        Messenger.Broadcast<GameStateRecord> ("GameStateChange", gameState);
    }

    /// <summary>
    /// Ons the score change.
    /// </summary>
    /// <param name="argChange">Argument change.</param>

    void OnScoreChange (int argChange)
    {
        // Adds to the run's coin count and broadcasts it together with coinMult.
        currentScoreRecord.coins += argChange;
        Messenger.Broadcast<int,int> ("Score", currentScoreRecord.coins, currentScoreRecord.coinMult);
    }

    /// <summary>
    /// Ons the close call change.
    /// </summary>
    /// <param name="argChange">Argument change.</param>

    void OnCloseCallChange (int argChange)
    {

        // Run close calls only; they join totalCloseCalls at GameOver.
        currentScoreRecord.closeCalls += argChange;
        Messenger.Broadcast<int> ("CloseCall", currentScoreRecord.closeCalls);
    }

    /// <summary>
    /// Ons the distance change.
    /// </summary>
    /// <param name="argChange">Argument change.</param>

    void OnDistanceChange (float argChange, Vector3 argPos)
    {
        // Raw distance is scaled by the run multiplier: a change of 1.5 with distanceMult 3 adds
        // 4.5. CheckLevelUp can then raise distanceMult for later changes.
        currentScoreRecord.distance += argChange * distanceMult;

        Messenger.Broadcast<float> ("Distance", currentScoreRecord.distance);

        CheckLevelUp ();
    }

    /// <summary>
    /// Ons the request max hp.
    /// </summary>

    void OnRequestMaxHealth ()
    {
        Messenger.Broadcast<float> ("MaxHealth", CalcMaxHealth ());
    }

    /// <summary>
    /// Ons the health change.
    /// </summary>
    /// <param name="argChange">Argument change.</param>

    void OnHealthChange (float argChange)
    {
        // Adds the change, then clamps: with a maximum of 45, health 40 gaining 10 gives 45. Only
        // a value strictly below zero ends the run; exactly 0 does not.
        playerRecord.health += argChange;
        if (playerRecord.health > CalcMaxHealth ()) {
            playerRecord.health = CalcMaxHealth ();
        } else if (playerRecord.health < 0.0f) {
            // Health is refilled to the maximum before GameOver runs, so the Health broadcast
            // after it reports the full value.
            playerRecord.health = CalcMaxHealth ();
            GameOver ();
        }

        Messenger.Broadcast<float> ("Health", playerRecord.health);
    }

    /// <summary>
    /// When the board has been initialized.
    /// </summary>

    void OnRequestBoardDim ()
    {
        // Send message with BoardDim...
        Messenger.Broadcast<Vector2> ("BoardDim", BoardDim);
    }

    void OnRequestHighScores ()
    {
        BroadcastHighScores ();
    }

    void BroadcastHighScores ()
    {
        // Reports the current run's coins and distance alongside the stored balance and high
        // scores, so calling this after GameOver shows the finished run.
        Messenger.Broadcast<ScoreInfoRecord> ("ScoreInfoRecord", PopulateScoreInfoRecord (currentScoreRecord.coins, currentScoreRecord.distance));
    }

    #endregion


    //----------------------------------------------------------------
    /// 
    /// BEGIN EVENT FULFILLMENT
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ EVENTS METHODS ---------------------------------

    /// <summary>
    /// Calculate Max Hp.
    /// </summary>
    /// <returns>Max Hp.</returns>

    float CalcMaxHealth ()
    {
        // Returns the fixed maxHealth of 45; the health clamps and resets go through this method,
        // while GenerateDefaultPlayerRecord reads the field directly.
        return maxHealth;
    }

    /// <summary>
    /// Checks the level up.
    /// </summary>

    void CheckLevelUp ()
    {
        // In-run level-up: distanceThreshold doubles each time it is reached, so with the default
        // 200 the multiplier rises at 200, 400, 800 and so on. One call raises it at most once
        // even when a single change crosses two thresholds. distanceThreshold is set only in
        // StartGame and holds 0 before the first run.
        if (currentScoreRecord.distance >= distanceThreshold) {
            // Set new score threshold
            distanceThreshold *= 2f;

            // Increment multiplie
            distanceMult += 1;
            // The false flag is sent as given; StartGame sends the same message with false too.
            Messenger.Broadcast<int, bool> ("DistanceMultiplier", distanceMult, false);

            // Send level up event
            Messenger.Broadcast ("LevelUp");

        }
    }

    /// <summary>
    /// Calculates the new player level if we leveled up.
    /// </summary>

    void CalcPlayerLevelUp ()
    {
        // Player level from lifetime distance: with totalDistance 35000 at level 1, the loop
        // passes 10000 and 30000 and stops at 60000, leaving level 3. Comparisons are strict, so
        // exactly 30000 stays at level 2.
        float tempDistNextLevel = RequiredDistForPlayerLevel (playerRecord.playerLevel + 1);
        bool tempLeveledUp = false;

        if (tempDistNextLevel < playerRecord.totalDistance) {
            // Increment player level
            while (tempDistNextLevel < playerRecord.totalDistance) {
                playerRecord.playerLevel += 1;

                // re-calc next dist
                tempDistNextLevel = RequiredDistForPlayerLevel (playerRecord.playerLevel + 1);
                tempLeveledUp = true;
            }
        }

        // PlayerLeveledUp is broadcast after every run, true or false, followed by fresh stats and
        // a save.
        Messenger.Broadcast<bool> ("PlayerLeveledUp", tempLeveledUp);
        OnRequestPlayerStats ();

        SaveStats ();
    }

    /// <summary>
    /// Requireds the distance for player level.
    /// </summary>
    /// <returns>The distance for player level.</returns>
    /// <param name="argLevel">Argument level.</param>

    float RequiredDistForPlayerLevel (int argLevel)
    {
        float returnValue = 0;

        // Cumulative total distance for a level: below 2 it is 0, level 2 needs 10000, and each
        // later level adds 10000 times (level - 1), so level 3 needs 30000 and level 4 needs
        // 60000, which equals 5000 x level x (level - 1).
        if (argLevel < 2) {
            returnValue = 0.0f;
        } else if (argLevel == 2) {
            returnValue = 10000.0f;
        } else {
            // Recursion depth grows with the level, one call per level above 2.
            returnValue = RequiredDistForPlayerLevel (argLevel - 1) + 10000 * (argLevel - 1);

        }
        return returnValue;
    }

    /// <summary>
    /// Calcs the final Distance.
    /// </summary>
    /// <returns>The final Distance.</returns>
    /// <param name="argScoreRecord">Argument score record.</param>

    float CalcFinalDistance (ScoreRecord argScoreRecord)
    {
        // Final score adds weighted coins to distance: 1200 distance and 10 coins at coinMult 50
        // give 1200 + 500 = 1700.
        return argScoreRecord.distance + (argScoreRecord.coins * argScoreRecord.coinMult);
    }

    /// <summary>
    /// Populates the score info record.
    /// </summary>
    /// <returns>The score info record.</returns>
    /// <param name="argCoins">Argument coins.</param>
    /// <param name="argDist">Argument dist.</param>

    ScoreInfoRecord PopulateScoreInfoRecord (int argCoins, float argDist)
    {
        // Every field must be assigned before a struct declared without new is returned. Coins and
        // distance come from the arguments; the rest mix the run record and the player record.
        ScoreInfoRecord returnValue;

        returnValue.coinsThisGame = argCoins;
        returnValue.distThisGame = argDist;
        returnValue.coinDistMult = currentScoreRecord.coinMult;
        returnValue.gameMode = currentScoreRecord.mode;
        returnValue.coinsOnHand = playerRecord.currentCoins;
        returnValue.highScoreNormal = playerRecord.highScoreNormal;
        returnValue.highScoreHard = playerRecord.highScoreHard;
        returnValue.closeCallsThisGame = currentScoreRecord.closeCalls;
        returnValue.totalCloseCalls = playerRecord.totalCloseCalls;

        return returnValue;
    }

    /// <summary>
    /// Sends the score server request.
    /// </summary>
    /// <param name="argReqTyep">Argument req tyep.</param>
    /// <param name="argPlayer">Argument player.</param>
    /// <param name="argScore">Argument score.</param>
    /// <param name="argLeaderboardReq">Argument leaderboard req.</param>

    void SendScoreServerRequest (ScoreServerManager.ScoreServerRequestType argReqTyep, PlayerRecord argPlayer, ScoreRecord argScore, LeaderboardRequestRecord argLeaderboardReq)
    {
        // Packs request type, player record, run record and leaderboard query into one message for
        // the ScoreServerRequest listener.
        ScoreServerManager.ScoreServerRequest theScoreServerRequest;
        theScoreServerRequest.type = argReqTyep;
        theScoreServerRequest.playerRecord = argPlayer;
        theScoreServerRequest.scoreRecord = argScore;
        theScoreServerRequest.leaderboardRecord = argLeaderboardReq;

        Messenger.Broadcast<ScoreServerManager.ScoreServerRequest> ("ScoreServerRequest", theScoreServerRequest);
    }

    void SendSetPlayerRequest ()
    {
        // Both server requests target the daily YourRank board of the current run's mode; only the
        // request type differs.
        LeaderboardRequestRecord temp;
        temp.mode = currentScoreRecord.mode;
        temp.time = LeaderboardTime.Daily;
        temp.type = LeaderboardType.YourRank;

        SendScoreServerRequest (ScoreServerManager.ScoreServerRequestType.SetPlayer, playerRecord, currentScoreRecord, temp);

    }

    /// <summary>
    /// Sends the send set score request.
    /// </summary>

    void SendSetScoreRequest ()
    {
        // Sent from GameOver before the mode is reset to Normal, so the leaderboard mode is the
        // one just played.
        LeaderboardRequestRecord temp;
        temp.mode = currentScoreRecord.mode;
        temp.time = LeaderboardTime.Daily;
        temp.type = LeaderboardType.YourRank;

        SendScoreServerRequest (ScoreServerManager.ScoreServerRequestType.SetScore, playerRecord, currentScoreRecord, temp);
    }

    #endregion



    //----------------------------------------------------------------
    /// 
    /// BEGIN GAME STATIC METHODS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ GAME METHODS -----------------------------------

    /// <summary>
    /// Games over - could happen more than once...dang.
    /// </summary>

    void GameOver ()
    {
        // blocked stops GameOver from being entered again while it is still running; it is cleared
        // at the end, so a later separate call runs in full again.
        if (!blocked) {
            blocked = true;

            // Send out our final distance and score
            Messenger.Broadcast<float> ("Distance", currentScoreRecord.distance);
            Messenger.Broadcast<int, int> ("Score", currentScoreRecord.coins, currentScoreRecord.coinMult);

            // Final score = distance + (coins * coinMult)
            currentScoreRecord.score = CalcFinalDistance (currentScoreRecord);

            // Check for high distance
            if (currentScoreRecord.mode == GameManager.GameMode.Normal) {
                // The final score, not raw distance, competes for the high score; any mode other
                // than Normal counts toward the hard record.
                if (currentScoreRecord.score > playerRecord.highScoreNormal) {
                    playerRecord.highScoreNormal = currentScoreRecord.score;
                }
            } else {
                if (currentScoreRecord.score > playerRecord.highScoreHard) {
                    playerRecord.highScoreHard = currentScoreRecord.score;
                }
            }

            // Total Coins
            playerRecord.totalCoins += currentScoreRecord.coins;
            // The run's coins enter both the lifetime total and the spendable balance; coinMult
            // affects only the score.
            playerRecord.currentCoins += currentScoreRecord.coins;

            // Lifetime distance takes the multiplied run distance, and it must be updated before
            // CalcPlayerLevelUp reads it.
            playerRecord.totalDistance += currentScoreRecord.distance;

            // Add close calls to player record
            playerRecord.totalCloseCalls += currentScoreRecord.closeCalls;

            // Check for game rate pop up
            if (playerRecord.playerRatedGame == PlayerRatedGame.No) {
                // Reminder counting stops once playerRatedGame is anything other than No, such as
                // Yes or Never.
                playerRecord.rateGameReminderCount++;
            }

            Debug.Log ("Rate Info: " + playerRecord.playerRatedGame + " / " + playerRecord.rateGameReminderCount);


            // Calculate Player Level (After we set the total distance)
            CalcPlayerLevelUp ();
           
            // Game counts raised in StartGame are not saved there; they reach storage through
            // saves such as this one.
            SaveStats ();

            // The state change is broadcast before the score info and uploads go out.
            SetGameState (GameManager.GameStates.GameOver, GameManager.MenuStates.GameOver);
            Messenger.Broadcast<GameStateRecord> ("GameStateChange", gameState);

            BroadcastHighScores ();
            SendSetScoreRequest ();

            // The finished run also goes to the score board of its mode and to the coin board.
            UploadScoreRecord upload;
            // The upload struct must be fully assigned, as with the other struct locals here.
            // platform carries the version string, and leaderboard is the mode just played.
            upload.userName = playerRecord.userName;
            upload.uniqueID = playerRecord.uniqueID;
            upload.earnedCoins = currentScoreRecord.coins;
            upload.coins = playerRecord.currentCoins;
            upload.score = currentScoreRecord.score;
            upload.closeCallsThisGame = currentScoreRecord.closeCalls;
            upload.totalCloseCalls = playerRecord.totalCloseCalls;
            upload.totalDistance = playerRecord.totalDistance;
            upload.platform = playerRecord.versionInfo;
            upload.leaderboard = currentScoreRecord.mode;
            upload.gamesPlayed = TotalGamesPlayed ();
            upload.playerLevel = playerRecord.playerLevel;
            upload.playerDistMult = playerRecord.playerDistMult;
            Messenger.Broadcast<UploadScoreRecord> ("UploadHighScore", upload);

            // always reset back to normal mode
            currentScoreRecord.mode = GameManager.GameMode.Normal;
            // Mode goes back to Normal only after the upload and the SetScore request have used
            // the played mode.
            Messenger.Broadcast<GameManager.GameMode> ("GameMode", currentScoreRecord.mode);

            blocked = false;
        } else {
            Debug.Log ("GameOver() is blocked!");
        }
    }

    public static void PublicSaveStats ()
    {
        // Static entry point for code outside the class to persist current state; it goes through
        // Instance, so it creates the singleton if none exists.
        Instance.SaveStats ();
    }

    /// <summary>
    /// Saves the stats.
    /// </summary>

    void SaveStats ()
    {
        // Writes audio, version, equipped item and player record, then flushes once with
        // PlayerPrefs.Save. Audio is stored as 1 or 0.
        PlayerPrefs.SetInt ("AudioStatus", System.Convert.ToInt32 (audioStatus));

        // save version info
        PlayerPrefs.SetString ("VersionInfo", versionInfo);

        // Equipped Item
        PlayerPrefs.SetInt ("EquippedItem", (int)equippedItem);
        PlayerPrefs.SetInt ("EquippedItemQuantity", equippedItemQuantity);
        PlayerPrefs.SetFloat ("EquippedItemCooldown", equippedItemCooldown);

        // Player Record
        playerRecord.recordCreationDate = System.DateTime.UtcNow;
        // The whole player record becomes one Base64 string under PlayerRecord; LoadStats reads it
        // back.
        PlayerPrefs.SetString ("PlayerRecord", SerializePlayerRecord (playerRecord));

        // Save to disk
        PlayerPrefs.Save ();
    }

    /// <summary>
    /// Loads the stats.
    /// </summary>

    void LoadStats ()
    {

        // start off with a reset?
        if (DEBUG_RESET_STATS)
            PlayerPrefs.DeleteAll ();

        // Do we have a player record?
        if (PlayerPrefs.HasKey ("PlayerRecord")) {
            // A loaded record takes the running app's version, so the next save stores the current
            // version; a default record already got it from GenerateDefaultPlayerRecord.
            string savedPlayerRecord = PlayerPrefs.GetString ("PlayerRecord", null);

            playerRecord = LoadSerializedPlayerRecord (savedPlayerRecord);

            // Update version info in record for current version
            playerRecord.versionInfo = versionInfo;
        } else {
            // We never had a record - so load a new record
            playerRecord = LoadSerializedPlayerRecord (null);
        }

        // Load AudioStatus
        audioStatus = System.Convert.ToBoolean (PlayerPrefs.GetInt ("AudioStatus", System.Convert.ToInt32 (true)));

        // Load Item
        equippedItem = (StoreItemType)System.Enum.ToObject (typeof(StoreItemType), PlayerPrefs.GetInt ("EquippedItem", (int)StoreItemType.None));
        equippedItemQuantity = PlayerPrefs.GetInt ("EquippedItemQuantity", 0);
        equippedItemCooldown = PlayerPrefs.GetFloat ("EquippedItemCooldown", 0.0f);



        // Do we have any pre 1.0.3 stats to restore?
        bool doOldStatsExist = false;

        // User NAME/ID
        if (PlayerPrefs.HasKey ("UserName")) {
            // Older installs kept each stat under its own key. Each key found overrides the
            // matching field, is deleted so the move runs only once, and marks that a resave is
            // needed.
            playerRecord.userName = PlayerPrefs.GetString ("UserName", "------");
            PlayerPrefs.DeleteKey ("UserName");
            doOldStatsExist = true;
        }

        // High Score
        if (PlayerPrefs.HasKey ("HighDistance")) {
            playerRecord.highScoreNormal = PlayerPrefs.GetFloat ("HighDistance", 0.0f);
            PlayerPrefs.DeleteKey ("HighDistance");
            doOldStatsExist = true;
        }

        // High Score Hard Core
        if (PlayerPrefs.HasKey ("HighDistanceHardCore")) {
            playerRecord.highScoreHard = PlayerPrefs.GetFloat ("HighDistanceHardCore", 0.0f);
            PlayerPrefs.DeleteKey ("HighDistanceHardCore");
            doOldStatsExist = true;
        }

        // Total Score
        if (PlayerPrefs.HasKey ("TotalScore")) {
            playerRecord.currentCoins = PlayerPrefs.GetInt ("TotalScore", 0);
            PlayerPrefs.DeleteKey ("TotalScore");
            doOldStatsExist = true;
        }

        // Total Coins ever collected
        if (PlayerPrefs.HasKey ("TotalCoinsEverCollected")) {
            playerRecord.totalCoins = PlayerPrefs.GetInt ("TotalCoinsEverCollected", 0);
            PlayerPrefs.DeleteKey ("TotalCoinsEverCollected");
            doOldStatsExist = true;
        }

        // Total distance
        if (PlayerPrefs.HasKey ("TotalDistance")) {
            playerRecord.totalDistance = PlayerPrefs.GetFloat ("TotalDistance", 0.0f);
            PlayerPrefs.DeleteKey ("TotalDistance");
            doOldStatsExist = true;
        }

        // Total Close Calls
        if (PlayerPrefs.HasKey ("TotalCloseCalls")) {
            playerRecord.totalCloseCalls = PlayerPrefs.GetInt ("TotalCloseCalls", 0);
            PlayerPrefs.DeleteKey ("TotalCloseCalls");
            doOldStatsExist = true;
        }

        // Player Level
        if (PlayerPrefs.HasKey ("PlayerLevel")) {
            playerRecord.playerLevel = PlayerPrefs.GetInt ("PlayerLevel", 1);
            PlayerPrefs.DeleteKey ("PlayerLevel");
            doOldStatsExist = true;
        }

        // Player Distance Multiplier
        if (PlayerPrefs.HasKey ("PlayerPurchasedDistanceMult")) {
            playerRecord.playerDistMult = PlayerPrefs.GetInt ("PlayerPurchasedDistanceMult", 1);
            PlayerPrefs.DeleteKey ("PlayerPurchasedDistanceMult");
            doOldStatsExist = true;
        }

        // Games Played (Nomal)
        if (PlayerPrefs.HasKey ("NormalGamesPlayed")) {
            playerRecord.gamesPlayedNormal = PlayerPrefs.GetInt ("NormalGamesPlayed", 0);
            PlayerPrefs.DeleteKey ("NormalGamesPlayed");
            doOldStatsExist = true;
        }

        // Games Played (Hard)
        if (PlayerPrefs.HasKey ("HardGamesPlayed")) {
            playerRecord.gamesPlayedHard = PlayerPrefs.GetInt ("HardGamesPlayed", 0);
            PlayerPrefs.DeleteKey ("HardGamesPlayed");
            doOldStatsExist = true;
        }

        // Unique ID
        if (PlayerPrefs.HasKey ("UniqueID")) {
            playerRecord.uniqueID = PlayerPrefs.GetString ("UniqueID", "0");
            PlayerPrefs.DeleteKey ("UniqueID");
            doOldStatsExist = true;
        }

        // Saving here puts the moved values into the serialized record; without it they would live
        // only in memory, since the loose keys are already deleted.
        if (doOldStatsExist) {
            Debug.Log ("Old stats recovered. Old playerPrefs deleted. Resaving stats");

            SaveStats ();

        }
    }

    /// <summary>
    /// Resets the stats.
    /// </summary>

    void ResetStats (bool argBroadcastReset)
    {
        // Store ID
        string tempID = playerRecord.uniqueID;

        // Clear out record
        PlayerPrefs.DeleteAll ();
        // After DeleteAll no PlayerRecord key exists, so LoadStats builds a default record with a
        // new GUID, default audio and no equipped item; the saved ID then replaces the new one.
        LoadStats ();

        // Keep ID
        playerRecord.uniqueID = tempID;

        // save in case we don't exit out cleanly
        SaveStats ();

        // With broadcasting on, listeners get the reset values for score info, name, audio,
        // donation, stats and record.
        if (argBroadcastReset) {
            BroadcastHighScores ();
            Messenger.Broadcast<string> ("UserName", playerRecord.userName);
            Messenger.Broadcast<bool> ("AudioStatus", audioStatus);
            Messenger.Broadcast<bool> ("DonationPurchaseChange", DonationPurchased ());

            // Update player stats panel
            OnRequestPlayerStats ();

            // Update player record
            OnRequestPlayerRecord ();

        }

    }
    #endregion


    //----------------------------------------------------------------
    /// 
    /// BEGIN PROPERTIES
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ PROPERTIES--------------------------------------

    public static Vector2 BoardDim {
        get {
            // Board size lives on the singleton; the default is 23 by 40 and can be replaced
            // through the setter.
            return Instance.boardDim;
        }
        set {
            Instance.boardDim = value;
        }
    }
    #endregion






    //----------------------------------------------------------------
    /// 
    /// BEGIN STATIC INTERFACE
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ STATIC INTERFACE -------------------------------

    /// <summary>
    /// Starts the game.
    /// </summary>

    public static void StartGame (GameManager.GameMode argGameMode)
    {
        // reset distance multiplier based on game mode
        if (argGameMode == GameManager.GameMode.Normal) {
            // Normal runs use the player's purchased multiplier, any other mode a fixed 1; the
            // multiplier can then rise through CheckLevelUp during the run.
            Instance.distanceMult = Instance.playerRecord.playerDistMult;
        } else {
            Instance.distanceMult = 1;
        }

        // Must come before the mode is set further down, since it resets mode to Normal.
        Instance.InitCurrentScoreRecord ();

        // Max health
        Instance.playerRecord.health = Instance.CalcMaxHealth ();

        // threshold
        Instance.distanceThreshold = Instance.defaultDistanceThreshold;

        // Game Count
        if (argGameMode == GameManager.GameMode.Normal) {
            // The game count is raised when a run starts, not when it ends.
            Instance.playerRecord.gamesPlayedNormal++;

        } else if (argGameMode == GameManager.GameMode.Hard) {
            Instance.playerRecord.gamesPlayedHard++;

        }

        // Game Mode
        Instance.currentScoreRecord.mode = argGameMode;

        // game state
        Instance.gameState.gameState = GameManager.GameStates.GameActive;
        instance.gameState.menuState = GameManager.MenuStates.GameActive;

        // dist mult
        Messenger.Broadcast<int, bool> ("DistanceMultiplier", Instance.distanceMult, false);
        // Game State
        Messenger.Broadcast<GameManager.GameStateRecord> ("GameStateChange", GameState);

        // Health
        Messenger.Broadcast<float> ("Health", Instance.playerRecord.health);

        // Score
        Messenger.Broadcast<int,int> ("Score", Instance.currentScoreRecord.coins, Instance.currentScoreRecord.coinMult);

        // Close Calls
        Messenger.Broadcast<int> ("CloseCall", Instance.currentScoreRecord.closeCalls);

        // Distance
        Messenger.Broadcast<float> ("Distance", Instance.currentScoreRecord.distance);

        // Max Health
        Messenger.Broadcast<float> ("MaxHealth", Instance.CalcMaxHealth ());

        // Game Mode
        Messenger.Broadcast<GameManager.GameMode> ("GameMode", Instance.currentScoreRecord.mode);

    }

    /// <summary>
    /// Toggles pause state.
    /// </summary>

    public static void TogglePause ()
    {
        // Toggle pause state based on current timeScale
        if (Time.timeScale == 0f) {
            // The pause state is read from Time.timeScale, not from gameState; a timeScale of 0
            // stops scaled time while paused.
            Time.timeScale = 1f;
            Instance.SetGameState (GameManager.GameStates.GameActive, GameManager.MenuStates.GameActive);
        } else {
            Time.timeScale = 0f;
            Instance.SetGameState (GameManager.GameStates.GamePaused, GameManager.MenuStates.GamePaused);
        }

        // tell the world
        Messenger.Broadcast<GameManager.GameStateRecord> ("GameStateChange", GameState);

    }

    /// <summary>
    /// Used to bring user back to main menu.
    /// </summary>

    public static void ReturnToMainMenu ()
    {
        // Return to main menu
        if (Instance.playerRecord.userName == "??????") {
            // A player still holding the default name placeholder is sent to the FirstTime menu
            // instead of the main menu.
            Instance.SetGameState (GameManager.GameStates.MainMenu, GameManager.MenuStates.FirstTime);
        } else {
            Instance.SetGameState (GameManager.GameStates.MainMenu, GameManager.MenuStates.MainMenu);
        }
        // tell the world
        Messenger.Broadcast<GameManager.GameStateRecord> ("GameStateChange", GameState);

    }

    /// <summary>
    /// Requests the state of the menu.
    /// </summary>
    /// <param name="argState">Argument state.</param>

    public static void RequestMenuState (GameManager.MenuStates argState)
    {
        // Changes only the menu state; the game state stays as it was.
        Instance.gameState.menuState = argState;
        Messenger.Broadcast<GameManager.GameStateRecord> ("GameStateChange", GameState);
    }

    /// <summary>
    /// Anybody can request a leaderboard!
    /// </summary>

    public static void RequestLeaderboard ()
    {
        // Switches the menu to Leaderboard and broadcasts the change through RequestMenuState.
        RequestMenuState (GameManager.MenuStates.Leaderboard);

    }

    /// <summary>
    /// Resets the game stats.
    /// </summary>

    public static void ResetGameStats ()
    {
        // Reset with broadcasts, followed by a general ResetGameStats message.
        Instance.ResetStats (true);
        Messenger.Broadcast ("ResetGameStats");
    }
    #endregion



    //----------------------------------------------------------------
    /// 
    /// STATIC PROPERTIES
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ STATIC PROPERTIES ------------------------------

    public static GameStateRecord GameState {
        set {
            // Replaces both states at once without broadcasting.
            Instance.gameState = value;
        }
        get {
            return Instance.gameState;
        }
    }

    public static string VersionInfo {
        get {
            return Instance.versionInfo;
        }
    }

    public static void ToggleDebug ()
    {
        // Flips the debug flag and broadcasts the new value as DebugStatus.
        Instance.debugEnabled = !Instance.debugEnabled;
        Messenger.Broadcast<bool> ("DebugStatus", Instance.debugEnabled);
    }

    public static string UniqueID {
        get {
            return Instance.playerRecord.uniqueID;
        }

    }

    /// <summary>
    /// Reads the run record's mode, which is Normal between runs.
    /// </summary>
    public static GameMode CurrentGameMode {
        get {
            return Instance.currentScoreRecord.mode;
        }

    }

    public static bool AudioStatus {
        get {
            return Instance.audioStatus;
        }
        
    }
    #endregion





    //----------------------------------------------------------------
    /// 
    /// BEGIN LEADERBOARD ENUMS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ LEADERBOARD ENUMS ------------------------------

    public enum LeaderboardTime
    {
        All = 0,
        Daily,
        Weekly
    }

    /// <summary>
    /// Game mode.
    /// </summary>

    public enum GameMode
    {
        /// <summary>
        /// GameOver and StartGame's multiplier test for Normal and treat every other value as the
        /// hard path.
        /// </summary>
        Normal = 2,
        Hard = 1
    }

    /// <summary>
    /// Leaderboard type.
    /// </summary>

    public enum LeaderboardType
    {
        YourRank = 0,
        TopPlayers,
        HighScores
    }

    #endregion


    //----------------------------------------------------------------
    /// 
    /// BEGIN GAME STATE ENUMS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ GAME STATE ENUMS -------------------------------

    /// <summary>
    /// Menu states.
    /// </summary>

    public enum MenuStates
    {
        MainMenu,
        GameOver,
        GameActive,
        GamePaused,
        Leaderboard,
        Settings,
        GameHelp,
        FirstTime,
        Equipment,
        PlayerStats,
        EquipmentMain,
        EquipmentBackground,
        Credits,
        PlayStore,
        Loading
    }

    /// <summary>
    /// Game states.
    /// </summary>

    public enum GameStates
    {
        /// <summary>
        /// Game state describes the run; MenuStates in the same GameStateRecord says which screen
        /// is shown, and both travel together in GameStateChange.
        /// </summary>
        Loading = 0,
        GameOver,
        GameActive,
        GamePaused,
        MainMenu
    }

    /// <summary>
    /// Game state record.
    /// </summary>

    public struct GameStateRecord
    {
        // Current Menu State
        public MenuStates menuState;
        // Current Game State
        public GameStates gameState;
    }
    #endregion

    //----------------------------------------------------------------
    /// 
    /// BEGIN SCORE RECORDS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ SCORE RECORDS ----------------------------------

    /// <summary>
    /// Current score's score record.
    /// </summary>

    public struct ScoreRecord
    {
        /// <summary>
        /// Run-only values, reset by InitCurrentScoreRecord at each start; score is filled only at
        /// GameOver from CalcFinalDistance.
        /// </summary>
        public int coins;
        public int coinMult;
        public float distance;
        public float score;
        public int closeCalls;
        public GameMode mode;
    }

    /// <summary>
    /// Score info record.
    /// </summary>

    public struct ScoreInfoRecord
    {
        /// <summary>
        /// Snapshot for the ScoreInfoRecord broadcast, filled by PopulateScoreInfoRecord from both
        /// the run and the player record.
        /// </summary>
        public int coinsThisGame;
        public float distThisGame;
        public int coinDistMult;
        public GameMode gameMode;
        public int coinsOnHand;
        public float highScoreNormal;
        public float highScoreHard;
        public int closeCallsThisGame;
        public int totalCloseCalls;
    }

    #endregion


    //----------------------------------------------------------------
    /// 
    /// BEGIN DEVICE TRACKING
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ DEVICE TRACKING --------------------------------

    /// <summary>
    /// The upload score record.
    /// </summary>

    public struct UploadScoreRecord
    {
        /// <summary>
        /// Payload of the UploadHighScore broadcast at GameOver; coins is the balance after the
        /// run's coins were added, earnedCoins the run's own.
        /// </summary>
        public string userName;
        public string uniqueID;
        public int earnedCoins;
        public int coins;
        public float score;
        public int closeCallsThisGame;
        public int totalCloseCalls;
        public float totalDistance;
        public string platform;
        public GameMode leaderboard;
        public int gamesPlayed;
        public int playerLevel;
        public int playerDistMult;
    }

    #endregion


    //----------------------------------------------------------------
    /// 
    /// BEGIN LEADERBOARD RECORDS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ LEADERBOARD RECORDS ----------------------------

    /// <summary>
    /// Leaderboard request record.
    /// </summary>

    public struct LeaderboardRequestRecord
    {
        /// <summary>
        /// Query part of a score server request; SendSetPlayerRequest and SendSetScoreRequest fill
        /// it with Daily and YourRank.
        /// </summary>
        public GameMode mode;
        public LeaderboardTime time;
        public LeaderboardType type;
    }

    #endregion


    //----------------------------------------------------------------
    /// 
    /// BEGIN ITEM RECORDS
    /// 
    //----------------------------------------------------------------
    #region ------------------------------------ ITEM RECORDS -----------------------------------

    /// <summary>
    /// Item types.
    /// </summary>

    public enum StoreItemType
    {
        /// <summary>
        /// Saved as an int under EquippedItem, so existing values must keep their numbers; None, 0,
        /// is the default when nothing is saved.
        /// </summary>
        None = 0,
        LifeExtender,
        MegaLifeExtender,
        DeathKiller,
        MegaDeathKiller,
        DistanceMultiplier
    }

    /// <summary>
    /// Used for buying an item.
    /// </summary>

    public struct ItemPurchaseRequest
    {
        /// <summary>
        /// itemPrice is compared against currentCoins in OnRequestItemPurchase and subtracted from
        /// it on success.
        /// </summary>
        public StoreItemType item;
        public int itemPrice;
    }

    #endregion

// Variables

    string versionInfo = "v1.0.5";// Major/Minor/Build #

    /// <summary>
    /// When true, LoadStats deletes all PlayerPrefs before loading.
    /// </summary>
    private bool DEBUG_RESET_STATS;

    // Player Record
    PlayerRecord playerRecord;

    // Current Score
    ScoreRecord currentScoreRecord;

    // Game State
    GameStateRecord gameState;

    // Audio Status
    bool audioStatus = true;

    // Equipped item
    StoreItemType equippedItem = StoreItemType.None;
    /// <summary>
    /// Equipped item state, saved by SaveStats and restored by LoadStats with 0 defaults.
    /// </summary>
    int equippedItemQuantity;
    float equippedItemCooldown;

    #region ---------------------------------- PRIVATE VARIABLES--------------------------------

    // Static reference
    private static GameManager instance;

    /// <summary>
    /// Toggled by ToggleDebug and broadcast as DebugStatus.
    /// </summary>
    private bool debugEnabled;

    /// <summary>
    /// Coin weight copied into each new run record; at 50, one coin adds as much to the final score
    /// as 50 distance.
    /// </summary>
    private int defaultCoinMult = 50;

    // The distance mult.
    private int distanceMult = 1;

    /// <summary>
    /// First in-run threshold; StartGame copies it into distanceThreshold, which CheckLevelUp then
    /// doubles.
    /// </summary>
    private float defaultDistanceThreshold = 200f;

    /// <summary>
    /// Upper bound returned by CalcMaxHealth and the starting health of each run and each new
    /// record.
    /// </summary>
    private float maxHealth = 45f;
    
    // Our very large temp value
    private Vector2 boardDim = new Vector2 (23f, 40f);
    
    // To avoid running game over more than once at a time
    bool blocked;

    /// <summary>
    /// Distance at which CheckLevelUp next raises the multiplier; 0 until StartGame sets it.
    /// </summary>
    float distanceThreshold;

    #endregion
}
